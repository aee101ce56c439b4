/*
 * Carries the chest id and slot id of a consumed chest product, with a gems amount.
 */
namespace NordaVel.Structs
{
	public class ConsumeChestProductStruct
	{
		public string chestId;
		public string slotId;
		public long gemsLong;
		public ConsumeChestProductStruct ()
		{
			this.chestId = string.Empty;
			this.slotId = string.Empty;
		}

	}
}
