/*
 * Holds one outgoing game event: an event kind plus general bool, int, string and object slots.
 * The constructor sets the first bool and int to false and zero and stamps created_at from
 * TimeParser.
 */
using System;
using NordaVel;
using NordaVel.Helpers;

namespace NordaVel.Game
{
    public class OutgoingNetworkEvent
    {
        public long created_at;	// The time when "this" packet was created
        public Boolean m_bool;
        public int m_int;
        public int m_int1;
        public string m_string;
        public string m_string1;
        public string m_string2;
        public OutgoingNetworkEventForGame m_event;
        public Object m_data;

        public OutgoingNetworkEvent() {
            m_bool = false;
            m_int = 0;
            created_at = TimeParser.getCurrentTime();
        }
    }
}
