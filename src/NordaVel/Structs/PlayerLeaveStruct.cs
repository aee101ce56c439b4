/*
 * Reports a player leaving a table. The tournament counts start at -1, a value that
 * TournamentStruct's count setters ignore.
 */
namespace NordaVel.Structs
{
	public class PlayerLeaveStruct
	{
		public string tableId;
		public bool isTournament;
		public int tournamentWinCount;
		public int tournamentLoseCount;
		public PlayerLeaveStruct ()
		{
			this.tableId = string.Empty;
			this.tournamentWinCount = -1;
			this.tournamentLoseCount = -1;
		}
	}
}
