/*
 * Groups a table id, player id, action text and error text.
 */
using System;

namespace NordaVel.Structs
{
    public class GameChatActionStruct
    {
        public String m_tableId;
        public String m_playerId;
        public String m_action;
        public String m_error;
    }
}
