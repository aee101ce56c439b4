/*
 * Holds one player's state at a table: chips, gems, level, play state, dealer and leader flags,
 * per-lane scores, card sequence, character lists, and spell and save-slot price tiers. Data
 * arrives through setters, several of which parse comma-separated strings or append into lists
 * that the constructor creates empty. Price lookups use 1-based indices that only move forward
 * through the Increase methods, and they fall back to 0 once an index passes the end of its list.
 * copy builds a new player around the same contact and copies scalars and list contents, but it
 * shares SpellPriceList by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordaVel.Data;
using NordaVel.Structs;
using UnityEngine;

namespace NordaVel.Game
{
	public class NordaVelPlayer
	{
		/// <summary>
		/// Every collection starts as an empty instance so the append-style setters can run at
		/// once. ScoreLaneWise gets one slot per lane from GameConst.lane_count.
		/// </summary>
		public NordaVelPlayer (Friend inContact)
		{
			playerMessageAtStartInfo = String.Empty;
			totalChips = 0;
			totalGems = 0;
			playerLevel = string.Empty;
			ScoreLaneWise = new int[GameConst.lane_count];
			lastCardId = 0;
			dealer = false;
			playerState = PlayerState.NOT_PLAYING;
			IsLeader = false;
			hasSeenCards = false;
			contact = inContact;
			lastBet = 0;
			giftIndex = -1;
			privateChatVector = new List<GameMessageStruct> ();
			CardSequenceList = new Dictionary<int,int> ();
			allAvailableCharacterList = new List<playerInfo> ();
			DeadCharacterId = new List<string> ();
			SpellPriceList = new List<int> ();
			SaveCharPriceList = new List<int> ();
			// Both price indices are 1-based because the price getters read element index minus
			// one, so the starting value of 1 selects the first price.
			SpellPriceListIndex = 1;
			SaveCharSlotPriceListIndex = 1;
			deadCharCount = 0;
			spellAvailable = new List<int> ();
			savedCharacterList = new List<int> ();
			allPlayerSpawnedSinceTableInfoReceivedList = new List<PlayerSpawnInfo> ();
		}

	
        #region public properties
		/// <summary>
		/// Only setDealer changes this from outside the constructor and copy.
		/// </summary>
		public bool dealer{ get; private set; }

		public bool IsLeader{ get; set; }

		public List<playerInfo> allAvailableCharacterList{ get; private set; }

		public List<playerInfo> allAddedCharacterList{ get; private set; }

		public  Dictionary<Int32,int> CardSequenceList{ get; private set; }

		public  List<int> SpellPriceList{ get; private set; }

		public  List<int> SaveCharPriceList{ get; private set; }

		/// <summary>
		/// Entries are appended by addPlayerSpawned, and copy replays them through that same
		/// method.
		/// </summary>
		public  List<PlayerSpawnInfo> allPlayerSpawnedSinceTableInfoReceivedList{ get; private set; }

		public string playerMessageAtStartInfo{ get; private set; }


		#endregion

        #region private members

		public Friend contact;
		public long totalChips;
		public long totalGems;
		public string playerLevel;
		public PlayerState playerState;
		private int giftIndex;
		public List<GameMessageStruct> privateChatVector;
		public bool isBlocked;
		/// <summary>
		/// The length is fixed by the constructor, and copy fills the new player's array index by
		/// index on the assumption that both arrays have that same length.
		/// </summary>
		public int[] ScoreLaneWise;
		private int score;
		private int lastBet;
		/// <summary>
		/// This is the 1-based position into SpellPriceList, and only IncreaseSpellPriceListIndex
		/// moves it.
		/// </summary>
		private int SpellPriceListIndex;
		private int deadCharCount;
		private int SaveCharSlotPriceListIndex;
		private int saveCharSlotAvialable;
		/// <summary>
		/// Set only by parsing a string in setPlayerLastCharId.
		/// </summary>
		private int lastCardId;
		private bool isSpellAvialable;
		private bool isCardInfoAvialable;
		private bool hasSeenCards;
		public int m_index;
		public int FinalScore;
		public List<string> DeadCharacterId;
		public List<int> spellAvailable;
		public List<int> savedCharacterList;
		#endregion

		public enum PlayerState
		{
			NOT_PLAYING,
			PLAYING}

		;

		/// <summary>
		/// Returns a separate player whose lists are newly filled, so adding to or removing from
		/// most of the copy's collections does not touch this one. The contact reference and the
		/// items inside the lists are the same objects in both players.
		/// </summary>
		public NordaVelPlayer copy ()
		{
		// The constructor gives the new player fresh empty collections, which the loops below then
		// fill.
		NordaVelPlayer  newPlayer = new NordaVelPlayer(contact);
			
			newPlayer.totalChips = totalChips;
			newPlayer.totalGems = totalGems;
			newPlayer.playerLevel=playerLevel;
			newPlayer.dealer = dealer;
			newPlayer.playerState = playerState;
			newPlayer.IsLeader = IsLeader;
			newPlayer.hasSeenCards = hasSeenCards;
			newPlayer.lastBet = lastBet;
			newPlayer.giftIndex = giftIndex;
			newPlayer.m_index = m_index;
			newPlayer.score = score;
			newPlayer.saveCharSlotAvialable = saveCharSlotAvialable;
			newPlayer.isSpellAvialable = isSpellAvialable;
			newPlayer.isCardInfoAvialable = isCardInfoAvialable;
			newPlayer.deadCharCount = deadCharCount;
			newPlayer.lastCardId = lastCardId;
			// This assignment shares the same list object, so prices added later to either player
			// appear in both. SaveCharPriceList is copied item by item further down.
			newPlayer.SpellPriceList = SpellPriceList;
			newPlayer.SpellPriceListIndex = SpellPriceListIndex;
			newPlayer.playerMessageAtStartInfo = playerMessageAtStartInfo;
			newPlayer.SaveCharSlotPriceListIndex = SaveCharSlotPriceListIndex;
			for (int i = 0; i < this.ScoreLaneWise.Length; i++)
			{
				newPlayer.ScoreLaneWise [i] = ScoreLaneWise [i];
			}
		foreach (playerInfo item in allAvailableCharacterList) {
				newPlayer.allAvailableCharacterList.Add (item);
			}
		foreach (string item in DeadCharacterId) {
				newPlayer.DeadCharacterId.Add (item);
			}
		// The source dictionary's keys are unique and the new dictionary starts empty, so Add
		// cannot hit a duplicate key here.
		foreach (KeyValuePair<Int32,Int32> item in CardSequenceList) {
				newPlayer.CardSequenceList.Add (item.Key, item.Value);
			}
		foreach (int item in spellAvailable) {
				newPlayer.spellAvailable.Add (item);
			}
		
		

			
		foreach (PlayerSpawnInfo item in allPlayerSpawnedSinceTableInfoReceivedList) {
				newPlayer.addPlayerSpawned(item);
			}
		foreach (int item in savedCharacterList) {
				newPlayer.savedCharacterList.Add (item);
			}
		foreach (int item in SaveCharPriceList) {
				newPlayer.SaveCharPriceList.Add (item);
			}
			
			return newPlayer;
		}

		public void addPlayerSpawned (PlayerSpawnInfo info_)
		{
			allPlayerSpawnedSinceTableInfoReceivedList.Add (info_);
		}

		public void setDeadCharCount (int deadCharCount_)
		{
			this.deadCharCount = deadCharCount_;
		}

		public int getDeadCharCount ()
		{
			return deadCharCount;
		}

		/// <summary>
		/// Appends without clearing, so calling this twice with the same ids stores each id twice.
		/// </summary>
		public void setSavedCharacters (List<int> savedCharList_)
		{
		foreach (int characterId in savedCharList_) {
				savedCharacterList.Add (characterId);
			}
		}

		/// <summary>
		/// List.Remove drops only the first matching id, so a duplicated id needs one call per
		/// copy.
		/// </summary>
		public void removeFromSavedCharList (int cardIndex_)
		{

			if (savedCharacterList.Contains (cardIndex_)) {
				savedCharacterList.Remove (cardIndex_);
			}
		}

		public void setCharacterToSaveList (int elementIdToSave_)
		{
			savedCharacterList.Add (elementIdToSave_);
		}

		/// <summary>
		/// Appends to the existing list and does not replace it.
		/// </summary>
		public void setSpellAvailable (List<int> spellAvialable_)
		{
		foreach (int item in spellAvialable_) {
				spellAvailable.Add (item);
			}
		}

		public void setSpellAvialableInGame (bool value_)
		{
			isSpellAvialable = value_;
		}

		public void setCardInfoAvialable (bool value_)
		{
			isCardInfoAvialable = value_;
		}

		public void setPlayerMessage (string msg_)
		{
			playerMessageAtStartInfo = msg_;
		}

		/// <summary>
		/// Null or empty input leaves lastCardId unchanged. Any other string that fails to parse
		/// sets it to 0, because TryParse writes 0 on failure: "42" gives 42, while "x" gives 0.
		/// </summary>
		public void setPlayerLastCharId (string id_)
		{
			if (!string.IsNullOrEmpty (id_)) {
				int.TryParse (id_, out lastCardId);
			}
		}

		public int getPlayerLastCardId ()
		{
			return lastCardId;
		}

		public bool IsSpellAvailable ()
		{
			return isSpellAvialable;
		}

		public bool IsCardInfoAvialable ()
		{
			return isCardInfoAvialable;
		}

		public void setSaveCharSlotAvailable (int value_)
		{
			saveCharSlotAvialable = value_;
		}

		public int getSaveCharSlotAvailable ()
		{
			return saveCharSlotAvialable;
		}

		/// <summary>
		/// Builds a new list from the argument, so later changes to the caller's list do not reach
		/// this player.
		/// </summary>
		public void setCharacterAvailable (List<playerInfo> availableCharacter_)
		{
			allAvailableCharacterList = new List<playerInfo> ();
		foreach (playerInfo character in availableCharacter_) {
				allAvailableCharacterList.Add (character);
			}
		}

		/// <summary>
		/// Replaces the dictionary and inserts the entries in ascending order of value. For input
		/// {7:3, 5:1}, the key 5 is added before 7. Reading contact.FriendId requires contact to be
		/// non-null.
		/// </summary>
		public void setCardSequence (Dictionary<Int32,int> cardSeqList)
		{
			string temp = contact.FriendId + " card id is @";
			CardSequenceList = new Dictionary<int,int> ();

				
			foreach (var item in cardSeqList.OrderBy (i => i.Value)) {
				temp += item.Value.ToString () + ",";

				CardSequenceList.Add (item.Key, item.Value);
			}
		}

		/// <summary>
		/// Splits on commas and skips any piece that does not parse as an int, so "10,x,30" appends
		/// 10 and 30. Values are added after any prices already stored.
		/// </summary>
		public void setSaveCharacterPrice (string saveCharacterPrice_)
		{
			if (string.IsNullOrEmpty (saveCharacterPrice_)) {
				return;
			}

			string[] saveCharAmount = saveCharacterPrice_.Split (new char[]{ ',' });
		foreach (string amount in saveCharAmount) {
				int amountVal;
				if (int.TryParse (amount, out amountVal)) {
					SaveCharPriceList.Add (amountVal);
				}
			}
		}

		/// <summary>
		/// Parses the same way as setSaveCharacterPrice and appends to SpellPriceList.
		/// </summary>
		public void setSpellPriceList (string spellPriceCSV)
		{
			if (string.IsNullOrEmpty (spellPriceCSV)) {
				return;
			}
			string[] spellAmtArray = spellPriceCSV.Split (new char[]{ ',' });
		foreach (string item in spellAmtArray) {
				int amountVal;
				if (int.TryParse (item, out amountVal)) {
					SpellPriceList.Add (amountVal);
				}
			}
		}

		/// <summary>
		/// With prices [10,20], index 1 returns 10 and index 2 returns 20. Index 3 fails the Count
		/// check because 2 is less than 3, so the method returns 0.
		/// </summary>
		public int GetCurrentSpellPrice ()
		{

			int currentPrice = 0;
			if (SpellPriceList.Count >= SpellPriceListIndex) {
				currentPrice = SpellPriceList [SpellPriceListIndex - 1];
			}
			return currentPrice;
		}

		/// <summary>
		/// Uses the same 1-based lookup over SaveCharPriceList and returns 0 past the end.
		/// </summary>
		public int GetCurrentSaveSlotPrice ()
		{

			int currentPrice = 0;
			if (SaveCharPriceList.Count >= SaveCharSlotPriceListIndex) {
				currentPrice = SaveCharPriceList [SaveCharSlotPriceListIndex - 1];
			}
			return currentPrice;
		}


		/// <summary>
		/// The index has no upper bound. Once it passes the list length, GetCurrentSaveSlotPrice
		/// returns 0.
		/// </summary>
		public void IncreaseSaveCharSlotPriceListIndex ()
		{
			SaveCharSlotPriceListIndex++;
		}

		public void IncreaseSpellPriceListIndex ()
		{
			SpellPriceListIndex++;
		}

		public void setPlayerLevel (String level)
		{
			this.playerLevel = level;
		}

		/// <summary>
		/// A null or empty level is replaced by "1", and that value is stored in the field as well
		/// as returned.
		/// </summary>
		public String getPlayerLevel ()
		{
			if (this.playerLevel == null || this.playerLevel.Length < 1) {
				this.playerLevel = "1";
			}
			return this.playerLevel;
		}

		public void setPlayerScore (int score_)
		{
			this.score = score_;
		}

		public int getPlayerScore ()
		{
			return this.score;
		}

		public void setTotalChips (long chips)
		{
			this.totalChips = chips;
		}

		public long getTotalChips ()
		{
			return this.totalChips;
		}

		public void setTotalGems (long gems)
		{
			this.totalGems = gems;
		}

		public long getTotalGems ()
		{
			return this.totalGems;
		}

		public void setPlaying ()
		{
			this.playerState = PlayerState.PLAYING;

		}

	

		public bool isPlaying ()
		{
			return this.playerState == PlayerState.PLAYING;
		}

		public void setNotPlaying ()
		{
			this.playerState = PlayerState.NOT_PLAYING;
		}

		public bool isNotPlaying ()
		{
			return this.playerState == PlayerState.NOT_PLAYING;
		}

		public void setCardsSeen (bool boolean)
		{
			this.hasSeenCards = boolean;
		}

		public bool getSeenCards ()
		{
			return this.hasSeenCards;
		}

		public int getLastBet ()
		{
			return lastBet;
		}

		public void setLastBet (int bet)
		{
			lastBet = bet;
		}

		public void setDealer (bool dealer)
		{
			this.dealer = dealer;
		}

		public void setGiftIndex (int index)
		{
			this.giftIndex = index;
		}

		public int getGiftIndex ()
		{
			return giftIndex;
		}

		/// <summary>
		/// Asks the main app for the texture matching giftIndex, which is -1 until setGiftIndex is
		/// called.
		/// </summary>
		public Texture getGiftBitmap ()
		{
		
			return NetworkInterface.MainApp.m_mainApp.getGiftBitmap (giftIndex);
		}


		public NordaVelPlayer removeAllCardsFromHandSprite ()
		{
			return null;
		}


		public PlayerState getPlayerState ()
		{
			return this.playerState;
		}

		public void setPlayerState (PlayerState inPlayerState)
		{
			this.playerState = inPlayerState;
		}

		/// <summary>
		/// Ids that are not keys in CardSequenceList are ignored.
		/// </summary>
		public void RemoveUsedCardsFromSequenceList (List<Int32> cardDataToRemoved)
		{
		foreach (Int32 cardId in cardDataToRemoved) {
				if (CardSequenceList.ContainsKey (cardId)) {
					CardSequenceList.Remove (cardId);
				}
			}
		}

		public void HandlePlayerSpawnError ()
		{
		
		}
	}
}
