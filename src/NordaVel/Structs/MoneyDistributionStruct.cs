namespace NordaVel.Structs
{
	using System.Collections.Generic;

	/// <summary>
	/// Money distribution pool structure.
	/// </summary>
	public class MoneyDistributionStruct
	{
		/// <summary>
		/// The table identifier.
		/// </summary>
		public string m_tableId;

		/// <summary>
		/// The observer seats .
		/// </summary>
		public List<WinningPlayersStruct> m_seats;

		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.MoneyDistributionStruct"/> class.
		/// </summary>
		public MoneyDistributionStruct()
		{
			// Seats start as an empty list.
			this.m_seats = new List<WinningPlayersStruct> ();
		}
	}

	/// <summary>
	/// Structure for Winning informaton in the game for player .
	/// </summary>
	public class WiningInfoStruct
	{
		/// <summary>
		/// The kickers cards.
		/// </summary>
		public List<string> m_kickers;

		/// <summary>
		/// The m_cards in player's hand.
		/// </summary>
		public List<string> m_cards;

		/// <summary>
		/// Information about the hand .
		/// </summary>
		public string m_handInfo;

		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.WiningInfoStruct"/> class.
		/// </summary>
		public WiningInfoStruct()
		{
			// Both card lists start empty rather than null.
			this.m_kickers = new List<string> ();
			this.m_cards = new List<string> ();
		}
	}

	/// <summary>
	/// Winning players structure with details .
	/// </summary>
	public class WinningPlayersStruct
	{
		/// <summary>
		/// The amount won .
		/// </summary>
		public string m_wonamount;

		/// <summary>
		/// The player's card.
		/// </summary>
		public List<string> m_cards;

		/// <summary>
		/// The winning info for the player.
		/// </summary>
		public WiningInfoStruct m_winningInfoStruct = new WiningInfoStruct ();

		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.WinningPlayersStruct"/> class.
		/// </summary>
		public WinningPlayersStruct ()
		{
			this.m_cards = new List<string> ();
		}
	}
}
