/*
 * Carries one character's upgrade view: level, XP, combat stats with per-upgrade increments, spell
 * values, card indexes and lock state. The constructor sets defaults so name, type, info text and
 * the card list are never null on a fresh instance.
 */
using System;
using System.Collections.Generic;

namespace NordaVel.Structs
{
	public class UpgradeCardInfoStruct
	{
		public int m_charID;
		public long m_gems;
		public int m_level;
		public string m_name;
		public string m_type;
		public int m_currentXP;
		public int m_targetXP;
		public int m_health;
		public int m_attack;
		public int spell_factor; // for magnet
		public string factorName;


		public int m_speed;
		public int m_incHealth;
		public int m_incattack;
		public int m_incSpeed;
		public int spell_incFactor;  // for magnet
		public int spell_duration;   //for magnet
		public int spell_Range;      // for both
		
		public string m_upgradevalue;
		public string m_infoText;
		public List<int> m_cardIndex;
		/// <summary>
		/// Not set by the constructor, so it starts at eLockStateNone, the enum's first member.
		/// </summary>
		public ELockState m_lockState;

		#region Enum
		public enum ELockState
		{
			eLockStateNone,
			eLockStateLocked,
			eLockStateUnLocked,
			eLockStateComingSoon
		}
		#endregion Enum

		public UpgradeCardInfoStruct ()
		{
			this.m_gems = 0;
			this.m_charID = 0;
			this.m_level = 0;
			this.m_name = "default";
			this.m_type = "default";
			this.m_currentXP = 0;
			this.m_targetXP = 0;
			this.m_health = 0;
			this.m_attack = 0;
			this.m_speed = 0;
			this.m_infoText = "Awesomeness";
			this.m_cardIndex = new List<int> ();
		}

	
	}	
}
