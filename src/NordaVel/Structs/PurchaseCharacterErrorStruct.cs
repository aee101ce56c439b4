/*
 * Carries a character purchase error message with flags for buying gems or refreshing the shop.
 */
namespace NordaVel.Structs
{
	public class PurchaseCharacterErrorStruct
	{
		public string errorMsg;
		public bool isBuyGems;
		public bool isRefereshShop;
		public PurchaseCharacterErrorStruct ()
		{
			this.errorMsg = string.Empty;
		}

	}
}
