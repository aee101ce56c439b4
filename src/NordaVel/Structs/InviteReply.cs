/*
 * Carries a player's reply to a table invite. It starts as not accepted, with the player, table
 * and default character strings empty.
 */
using System;

namespace NordaVel.Structs
{
    public class InviteReply
    {
        public String playerId;
        public string tableId_;
        public String defaultCharStr;
        public Boolean isAccept;

        public InviteReply()
        {
            this.isAccept = false;
            this.playerId = string.Empty;
            this.tableId_ = string.Empty;
            this.defaultCharStr = string.Empty;
        }
    }
}
