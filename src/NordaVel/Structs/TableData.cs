/*
 * Describes a table to join: ids, boot value, player money and max players as text, plus fast,
 * no-limit and tournament flags. Text fields start empty and flags false, so nothing is null until
 * assigned.
 */
namespace NordaVel.Structs
{
	public class TableData
	{
		public string playerId;
		public string tableId_;
		public string bootValue_;
		public string playerMoney_;		
		public string maxPlayers_;
		public int index_;
		public bool fast_;
		public bool noLimitTable_;
		public string defaultCharStr;
		public bool isTournament;
		public TableData ()
		{
			this.fast_ = false;
			this.noLimitTable_ = false;
			this.isTournament = false;
			this.playerId = string.Empty;
			this.tableId_ = string.Empty;
			this.bootValue_ = string.Empty;
			this.playerMoney_ = string.Empty;
			this.maxPlayers_ = string.Empty;
			this.defaultCharStr = string.Empty;
		}

	}

}
