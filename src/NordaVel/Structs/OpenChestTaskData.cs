/*
 * Describes the result of opening a chest: coins, gems and cards gained, the slot it came from,
 * and that slot's new timer. ChestInfoTaskData.OpenChestReceieved reads slotType, slotId and
 * newDurationTime; newCharId starts at -1.
 */
using libjingleCSharp.Source.XMPP;
using NordaVel.Helpers;
using System.Collections.Generic;

namespace NordaVel.Structs
{
	public class OpenChestTaskData
	{
		public Jid tableId;
		public string coingained;
		public string gemsGained;
		public List<CardCharacter> charactor;

		public ESlotType slotType;
		public int slotId;
		public long usergems;
		public long newDurationTime;
		//for new character added 
		public EChestType chestBoxType;
		public int newCharId;

		public OpenChestTaskData ()
		{
			this.charactor = new List<CardCharacter> ();
			this.slotId = 0;
			this.chestBoxType = EChestType.eChestTypeNone;
			this.usergems = 0;
			this.gemsGained = "0";
			this.newCharId = -1;
		}
	}

	/// <summary>
	/// Pairs a card id with a card count, both as text.
	/// </summary>
	public class CardCharacter
	{
		public string cardId;
		public string cardCount;
	}

}
