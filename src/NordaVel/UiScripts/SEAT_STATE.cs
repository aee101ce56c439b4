/*
 * Lists the four seat states, counting up from STATE_SIT_HERE at zero.
 */
namespace NordaVel.UiScripts
{
	public enum SEAT_STATE
	{
		STATE_SIT_HERE = 0,
		STATE_INVITE_FRIEND,
		STATE_PLAYER_SEATED,
		STATE_TOURNAY
	}
}
