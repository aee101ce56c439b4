/*
 * Holds one character or spell card's stats, upgrade increments, card combination, lock state and
 * the asset names for its prefab and face sprite. Two setters parse server text into card indexes
 * and element type; the other members are plain fields filled elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NordaVel.Helpers;
using UnityEngine;

namespace NordaVel.Structs
{
	public class NordaVelCharacterDetailsStruct
	{
		public int m_charID;
		public int m_level;
		public string m_name;
		public string m_ImgId;
		public int m_amrit;
		public bool isdefault;
		public string m_type;
		public int m_currentXP;
		public int m_targetXP;
		public int m_health;
		public int m_attack;
		public int m_speed;
		public int m_incHealth;
		public int m_incattack;
		public int m_incSpeed;
		public string m_upgradevalue;
		public HandType  m_combName;
		public string m_infoText;
		public List<int> m_cardIndex;
		public string m_DisplayHandRank;
		public ELockState m_lockState;
		public enum ELockState
		{
			none,
			locked,
			unlocked,
			comingsoon
		}

		public int unlockArena;
	
		public ElementType elementType;
		public int spellFactor;
		public int spellIncFactor;
		public int spellDuration;
		public int spellRange;
		public string factorName;
		public string prefabBudleName;
		public string prefabName;
		public string faceBudleName;
		public string faceSpriteName;
		public ECombinationType m_combType;
		public enum ECombinationType
		{
			eCombTypeGeneral,
			eCombTypeSpecific
		};
		public GameObject m_prefab;
		public Sprite m_faceSprite;
		public bool isPrefabPresentInResource;

		public NordaVelCharacterDetailsStruct ()
		{
			this.m_charID = 0;
			this.m_level = 0;
			this.m_name = "default";
			this.unlockArena = 1;
			this.m_type = "default";
			this.m_currentXP = 0;
			this.m_targetXP = 0;
			this.m_health = 0;
			this.m_attack = 0;
			this.m_speed = 0;
			this.m_infoText = "Awesomeness";
			this.m_cardIndex = new List<int> ();
			this.m_DisplayHandRank = String.Empty;
			this.m_prefab = null;
			// Reads MainApplication.mApp during construction, so that instance must exist before
			// any of these objects is created.
			this.m_faceSprite = MainApplication.mApp.defaultImageSprite;
			this.prefabBudleName = String.Empty;
			this.prefabName = String.Empty;
			this.faceBudleName = String.Empty;
			this.faceSpriteName = String.Empty;
		}

		public void setCharUnlocked ()
		{
			m_lockState = ELockState.unlocked;
		}

		public override string ToString ()
		{
			// Prints only the id, level, name, type, the two XP values, health and attack; speed,
			// lock state and the rest are left out.
			return string.Format ("[NordaVelCharacterDetailsStruct ID{0} , Level{1}, Name{2}, Type{3}, CurrentXP{4},TargetXP{5}, Health{6}, Attack{7}]", this.m_charID, this.m_level, this.m_name, this.m_type, this.m_currentXP, this.m_targetXP, this.m_health, this.m_attack);  
		}

		public void SetCombinationList (string combinationString)
		{
			try {
				// Only the first ';' group is used, so "1,2,3;4,5" gives [1,2,3]. A non-numeric
				// entry, an empty string or null input throws inside the try and the error is
				// logged. m_cardIndex then keeps its previous list, because it is assigned only
				// after the whole parse succeeds.
				string[] cardsetString = combinationString.Split (';');
				if (cardsetString != null && cardsetString.Length > 0) {
					this.m_cardIndex = cardsetString [0].Split (',').Select (int.Parse).ToList ();
				}
			} catch (Exception ex) {
				Debug.LogError ("exception caught " + ex);
			}
		}

		public void setElementType (string elementStr_)
		{
			// The comparison ignores case under the current culture; any value other than spell or
			// character leaves elementType unchanged.
			if (elementStr_.Equals ("spell", StringComparison.CurrentCultureIgnoreCase)) {
				elementType = ElementType.SPELL; 
			} else if (elementStr_.Equals ("character", StringComparison.CurrentCultureIgnoreCase)) {
				elementType = ElementType.CHARACTER; 
			}
		}
	}
}
