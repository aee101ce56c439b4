namespace NordaVel.Structs
{
	using System;

	/// <summary>
	/// Bet Information like Bet for an player .
	/// </summary>
	public class BetInfo
	{
		/// <summary>
		/// The table identifier.
		/// </summary>
		public String tableId;

		/// <summary>
		/// Building the bet belongs to, sent alongside the table identifier.
		/// </summary>
		public String buildingId;

		/// <summary>
		/// The identifier of the player
		/// </summary>
		public String playerId;
		
		/// <summary>
		/// Start time of the bet, held as a double rather than a long.
		/// </summary>
		public double startTime;

		/// <summary>
		/// The bet of that player.
		/// </summary>
		public String bet;
		
		/// <summary>
		/// Error text carried with the bet; stays null unless something sets it.
		/// </summary>
		public String error;
	}
}
