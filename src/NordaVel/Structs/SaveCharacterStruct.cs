/*
 * Describes a character or spell saved for a player: element type and id, chosen card indexes and
 * spell type.
 */
using System.Collections.Generic;

namespace NordaVel.Structs
{
	public class SaveCharacterStruct
	{
		public string playerId;
		public ElementType elementType;
		public int elementId;
		public List<int> cardSelected;
		public SpellType spellType;

		public SaveCharacterStruct ()
		{
			this.cardSelected = new List<int> ();
		}
	}
}
