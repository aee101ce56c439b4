/*
 * Carries one offer from the server: table, gem price as text, product id, consumed flag, card
 * characters, and a chest payload that starts null.
 */
using libjingleCSharp.Source.XMPP;
using System.Collections.Generic;

namespace NordaVel.Structs
{
	/// <summary>
	/// contains offer data , castable type
	/// </summary>
	public class OfferReceivedData
	{
		public Jid tableId;
		public string gems;
		public bool isConsumed;
		public List<CardCharacter> charList;
		public OpenChestTaskData chestData;
		public string productId;

		public OfferReceivedData ()
		{
			this.productId = string.Empty;
			this.gems = "0";
			this.chestData = null;

			this.charList = new List<CardCharacter> ();
		}
	}
}
