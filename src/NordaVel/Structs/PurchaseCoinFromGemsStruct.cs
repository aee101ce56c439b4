/*
 * Carries the result of converting gems to coins: id, error text, gem and coin amounts, and a
 * buy-gems flag.
 */
namespace NordaVel.Structs
{
	public class PurchaseCoinFromGemsStruct
	{
		public string id_;
		public string error;
		public long gemsLong;
		public long coinLong;
		public bool buygems;
		public PurchaseCoinFromGemsStruct ()
		{
			this.id_ = string.Empty;
			this.error = string.Empty;
			this.buygems = false;
		}

	}
}
