// Stands in for the game's server, private side: a challenge opens a table (Battle.cs) at which the challenger
// waits for a friend; the friend named in the challenge or invited from the friend list (any player the
// server holds, by account, JID or Facebook id) gets the invitation pushed, or from the invitation list once
// online; anyone with the table's WhatsApp link may answer too. An accept seats the friend and starts the
// match (a friendly one: no trophies at stake); a decline tells the challenger; a cancel (the challenger's
// leave) withdraws the invitations and tells the invited.
using System.Xml.Linq;

namespace GameServer
{
	public partial class Server
	{
		/// <summary>Invitations not answered yet: the table, the invited player, when (Unix seconds).</summary>
		readonly List<(Table Table, Player To, long Time)> invitations = new List<(Table, Player, long)> ();

		[Handles ("cryl:iq:createtable")]
		IEnumerable<XElement> CreateTable (Session s, XElement q, XElement d)
		{
			XNamespace ns = q.Name.Namespace;
			string challenged = (string)q.Element (ns + "challengeplayer");
			Player friend = challenged == null ? null : Friend (s, challenged);
			LeaveOpen (s);
			Table t = OpenTable (false);
			t.State = "inviting";
			t.Rewards = ChallengeRewards;
			t.Closed = _ => Withdraw (t, null, s.Player.Name + " has cancelled the challenge");
			SeatPlayer (t, s, (string)q.Element (ns + "deck_ele"));
			if (friend != null)
				Invite (t, s, friend);
			q.Parent.SetAttributeValue ("to", t.Jid);   // the reply comes from the table
			return new[] { new XElement ("maxplayers", 2), challenged == null ? null : new XElement ("challengeplayer", challenged) };
		}

		/// <summary>A challenge's result: no trophies at stake; the player's challenge wins or losses count it.</summary>
		IEnumerable<XElement> ChallengeRewards (Table t, Seat seat, bool? won)
		{
			if (PlayerAt (seat) is Player p) {
				p.ChallengeWins += won == true ? 1 : 0;
				p.ChallengeLosses += won == false ? 1 : 0;
			}
			return new[] { new XElement ("winamount", 0) };
		}

		[Handles ("cryl:iq:invitefriend")]
		IEnumerable<XElement> InviteFriend (Session s, XElement q, XElement d)
		{
			Table t = Tables.GetValueOrDefault ((string)q.Parent.Attribute ("to") ?? "");
			if (t == null || t.State != "inviting" || t.Seats [0].Jid != Bare (s))
				throw new GameError ("This challenge is over");
			Invite (t, s, Friend (s, (string)q.Element (q.Name.Namespace + "friend")));
			return new XElement[0];
		}

		/// <summary>An accept seats the player and starts the match; a decline tells the challenger.</summary>
		[Handles ("cryl:iq:invitereply")]
		IEnumerable<XElement> InviteReply (Session s, XElement q, XElement d)
		{
			XNamespace ns = q.Name.Namespace;
			Table t = Tables.GetValueOrDefault ((string)q.Parent.Attribute ("to") ?? "");
			if (t == null || t.State != "inviting")
				throw new GameError ("This challenge is over");
			if (t.Seats [0].Jid == Bare (s))
				throw new GameError ("This is your own challenge");
			Withdraw (t, s.Player, null);
			if (q.Element (ns + "accept") == null) {
				Tell (Owner (t.Seats [0].Jid.Split ('@') [0]), s.Player.Name + " has declined your challenge");
				return new XElement[0];
			}
			LeaveOpen (s);
			SeatPlayer (t, s, (string)q.Element (ns + "deck_ele"));
			Withdraw (t, null, s.Player.Name + " has taken the challenge");
			Later (s, () => StartMatch (t));
			return new XElement[0];
		}

		[Handles ("cryl:iq:invitationlist")]
		IEnumerable<XElement> InvitationList (Session s, XElement q, XElement d) => invitations.Where (i => i.To == s.Player).Select (i => new XElement ("invitation",
			new XElement ("tableid", i.Table.Jid), new XElement ("sender", i.Table.Seats [0].Jid), new XElement ("name", i.Table.Seats [0].Name),
			new XElement ("tabletype", "private"), new XElement ("time", i.Time), new XElement ("bootvalue", 0)));

		/// <summary>The player a friend id names: an account, a player's JID, or a Facebook id (the game's account "fb_" + id).</summary>
		Player Friend (Session s, string id)
		{
			string node = (id ?? "").Split ('@') [0].ToLowerInvariant ();
			Player p = node == "" ? null : Owner (node) ?? Owner ("fb_" + node);
			if (p == null)
				throw new GameError ("No such player");
			if (p == s.Player)
				throw new GameError ("You cannot challenge yourself");
			return p;
		}

		/// <summary>The player's own open challenge closes (a new or accepted one replaces it); a match elsewhere refuses.</summary>
		void LeaveOpen (Session s)
		{
			if (TableOf (s) is Table old && old.State != "over") {
				if (old.State != "inviting")
					throw new GameError ("You are already at a table");
				CloseTable (old);
			}
		}

		void Invite (Table t, Session from, Player to)
		{
			invitations.RemoveAll (i => i.Table == t && i.To == to);
			invitations.Add ((t, to, DateTimeOffset.UtcNow.ToUnixTimeSeconds ()));
			TablePush (t, to, "cryl:iq:invitation", new XElement ("sender", Bare (from)), new XElement ("name", from.Player.Name), new XElement ("bootvalue", 0));
		}

		/// <summary>Closes the table's open invitations (to one player, when given): each is withdrawn from the player's list, told why if a reason is given.</summary>
		void Withdraw (Table t, Player to, string why)
		{
			foreach (var i in invitations.Where (i => i.Table == t && (to == null || i.To == to)).ToList ()) {
				invitations.Remove (i);
				TablePush (t, i.To, "cryl:iq:invitation", new XElement ("sender", t.Seats [0].Jid), new XElement ("destroy"), new XElement ("bootvalue", 0));
				if (why != null)
					Tell (i.To, why);
			}
		}

		/// <summary>The player's connected sessions (one, unless a login is being replaced).</summary>
		IEnumerable<Session> SessionsOf (Player p) => Sessions ().Where (x => x.Player == p && x.Resource != null);

		/// <summary>Tells the player why a challenge ended (the game shows it in a "Request Cancelled" dialog).</summary>
		void Tell (Player p, string text)
		{
			foreach (Session s in SessionsOf (p))
				Push (s, "carrom:iq:broadcast:cancelinvite", new XElement ("msg", text));
		}

		/// <summary>Pushes a query from the table to a player's sessions, seated or not.</summary>
		void TablePush (Table t, Player p, string ns, params object[] content)
		{
			foreach (Session s in SessionsOf (p))
				TablePush (t, new Seat { Jid = Bare (s) }, ns, content);
		}
	}
}
