namespace NordaVel.Structs
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Card Infor for cards which have been distrubuted to every player .
	/// </summary>
	public class CardInfo
	{
		/// <summary>
		/// The table identifier.
		/// </summary>
		public String tableId;

		/// <summary>
		/// The player identifier.
		/// </summary>
		public String playerId;

		/// <summary>
		/// List of cards distributed .
		/// </summary>
		public List<String> cards;

		/// <summary>
		/// The chaal minimum.
		/// </summary>
		public int chaalMin;

		/// <summary>
		/// The chaal max.
		/// </summary>
		public int chaalMax;

		/// <summary>
		/// The chaal inc.
		/// </summary>
		public int chaalInc;

		/// <summary>
		/// The state.
		/// </summary>
		public ShowSideShowState state;
	}
}
