/*
 * Holds the output callbacks an XMPP engine uses to send bytes, start TLS and close, plus socket
 * state and error codes, with zero meaning no error.
 */
using libjingle.Interfaces.talk_base;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;

namespace libjingleCSharp.Interfaces.XMPP
{
	public interface XmppOutputHandler 
	{
		void WriteOutput(byte[] bytes, int len);
		void StartTls(string domainname);
		void CloseConnection();
	}

	public enum SocketState 
	{ 
		STATE_CLOSED,
		STATE_CLOSING,
		STATE_CONNECTING,
		STATE_OPEN,
		STATE_TLS_CONNECTING,
		STATE_TLS_OPEN 
	}
	public enum SocketError
	{
		ERROR_NONE = 0,
		ERROR_WINSOCK = 1,
		ERROR_DNS = 2,
		ERROR_WRONGSTATE = 3,
		ERROR_SSL = 4
	}
}
