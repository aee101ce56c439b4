namespace NordaVel.Structs
{
	using System.Collections.Generic;

	/// <summary>
	/// Nordavel table information .
	/// </summary>
	public class NordaVelTableInfoStruct
	{
        /// <summary>
        /// Both lists have private setters and are created once in the constructor; callers fill
        /// them rather than replace them.
        /// </summary>
        public List<PlayerSpawnInfo> characterList { get; private set; }
        public List<SpellType> SpellList { get; private set; }
        /// <summary>
		/// The table identifier.
		/// </summary>
		public string m_tableId;

		/// <summary>
		/// The type of the table.
		/// </summary>
		public string m_tableType;

		/// <summary>
		/// The maximum players.
		/// </summary>
		public string m_maxPlayers;

		/// <summary>
		/// The boot value of the table.
		/// </summary>
		public string m_bootValue;
        public int totalCharactersSpawned;

		/// <summary>
		/// The table level.
		/// </summary>
		public string m_tableLevel;

        public int nextCardUnlockTime;

        public int allowedScoreDiffForGameOver;

		/// <summary>
		/// The time of turn.
		/// </summary>
		public long m_tableTimeout;
		
		public PlayerTurn playerTurn;

		/// <summary>
		/// The state of the table.
		/// </summary>
		public string m_tableState;
        
        public int cameraAngle;

        public int cardsUnlocked;
        public int cardUsed;

        public int startDT;
        public long totalGameTime;

		/// <summary>
		/// The seat info .
		/// </summary>
		public List<SeatInfoStruct> m_seats;
		
        public int arenaId;

        public int deltaTime;

        public int fight_distance;

        public int sync_time_for_delay;
        public int max_simulation_time_diff;
        public int allowed_dt_diff;
		
		public NordaVelResultStruct winnerState;
        public NordaVelTableInfoStruct()
		{
            // Default score gap for ending the game is 50 unless the server sends another value.
            allowedScoreDiffForGameOver = 50;
            // Every nested object is created up front, so a fresh table info never has null
            // collections, turn or winner state.
            this.playerTurn = new PlayerTurn();
            this.m_seats = new List<SeatInfoStruct>();
            this.characterList = new List<PlayerSpawnInfo>();

            this.SpellList = new List<SpellType>();
            this.winnerState = new NordaVelResultStruct();
            // Default card unlock interval is 1000 until the server overrides it.
            this.nextCardUnlockTime = 1000;
            startDT = 0;
        }
	}
}
