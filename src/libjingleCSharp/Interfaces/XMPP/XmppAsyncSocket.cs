/*
 * Contract for the socket beneath an XMPP client: connect, read, write and start TLS with bool
 * results, reporting progress through events.
 */
using System;
using libjingleCSharp.Source.talk_base;

namespace libjingleCSharp.Interfaces.XMPP
{
	public interface XmppAsyncSocket
	{
		SocketState state();
		/// <summary>
		/// This is the library's own SocketError enum; GetError returns the system socket code.
		/// </summary>
		SocketError error();
		System.Net.Sockets.SocketError GetError();

		bool Connect(TalkSocketAddress addr);
		bool Read(byte[] data, uint len, ref int len_read);
		bool Write(byte[] data, uint len);
		bool Close();
		void Destructor();
		bool StartTls(string domainname);

		event EventHandler Connected;
		event EventHandler SSLConnected;
		event EventHandler Closed;
		event EventHandler EventRead;
	}
}
