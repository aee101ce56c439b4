namespace NordaVel.Structs
{
	using System.Collections.Generic;

	/// <summary>
	/// Hand Cards information ie floor and wild card of the player .
	/// </summary>
	public class HandCardsInfoStruct
	{
		/// <summary>
		/// The table identifier.
		/// </summary>
		public string m_tableId;

		/// <summary>
		/// The wildcard.
		/// </summary>
		public string m_wildcard;

		/// <summary>
		/// The floorcard.
		/// </summary>
		public string m_floorcard;

		/// <summary>
		/// The wild card list.
		/// </summary>
		public List<string> m_cards;

		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.HandCardsInfoStruct"/> class.
		/// </summary>
		public HandCardsInfoStruct()
		{
			// The card list starts empty; the wildcard and floorcard stay null until set.
			this.m_cards = new List<string> ();
		}
	}
}
