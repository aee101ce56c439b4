namespace NordaVel.Structs
{
	using System.Collections.Generic;

    

	/// <summary>
	/// NordaVel Player which have information about all the player .
	/// </summary>
	public class NordaVelPlayerStruct
	{
		/// <summary>
		/// The player identifier.
		/// </summary>
		public string m_playerId;

		/// <summary>
		/// The player's index in the game room  .
		/// </summary>
		public int m_playerIndex;

		/// <summary>
		/// The amount won by the player.
		/// </summary>
		public string m_winAmount;

		/// <summary>
		/// The win reason by the player.
		/// </summary>
		public string m_winReason;

		/// <summary>
		/// The cards in player's hand.
		/// </summary>
		public List<string> m_cards;

		/// <summary>
		/// The card used.
		/// </summary>
        public List<cardInfoStruct> cardUsedInfo;

		/// <summary>
		/// The dealer's refund .
		/// </summary>
		public int m_dealerRefund;

		/// <summary>
		/// The old cards..
		/// </summary>
		public List<string>oldCards;

		/// <summary>
		/// Score Of the player.
		/// </summary>
		public string m_score;
        public int winCount;

		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.NordaVelPlayerStruct"/> class.
		/// </summary>
		public NordaVelPlayerStruct()
		{
			// Lists and strings start empty rather than null so result handling can iterate and
			// compare without null checks.
			this.m_cards = new List<string> ();
			this.oldCards = new List<string> ();
            this.cardUsedInfo = new List<cardInfoStruct>();
			this.m_winReason = string.Empty;
			this.m_winAmount = string.Empty;
			this.m_playerId = string.Empty;
			this.m_dealerRefund = 0;
            winCount = 0;
			this.m_score = string.Empty;
		}
	}

    /// <summary>
    /// Hand name together with how often it was used and which card indexes it used.
    /// </summary>
    public class cardInfoStruct
    {
        public string hand_Name;
        public int usedCount;
        public List<int>cardIndex;
        public cardInfoStruct()
        {
            this.cardIndex = new List<int>();
            hand_Name = string.Empty;
        }
    }
}
