/*
 * Describes one tournament level: buy-in, rake, winning amount and a disable flag.
 */
namespace NordaVel.Structs
{
	public class TournamentLevel
	{
		public int mLevel;
		public int mBuyIn;
		public int mRake;
		public int mWinAmt;
		public bool disable;
	
		public TournamentLevel ()
		{

		}
	}
}
