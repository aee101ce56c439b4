namespace NordaVel.Structs
{
	using System;

	/// <summary>
	/// Result information for player who won .
	/// </summary>
	public class ResultInfo
	{
		/// <summary>
		/// The identifier of the player who has won  .
		/// </summary>
		public String playerIdWon;
	}

    /// <summary>
    /// Arena change notice; defaults are id 0 and an empty message.
    /// </summary>
    public class ArenaChangedStruct
    {
        public int newArenaId;
        public string messageToShow;
        public ArenaChangedStruct()
        {
            newArenaId = 0;
            messageToShow = string.Empty;
        }
    }
}
