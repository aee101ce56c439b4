using System;
using System.Collections.Generic;
using Analytics;
using UnityEngine;

namespace NordaVel.Helpers
{
	/// <summary>
	/// Install tracking: the first start stores the install time, and the first login after it
	/// reports the install once to Flurry with that time and the kind of account. The login
	/// token is only used to tell a guest (null) from an account login; it is never sent or stored.
	/// </summary>
	public static class InstallNotify
	{
		const string KEY_INSTALL_TIME = "install_time";
		const string KEY_INSTALL_REPORTED = "install_reported";

		public static void TrackInstall ()
		{
			if (!PlayerPrefs.HasKey (KEY_INSTALL_TIME)) {
				PlayerPrefs.SetString (KEY_INSTALL_TIME, DateTime.UtcNow.ToString ("yyyyMMddTHH:mm:ss"));
				PlayerPrefs.Save ();
			}
		}

		public static void TrackLogInInfo (string userId, string token)
		{
			if (PlayerPrefs.GetInt (KEY_INSTALL_REPORTED, 0) == 1) {
				return;
			}
			MonoSingleton<Flurry>.Instance.LogEvent ("app_install", new Dictionary<string, string> {
				{ "InstallTime", PlayerPrefs.GetString (KEY_INSTALL_TIME, string.Empty) },
				{ "User", userId },
				{ "Account", token == null ? "guest" : "account" }
			});
			PlayerPrefs.SetInt (KEY_INSTALL_REPORTED, 1);
			PlayerPrefs.Save ();
		}
	}
}
