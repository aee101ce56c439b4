using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Authentication;
using libjingleCSharp.Interfaces.XMPP;
using libjingleCSharp.Source.talk_base;
using Sockets = System.Net.Sockets;

namespace libjingleCSharp.Source.XMPP
{
	/// <summary>
	/// The client's TCP connection, upgraded to TLS by StartTls. The server certificate is checked
	/// against the name given to StartTls with the machine's trust store, unless the settings say
	/// IgnoreBadCert.
	/// </summary>
	public class XmppSocket : XmppAsyncSocket
	{
		private readonly XmppClientSettings settings_;
		private Sockets.TcpClient tcp_;
		internal Stream stream_;
		private SocketState state_ = SocketState.STATE_CLOSED;
		private SocketError error_ = SocketError.ERROR_NONE;
		private Sockets.SocketError wsaError_ = Sockets.SocketError.Success;

		// Declared for XmppAsyncSocket; the client reads on its own thread and subscribes none.
		public event EventHandler Connected;
		public event EventHandler SSLConnected;
		public event EventHandler Closed;
		public event EventHandler EventRead;

		public XmppSocket(XmppClientSettings settings)
		{
			settings_ = settings;
		}

		public SocketState state()
		{
			return state_;
		}

		public SocketError error()
		{
			return error_;
		}

		public Sockets.SocketError GetError()
		{
			return wsaError_;
		}

		/// <summary>
		/// Resolves the host name (DNS or hosts file) and connects; the address reached is
		/// recorded on addr.
		/// </summary>
		public bool Connect(TalkSocketAddress addr)
		{
			state_ = SocketState.STATE_CONNECTING;
			try
			{
				tcp_ = new Sockets.TcpClient();
				tcp_.Connect(addr.hostname(), addr.port());
			}
			catch (Sockets.SocketException e)
			{
				error_ = SocketError.ERROR_WINSOCK;
				wsaError_ = e.SocketErrorCode;
				state_ = SocketState.STATE_CLOSED;
				return false;
			}
			addr.Resolved(((IPEndPoint)tcp_.Client.RemoteEndPoint).Address);
			stream_ = tcp_.GetStream();
			state_ = SocketState.STATE_OPEN;
			return true;
		}

		public bool Read(byte[] data, uint len, ref int len_read)
		{
			try
			{
				len_read = stream_.Read(data, 0, (int)len);
				return len_read > 0;
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
				return false;
			}
		}

		public bool Write(byte[] data, uint len)
		{
			if (stream_ == null)
				return false;
			try
			{
				stream_.Write(data, 0, (int)len);
				stream_.Flush();
				return true;
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
				return false;
			}
		}

		public bool Close()
		{
			if (tcp_ != null)
				tcp_.Close();
			state_ = SocketState.STATE_CLOSED;
			return true;
		}

		public void Destructor()
		{
			Close();
		}

		public bool StartTls(string domainname)
		{
			state_ = SocketState.STATE_TLS_CONNECTING;
			SslStream ssl = settings_.IgnoreBadCert ? new SslStream(stream_, false, (s, c, ch, e) => true) : new SslStream(stream_, false);
			try
			{
				ssl.AuthenticateAsClient(domainname);
			}
			catch (Exception e) when (e is AuthenticationException || e is IOException)
			{
				error_ = SocketError.ERROR_SSL;
				return false;
			}
			stream_ = ssl;
			state_ = SocketState.STATE_TLS_OPEN;
			return true;
		}
	}
}
