// Stands in for the game's server, tournament side: the tournaments of data.xml (their times counting
// from the server's start) with each player's entry and win and loss counts (cryl:iq:tournamentinfo),
// joining one for its fee in coins or gems (cryl:iq:jointournament), tournament battles (a table join with
// the tournament flag, on Battle.cs's tables, whose winner push carries the counts) and the claim of the
// prize reached (an open-chest request with the prize's chestid).
using System.Xml.Linq;

namespace GameServer
{
	public partial class Player
	{
		/// <summary>The tournament joined and not yet claimed (null: none), and its counts.</summary>
		public string Tournament;
		public int TournamentWins, TournamentLosses;
	}

	public partial class Server
	{
		readonly DateTime tournamentsFrom = DateTime.UtcNow;

		XElement TournamentOf (string id) => Section ("cryl:iq:tournamentinfo").Elements ("tournament").FirstOrDefault (t => (string)t.Element ("id") == id);
		DateTime At (XElement t, string time) => tournamentsFrom.AddSeconds ((long)t.Element (time));

		/// <summary>Over for the player: all its games won, three lost, or the time up.</summary>
		bool Claimable (Player p, XElement t) => p.TournamentWins >= (int)t.Element ("total_game") || p.TournamentLosses >= 3 || Seconds (At (t, "end_time")) == 0;

		XElement Counts (Player p, string win, string loss) => new XElement ("tournament", new XElement (win, p.TournamentWins), new XElement (loss, p.TournamentLosses));

		[Handles ("cryl:iq:tournamentinfo")]
		IEnumerable<XElement> Tournaments (Session s, XElement q, XElement d) => d.Elements ("tournament").Select (t => {
			Player p = s.Player;
			bool mine = p.Tournament == (string)t.Element ("id");
			XElement e = new XElement (t.Name, t.Elements ());
			Set (Set (e, "start_time", Seconds (At (t, "start_time"))), "end_time", Seconds (At (t, "end_time")));
			Set (Set (e, "win", mine ? p.TournamentWins : 0), "lose", mine ? p.TournamentLosses : 0);
			if (mine)
				e.Add (new XElement ("inprogress"));
			return e;
		});

		/// <summary>Joins an open tournament, paying its fee in what its fee attribute names.</summary>
		[Handles ("cryl:iq:jointournament")]
		IEnumerable<XElement> JoinTournament (Session s, XElement q, XElement d)
		{
			Player p = s.Player;
			string id = (string)q.Element (q.Name.Namespace + "id");
			XElement t = TournamentOf (id);
			if (t == null)
				throw new GameError ("No such tournament");
			if (p.Tournament != null)
				throw new GameError ("You can join one tournament at a time.");
			if (Seconds (At (t, "start_time")) > 0 || Seconds (At (t, "end_time")) == 0)
				throw new GameError ("This tournament is not open");
			long fee = (long)t.Element ("join_fee");
			bool gems = (string)t.Attribute ("fee") == "gems";
			if ((gems ? p.Gems : p.Coins) < fee)
				throw new GameError (gems ? "Not enough gems" : "Not enough coins");
			if (gems)
				p.Gems -= fee;
			else
				p.Coins -= fee;
			p.Tournament = id;
			p.TournamentWins = p.TournamentLosses = 0;
			s.After += () => PushMoney (s);
			return new[] { new XElement ("id", id) };
		}

		/// <summary>
		/// A table join with the tournament flag (Battle.cs JoinTable): seats the player at a waiting tournament
		/// table, else at a new one that seats the stand-in after the search; the table's rewards are the counts.
		/// </summary>
		IEnumerable<XElement> JoinTournamentTable (Session s, XElement q)
		{
			XElement t = TournamentOf (s.Player.Tournament);
			if (t == null)
				throw new GameError ("Join a tournament first");
			if (Claimable (s.Player, t))
				throw new GameError ("The tournament is over: claim your prize");
			Table table = Tables.Values.FirstOrDefault (x => x.State == "waiting" && x.Rewards == TournamentRewards) ?? OpenTable (false);
			table.Rewards = TournamentRewards;
			SeatPlayer (table, s, (string)q.Element (q.Name.Namespace + "deck_ele"));
			if (table.Seats.Count == 2)
				Later (s, () => StartMatch (table));
			q.Parent.SetAttributeValue ("to", table.Jid);
			return new XElement[0];
		}

		/// <summary>A tournament seat's result: a win or a loss counted (a draw neither); the push carries the counts.</summary>
		IEnumerable<XElement> TournamentRewards (Table t, Seat seat, bool? won)
		{
			Player p = PlayerAt (seat);
			if (p?.Tournament == null)
				yield break;
			p.TournamentWins += won == true ? 1 : 0;
			p.TournamentLosses += won == false ? 1 : 0;
			yield return Counts (p, "win", "loss");
		}

		/// <summary>The leave reply's counts at a tournament table (Battle.cs LeaveTable).</summary>
		IEnumerable<XElement> TournamentLeave (Table t, Session s) =>
			t.Rewards == TournamentRewards && s.Player.Tournament != null ? new[] { Counts (s.Player, "win_count", "lose_count") } : new XElement[0];

		/// <summary>
		/// The claim (Chests.cs OpenChest) of the player's tournament prize chest: null when chestid is not its
		/// chestid. Gives the highest chest_data tier reached (wins,cards,rare,epic,gems): its gems and its cards,
		/// rare and epic ones of those types, the rest common, of the player's arena or below; the entry ends.
		/// </summary>
		internal List<XElement> ClaimTournament (Session s, string chestid)
		{
			Player p = s.Player;
			XElement t = TournamentOf (p.Tournament), prize = t?.Element ("prize");
			if (prize == null || (string)prize.Element ("chestid") != chestid)
				return null;
			if (!Claimable (p, t))
				throw new GameError ("The tournament is not over yet");
			int[] tier = ((string)prize.Element ("chest_data")).Split (';').Select (x => x.Split (',').Select (int.Parse).ToArray ())
				.LastOrDefault (x => x [0] <= p.TournamentWins) ?? new int[5];
			p.Tournament = null;
			XElement[] cards = Section ("cryl:iq:characterDetails").Elements ("character").Where (c => (int)c.Element ("unlockarena") <= p.Arena).ToArray ();
			int Draw (string type) { int[] ids = cards.Where (c => (string)c.Element ("type") == type).Select (c => (int)c.Element ("id")).ToArray (); return ids [Random.Shared.Next (ids.Length)]; }
			IEnumerable<int> drawn = Enumerable.Range (0, tier [1]).Select (i => Draw (i < tier [2] ? "rare" : i < tier [2] + tier [3] ? "epic" : "common"));
			return ChestReply (s, 0, 0, tier [4], drawn);   // Chests.cs
		}
	}
}
