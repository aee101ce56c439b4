/*
 * Table and turn states from creation through seat choice, turns and results to table teardown.
 */
namespace NordaVel.Game {
    public enum NordaVelTableState
    {
        TS_TABLE_CREATED,
        TS_SEAT_SELECTED,
        TS_WAITING_GAME_START,
        TS_GAME_RESET,
        TS_GAME_STARTED,
        TS_MY_TURN,
        TS_OTHER_PLAYER_TURN,
        TS_RESULTS,
        TS_KILL_TABLE,
        /// <summary>
        /// Alias holding the same value as TS_GAME_STARTED, 4, so the two compare equal and one
        /// switch cannot list both as cases.
        /// </summary>
        TS_NS_ROUND = TS_GAME_STARTED
    }
}
