// Stands in for the game's server, deck and card side: upgrading a card (cryl:iq:update:character)
// spends the cards and gems its level asks for (data.xml's card catalogue) and raises its level.
using System.Xml.Linq;

namespace GameServer
{
	public partial class Server
	{
		[Handles ("cryl:iq:update:character")]
		IEnumerable<XElement> UpgradeCard (Session s, XElement q, XElement d)
		{
			Player p = s.Player;
			XElement cards = Section ("cryl:iq:characterDetails");
			int id = (int)q.Element (q.Name.Namespace + "id");
			Card card = p.Cards.Find (c => c.Id == id);
			if (card == null)
				throw new GameError ("This card is locked");
			XElement now = Cards (p, cards).First (c => (int?)c.Element ("id") == id);
			int target = (int)now.Element ("targetxp");
			long cost = (long)now.Element ("upgradevalue");
			if (card.Level >= ((string)cards.Attribute ("targetxp")).Split (',').Length)
				throw new GameError ("This card is at its highest level");
			if (card.Count < target)
				throw new GameError ("Collect " + target + " cards to upgrade");
			if (p.Gems < cost)
				throw new GameError ("Not enough gems", new XElement ("buygems"));
			p.Gems -= cost;
			card.Count -= target;
			card.Level++;
			return new[] { new XElement ("gems", p.Gems), Cards (p, cards).First (c => (int?)c.Element ("id") == id) };
		}
	}
}
