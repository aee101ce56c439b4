/*
 * Carries the reply to a side-show request: table, both players and the answer.
 */
namespace NordaVel.Structs
{
	public class ShowSideShowReplyInfo
	{
		public string tableId;
		public string toPlayer;
		public string fromPlayer;
		public bool reply;
	    public ShowSideShowReplyInfo ()
		{
		}
	}
}
