/*
 * Holds cards sorted by Rank from highest to lowest, fixed once at construction.
 */
using System.Collections.Generic;
using System.Linq;

namespace NordaVel.Helpers
{
	public class Hand
	{

		public Hand(IEnumerable<Card> cards)
		{
			m_cards = cards.OrderByDescending(c => c.Rank).ToList();
		}

		public List<Card> m_cards {
			get;
			private set;
		}

	}

}
