/*
 * Carries a side-show request between two players at a table with its bet and timeout; player ids
 * default to empty.
 */
namespace NordaVel.Structs
{
	public class ShowSideShowInfo
	{
		public string tableId;
		public string toPlayer;
		public string fromPlayer;
		public string bet;
		public long timeout;
		public ShowSideShowInfo ()
		{
			this.toPlayer = string.Empty;
			this.fromPlayer = string.Empty;
		}
	}
}
