/*
 * Maps a character id to its hand type and a list of card-index arrays, starting at
 * HandType.Nothing.
 */
using System.Collections.Generic;

using NordaVel.Helpers;

namespace NordaVel.Structs
{
	public class SpecialCharacterCardStruct
	{
		public int characterId;
		public List<int[]> cardIndexList;
		public HandType handType;

		public SpecialCharacterCardStruct ()
		{
			this.handType = HandType.Nothing;
			this.cardIndexList = new List<int[]> ();
		}
	}
}
