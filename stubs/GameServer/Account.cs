// Stands in for the game's server, account side: which Google and Facebook accounts belong to which
// player, and the device token pushes go to. The server trades a sign-in's code or token for the account
// it names, as the providers would: the Google Play Games stand-in's server auth code "gauth_<a>" names
// Google account "g_<a>" (its user id), the Facebook stand-in's token "fbtoken_<a>" names "fb_<a>" (the
// game's "fb_" + Facebook id). A logged-in guest links a Google account (game:iq:gamecentercheck) and then
// logs in as it; a Google account that already has another player is answered "switch account". A player
// links or unlinks a Facebook account (game:iq:fbassociation). The push token the device sends (after each
// login; empty when pushes are off) is stored (game:iq:devicetoken).
using System.Xml.Linq;

namespace GameServer
{
	public partial class Player
	{
		public string Google, Facebook, DeviceToken;
	}

	public partial class Server
	{
		/// <summary>The account a Google code or Facebook token names, or null.</summary>
		public static string AccountOf (string token)
		{
			token = token?.ToLowerInvariant () ?? "";
			return token.StartsWith ("gauth_") ? "g_" + token.Substring (6) : token.StartsWith ("fbtoken_") ? "fb_" + token.Substring (8) : null;
		}

		/// <summary>The player of an account: its own, or the one its Google or Facebook account is linked to.</summary>
		Player Owner (string account)
		{
			return Players.GetValueOrDefault (account) ?? Players.Values.FirstOrDefault (p => p.Google == account || p.Facebook == account);
		}

		[Handles ("game:iq:gamecentercheck")]
		IEnumerable<XElement> SyncGoogle (Session s, XElement q, XElement d)
		{
			string google = AccountOf ((string)q.Element (q.Name.Namespace + "auth2"));
			if (google == null || !google.StartsWith ("g_"))
				throw new GameError ("Auth Expired");
			Player owner = Owner (google);
			if (owner != null && owner != s.Player)
				throw new GameError ("switch account") { Element = "porterror" };
			s.Player.Google = google;
			return new XElement[0];
		}

		[Handles ("game:iq:fbassociation")]
		IEnumerable<XElement> AssociateFacebook (Session s, XElement q, XElement d)
		{
			XNamespace ns = q.Name.Namespace;
			if ((string)q.Element (ns + "logout") == "deassociate") {
				s.Player.Facebook = null;
				return new[] { new XElement ("logout", "deassociate") };
			}
			string facebook = AccountOf ((string)q.Element (ns + "auth"));
			if (facebook == null || !facebook.StartsWith ("fb_"))
				throw new GameError ("Auth Expired", new XElement ("porterror", "Auth Expired"));
			Player owner = Owner (facebook);
			if (owner != null && owner != s.Player)
				throw new GameError ("linked", new XElement ("porterror", "This Facebook account is linked to another player."));
			s.Player.Facebook = facebook;
			return new XElement[0];
		}

		[Handles ("game:iq:devicetoken")]
		IEnumerable<XElement> DeviceToken (Session s, XElement q, XElement d)
		{
			s.Player.DeviceToken = (string)q.Element (q.Name.Namespace + "token") ?? "";
			return null;
		}
	}
}
