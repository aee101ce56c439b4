/*
 * Carries the result of consuming a character product: id, all-cards flag, gems and current XP.
 */
namespace NordaVel.Structs
{
	public class ConsumeCharacterProductStruct
	{
		public string id_;
		public bool isAllCards;
		public long gemsLong;
		public int current_Xp;
		public ConsumeCharacterProductStruct ()
		{
			this.id_ = string.Empty;
			this.isAllCards = false;
		}
	}
}
