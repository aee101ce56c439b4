// Stands in for the game's server, shop side: the product list (data.xml's products, each card's XP
// prices less the cards the player has bought), gems spent by that list on coins, card XP and chests
// (opened at once), the offers the operators push, a watched video's reward (the list's videogems; the
// client reports the video itself), and payment receipts, which it refuses (it has no store to check
// them with; the error carries no code, so never 409).
using System.Xml.Linq;

namespace GameServer
{
	public partial class Player
	{
		/// <summary>Card-XP product id to the number of its cards bought.</summary>
		public Dictionary<string, int> XpBought = new Dictionary<string, int> ();
	}

	public partial class Server
	{
		[Handles ("cryl:iq:productlist")]
		IEnumerable<XElement> Products (Session s, XElement q, XElement d) => d.Elements ().Select (e => e.Element ("xp_price_list") == null
			? new XElement (e) : Set (new XElement (e), "xp_price_list", string.Join (",", XpPrices (s.Player, e))));

		static int[] XpPrices (Player p, XElement product) => ((string)product.Element ("xp_price_list")).Split (',').Select (int.Parse)
			.Skip (p.XpBought.GetValueOrDefault ((string)product.Element ("productid"))).ToArray ();

		/// <summary>The product of a group that the request's id names.</summary>
		XElement Product (XElement q, string group)
		{
			string id = (string)q.Element (q.Name.Namespace + "id");
			return Section ("cryl:iq:productlist").Elements ("product").FirstOrDefault (e => (string)e.Element ("productid") == id
				&& (string)e.Element ("group") == group) ?? throw new GameError ("No such product");
		}

		static void Spend (Player p, long gems, params object[] query)
		{
			if (p.Gems < gems)
				throw new GameError ("Not enough gems", query);
			p.Gems -= gems;
		}

		[Handles ("cryl:iq:purchasecoin")]
		IEnumerable<XElement> BuyCoins (Session s, XElement q, XElement d)
		{
			XElement product = Product (q, "coins"), id = product.Element ("productid");
			Spend (s.Player, (long)product.Element ("cost"), new XElement (id), new XElement ("buygems"));
			s.Player.Coins += (long)product.Element ("value");
			s.After += () => PushMoney (s);
			return new[] { new XElement ("id", (string)id), new XElement ("gems", s.Player.Gems), new XElement ("money", s.Player.Coins) };
		}

		[Handles ("cryl:iq:purchasecharacter")]
		IEnumerable<XElement> BuyCardXp (Session s, XElement q, XElement d)
		{
			Player p = s.Player;
			XElement product = Product (q, "character");
			string id = (string)product.Element ("productid");
			bool all = q.Element (q.Name.Namespace + "all_char") != null;
			int[] prices = XpPrices (p, product);
			if (prices.Length == 0)
				throw new GameError ("All cards of this character are bought", new XElement ("refresh_shop"));
			int n = all ? prices.Length : 1;
			Spend (p, prices.Take (n).Sum (), new XElement ("buygems"));
			p.XpBought [id] = p.XpBought.GetValueOrDefault (id) + n;
			Card card = p.Cards.Find (c => c.Id == int.Parse (id));
			if (card == null)
				p.Cards.Add (card = new Card { Id = int.Parse (id), Level = 1 });
			card.Count += n;
			return new[] { new XElement ("id", id), all ? new XElement ("all_char") : null, new XElement ("gems", p.Gems), new XElement ("xp", card.Count) };
		}

		/// <summary>A chest product is opened on purchase: its name is the chest kind.</summary>
		[Handles ("cryl:iq:purchasechest")]
		IEnumerable<XElement> BuyChest (Session s, XElement q, XElement d)
		{
			XElement product = Product (q, "chest");
			Spend (s.Player, (long)product.Element ("cost"), new XElement ("buygems"));
			return GiveChest (s, (string)product.Element ("name"), 0).Prepend (new XElement ("id", (string)product.Element ("productid")));
		}

		[Handles ("melvizo:iq:payment")]
		IEnumerable<XElement> Payment (Session s, XElement q, XElement d) => throw new GameError ("The purchase could not be verified");

		[Handles ("cryl:iq:videoinapp")]
		IEnumerable<XElement> VideoReward (Session s, XElement q, XElement d)
		{
			s.Player.Gems += (long)Section ("cryl:iq:productlist").Element ("videogems");
			s.After += () => PushMoney (s);
			return new XElement[0];
		}

		/// <summary>An operator's offer to a connected player: gems, and a chest of a kind opened for them.</summary>
		[Command ("offer", "offer <user> <gems> [chest kind]")]
		string OfferCommand (string[] args)
		{
			long gems = 0;
			Session s = args.Length < 2 || !long.TryParse (args [1], out gems) ? null
				: Sessions ().FirstOrDefault (x => x.Player != null && x.Account == args [0].ToLowerInvariant ());
			if (s == null || args.Length > 2 && !Section ("cryl:iq:chest:info").Elements ("chest").Any (k => (string)k.Attribute ("id") == args [2]))
				return "offer <user> <gems> [chest kind], to a connected user";
			s.Player.Gems += gems;
			List<XElement> chest = args.Length > 2 ? GiveChest (s, args [2], 0) : new List<XElement> ();
			Push (s, "cryl:iq:offerreceive", new XElement ("gems", gems), chest.Count == 0 ? null : new XElement ("chest", new XElement ("chestid", args [2]),
				new XElement ("gems", (string)chest.Find (e => e.Name == "gemsgained")), chest.Where (e => e.Name == "character")), chest.Find (e => e.Name == "money"));
			Interlocked.Exchange (ref s.After, null)?.Invoke ();
			return "offer sent to " + s.Account;
		}
	}
}
