// Stands in for the game's server, chest side: unlocking a won chest (cryl:iq:unlockchest) starts its
// timer; opening a chest (cryl:iq:openchest) — the free chest once its timer has run out, the crown
// chest once enough crowns are won, a won chest once unlocked or at once for gems — gives the
// coins, gems and cards of its kind (data.xml's chests section) and restarts the free/crown timer.
using System.Xml.Linq;

namespace GameServer
{
	public partial class Server
	{
		[Handles ("cryl:iq:unlockchest")]
		IEnumerable<XElement> UnlockChest (Session s, XElement q, XElement d)
		{
			Player p = s.Player;
			string slot = (string)q.Element (q.Name.Namespace + "id");
			Chest c = p.Chests.Find (x => x.Slot.ToString () == slot && x.State == "locked");
			if (c == null)
				throw new GameError ("This chest can't be unlocked");
			if (p.Chests.Any (x => x.State == "unlocking" && Seconds (x.Ready) > 0))
				throw new GameError ("Another chest is unlocking");
			c.State = "unlocking";
			c.Ready = DateTime.UtcNow.AddSeconds ((int)ChestKind (c.Type).Attribute ("duration"));
			return new[] { new XElement ("id", c.Slot) };
		}

		/// <summary>chestid is the slot: the free chest's, the crown chest's or a won chest's; or a tournament prize's.</summary>
		[Handles ("cryl:iq:openchest")]
		IEnumerable<XElement> OpenChest (Session s, XElement q, XElement d)
		{
			Player p = s.Player;
			XElement info = Section ("cryl:iq:chest:info"), free = info.Element ("free"), crown = info.Element ("crown");
			string slot = (string)q.Element (q.Name.Namespace + "chestid");
			if (slot == (string)free.Attribute ("slot")) {
				if (Seconds (p.FreeChestAt) > 0)
					throw new GameError ("The free chest is not ready yet");
				p.FreeChestAt = DateTime.UtcNow.AddSeconds ((int)free.Attribute ("duration"));
				return GiveChest (s, (string)free.Attribute ("chestid"), (long)free.Attribute ("duration"));
			}
			if (slot == (string)crown.Attribute ("slot")) {
				if (p.Crowns < (int)crown.Attribute ("crowns") || Seconds (p.CrownChestAt) > 0)
					throw new GameError ("Win more crowns to open the crown chest");
				p.Crowns = 0;
				p.CrownChestAt = DateTime.UtcNow.AddSeconds ((int)crown.Attribute ("duration"));
				return GiveChest (s, (string)crown.Attribute ("chestid"), (long)crown.Attribute ("duration"));
			}
			if (ClaimTournament (s, slot) is List<XElement> prize)   // Tournaments.cs
				return prize;
			Chest c = p.Chests.Find (x => x.Slot.ToString () == slot);
			if (c == null)
				throw new GameError ("No chest in this slot");
			// Opening before the unlock ends costs the unlock gems in proportion to the time left.
			XElement kind = ChestKind (c.Type);
			long duration = (long)kind.Attribute ("duration"), left = c.State == "locked" ? duration : Seconds (c.Ready);
			long cost = left == 0 ? 0 : (long)Math.Ceiling ((long)kind.Attribute ("unlock_gems") * (double)left / duration);
			if (p.Gems < cost)
				throw new GameError ("Not enough gems", new XElement ("buygems"));
			p.Gems -= cost;
			p.Chests.Remove (c);
			return GiveChest (s, c.Type, 0);
		}

		XElement ChestKind (string id)
		{
			return Section ("cryl:iq:chest:info").Elements ("chest").First (t => (string)t.Attribute ("id") == id);
		}

		/// <summary>
		/// Gives the session's player a chest of a kind (data.xml chests: its money, its gems and
		/// cardscount cards drawn from the catalogue's cards of the player's arena or below; a card not
		/// owned yet joins the player's cards) and returns the reply children OpenChestTask and
		/// PurchaseChestNotifierTask read: gems (the balance before gemsgained, which the client adds),
		/// duration (the slot's next timer), money, gemsgained, character*. The money push follows the reply.
		/// </summary>
		internal List<XElement> GiveChest (Session s, string kind, long duration)
		{
			Player p = s.Player;
			XElement k = ChestKind (kind);
			int[] pool = Section ("cryl:iq:characterDetails").Elements ("character")
				.Where (c => (int)c.Element ("unlockarena") <= p.Arena).Select (c => (int)c.Element ("id")).ToArray ();
			IEnumerable<int> drawn = Enumerable.Range (0, (int)k.Attribute ("cardscount")).Select (i => pool [Random.Shared.Next (pool.Length)]);
			return ChestReply (s, duration, (long?)k.Attribute ("money") ?? 0, (long?)k.Attribute ("gems") ?? 0, drawn);
		}

		/// <summary>Gives the player a chest's money, gems and drawn cards and returns GiveChest's reply children.</summary>
		internal List<XElement> ChestReply (Session s, long duration, long money, long gems, IEnumerable<int> drawn)
		{
			Player p = s.Player;
			p.Coins += money;
			p.Gems += gems;
			List<XElement> reply = new List<XElement> { new XElement ("gems", p.Gems - gems), new XElement ("duration", duration),
				new XElement ("money", money), new XElement ("gemsgained", gems) };
			foreach (IGrouping<int, int> g in drawn.GroupBy (id => id)) {
				Card own = p.Cards.Find (x => x.Id == g.Key);
				bool added = own == null;
				if (added)
					p.Cards.Add (own = new Card { Id = g.Key, Level = 1 });
				own.Count += g.Count ();
				reply.Add (new XElement ("character", new XElement ("cardid", g.Key), new XElement ("count", g.Count ()), added ? new XElement ("new_char") : null));
			}
			s.After += () => PushMoney (s);
			return reply;
		}
	}
}
