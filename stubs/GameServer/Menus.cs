// Stands in for the game's server, main-menu side: the friends' leaderboard (every player the
// server holds) and their presence, achievements completed from the player's stats (data.xml's stat
// and goal) and claimed for their gems, and the admin, rate-us and update messages the operators send.
using System.Xml.Linq;

namespace GameServer
{
	public partial class Server
	{
		[Handles ("cryl:iq:leaderboard")]
		IEnumerable<XElement> Leaderboard (Session s, XElement q, XElement d)
		{
			int rank = 0;
			return new[] { new XElement ("friend", Players.Values.OrderByDescending (p => p.Trophies).Select (p => new XElement ("leader",
				new XAttribute ("rank", ++rank), new XElement ("user", p.Account + "@" + s.Host), new XElement ("name", p.Name),
				new XElement ("money", p.Coins), new XElement ("gems", p.Gems), new XElement ("trophies", p.Trophies), new XElement ("level", p.Level)))) };
		}

		/// <summary>
		/// A player comes (its first presence: its friends, the players the leaderboard lists, are pushed to it with
		/// their status) or goes; each connected friend is pushed the player's status.
		/// </summary>
		internal void Presence (Session s, bool online)
		{
			lock (this) {
				if (online)
					Push (s, "game:iq:friendsinfo", new XElement ("fresh"), Players.Values.Where (p => p != s.Player)
						.Select (p => FriendInfo (p, s.Host, SessionsOf (p).Any (x => x.Available))));
				foreach (Session to in Sessions ().Where (x => x.Available && x.Player != s.Player))
					Push (to, "game:iq:friendsinfo", FriendInfo (s.Player, to.Host, online));
			}
		}

		/// <summary>A friend as FriendsInfoTask reads it: its id is the account (a Facebook one without "fb_"), as the game's ids are.</summary>
		static XElement FriendInfo (Player p, string host, bool online) => new XElement ("friend", new XElement ("name", p.Name),
			new XElement ("fbid", p.Account.StartsWith ("fb_") ? p.Account.Substring (3) : p.Account), new XElement ("jid", p.Account + "@" + host),
			new XElement ("hash"), new XElement ("status", online ? "online" : "offline"), new XElement ("gender", "male"), new XElement ("money", p.Coins));

		[Handles ("cryl:iq:claimachieve")]
		IEnumerable<XElement> ClaimAchievement (Session s, XElement q, XElement d)
		{
			string id = (string)q.Element (q.Name.Namespace + "id");
			XElement a = Section ("cryl:iq:achievementdetail").Elements ("achievement").FirstOrDefault (x => (string)x.Element ("id") == id)
				?? throw new GameError ("No such achievement");
			string status = StatusOf (s.Player, a);
			if (status != "unlocked")
				throw new GameError (status == "claimed" ? "Achievement already claimed" : "Achievement not completed yet");
			s.Player.Achievements [id] = "claimed";
			s.Player.Gems += (long)a.Element ("gems");
			return new[] { new XElement ("id", id), new XElement ("gems", s.Player.Gems) };
		}

		static string StatusOf (Player p, XElement a) => p.Achievements.GetValueOrDefault ((string)a.Element ("id")) ?? (string)a.Element ("status");

		/// <summary>Unlocks each locked achievement whose goal the player's stats reach, and tells the player.</summary>
		void Achieve (Session s)
		{
			Player p = s.Player;
			List<XElement> done = Section ("cryl:iq:achievementdetail").Elements ("achievement").Where (a => StatusOf (p, a) == "locked" && ((string)a.Attribute ("stat") switch {
				"wins" => p.Wins, "cards" => p.Cards.Count, _ => p.Trophies }) >= (long)a.Attribute ("goal")).ToList ();
			foreach (XElement a in done)
				p.Achievements [(string)a.Element ("id")] = "unlocked";
			if (done.Count > 0)
				Push (s, "cryl:iq:compachieve", done.Select (a => new XElement ("achievement", new XElement (a.Element ("googlehash")),
					new XElement (a.Element ("id")), new XElement ("status", "unlocked"))));
		}

		[Command ("admin", "admin <user|all> general|rateus|update <message> [url]")]
		string AdminCommand (string[] args)
		{
			if (args.Length < 3)
				return "admin <user|all> general|rateus|update <message> [url]";
			string url = args [^1].Contains ("://") ? args [^1] : null;
			Session[] to = Sessions ().Where (s => s.Player != null && (args [0] == "all" || s.Account == args [0].ToLowerInvariant ())).ToArray ();
			foreach (Session s in to)
				Push (s, "melvizo:game:adminmessage", new XElement ("message", string.Join (" ", args [2..^(url == null ? 0 : 1)])),
					new XElement ("msgtype", args [1]), url == null ? null : new XElement ("url", url));
			return "sent to " + to.Length + " player(s)";
		}
	}
}
