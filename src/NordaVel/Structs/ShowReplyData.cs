/*
 * Carries one player's reply to another at a table. The values are given in the constructor and
 * read through the getters, though the fields are also public.
 */
namespace NordaVel.Structs
{
	public class ShowReplyData
	{
		public string tableId_;
		public string fromPlayerId_;
		public string toPlayerId_;
		public bool reply_;

		public ShowReplyData (string tableId, string fromPlayerId, 
		                     string toPlayerId, bool reply)
		{
			this.tableId_ = tableId;
			this.fromPlayerId_ = fromPlayerId;
			this.toPlayerId_ = toPlayerId;
			this.reply_ = reply;
		}
		
		public string getTableId ()
		{
			return this.tableId_;
		}
		public string getFromPlayerId ()
		{
			return this.fromPlayerId_;
		}
		public string getToPlayerId ()
		{		
			return this.toPlayerId_;	
		}
		public bool isReply ()
		{
			return this.reply_;
		}
	}
}
