/*
 * Wraps Unity PlayerPrefs as one shared settings object: typed properties map to fixed keys
 * through four private helpers, and strings and bools each have their own rule for unset keys. No
 * value is cached in the object, so each read goes to PlayerPrefs and each write is saved at once.
 * Buddy hashes and phrase counts build their key from a prefix plus the caller's id, and three
 * clear methods blank groups of login keys.
 */
using UnityEngine;

namespace NordaVel.Helpers
{
	/// <summary>
	/// The player's stored settings and credentials. Every property reads PlayerPrefs on get and
	/// writes it on set, so values survive a restart; an unset key reads as its default.
	/// </summary>
	public class AppSettings
	{
		/// <summary>
		/// Single shared instance behind a private constructor; the object has no fields of its
		/// own, so every access reads the same stored keys.
		/// </summary>
		public static readonly AppSettings Instance = new AppSettings ();

		/// <summary>
		/// PlayerPrefs key of DeckCharacters; CurrentUser makes it per player ("deck_characters" + id).
		/// </summary>
		public static string deckCharacter = "deck_characters";

		AppSettings ()
		{
		}

		/// <summary>
		/// Unset keys read as an empty string, never null.
		/// </summary>
		static string Get (string key) { return PlayerPrefs.GetString (key, string.Empty); }
		/// <summary>
		/// A null value is stored as an empty string, so it reads back the same as an unset key;
		/// Save runs on every call, so each property assignment writes to storage.
		/// </summary>
		static void Set (string key, string value) { PlayerPrefs.SetString (key, value ?? string.Empty); PlayerPrefs.Save (); }
		/// <summary>
		/// Bools are stored as int 1 or 0; an unset key falls back to the given default, and any
		/// stored int other than 1 reads as false.
		/// </summary>
		static bool GetBool (string key, bool defaultValue) { return PlayerPrefs.GetInt (key, defaultValue ? 1 : 0) == 1; }
		static void SetBool (string key, bool value) { SetInt (key, value ? 1 : 0); }
		static void SetInt (string key, int value) { PlayerPrefs.SetInt (key, value); PlayerPrefs.Save (); }

		// Credentials
		public string GuestId { get { return Get ("GuestId"); } set { Set ("GuestId", value); } }
		public string GuestName { get { return Get ("GuestName"); } set { Set ("GuestName", value); } }
		public string GuestImagePath { get { return Get ("GuestImagePath"); } set { Set ("GuestImagePath", value); } }
		public string GoogleAccountId { get { return Get ("GoogleAccountId"); } set { Set ("GoogleAccountId", value); } }
		public string GoogleAccessToken { get { return Get ("GoogleAccessToken"); } set { Set ("GoogleAccessToken", value); } }
		public string FacebookAccountId { get { return Get ("FacebookAccountId"); } set { Set ("FacebookAccountId", value); } }
		public string FacebookAccessToken { get { return Get ("FacebookAccessToken"); } set { Set ("FacebookAccessToken", value); } }
		public string FacebookThirdPartyId { get { return Get ("FacebookThirdPartyId"); } set { Set ("FacebookThirdPartyId", value); } }
		public string GameCenterPlayerID { get { return Get ("GameCenterPlayerID"); } set { Set ("GameCenterPlayerID", value); } }
		public string Signature { get { return Get ("Signature"); } set { Set ("Signature", value); } }
		public string Salt { get { return Get ("Salt"); } set { Set ("Salt", value); } }
		public string TimeStamp { get { return Get ("TimeStamp"); } set { Set ("TimeStamp", value); } }
		public string PublicUrl { get { return Get ("PublicUrl"); } set { Set ("PublicUrl", value); } }
		public string PushToken { get { return Get ("PushToken"); } set { Set ("PushToken", value); } }
		public string FirstLoggedInTime { get { return Get ("FirstLoggedInTime"); } set { Set ("FirstLoggedInTime", value); } }

		// Sound, notification and chat settings: all on by default.
		public bool PushNotificationOn { get { return GetBool ("PushNotificationOn", true); } set { SetBool ("PushNotificationOn", value); } }
		public bool IsGameSoundEnabled { get { return GetBool ("IsGameSoundEnabled", true); } set { SetBool ("IsGameSoundEnabled", value); } }
		public bool IsGameEffectSoundsEnabled { get { return GetBool ("IsGameEffectSoundsEnabled", true); } set { SetBool ("IsGameEffectSoundsEnabled", value); } }
		public bool IsTimeOverSoundEnabled { get { return GetBool ("IsTimeOverSoundEnabled", true); } set { SetBool ("IsTimeOverSoundEnabled", value); } }
		public bool IsPlayerTurnSoundSoundEnabled { get { return GetBool ("IsPlayerTurnSoundSoundEnabled", true); } set { SetBool ("IsPlayerTurnSoundSoundEnabled", value); } }
		public bool IsPlayerTurnVibrateEnabled { get { return GetBool ("IsPlayerTurnVibrateEnabled", true); } set { SetBool ("IsPlayerTurnVibrateEnabled", value); } }
		public bool IsPlayerNotificationActivityEnabled { get { return GetBool ("IsPlayerNotificationActivityEnabled", true); } set { SetBool ("IsPlayerNotificationActivityEnabled", value); } }
		public bool IsFriendsNotificationActivityEnabled { get { return GetBool ("IsFriendsNotificationActivityEnabled", true); } set { SetBool ("IsFriendsNotificationActivityEnabled", value); } }
		public bool isChatON { get { return GetBool ("isChatON", true); } set { SetBool ("isChatON", value); } }
		public bool isRateUsShown { get { return GetBool ("isRateUsShown", false); } set { SetBool ("isRateUsShown", value); } }

		// Game state
		public string DeckCharacters { get { return Get (deckCharacter); } set { Set (deckCharacter, value); } }
		/// <summary>
		/// Reads 0 when never set.
		/// </summary>
		public int seenMsgId { get { return PlayerPrefs.GetInt ("seenMsgId", 0); } set { SetInt ("seenMsgId", value); } }
		public string DeepLink { get { return Get ("DeepLink"); } set { Set ("DeepLink", value); } }
		/// <summary>
		/// Main-menu tab MainMenu.checkPanelToOpen opens: 0 gems, 1/2 store, 3 chests, 4 main menu (default), 5/6 deck.
		/// </summary>
		public int OpenMenu { get { return PlayerPrefs.GetInt ("OpenMenu", 4); } set { SetInt ("OpenMenu", value); } }
		public string PreviousServer { get { return Get ("PreviousServer"); } set { Set ("PreviousServer", value); } }
		/// <summary>
		/// Stored as an int, which holds the whole ushort range, so a saved 8080 reads back as
		/// 8080; an unset key gives 0.
		/// </summary>
		public ushort PreviousPort { get { return (ushort)PlayerPrefs.GetInt ("PreviousPort", 0); } set { SetInt ("PreviousPort", value); } }

		/// <summary>
		/// Blanks the three Facebook keys with empty strings, which read the same as never-set
		/// keys; each assignment saves on its own.
		/// </summary>
		public void clearFbLoginCredentials ()
		{
			FacebookAccessToken = string.Empty;
			FacebookAccountId = string.Empty;
			FacebookThirdPartyId = string.Empty;
		}

		/// <summary>
		/// Blanks only the Google id and token; Signature, Salt and the other credential keys keep
		/// their values.
		/// </summary>
		public void ClearGoogleLoginCredentials ()
		{
			GoogleAccessToken = string.Empty;
			GoogleAccountId = string.Empty;
		}

		/// <summary>
		/// Blanks only the guest keys; other login kinds are left as they are.
		/// </summary>
		public void clearGuestLoginCredentials ()
		{
			GuestId = string.Empty;
			GuestName = string.Empty;
			GuestImagePath = string.Empty;
		}

		/// <summary>
		/// Avatar hash per player key (fb_/go_/guest_ prefixed id); "" when none is stored.
		/// </summary>
		public void SetBuddyHash (string key, string hash) { Set ("buddyhash_" + key, hash); }
		/// <summary>
		/// Reads "buddyhash_" plus the key, e.g. key fb_42 reads "buddyhash_fb_42".
		/// </summary>
		public string GetBuddyHash (string key) { return Get ("buddyhash_" + key); }

		/// <summary>
		/// How often each quick-chat phrase (by id) was sent; the phrase grid sorts by it.
		/// </summary>
		public void IncreaseFrequency (string pdmId) { SetInt ("pdmfreq_" + pdmId, GetCurrentfrequency (pdmId) + 1); }
		/// <summary>
		/// Counts live under "pdmfreq_" plus the id, and an unseen id reads 0; IncreaseFrequency
		/// reads this and writes it back plus one, so a count of 2 becomes 3.
		/// </summary>
		public int GetCurrentfrequency (string pdmId) { return PlayerPrefs.GetInt ("pdmfreq_" + pdmId, 0); }
	}
}
