/*
 * Game lifecycle states, from table creation through running, result, rematch and destroy, plus
 * tutorial; values start at 0.
 */
namespace NordaVel.Game {
    public enum NordaVelState
    {
        GAMESTATE_TABLECREATED,
        GAMESTATE_GAME_SEND_START_PING,
        GAMESTATE_GAME_RUNNING,
        GAMESTATE_GAME_RESULT,
        GAMESTATE_GAME_REMATCH,
        GAMESTATE_GAME_DESTROY,
        GAMESTATE_TUTORIAL
    }
}
