/*
 * A plain data holder for one message tied to a table Jid: sender, receiver, player name, text,
 * time, type, privacy, read flag and key, with read-only properties for the text, player name and
 * sender.
 */
using libjingleCSharp.Source.XMPP;
using NordaVel.NetworkInterface;

namespace NordaVel.Game
{
    public class GameMessageStruct
	{
		public Jid m_tableId;
		public string m_sender;
        public string m_receiver;
		public string m_playerName;
		public string m_message;
		public string m_time;
		public bool m_self;
		
		public GameMessageType m_type;
		public bool m_isPrivate;
		public bool m_read;
		public string m_key;
		
		public string Message { get { return m_message; } }
		public string PlayerName { get { return m_playerName; } }
		public string Sender { get { return m_sender; } }
		
		public GameMessageStruct()
		{
			m_isPrivate = false;
		}
	}
}
