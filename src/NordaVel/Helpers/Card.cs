/*
 * An immutable card value pairing a Rank and a Suit. The private setters mean both are fixed by
 * the constructor, which chains to this() so a struct can assign its auto-properties.
 */
using System;

namespace NordaVel.Helpers
{
	public struct Card : IEquatable<Card>
	{
		public Card (Rank rank, Suit suit) : this ()
		{
			
			this.Suit = suit;
			this.Rank = rank;
		}
		
		public Suit Suit {
			get;
			private set;
		}
		
		public Rank Rank {
			get;
			private set;
		}
		
		/// <summary>
		/// Equality compares both suit and rank.
		/// </summary>
		public bool Equals (Card other)
		{
			if (other.Suit == this.Suit && other.Rank == this.Rank) {
				return true;
			}
			return false;
		}
	}
}
