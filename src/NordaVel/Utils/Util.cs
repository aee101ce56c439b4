using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using NordaVel.Data;
using NordaVel.NetworkInterface;
using NordaVel.Structs;

namespace NordaVel.Utils
{
	/// <summary>
	/// Shared helpers: chest and arena art, price colours, time text, invite-link encoding, network
	/// state and the Android activity.
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// AES key of the table id in invite links (join_game=...). Only this app reads those links.
		/// </summary>
		static readonly byte[] INVITE_KEY = Encoding.UTF8.GetBytes ("cardroyaleinvite");

		/// <summary>
		/// Chest art from Resources "ChestBox/&lt;type&gt;" or, with a state such as "open",
		/// "ChestBox/&lt;type&gt;_&lt;state&gt;"; the type is the enum name without its prefix, in lower case.
		/// </summary>
		public static Sprite getchestBoxImg (EChestType chestType, string state = "")
		{
			string path = "ChestBox/" + chestType.ToString ().Substring (10).ToLowerInvariant ();
			return Resources.Load<Sprite> (string.IsNullOrEmpty (state) ? path : path + "_" + state);
		}

		/// <summary>
		/// Server chest ids are chest type names ("wooden", "Silver Chest", "super_magical"...); letters
		/// only, case and a trailing "chest" ignored. Anything else is eChestTypeNone.
		/// </summary>
		public static EChestType GetChestType (string chestId)
		{
			StringBuilder name = new StringBuilder ();
			foreach (char c in chestId ?? string.Empty) {
				if (char.IsLetter (c)) name.Append (char.ToLowerInvariant (c));
			}
			string s = name.ToString ();
			if (s.EndsWith ("chest") && s.Length > 5) s = s.Substring (0, s.Length - 5);
			foreach (EChestType t in Enum.GetValues (typeof(EChestType))) {
				if (t != EChestType.eChestTypeNone && t.ToString ().Substring (10).ToLowerInvariant () == s) return t;
			}
			return EChestType.eChestTypeNone;
		}

		/// <summary>
		/// The arena picture MainApp downloaded to ARENA_DIRECTORY/&lt;id&gt;.png, or null while it is not there.
		/// </summary>
		public static Texture2D getArenaTexture (int arenaId)
		{
			string path = AppData.ARENA_DIRECTORY + "//" + arenaId + ".png";
			if (AppData.ARENA_DIRECTORY == null || !File.Exists (path)) return null;
			Texture2D tex = new Texture2D (4, 4, TextureFormat.ARGB32, false);
			tex.LoadImage (File.ReadAllBytes (path));
			return tex;
		}

		/// <summary>
		/// A gem price the player cannot afford is shown red, otherwise white.
		/// </summary>
		public static void modifyTextColor (Text text, long price)
		{
			bool canAfford = MainApp.m_mainApp != null && MainApp.m_mainApp.CurrentUser != null && MainApp.m_mainApp.CurrentUser.Gems >= price;
			text.color = canAfford ? Color.white : Color.red;
		}

		public static string ConvertSecondsToHHMM (long seconds)
		{
			TimeSpan t = TimeSpan.FromSeconds (seconds);
			return string.Format ("{0}H {1}M", (long)t.TotalHours, t.Minutes);
		}

		public static string ConvertSecondsToHHMM (string seconds)
		{
			return ConvertSecondsToHHMM (long.Parse (seconds));
		}

		/// <summary>
		/// The table id as URL-safe base64 (no padding) of its AES encryption; Decrypt reverses it.
		/// </summary>
		public static string Encrypt (string text)
		{
			byte[] data = Encoding.UTF8.GetBytes (text);
			data = Crypt (true).TransformFinalBlock (data, 0, data.Length);
			return Convert.ToBase64String (data).TrimEnd ('=').Replace ('+', '-').Replace ('/', '_');
		}

		public static string Decrypt (string text)
		{
			string b64 = text.Replace ('-', '+').Replace ('_', '/');
			byte[] data = Convert.FromBase64String (b64.PadRight (b64.Length + (4 - b64.Length % 4) % 4, '='));
			return Encoding.UTF8.GetString (Crypt (false).TransformFinalBlock (data, 0, data.Length));
		}

		static ICryptoTransform Crypt (bool encrypt)
		{
			Aes aes = Aes.Create ();
			aes.Key = INVITE_KEY;
			aes.IV = new byte[16];
			return encrypt ? aes.CreateEncryptor () : aes.CreateDecryptor ();
		}

		public static string DecodeUrl (string url)
		{
			return Uri.UnescapeDataString (url);
		}

		public static bool IsNetworkAvailable ()
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		/// <summary>
		/// The activity reports network changes to MainApp.OnNetworkChange while registered.
		/// </summary>
		public static void ResgisterNetworkReceiver ()
		{
			GetCurrentActivityObject ().Call ("registerNetworkReceiver");
		}

		public static void DestroyNetworkReceiver ()
		{
			GetCurrentActivityObject ().Call ("unregisterNetworkReceiver");
		}

		public static AndroidJavaObject GetCurrentActivityObject ()
		{
			return new AndroidJavaClass ("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject> ("currentActivity");
		}

		/// <summary>
		/// The framework's plug-in object (number formatting and locale).
		/// </summary>
		public static AndroidJavaObject GetPluginInterfaceObject ()
		{
			return new AndroidJavaClass ("com.melvizo.framework.PluginInterface").CallStatic<AndroidJavaObject> ("getInstance");
		}

		public static void showAlertDialog (string message)
		{
			MainApplication.mApp.showDialog ("Alert", message, DialogType.GENERAL);
		}

		public static void ShowSceneLoadingDialog ()
		{
			MainApplication.mApp.showWaitingForServerUI ("Loading....");
		}

		public static void HideSceneLoadingDialog ()
		{
			MainApplication.mApp.hideWaitingForServerUI ();
		}

		public static bool IsTournament ()
		{
			NordaVelViewController controller = NordaVelViewController.getInstance ();
			return controller != null && controller.isTournament ();
		}

		public static T GetComponentByTag<T> (string tag) where T : Component
		{
			GameObject go = GameObject.FindWithTag (tag);
			return go == null ? null : go.GetComponent<T> ();
		}

		/// <summary>
		/// With an argument the message is a "{0}" format for it, or a tag put before it.
		/// </summary>
		public static void Log (string message, string arg = null)
		{
			if (arg != null) {
				message = message.Contains ("{0}") ? string.Format (message, arg) : message + ": " + arg;
			}
			Debug.Log (message);
		}
	}
}
