/*
 * CurrentUser adds profile statistics for the signed-in player on top of Friend, and each setter
 * raises PropertyChanged. Its int Level and long Money, Gems and Trophies hide the string
 * properties of the same names in Friend. Code holding a Friend reference still reads the base
 * strings. DeepLinkData holds fixed key strings, and its two static checks test a key for exact,
 * case-sensitive membership among them.
 */
using System;
using NordaVel.Data;
using NordaVel.Utils;
using NordaVel.Helpers;

namespace NordaVel.Data
{
	public class CurrentUser : Friend
	{
		
		int cardUnlocked_;
		int totalGame_;
		int winGame_;
		int winStreak_;
		long totalWinnings_;
		int trailPercentage_;
		int challengeWin_;
		int challengeLoss_;
		string name_;
		long money_;
		long gems_;
		long trophies_;
		int level_;
		int maxLevel_;
		int currentLevel;
		long currentLevelMoney;
		int nextLevel;
		long nextLevelMoney;

		string arenaName;
		string arenaBoot;

		/// <summary>
		/// Starts at 21 and is set to 21 again in the constructor.
		/// </summary>
		int totalAmritAllowed = 21;

		/// <summary>
		/// The base constructor sets FriendName through the virtual override below, so the name is
		/// already in name_ before this body sets it again.
		/// </summary>
		public CurrentUser(libjingleCSharp.Source.engine.Gender gender, string inName, string inId, string inJabberId) :
			base(gender, inName, inId, inJabberId)
		{
			FriendName = inName;
			// Sets the int Level declared here, not the base string Level.
			Level = 1;
			maxLevel_ = 21;
			totalAmritAllowed = 21;
			// Stores a per-user string made from a fixed prefix and the id; this is skipped when
			// the id is null.
			if(inId != null)
			AppSettings.deckCharacter = "deck_characters" + inId;
		}

		public int CardUnlocked
		{
			get{
				return cardUnlocked_;
			}
			internal set{
				cardUnlocked_ = value;
				NotifyPropertyChanged ("CardUnlocked");
			}
		}

		public int TotalAmritAllowed
		{
			get
			{
				return totalAmritAllowed;
			}

			internal set
			{
				totalAmritAllowed = value;
				// Raises "TotalAmrit", not the property's own name, so listeners must watch for
				// that string.
				NotifyPropertyChanged("TotalAmrit");
			}
		}

		public int TotalGame
		{
			get{
				return totalGame_;
			}
			internal set{
				totalGame_ = value;
				NotifyPropertyChanged ("TotalGame");
			}
		}

		public int WinGame
		{
			get{
				return winGame_;
			}
			internal set{
				winGame_ = value;
				NotifyPropertyChanged ("WinGame");
			}
		}

		public int WinStreak
		{
			get{
				return winStreak_;
			}
			internal set{
				winStreak_ = value;
				NotifyPropertyChanged ("WinStreak");
			}
		}

		public long TotalWinnings
		{
			get{
				return totalWinnings_;
			}
			internal set{
				totalWinnings_ = value;
				NotifyPropertyChanged ("TotalWinnings");
			}
		}

		public int TrailPercentage
		{
			get{
				return trailPercentage_;
			}
			internal set{
				trailPercentage_ = value;
				NotifyPropertyChanged ("TrailPercentage");
			}
		}

		public int ChallengeWin
		{
			get{
				return challengeWin_;
			}
			internal set{
				challengeWin_ = value;
				NotifyPropertyChanged ("ChallengeWin");
			}
		}

		public int ChallengeLoss
		{
			get{
				return challengeLoss_;
			}
			internal set{
				challengeLoss_ = value;
				NotifyPropertyChanged ("ChallengeLoss");
			}
		}

		public long Money
		{
			get{
				return money_;
			}
			internal set{
				money_ = value;
				NotifyPropertyChanged ("Money");
			}
		}

		public long Gems
		{
			get{
				return gems_;
			}
			internal set{
				gems_ = value;
				NotifyPropertyChanged ("Gems");
			}
		}

		public long Trophies
		{
			get{
				return trophies_;
			}
			internal set{
				trophies_ = value;
				NotifyPropertyChanged ("Trophies");
			}
		}

		public int Level
		{
			get{
				return level_;
			}
			internal set{
				// Every level change is logged at error level, including the initial set to 1 in
				// the constructor.
				UnityEngine.Debug.LogError ("Level of current user updated : old Level : " + level_ + " new Level : " + value);
				level_ = value;
				NotifyPropertyChanged ("Level");
			}
		}

		public int MaxLevel
		{
			get{
				return maxLevel_;
			}
			internal set{
				maxLevel_ = value;
				NotifyPropertyChanged ("MaxLevel");
			}
		}

		public int CurrentLevel
		{
			get{
				return currentLevel;
			}
			internal set{
				currentLevel = value;
				NotifyPropertyChanged ("CurrentLevel");
			}
		}

		public long CurrentLevelMoney
		{
			get{
				return currentLevelMoney;
			}
			internal set{
				currentLevelMoney = value;
				NotifyPropertyChanged ("CurrentLevelMoney");
			}
		}

		public int NextLevel
		{
			get{
				return nextLevel;
			}
			internal set{
				nextLevel = value;
				NotifyPropertyChanged ("NextLevel");
			}
		}

		public long NextLevelMoney
		{
			get{
				return nextLevelMoney;
			}
			internal set{
				nextLevelMoney = value;
				NotifyPropertyChanged ("NextLevelMoney");
			}
		}

		public string ArenaName{
			get{
				if (!String.IsNullOrEmpty (arenaName))
					return arenaName;
				// Unset or empty arena name reads as "1".
				return "1";
			}set{
				arenaName = value;
				NotifyPropertyChanged ("ArenaName");
			}
		}

		public string ArenaBoot{
			get{
				if (!String.IsNullOrEmpty (arenaBoot))
					return arenaBoot;
				// Unset or empty boot value reads as "1", the same fallback as ArenaName.
				return "1";
			}set{
				arenaBoot = value;
				NotifyPropertyChanged ("ArenaBoot");
			}
		}

		public override string FriendName
		{
			get{
				// A name set on this class takes priority; otherwise the base value is returned.
				if (!String.IsNullOrEmpty (name_))
					return name_;
				return base.FriendName;
			}

			set{
				// Unlike the base setter, this always stores, logs and notifies, even when the
				// value has not changed.
				name_ = value;
				UnityEngine.Debug.LogError ("Inside Current User : Updating Name : " + name_);
				NotifyPropertyChanged ("FriendName");
			}
		}
	}

	internal sealed class DeepLinkData
	{

		internal  const string OPEN_SKU_KEY 				= "open_sku";
		internal const string OPEN_OFFER_KEY 				= "open_offer_wall";
		internal const string OPEN_WVIEW_IN_KEY 			= "open_webview_inside";
		internal const string GOOGLE_LOGIN 			= "google_login";
		internal const string FB_LOGIN			= "fb_login";
		internal const string OPEN_WVIEW_OUT_KEY 			= "open_webview_outside";
		internal const string OPEN_SHOP 					= "open_shop";
		internal const string OPEN_SHOP_CARDS 				= "cards";
		internal const string OPEN_SHOP_CHESTS 				= "chests";
		internal const string OPEN_SHOP_GEMS 				= "gems";
		internal const string OPEN_CARD_DECK_KEY			= "open_card_deck";
		internal const string OPEN_MAIN_MENU_KEY			= "open_main_panel";
		internal const string OPEN_LEADERBOARD 				= "open_leaderboard";
		internal const string OPEN_ACHIEVEMENT 				= "open_achievement";
		internal const string INVITE_FRIENDS_KEY			= "open_invite";
		internal const string JOIN_GAME 					= "join_game";
		internal const string JOIN_FB_GAME 					= "join_fb_game";
		internal const string PLAY_GAME 					= "play_game";
		internal const string OPEN_GAME_MESSAGE				= "open_game_messages";
		internal const string OPEN_OFFER_PANEL				= "open_offer_panel";
		internal const string OPEN_CHARACTER_PANEL			= "open_character_panel";
		internal const string OPEN_BATTLE_REPORT			= "open_battle_report";
		internal const string JOIN_TOURNAMENT				= "join_tournament";

		internal const string CHARACTER_ID					= "id";

		/// <summary>
		/// Tokens wrapped in dollar signs; neither validator below accepts them.
		/// </summary>
		internal const string APP_NAME					= "$appName$";
		internal const string DEVICE_ID					= "$DEVID$";
		internal const string USER_ID					= "$FBID$";
		internal const string TOKEN						= "$FBTOKEN$";
		internal const string OPERATOR					= "$operator$";
		internal const string APP_VERSION				= "$appVersion$";
		internal const string OS_VERSION				= "$osVersion$";
		internal const string DEVICE_OEM				= "$deviceOem$";
		internal const string NETWORK_TYPE				= "$networkType$";
		internal const string ADVERTISING_ID			= "$advertisingId$";
		internal const string DEVICE_ID_2				= "$deviceId2$";
		internal const string DEVICE_MODEL				= "$deviceModel$";
		internal const string LATITUDE					= "$latitude$";
		internal const string LONGITUDE					= "$longitude$";
		internal const string SOURCE					= "$source$";

		public DeepLinkData ()
		{
		}


		/// <summary>
		/// keyValue must not be null. The comparison is ordinal and case-sensitive, so "Open_Shop"
		/// is rejected.
		/// </summary>
		public static bool ISUrlKeyValid(string keyValue)
		{
			return keyValue.Equals (OPEN_SKU_KEY) ||
			keyValue.Equals (OPEN_OFFER_KEY) ||
			keyValue.Equals (OPEN_WVIEW_IN_KEY) ||
			keyValue.Equals (OPEN_WVIEW_OUT_KEY) || 
			keyValue.Equals (GOOGLE_LOGIN) || 
			keyValue.Equals (FB_LOGIN) || 
			keyValue.Equals (OPEN_SHOP) ||
			keyValue.Equals (OPEN_SHOP_CARDS) || 
			keyValue.Equals (OPEN_SHOP_CHESTS) || 
			keyValue.Equals (OPEN_SHOP_GEMS) || 
			keyValue.Equals (OPEN_CARD_DECK_KEY) || 
			keyValue.Equals (OPEN_MAIN_MENU_KEY) || 
			keyValue.Equals (OPEN_LEADERBOARD) || 
			keyValue.Equals (OPEN_ACHIEVEMENT) || 
			keyValue.Equals (INVITE_FRIENDS_KEY) || 
			keyValue.Equals (JOIN_GAME) || 
			keyValue.Equals (JOIN_FB_GAME) || 
			keyValue.Equals (PLAY_GAME)
				|| keyValue.Equals(OPEN_GAME_MESSAGE) || keyValue.Equals(OPEN_OFFER_PANEL) || keyValue.Equals(OPEN_CHARACTER_PANEL) || keyValue.Equals(OPEN_BATTLE_REPORT) || keyValue.Equals(JOIN_TOURNAMENT);
		}

		public static bool ISKeyValid(string keyValue){
			// Only "id" is accepted.
			return keyValue.Equals (CHARACTER_ID);
		}
	}
}
