/*
 * Describes one public table level: blinds, buy-in range and an enable flag.
 */
namespace NordaVel.Structs
{
	public class PublicLevel
	{
		public int mSmallBlind;
		public int mBigBlind;
		public long mMinBuyIn;
		public long mMaxBuyIn;
		public bool enable;

		public PublicLevel ()
		{

		}
	}
}
