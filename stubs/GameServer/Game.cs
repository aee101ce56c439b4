// Stands in for the game's server, game side: each player's state kept in memory per account
// (created from data.xml's new-player defaults on first login), the requests answered from
// data.xml and that state, and the pushes sent to a player.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using System.Xml;
using System.Xml.Linq;

namespace GameServer
{
	public class Card
	{
		public int Id, Level, Count;
		public bool Deck;
	}

	/// <summary>A chest won into a slot: locked, or unlocking until Ready.</summary>
	public class Chest
	{
		public int Slot, Arena;
		public string Type, State = "locked";
		public DateTime Ready;
	}

	public partial class Player
	{
		public string Account, Name, Table;
		public long Coins, Gems, Trophies;
		public int Arena, Level, MaxLevel, Amrit, Crowns, Games, Wins, Streak;
		/// <summary>The profile's stats: winamount won, hands played as Trail, private challenges won and lost.</summary>
		public long Winnings;
		public int Trails, ChallengeWins, ChallengeLosses;
		public DateTime FreeChestAt, CrownChestAt;
		public List<Card> Cards = new List<Card> ();
		public List<Chest> Chests = new List<Chest> ();
		/// <summary>Achievement id to status, where it differs from data.xml's.</summary>
		public Dictionary<string, string> Achievements = new Dictionary<string, string> ();
	}

	[AttributeUsage (AttributeTargets.Method)]
	public class HandlesAttribute : Attribute
	{
		public readonly string Ns;
		public HandlesAttribute (string ns) { Ns = ns; }
	}

	[AttributeUsage (AttributeTargets.Method)]
	public class CommandAttribute : Attribute
	{
		public readonly string Word, Usage;
		public CommandAttribute (string word, string usage) { Word = word; Usage = usage; }
	}

	/// <summary>A request refused: its text goes in the reply's &lt;error&gt;, Query in its &lt;query&gt;.</summary>
	public class GameError : Exception
	{
		public readonly object[] Query;
		/// <summary>The name of the reply's error element (SyncGoogleTask reads &lt;porterror&gt;).</summary>
		public string Element = "error";
		public GameError (string text, params object[] query) : base (text) { Query = query.Length == 0 ? null : query; }
	}

	public partial class Server
	{
		public readonly Dictionary<string, Player> Players = new Dictionary<string, Player> ();
		XElement data;
		int pushes;

		/// <summary>
		/// The request handlers by query namespace: every method of this (partial) class marked
		/// [Handles (ns)], taking the session, the request's query and data.xml's section with that
		/// ns, and giving the reply's query children (throw GameError for an error reply). A section
		/// with no handler is sent as it stands; a query with neither gets an empty result.
		/// </summary>
		static readonly Dictionary<string, MethodInfo> Handlers = typeof (Server).GetMethods (BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
			.SelectMany (m => m.GetCustomAttributes<HandlesAttribute> ().Select (a => (a.Ns, m))).ToDictionary (x => x.Ns, x => x.m);

		[Handles ("cryl:iq:characterDetails")]
		IEnumerable<XElement> CardDetails (Session s, XElement q, XElement d) => Cards (s.Player, d);

		[Handles ("cryl:iq:chest:info")]
		IEnumerable<XElement> ChestInfo (Session s, XElement q, XElement d) => ChestInfo (s.Player, d);

		[Handles ("cryl:iq:achievementdetail")]
		IEnumerable<XElement> Achievements (Session s, XElement q, XElement d) => d.Elements ("achievement").Select (a => Set (new XElement (a), "status",
			s.Player.Achievements.GetValueOrDefault ((string)a.Element ("id")) ?? (string)a.Element ("status")));

		[Handles ("game:iq:activetable")]
		IEnumerable<XElement> ActiveTable (Session s, XElement q, XElement d) => s.Player.Table == null ? new XElement[0] : new[] { new XElement ("table", s.Player.Table) };

		/// <summary>Loads data.xml; an image URL "file:name" becomes the file URL of that file beside it.</summary>
		void LoadData ()
		{
			data = XDocument.Load (DataFile).Root;
			foreach (XElement e in data.Descendants ().Where (x => !x.HasElements && x.Value.StartsWith ("file:") && !x.Value.StartsWith ("file://")))
				e.Value = new Uri (Path.Combine (Path.GetDirectoryName (Path.GetFullPath (DataFile)), e.Value.Substring (5))).AbsoluteUri;
		}

		XElement Section (string ns)
		{
			return data.Elements ().FirstOrDefault (x => (string)x.Attribute ("ns") == ns);
		}

		internal Player PlayerOf (string account)
		{
			Player p = Owner (account);
			if (p == null) {
				XElement n = data.Element ("newplayer");
				p = Fill (new Player { Account = account }, n);
				p.Name += "_" + account.Substring (0, Math.Min (5, account.Length));
				p.Cards = n.Elements ("card").Select (c => Fill (new Card (), c)).ToList ();
				p.Chests = n.Elements ("chest").Select (c => Fill (new Chest { Arena = p.Arena }, c)).ToList ();
				Players [account] = p;
			}
			return p;
		}

		/// <summary>Sets each field named by an attribute (any case) to its value.</summary>
		static T Fill<T> (T o, XElement e)
		{
			foreach (XAttribute a in e.Attributes ()) {
				FieldInfo f = typeof (T).GetField (a.Name.LocalName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
				f?.SetValue (o, f.FieldType == typeof (bool) ? XmlConvert.ToBoolean (a.Value) : Convert.ChangeType (a.Value, f.FieldType, CultureInfo.InvariantCulture));
			}
			return o;
		}

		static XElement Set (XElement e, string name, object value)
		{
			e.SetElementValue (name, value);
			return e;
		}

		/// <summary>Puts an element and everything in it into a namespace.</summary>
		static XElement Ns (XElement e, string ns)
		{
			foreach (XElement x in e.DescendantsAndSelf ())
				x.Name = XName.Get (x.Name.LocalName, ns);
			return e;
		}

		static long Seconds (DateTime until)
		{
			return Math.Max (0, (long)(until - DateTime.UtcNow).TotalSeconds);
		}

		/// <summary>
		/// The reply to a request: a result with the handler's query, or an error whose
		/// &lt;error xmlns=ns&gt; text (and any extra query children) the GameError carries.
		/// </summary>
		internal XElement Answer (Session s, XElement iq, XElement query)
		{
			if (query == null || s.Player == null)
				return s.Reply (iq);
			string ns = query.Name.NamespaceName;
			XElement d = Section (ns);
			try {
				lock (this) {
					IEnumerable<XElement> body = Handlers.TryGetValue (ns, out MethodInfo m)
						? ((IEnumerable<XElement>)m.Invoke (this, new object[] { s, query, d }))?.ToList () : d?.Elements ();
					return s.Reply (iq, body == null ? null : Ns (new XElement ("query", body), ns));
				}
			} catch (TargetInvocationException e) when (e.InnerException is GameError g) {
				XElement reply = s.Reply (iq, Ns (new XElement (g.Element, g.Message), ns), g.Query == null ? null : Ns (new XElement ("query", g.Query), ns));
				reply.SetAttributeValue ("type", "error");
				return reply;
			}
		}

		/// <summary>
		/// A typed line at the server: the method marked [Command (word)] gets the line's words
		/// after the first and answers with a line to print.
		/// </summary>
		public string Command (string[] words)
		{
			MethodInfo m = typeof (Server).GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault (x => x.GetCustomAttribute<CommandAttribute> ()?.Word == words [0]);
			if (m == null)
				return "commands: quit, " + string.Join (", ", typeof (Server).GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Select (x => x.GetCustomAttribute<CommandAttribute> ()?.Usage).Where (u => u != null));
			lock (this)
				return (string)m.Invoke (this, new object[] { words.Skip (1).ToArray () });
		}

		[Command ("state", "state <user>")]
		string StateCommand (string[] args) => args.Length == 0 ? "state <user>" : StateOf (args [0]) ?? "no player " + args [0];

		/// <summary>
		/// Every card of data.xml's catalogue at the player's level: health/attack/speed/factor
		/// grow by their inc per level; xp target and upgrade cost come from the level lists.
		/// </summary>
		static IEnumerable<XElement> Cards (Player p, XElement d)
		{
			int[] targetXp = ((string)d.Attribute ("targetxp")).Split (',').Select (int.Parse).ToArray ();
			string[] upgrade = ((string)d.Attribute ("upgrade")).Split (',');
			yield return new XElement ("bundleurl", (string)d.Attribute ("bundleurl"));
			foreach (XElement c in d.Elements ("character")) {
				Card own = p.Cards.Find (x => x.Id == (int)c.Element ("id"));
				int level = own?.Level ?? 1, i = Math.Min (level, targetXp.Length) - 1;
				XElement e = new XElement (c);
				foreach (XElement stat in e.Elements ().Where (x => x.Attribute ("inc") != null))
					stat.Value = ((int)stat + (int)stat.Attribute ("inc") * (level - 1)).ToString ();
				Set (e, "level", level);
				Set (e, "currentxp", own?.Count ?? 0);
				Set (e, "targetxp", targetXp [i]);
				Set (e, "upgradevalue", upgrade [i]);
				Set (e, "lockstate", own != null ? "unlocked" : (string)c.Element ("lockstate") ?? "locked");
				if (own != null && own.Deck)
					e.Add (new XElement ("default_ele"));
				yield return e;
			}
		}

		/// <summary>The chest names, the free and crown chests' timers and the player's won chests.</summary>
		static IEnumerable<XElement> ChestInfo (Player p, XElement d)
		{
			Dictionary<string, XElement> types = d.Elements ("chest").ToDictionary (t => (string)t.Attribute ("id"));
			XElement free = d.Element ("free"), crown = d.Element ("crown");
			yield return new XElement ("chestimgmaps", types.Values.Select (t =>
				new XElement ("imgmap", new XElement ("name", (string)t.Attribute ("name")), new XElement ("imgid", (string)t.Attribute ("id")))));
			yield return new XElement ("free_chest", new XElement ("slot", (string)free.Attribute ("slot")),
				new XElement ("chestid", (string)free.Attribute ("chestid")), new XElement ("time_remaining", Seconds (p.FreeChestAt)));
			yield return new XElement ("crown_chest", new XElement ("slot", (string)crown.Attribute ("slot")),
				new XElement ("chestid", (string)crown.Attribute ("chestid")), new XElement ("crowns_won", p.Crowns),
				new XElement ("total_crowns", (string)crown.Attribute ("crowns")), new XElement ("time_remaining", Seconds (p.CrownChestAt)));
			foreach (Chest c in p.Chests) {
				XElement t = types [c.Type];
				string state = c.State == "unlocking" && Seconds (c.Ready) == 0 ? "opened" : c.State;
				yield return new XElement ("winner_chest", new XElement ("slot", c.Slot), new XElement ("chestid", c.Type),
					new[] { "unlock_gems", "cardscount", "money", "duration" }.Select (a => new XElement (a, (string)t.Attribute (a))),
					new XElement ("arena", c.Arena), new XElement ("lock_state", state),
					new XElement ("time_remaining", state == "locked" ? (string)t.Attribute ("duration") : Seconds (c.Ready).ToString ()));
			}
		}

		/// <summary>Pushes a query to a player as an IQ set from the game service.</summary>
		public void Push (Session s, string ns, params object[] content)
		{
			s.Send (new XElement ("iq", new XAttribute ("type", "set"), new XAttribute ("id", "push" + Interlocked.Increment (ref pushes)),
				new XAttribute ("to", s.Jid), new XAttribute ("from", GameService), Ns (new XElement ("query", content), ns)));
		}

		/// <summary>
		/// The player's money, gems, trophies, level, arena and play stats; then the achievements they complete and,
		/// when the trophies reach a higher arena's un_coin (data.xml arenas), the arena raised to it.
		/// </summary>
		public void PushMoney (Session s)
		{
			Player p = s.Player;
			lock (this) {
				XElement arena = Section ("cryl:iq:arena").Elements ("arena").LastOrDefault (a => (int)a.Element ("id") > p.Arena && (long)a.Element ("un_coin") <= p.Trophies && a.Element ("csoon") == null);
				if (arena != null)
					p.Arena = (int)arena.Element ("id");
				Push (s, "cryl:iq:updatemoney", new XElement ("money", p.Coins), new XElement ("diamonds", p.Gems),
					new XElement ("trophies", p.Trophies), new XElement ("level", p.Level), new XElement ("arena", p.Arena),
					new XElement ("maxlevel", p.MaxLevel), new XElement ("total_amrit", p.Amrit), new XElement ("crownswon", p.Crowns),
					new XElement ("playstats", new XElement ("cardunlock", p.Cards.Count), new XElement ("totalgame", p.Games),
						new XElement ("wingame", p.Wins), new XElement ("winstreak", p.Streak), new XElement ("totalwinnings", p.Winnings),
						new XElement ("trailcount", p.Trails)),
					new XElement ("challengestats", new XElement ("challengewin", p.ChallengeWins), new XElement ("challengeloss", p.ChallengeLosses)));
				Achieve (s);
				if (arena != null)
					Push (s, "cryl:iq:arena:changed", new XElement ("playerid", Bare (s)), new XElement ("arenaid", p.Arena),
						new XElement ("message", "You have reached " + (string)arena.Element ("name") + "!"));
			}
		}

		/// <summary>A player's state as JSON, by account or JID; null if there is none.</summary>
		public string StateOf (string user)
		{
			lock (this)
				return Players.TryGetValue (user.Split ('@') [0].ToLowerInvariant (), out Player p)
					? JsonSerializer.Serialize (p, new JsonSerializerOptions { IncludeFields = true }) : null;
		}
	}
}
