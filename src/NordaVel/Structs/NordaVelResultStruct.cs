namespace NordaVel.Structs
{
	using System.Collections.Generic;

	/// <summary>
	/// Nordavel result .
	/// </summary>
	public class NordaVelResultStruct
	{
		/// <summary>
		/// The table identifier.
		/// </summary>
		public string m_tableId;
        public string unique_ID;
        public int chestCount;

        public int tournamentWinCount;
        public int tournamentLoseCount;

        /// <summary>
        /// The amount received in case of draw.
        /// </summary>
        public string draw;

		/// <summary>
		/// The amount won by player.
		/// </summary>
		public string m_winAmount;

		/// <summary>
		/// The list of common players present in the game.
		/// </summary>
		public List<NordaVelPlayerStruct> m_players;

		/// <summary>
		/// The timeout.
		/// </summary>
		public long m_timeout;

		/// <summary>
		/// if the result is forced .
		/// </summary>
		public bool m_isForcedShow;

		/// <summary>
		/// The identifier of the winner player.
		/// </summary>
		public string m_winnerPlayerId;

		/// <summary>
		/// The winning reason for the player.
		/// </summary>
		public string m_winReason;

		/// <summary>
		/// To check for result display.
		/// </summary>
		public bool m_displayResult;

		/// <summary>
		/// The is tournament .
		/// </summary>
		public bool isTournament;

		/// <summary>
		/// Details of the winner for the chest that is recieved in this result.
		/// </summary>
		public ChestSlot m_winChestDetails;

		/// <summary>
		/// Initializes a new instance of the <see cref="NordaVel.Structs.NordaVelResultStruct"/> class .
		/// </summary>
		public NordaVelResultStruct()
		{
            this.chestCount = 0;
            // -1 in both tournament counts means the result carried no tournament counts; 0 would
            // be a real count.
            tournamentLoseCount = -1;
            tournamentWinCount = -1;
            this.draw = string.Empty;
			this.m_tableId = string.Empty;
			this.m_winnerPlayerId = string.Empty;
			this.m_winReason = string.Empty;
			m_players = new List<NordaVelPlayerStruct> ();
		}
	}
}
