/*
 * Holds everything shown for one seat at a table: player identity and avatar, level, money and
 * gems, score, spells, saved characters and per-seat messages. The constructor gives every string
 * and collection a non-null starting value, with money and gems set to "0".
 */
using System.Collections.Generic;

using NordaVel.Helpers;

using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.Structs
{
	public class SeatInfoStruct
	{
		//Player
		public int m_index;
		public string m_playerJid;
		public string m_playerName;
		public string m_playerImageUrl;
		public string m_playerVcardHash;
		public string m_level;
		public string m_money;
		public string m_gems;
		public bool m_hasCards;
		public string m_rank;
		public string message;
		public string lastCardId;
		public string m_killMessage;
		public bool OppoLeft;
		// Spells
		public bool m_spellsAvialable;
		public List<int> availableSpells;
		//Characters
		public bool m_cardInfoAvialable;
		public  string m_event;
		public int cameraAngle;
		public int score;
		public int deadCharCount;
		public int m_saveCharSlotAvaialble;
		public List<int> savedCharactersList;
		public string m_spellPriceCSV;
		public string m_saveCharCSV;
		public int winCount;
		public SeatInfoStruct ()
		{
			this.lastCardId = string.Empty;
			this.m_playerJid = string.Empty;
			this.m_playerName = string.Empty;
			this.m_playerVcardHash = string.Empty;
			this.message = string.Empty;
			this.m_level = string.Empty;
			this.m_money = "0";
			this.m_gems = "0";
			this.m_rank = string.Empty;
			this.m_killMessage = string.Empty;
			this.OppoLeft = false;
			this.m_event = string.Empty;
			this.allAvailableCharacterList = new List<playerInfo> ();
			this.cardSequenceList = new Dictionary<int, int> ();
			this.m_spellPriceCSV = string.Empty;
			this.m_saveCharCSV = string.Empty;
			this.availableSpells = new List<int> ();
			this.savedCharactersList = new List<int> ();
			this.winCount = 0;
			this.m_spellsAvialable = false;

		}

		/// <summary>
		/// The setter is private, so callers outside this class can only change the contents of the
		/// one list the constructor creates.
		/// </summary>
		public List<playerInfo> allAvailableCharacterList {
			get;
			private set;
		}

		/// <summary>
		/// Unlike the list above, the whole dictionary can be replaced from outside, including with
		/// null.
		/// </summary>
		public Dictionary<int, int> cardSequenceList {
			get;
			set;
		}
	}
}
