// Stands in for the game's server, battle side: tables at their own JIDs, a public join that waits for a
// second player and else seats a stand-in opponent (a scripted bot that deploys units over time), the match
// clock (start, time syncs), spawns (cards, spells, saved characters) answered and broadcast to both seats,
// reserve saves and spells and slots bought with gems, and at game over the winner worked out from the
// simulation logs the clients sent, pushed with the seat's rewards (trophies and a win chest on a public
// table); then a rematch when both seats want one. Private tables and tournaments reuse OpenTable,
// SeatPlayer, SeatStandIn, StartMatch and the table's Rewards and Closed hooks.
using System.Xml.Linq;

namespace GameServer
{
	public class Seat
	{
		/// <summary>Won: the matches of the series at this table the seat has won.</summary>
		public int Index, Level, Counter, Score, ScoreDt = -1, Slots, SpellsBought, SlotsBought, Won;
		/// <summary>Spells the seat holds and characters saved in its reserve slots (element ids).</summary>
		public List<int> SpellsLeft = new List<int> (), Saved = new List<int> ();
		public string Jid, Name;
		public long Trophies, Gems;
		public bool Left, StandIn, Again;
		/// <summary>The deck's characters and the owned spells as the table information lists them.</summary>
		public List<XElement> Characters = new List<XElement> (), Spells = new List<XElement> ();
		/// <summary>Card (1-52) to the step it unlocks at, in unlock order; used cards are removed.</summary>
		public Dictionary<int, int> Cards = new Dictionary<int, int> ();
		/// <summary>Units deployed per hand type.</summary>
		public Dictionary<string, int> Hands = new Dictionary<string, int> ();
	}

	public class Table
	{
		public string Jid, State = "waiting";
		public bool Public;
		public List<Seat> Seats = new List<Seat> ();
		public DateTime Opened = DateTime.UtcNow, Started;
		public int Dtime, NextSync, NextBot;
		public Timer Clock;
		public readonly Random Random = new Random ();
		/// <summary>The seat's winner-push children once the match is decided (won: null on a draw).</summary>
		public Func<Table, Seat, bool?, IEnumerable<XElement>> Rewards;
		/// <summary>Runs when the table closes (a private table withdraws its invitations).</summary>
		public Action<Table> Closed;
		public int Step => (int)((DateTime.UtcNow - Started).TotalMilliseconds / Dtime);
	}

	public partial class Server
	{
		static readonly string[] HandTypes = { "HighCard", "Pair", "Color", "Sequence", "PureSequence", "Trail" };
		public readonly Dictionary<string, Table> Tables = new Dictionary<string, Table> ();
		int tableCount;

		XElement BattleData => Section ("cryl:iq:jointable");
		int Setting (string name) => (int)BattleData.Attribute (name);
		static string Bare (Session s) => s.Account + "@" + s.Host;

		/// <summary>
		/// A public join: answered from the table's JID. A player already waiting on a public table is
		/// joined there and the match starts; else a new table waits for one and seats the stand-in
		/// opponent when the search time is over.
		/// </summary>
		[Handles ("cryl:iq:jointable")]
		IEnumerable<XElement> JoinTable (Session s, XElement q, XElement d)
		{
			LeaveOpen (s);   // Private.cs: the player's open challenge closes, a match elsewhere refuses
			if (TableOf (s) is Table old)   // a match over: its seat is left
				Leave (old, old.Seats.First (x => x.Jid == Bare (s) && !x.Left));
			if (q.Element (q.Name.Namespace + "tournament") != null)
				return JoinTournamentTable (s, q);   // Tournaments.cs
			Table t = Tables.Values.FirstOrDefault (x => x.Public && x.State == "waiting") ?? OpenTable (true);
			SeatPlayer (t, s, (string)q.Element (q.Name.Namespace + "deck_ele"));
			if (t.Seats.Count == 2)
				Later (s, () => StartMatch (t));
			q.Parent.SetAttributeValue ("to", t.Jid);   // the reply comes from the table
			return new XElement[0];
		}

		[Handles ("cryl:iq:canceljoin")]
		IEnumerable<XElement> CancelJoin (Session s, XElement q, XElement d)
		{
			Table t = TableOf (s);
			if (t == null || t.State != "waiting")
				throw new GameError ("The match has already started");
			CloseTable (t);
			return new XElement[0];
		}

		/// <summary>A new table at its own JID, its clock ticking four times a second.</summary>
		internal Table OpenTable (bool isPublic)
		{
			Table t = new Table { Jid = "table" + ++tableCount + "@" + GameService, Public = isPublic, Dtime = Setting ("dtime"), Rewards = PublicRewards };
			Tables [t.Jid] = t;
			t.Clock = new Timer (_ => { lock (this) Tick (t); }, null, 250, 250);
			return t;
		}

		void CloseTable (Table t)
		{
			t.Clock.Dispose ();
			Tables.Remove (t.Jid);
			t.Closed?.Invoke (t);
		}

		/// <summary>The player a seat is for (null for the stand-in opponent).</summary>
		Player PlayerAt (Seat seat) => Players.GetValueOrDefault (seat.Jid.Split ('@') [0]);

		internal Table TableOf (Session s) => Tables.Values.FirstOrDefault (t => t.Seats.Any (x => x.Jid == Bare (s) && !x.Left));

		/// <summary>Seats a connected player with the deck it sent (card ids it owns; its default cards when none).</summary>
		internal Seat SeatPlayer (Table t, Session s, string deck)
		{
			Player p = s.Player;
			List<int> ids = (deck ?? "").Split (',', StringSplitOptions.RemoveEmptyEntries).Select (int.Parse).Where (id => p.Cards.Any (c => c.Id == id)).ToList ();
			if (ids.Count == 0)
				ids = p.Cards.Where (c => c.Deck).Select (c => c.Id).ToList ();
			return AddSeat (t, new Seat { Jid = Bare (s), Name = p.Name, Trophies = p.Trophies, Gems = p.Gems, Level = p.Level }, p, ids);
		}

		/// <summary>Seats the stand-in opponent data.xml's battle section describes, its cards at level 1.</summary>
		internal Seat SeatStandIn (Table t)
		{
			XElement o = BattleData.Element ("opponent");
			Seat bot = new Seat { Jid = (string)o.Attribute ("name") + t.Seats.Count + "." + t.Jid.Split ('@') [0] + "@" + GameService,
				Name = (string)o.Attribute ("name"), Trophies = (long)o.Attribute ("trophies"), Level = 1, StandIn = true };
			return AddSeat (t, bot, new Player (), ((string)o.Attribute ("deck")).Split (',').Select (int.Parse).ToList ());
		}

		Seat AddSeat (Table t, Seat seat, Player p, List<int> deck)
		{
			int factor = Setting ("speedfactor");
			foreach (XElement c in Cards (p, Section ("cryl:iq:characterDetails")).Where (c => c.Name == "character")) {
				int id = (int)c.Element ("id");
				bool spell = (string)c.Element ("element_type") == "spell";
				if (spell && p.Cards.Any (x => x.Id == id))
					seat.Spells.Add (new XElement ("spell", new XElement ("name", (string)c.Element ("name")), new XElement ("duration", (int)c.Element ("duration") * 1000 / t.Dtime),
						new XElement ("factor", (string)c.Element ("factor")), new XElement ("range", (string)c.Element ("range")), new XElement ("elementid", id)));
				else if (!spell && deck.Contains (id))
					seat.Characters.Add (new XElement ("character", new XElement ("elementid", id), new XElement ("name", (string)c.Element ("name")),
						new XElement ("health", (string)c.Element ("health")), new XElement ("attack", (string)c.Element ("attack")),
						new XElement ("attack_speed", 1), new XElement ("speed", (int)c.Element ("speed") * factor),
						new XElement ("char_level", (string)c.Element ("level")), new XElement ("score", (string)c.Element ("amrit")),
						new XElement ("combination", new XAttribute ("comb", (string)c.Element ("combination").Attribute ("comb")))));
			}
			seat.Index = t.Seats.Count + 1;
			Deal (t, seat);
			t.Seats.Add (seat);
			return seat;
		}

		/// <summary>
		/// A match's start for a seat: a shuffled deck (six cards open, then one every `cardevery` steps), each owned
		/// spell in hand once, the free reserve slots, nothing bought, deployed or scored yet.
		/// </summary>
		void Deal (Table t, Seat seat)
		{
			int [] order = Enumerable.Range (1, 52).OrderBy (_ => t.Random.Next ()).ToArray ();
			seat.Cards.Clear ();
			for (int i = 0; i < order.Length; i++)
				seat.Cards [order [i]] = Math.Max (0, i - 5) * Setting ("cardevery");
			seat.SpellsLeft = seat.Spells.Select (x => (int)x.Element ("elementid")).ToList ();
			seat.Saved.Clear ();
			seat.Hands.Clear ();
			seat.Slots = Setting ("slots");
			seat.SpellsBought = seat.SlotsBought = seat.Counter = seat.Score = 0;
			seat.ScoreDt = -1;
			seat.Again = false;
			if (PlayerAt (seat) is Player p) {
				seat.Trophies = p.Trophies;
				seat.Gems = p.Gems;
			}
		}

		/// <summary>Pushes the table information to the seated players; the clock sends the start a few seconds later.</summary>
		internal void StartMatch (Table t)
		{
			t.State = "seated";
			t.Opened = DateTime.UtcNow;
			foreach (Seat seat in t.Seats)
				TablePush (t, seat, "cryl:iq:tableinfo", TableInfo (t, seat));
		}

		IEnumerable<XElement> TableInfo (Table t, Seat me)
		{
			XElement d = BattleData;
			yield return new XElement ("tablestate", "send_start_time");
			yield return new XElement ("type", t.Public ? "public" : "private");
			yield return new XElement ("maxplayers", 2);
			yield return new XElement ("dtime", t.Dtime);
			yield return new XElement ("current_dt", 0);
			yield return new XElement ("score_diff_to_gameover", (string)d.Attribute ("scoregap"));
			yield return new XElement ("cardspawntime", Setting ("cardevery") * t.Dtime);
			yield return new XElement ("arena", Find (me.Jid)?.Player.Arena ?? 1);
			foreach (Seat seat in t.Seats)
				yield return new XElement ("seat", new XElement ("index", seat.Index), new XElement ("player", seat.Jid), new XElement ("name", seat.Name),
					new XElement ("level", seat.Level), new XElement ("money", seat.Trophies), new XElement ("gems", seat.Gems), new XElement ("score", 0),
					new XElement ("angle", seat.Index == 1 ? 0 : 180),
					new XElement ("cardsopendt", string.Join (",", seat.Cards.Select (c => c.Key + ":" + c.Value))),
					new XElement ("spells_price", (string)d.Attribute ("spellprices")), new XElement ("slots_price", (string)d.Attribute ("slotprices")),
					new XElement ("slots_available", seat.Slots), seat.Spells.Count > 0 ? new XElement ("spell_available") : null, new XElement ("card_info"),
					new XElement ("saved_character", seat.Saved.Select (id => new XElement ("elementid", id))),
					new XElement ("spells_available", seat.SpellsLeft.Select (id => new XElement ("spell", new XElement ("cardtype", "spell"), new XElement ("elementid", id)))),
					new XElement ("character_selected", seat.Characters.Select (c => new XElement (c))), new XElement ("spell_selected", seat.Spells.Select (c => new XElement (c))));
		}

		/// <summary>The table's clock: seats the stand-in after the search, starts the match, syncs its time and plays the stand-in.</summary>
		void Tick (Table t)
		{
			double since = (DateTime.UtcNow - t.Opened).TotalSeconds;
			if (t.Seats.FirstOrDefault (x => !x.StandIn && !x.Left && Find (x.Jid) == null) is Seat gone)
				Leave (t, gone);
			else if (t.State == "waiting" && since >= Setting ("search")) {
				SeatStandIn (t);
				StartMatch (t);
			} else if (t.State == "over" && t.Seats.Any (x => x.Again) && since >= Setting ("search")) {
				// The stand-in takes the search time to want a rematch too.
				foreach (Seat bot in t.Seats.Where (x => x.StandIn && !x.Again))
					PlayAgain (t, bot);
			} else if (t.State == "seated" && since >= Setting ("start")) {
				t.State = "running";
				t.Started = DateTime.UtcNow;
				t.NextSync = 0;
				t.NextBot = Setting ("botevery");
				foreach (Seat seat in t.Seats)
					TablePush (t, seat, "cryl:iq:startinfo");
			} else if (t.State == "running") {
				int step = t.Step;
				if (step >= t.NextSync) {
					t.NextSync = step + 1000 / t.Dtime;
					foreach (Seat seat in t.Seats)
						TablePush (t, seat, "cryl:iq:time:sync", new XElement ("serverdt", Math.Max (1, step)));
				}
				Seat bot = t.Seats.FirstOrDefault (x => x.StandIn);
				if (bot != null && step >= t.NextBot) {
					t.NextBot = step + Setting ("botevery");
					List<int> hand = bot.Cards.Where (c => c.Value <= step).Take (3).Select (c => c.Key).ToList ();
					if (hand.Count == 3)
						Spawn (t, bot, CharacterFor (bot, hand), hand, 4 + bot.Counter++ % 3, step, (bot.Index * 1000 + bot.Counter).ToString ());
				}
			}
		}

		/// <summary>
		/// A spawn: a spell the seat holds, a character saved in its reserve, or three of its open cards, whose hand type
		/// names the deck's character. Answered with the card id, building and step; the broadcast goes to both seats.
		/// </summary>
		[Handles ("cryl:iq:spawn:character")]
		IEnumerable<XElement> SpawnCharacter (Session s, XElement q, XElement d)
		{
			XNamespace ns = q.Name.Namespace;
			string cardId = (string)q.Element (ns + "cardid");
			Seat seat = Seated (s, q, out Table t, new XElement ("cardid", cardId));
			int building = (int)q.Element (ns + "building"), step = t.Step, id = (int?)q.Element (ns + "elementid") ?? 0;
			List<int> hand = q.Elements (ns + "card_selected").Select (x => (int)x).ToList ();
			XElement unit;
			if (q.Element (ns + "spell") is XElement spell) {
				if (!seat.SpellsLeft.Remove ((int)spell.Element (ns + "elementid")))
					throw new GameError ("No such spell", new XElement ("cardid", cardId));
				unit = seat.Spells.First (x => (int)x.Element ("elementid") == (int)spell.Element (ns + "elementid"));
				hand.Clear ();
			} else if (q.Element (ns + "saved_character") != null) {
				if (!seat.Saved.Remove (id))
					throw new GameError ("No such character saved", new XElement ("cardid", cardId));
				unit = seat.Characters.First (x => (int)x.Element ("elementid") == id);
				hand.Clear ();
			} else if (!Open (seat, hand, step))
				throw new GameError ("Not enough cards", new XElement ("cardid", cardId));
			else
				unit = CharacterFor (seat, hand);
			Later (s, () => Spawn (t, seat, unit, hand, building, step, cardId));
			return new[] { new XElement ("cardid", cardId), new XElement ("building", building), new XElement ("time", step + 5) };
		}

		/// <summary>The player's seat at the table the request is addressed to (null when not seated there).</summary>
		Seat SeatAt (Session s, XElement q, out Table t)
		{
			t = Tables.GetValueOrDefault ((string)q.Parent.Attribute ("to") ?? "");
			return t?.Seats.FirstOrDefault (x => x.Jid == Bare (s) && !x.Left);
		}

		/// <summary>The seat of the player at the running table the request is addressed to; else the request is refused.</summary>
		Seat Seated (Session s, XElement q, out Table t, params object[] query)
		{
			Seat seat = SeatAt (s, q, out t);
			if (seat == null || t.State != "running")
				throw new GameError ("The match is not running", query);
			return seat;
		}

		/// <summary>Three different cards the seat holds, open by the step.</summary>
		static bool Open (Seat seat, List<int> hand, int step) =>
			hand.Count == 3 && hand.Distinct ().Count () == 3 && hand.All (c => seat.Cards.TryGetValue (c, out int open) && open <= step);

		/// <summary>A character saved into a free reserve slot from three open cards (its card id is the element id).</summary>
		[Handles ("cryl:iq:save:character")]
		IEnumerable<XElement> SaveCharacter (Session s, XElement q, XElement d)
		{
			XNamespace ns = q.Name.Namespace;
			XElement cardId = new XElement ("cardid", (string)q.Element (ns + "cardid"));
			Seat seat = Seated (s, q, out Table t, cardId);
			List<int> hand = q.Elements (ns + "card_selected").Select (x => (int)x).ToList ();
			if (seat.Saved.Count >= seat.Slots)
				throw new GameError ("No free slot", cardId);
			if (!Open (seat, hand, t.Step))
				throw new GameError ("Not enough cards", cardId);
			string type = HandType (hand);
			seat.Saved.Add ((int)CharacterFor (seat, hand).Element ("elementid"));
			seat.Hands [type] = seat.Hands.GetValueOrDefault (type) + 1;
			foreach (int card in hand)
				seat.Cards.Remove (card);
			return new[] { new XElement ("cardid", seat.Saved.Last ()) };
		}

		/// <summary>An extra spell for gems at the seat's next price (0: no more); one of the player's spells is pushed to it.</summary>
		[Handles ("cryl:iq:buyspell")]
		IEnumerable<XElement> BuySpell (Session s, XElement q, XElement d)
		{
			Seat seat = Seated (s, q, out Table t);
			int price = Pay (s, q, "spellprices", seat.SpellsBought, seat.Spells.Count > 0);
			seat.SpellsBought++;
			int id = (int)seat.Spells [t.Random.Next (seat.Spells.Count)].Element ("elementid");
			seat.SpellsLeft.Add (id);
			Later (s, () => {
				TablePush (t, seat, "cryl:iq:spell:available", new XElement ("playerid", seat.Jid), new XElement ("elementid", id), new XElement ("dt", t.Step * t.Dtime));
				PushMoney (s);
			});
			return new[] { new XElement ("diamond", price) };
		}

		/// <summary>A reserve slot for gems at the seat's next price (0: no more).</summary>
		[Handles ("cryl:iq:buysavecharslot")]
		IEnumerable<XElement> BuySaveCharSlot (Session s, XElement q, XElement d)
		{
			Seat seat = Seated (s, q, out Table t);
			int price = Pay (s, q, "slotprices", seat.SlotsBought, true);
			seat.SlotsBought++;
			seat.Slots++;
			Later (s, () => PushMoney (s));
			return new[] { new XElement ("diamond", price) };
		}

		/// <summary>Takes the gems of the n-th price of data.xml's list, which the request must offer; else refused.</summary>
		int Pay (Session s, XElement q, string prices, int n, bool buyable)
		{
			int [] list = ((string)BattleData.Attribute (prices)).Split (',').Select (int.Parse).ToArray ();
			int price = n < list.Length && buyable ? list [n] : 0;
			if (price == 0 || (int?)q.Element (q.Name.Namespace + "diamond") != price)
				throw new GameError ("Nothing to buy at this price");
			if (s.Player.Gems < price)
				throw new GameError ("Not enough gems");
			s.Player.Gems -= price;
			return price;
		}

		static XElement CharacterFor (Seat seat, List<int> hand) =>
			seat.Characters.FirstOrDefault (x => (string)x.Element ("combination").Attribute ("comb") == HandType (hand)) ?? seat.Characters [0];

		/// <summary>Broadcasts a unit or spell to the seats; with cards, they are used up and the hand counted.</summary>
		void Spawn (Table t, Seat seat, XElement unit, List<int> hand, int building, int step, string cardId)
		{
			string type = hand.Count == 3 ? HandType (hand) : null;
			foreach (int card in hand)
				seat.Cards.Remove (card);
			if (type != null)
				seat.Hands [type] = seat.Hands.GetValueOrDefault (type) + 1;
			foreach (Seat to in t.Seats)
				TablePush (t, to, "cryl:iq:broadcast:spawn:character", new XElement ("cardid", cardId), new XElement ("playerid", seat.Jid),
					new XElement ("elementid", (string)unit.Element ("elementid")), type == null ? null : new XElement ("cardindex", string.Join (",", hand)),
					new XElement ("combname", type), new XElement ("building", building), new XElement ("dt", step + 5), new XElement ("serverdt", step),
					new XElement ("health", (string)unit.Element ("health")), new XElement ("power", (string)unit.Element ("factor")),
					new XElement ("duration", (string)unit.Element ("duration")));   // it appears five steps on, in step on both screens
		}

		/// <summary>The hand type of three cards (1-52, thirteen per suit, ace high or low), as the client evaluates it.</summary>
		static string HandType (List<int> cards)
		{
			int [] r = cards.Select (c => (c % 13 + 11) % 13).OrderByDescending (x => x).ToArray ();
			bool suited = cards.Select (c => (c - 1) / 13).Distinct ().Count () == 1;
			bool run = r [0] - r [1] == 1 && r [1] - r [2] == 1 || r [0] == 12 && r [1] == 1 && r [2] == 0;
			int groups = r.Distinct ().Count ();
			return run && suited ? "PureSequence" : run ? "Sequence" : suited ? "Color" : groups == 1 ? "Trail" : groups == 2 ? "Pair" : "HighCard";
		}

		/// <summary>
		/// The clients' simulation logs (lines "step,cardid,lane,distance,health,score"; the card id's thousands
		/// are the owner's seat): each seat's score is the one in its latest line. With process, the match is over.
		/// </summary>
		[Handles ("cryl:iq:clientsync")]
		IEnumerable<XElement> ClientSync (Session s, XElement q, XElement d)
		{
			XNamespace ns = q.Name.Namespace;
			Table t = Tables.GetValueOrDefault ((string)q.Element (ns + "table") ?? "");
			if (t == null)
				throw new GameError ("No such table");
			string text = System.Text.Encoding.UTF8.GetString (Convert.FromBase64String ((string)q.Element (ns + "data") ?? ""));
			foreach (string [] f in text.Split ('\n', '\r').Select (l => l.Split (',')).Where (f => f.Length == 6)) {
				Seat seat = t.Seats.FirstOrDefault (x => x.Index == int.Parse (f [1]) / 1000);
				if (seat != null && int.Parse (f [0]) >= seat.ScoreDt) {
					seat.ScoreDt = int.Parse (f [0]);
					seat.Score = int.Parse (f [5]);
				}
			}
			bool process = q.Element (ns + "process") != null;
			if (process && t.State == "running") {
				t.State = "over";
				Later (s, () => Decide (t));
			}
			return new[] { process ? new XElement ("process") : null };
		}

		/// <summary>
		/// Ends the match: the higher score wins (a forfeit makes the leaver lose); each seat is pushed the winner, the
		/// series' wins at the table and its rewards; the players' Trail hands are counted.
		/// </summary>
		internal void Decide (Table t, Seat forfeit = null)
		{
			t.State = "over";
			Seat [] bySeat = t.Seats.OrderByDescending (x => x == forfeit ? int.MinValue : x.Score).ToArray ();
			Seat winner = forfeit == null && bySeat [0].Score == bySeat [1].Score ? null : bySeat [0];
			if (winner != null)
				winner.Won++;
			foreach (Seat seat in t.Seats)
				if (Find (seat.Jid) != null || seat.Left) {
					if (PlayerAt (seat) is Player p)
						p.Trails += seat.Hands.GetValueOrDefault ("Trail");
					List<XElement> rewards = t.Rewards (t, seat, winner == null ? null : winner == seat).ToList ();
					if (!seat.Left)
						TablePush (t, seat, "cryl:iq:broadcast:winner", new XElement ("winnerid", winner?.Jid ?? ""), winner == null ? new XElement ("draw", "1") : null,
							new XElement ("battleid", t.Jid.Split ('@') [0]), rewards, t.Seats.Select (x => new XElement ("player", new XElement ("playerid", x.Jid),
								new XElement ("index", x.Index), new XElement ("score", x.Score), new XElement ("win_count", x.Won),
								HandTypes.Reverse ().Select (h => new XElement ("hand", new XElement ("type", h), new XElement ("count", x.Hands.GetValueOrDefault (h)))))));
					if (Find (seat.Jid) is Session s)
						PushMoney (s);
				}
		}

		/// <summary>A public table's rewards: trophies won or lost and, for a win, a crown (up to the crown chest's) and a chest in the first free slot.</summary>
		IEnumerable<XElement> PublicRewards (Table t, Seat seat, bool? won)
		{
			Player p = PlayerAt (seat);
			if (p == null)
				yield break;
			long change = won == true ? Setting ("win") : won == false ? -Math.Min (p.Trophies, Setting ("loss")) : 0;
			p.Trophies += change;
			p.Games++;
			p.Wins += won == true ? 1 : 0;
			p.Streak = won == true ? p.Streak + 1 : 0;
			p.Winnings += Math.Max (0, change);
			if (won == true)
				p.Crowns = Math.Min (p.Crowns + 1, (int)Section ("cryl:iq:chest:info").Element ("crown").Attribute ("crowns"));
			yield return new XElement ("winamount", change);
			int slot = Enumerable.Range (1, 4).FirstOrDefault (i => p.Chests.All (c => c.Slot != i));
			if (won != true || slot == 0)
				yield break;
			string [] cycle = ((string)BattleData.Attribute ("chests")).Split (',');
			Chest chest = new Chest { Slot = slot, Type = cycle [(p.Wins - 1) % cycle.Length], Arena = p.Arena };
			p.Chests.Add (chest);
			XElement type = Section ("cryl:iq:chest:info").Elements ("chest").First (c => (string)c.Attribute ("id") == chest.Type);
			yield return new XElement ("winnerchest", new XElement ("slot", slot), new XElement ("chestid", chest.Type),
				new XElement ("unlockgems", (string)type.Attribute ("unlock_gems")), new XElement ("cardscount", (string)type.Attribute ("cardscount")),
				new XElement ("money", (string)type.Attribute ("money")), new XElement ("arena", chest.Arena), new XElement ("unlockduration", (string)type.Attribute ("duration")),
				new XElement ("time_remaining", (string)type.Attribute ("duration")), new XElement ("lock_state", chest.State));
		}

		/// <summary>A leave: during a match it is a forfeit; the table closes when no player is left at it.</summary>
		[Handles ("cryl:iq:leavetable")]
		IEnumerable<XElement> LeaveTable (Session s, XElement q, XElement d)
		{
			Seat seat = SeatAt (s, q, out Table t);
			if (seat == null)
				throw new GameError ("You are not at this table");
			Leave (t, seat);
			return TournamentLeave (t, s);
		}

		/// <summary>A seat leaves (or its player is gone): during a match it is a forfeit; the others are told the opponent left.</summary>
		void Leave (Table t, Seat seat)
		{
			seat.Left = true;
			if (t.State == "running")
				Decide (t, seat);
			foreach (Seat other in t.Seats.Where (x => !x.Left))
				TablePush (t, other, "cryl:iq:updateseat", new XElement ("kill", "oppleft"));
			if (t.Seats.All (x => x.Left || Find (x.Jid) == null))
				CloseTable (t);
		}

		/// <summary>A rematch asked for after the result: the other seat is told; when both want it a new match starts.</summary>
		[Handles ("cryl:iq:playagain")]
		IEnumerable<XElement> PlayAgain (Session s, XElement q, XElement d)
		{
			Seat seat = SeatAt (s, q, out Table t);
			if (seat == null || t.State != "over" || t.Seats.Any (x => x.Left))
				throw new GameError ("Your opponent has left");
			if (!t.Seats.Any (x => x.Again))
				t.Opened = DateTime.UtcNow;
			Later (s, () => PlayAgain (t, seat));
			return new XElement[0];
		}

		void PlayAgain (Table t, Seat seat)
		{
			seat.Again = true;
			foreach (Seat other in t.Seats.Where (x => x != seat))
				TablePush (t, other, "cryl:iq:broadcast:playagain", new XElement ("playerid", seat.Jid));
			if (t.Seats.All (x => x.Again)) {
				foreach (Seat x in t.Seats)
					Deal (t, x);
				StartMatch (t);
			}
		}

		/// <summary>A rematch given up: the player leaves the table and the other seat is told.</summary>
		[Handles ("cryl:iq:cancelrematch")]
		IEnumerable<XElement> CancelRematch (Session s, XElement q, XElement d)
		{
			Seat seat = SeatAt (s, q, out Table t);
			if (seat == null)
				throw new GameError ("You are not at this table");
			seat.Left = true;
			foreach (Seat other in t.Seats.Where (x => !x.Left))
				TablePush (t, other, "cryl:iq:cancelrematch", new XElement ("msg", seat.Name + " does not want a rematch"));
			if (t.Seats.All (x => x.Left || Find (x.Jid) == null))
				CloseTable (t);
			return new XElement[0];
		}

		/// <summary>Runs once the reply to the request being handled is sent (a push must follow the reply it goes with).</summary>
		void Later (Session s, Action a) => s.After += () => { lock (this) a (); };

		/// <summary>Pushes a query to a seated player (none to the stand-in) as an IQ set from the table's JID.</summary>
		void TablePush (Table t, Seat seat, string ns, params object[] content)
		{
			if (Find (seat.Jid) is Session s)
				s.Send (new XElement ("iq", new XAttribute ("type", "set"), new XAttribute ("id", "push" + Interlocked.Increment (ref pushes)),
					new XAttribute ("to", s.Jid), new XAttribute ("from", t.Jid), Ns (new XElement ("query", content), ns)));
		}
	}
}
