/*
 * One tournament prize tier; TournamentStruct.parsePrizeData fills every field except prizeName,
 * which stays empty.
 */
using NordaVel.Helpers;

namespace NordaVel.Structs
{
	public class PrizeStruct
	{
		public string prizeName;
		public EChestType chestType;
		public int winRequired;
		public long gemsCount;
		public int cardCount;
		public int rareCount;
		public int epicCount;
		public PrizeStruct ()
		{
			this.prizeName = string.Empty;
		}
	}
}
