/*
 * Classifies a hand given as card indices. GetHandType decodes each index into a Card and sorts
 * the cards through Hand. ReturnHandType tests for a straight and a single suit before looking at
 * rank groups. The caller's list is then overwritten with each card's rank value plus 2, in
 * descending order.
 */
using System.Collections.Generic;
using System.Linq;

namespace NordaVel.Helpers
{
	public class HandEvaluator {

		public HandType GetHandType(List<int> cardIndexList_)
		{

			List<Card> cards = new List<Card>();

			foreach(int index in cardIndexList_)
			{
				Card card = getCardFromIndex(index);
				cards.Add(card);
				                              
			}

			Hand hand = new Hand(cards);

			HandType type= ReturnHandType(hand);

			// The input list is replaced in place, so afterwards callers read sorted rank numbers
			// from it rather than the original indices.
			cardIndexList_.Clear();

			for (int i=0 ;i<hand.m_cards.Count;i++)
			{
				int index = (int)hand.m_cards[i].Rank;
				index = index + 2;
				cardIndexList_.Add(index);
			}
			return type;
		}


		private Card getCardFromIndex(int cardIndex_)
		{
			Rank rank;
			Suit suit;
			
			// Indices run in blocks of 13 per suit, starting at 1. Index 15 gives temp 2 and suit
			// value 1, so rank value 0; index 13 gives King of suit 0, and 14 gives Ace of suit 1.
			int temp = cardIndex_ % 13;
			
			int number = (cardIndex_ - 1) / 13;
			suit = (Suit)number;
			if (temp == 1)
			{
				rank = Rank.Ace;
			}
			else if (temp == 0)
			{
				rank = Rank.King;
			}
			else
			{
				rank = (Rank)temp - 2;
			}
			
			Card card = new Card(rank,suit);
			
			return card;
		}


		private HandType ReturnHandType(Hand hand)
		{
			bool isSameSuit = hand.m_cards.Select (c => c.Suit).Distinct().Count () == 1;
			var isStraight = IsStraight (hand);
			if(isStraight && isSameSuit)
			{
				return HandType.PureSequence;
			}
			else if(isStraight)
			{
					return HandType.Sequence;
				}
			else if(isSameSuit)
			{
				return HandType.Color;
			}

			var groups = hand.m_cards.GroupBy( c => c.Rank);

			// A single rank group means every card shares one rank; two groups are reported as
			// Pair.
			if (groups.Count() == 1)
			{
				return HandType.Trail;
			}
			else if(groups.Count() == 2){
				return HandType.Pair;
			}
			else{
			return HandType.HighCard;
			}
		
			
		}
		

		bool IsStraight(Hand hand)
		{
			// Reads only the first, second and last sorted cards, so it needs at least two cards
			// and checks runs of three.
			var high = hand.m_cards.First ();
			var low = hand.m_cards.Last ();



			int indexHigh = (int)high.Rank;
			int indexLow = (int)low.Rank;
			int indexMiddle = (int)hand.m_cards [1].Rank;



			if (indexHigh - indexMiddle == 1 && indexMiddle - indexLow == 1) {

				return true;

			}

			// An Ace with a rank-0 low card and a Three in the middle also counts as a run, with
			// the Ace playing low.
			if (high.Rank == Rank.Ace && (int)low.Rank == 0) {
				if (hand.m_cards [1].Rank == Rank.Three) {
					return true;
				}

			}


			return false;
		}
}
}
