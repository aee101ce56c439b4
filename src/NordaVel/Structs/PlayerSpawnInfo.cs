/*
 * Carries one spawn event for a character, spell or building: who spawned it, timing, card
 * selection, target, and its current movement and health state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NordaVel.Structs
{
	public class PlayerSpawnInfo
	{
		public string playerId;
		//Timing
		public int spawnTime;
		public int dtCount;
		//Spell Character Card
		public SpellType spellType;
		public ElementType elementType;
		//Building
		public int buildingId;
		//Card
		public string cardId;
		public List<int> cardIndex;
		//Spell Character
		public int elementId;
		public string opponentId;
		//Character State
		public string state;
		public int health;
		public int distanceCovered;
		public float distanceCoveredByStartOfCurrentState;
		public int timeByStartOfCurrentState;
		//Selected Saved Character
		public List<int> cardSelected;
		public  bool  isSavedCharacterSpawned;
		public bool isAddedFromServer;
		public int spellDuration;
		public int spellFactor;

		public int serverSimulatedDTCount;

		public string combinaitonName;

		public PlayerSpawnInfo ()
		{
			// Starts empty, so readers never meet a null list before SetCardIndexList runs.
			this.cardIndex = new List<int> ();
			combinaitonName = string.Empty;
		}

		public void SetCardIndexList (string cardIndexString)
		{
			try {
				// Same rule as NordaVelCharacterDetailsStruct.SetCombinationList: only the first
				// ';' group is parsed. If an entry is bad, the error is logged and cardIndex keeps
				// its old list.
				string[] cardsetString = cardIndexString.Split (';');
				if (cardsetString != null && cardsetString.Length > 0) {
					this.cardIndex = cardsetString [0].Split (',').Select (int.Parse).ToList ();
				}
			} catch (Exception ex) {
				UnityEngine.Debug.LogError ("exception caught " + ex);
			}
		}
	}
}
