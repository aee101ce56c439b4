// Stands in for the game's server, XMPP side: a c2s service with STARTTLS (required), SASL PLAIN,
// resource bind and session; presence, messages routed between connected players by JID, a second
// login of one account replacing the first, and every IQ to the server answered (Game.cs).
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace GameServer
{
	public partial class Server
	{
		public const string GameService = "chat.gameserver.example";
		/// <summary>The client's hosts (chat.cardgame.example after a Facebook link) and the game service.</summary>
		public static readonly string[] Hosts = { "chat.example", "chat.cardgame.example" };
		public string Address = "127.0.0.1", DataFile, CertFile, KeyFile;
		public int Port;
		/// <summary>When set, every stanza in and out is written here.</summary>
		public TextWriter Log;
		internal X509Certificate2 Cert;
		readonly List<Session> sessions = new List<Session> ();
		TcpListener listener;

		public Server (string dataFile = null)
		{
			string dir = AppContext.BaseDirectory;
			DataFile = dataFile ?? Path.Combine (dir, "data.xml");
			CertFile = Path.Combine (dir, "cert.pem");
			KeyFile = Path.Combine (dir, "key.pem");
		}

		public void Start (int port = 5222)
		{
			LoadData ();
			Cert = X509Certificate2.CreateFromPemFile (CertFile, KeyFile);
			listener = new TcpListener (IPAddress.Parse (Address), port);
			listener.Start ();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			new Thread (Accept) { IsBackground = true }.Start ();
		}

		public void Stop ()
		{
			listener?.Stop ();
			foreach (Session s in Sessions ())
				s.Close (null, null);
		}

		public Session[] Sessions ()
		{
			lock (sessions) return sessions.ToArray ();
		}

		void Accept ()
		{
			try {
				while (true) {
					Session s = new Session (this, listener.AcceptTcpClient ());
					lock (sessions) sessions.Add (s);
					new Thread (s.Run) { IsBackground = true }.Start ();
				}
			} catch (SocketException) {
			} catch (ObjectDisposedException) {
			}
		}

		/// <summary>
		/// A guest account's node is the MD5 hex of its password (the device id), so the password
		/// must hash to it. Other accounts (a Google account id, "fb_" + a Facebook id) must come
		/// with the token their sign-in gives for them (Account.cs, AccountOf).
		/// </summary>
		public static bool CheckLogin (string user, string pass)
		{
			if (string.IsNullOrEmpty (user) || string.IsNullOrEmpty (pass) || user.IndexOfAny ("@/\"&'<>: ".ToCharArray ()) >= 0)
				return false;
			bool guest = user.Length == 32 && user.All (Uri.IsHexDigit);
			return guest ? Convert.ToHexStringLower (MD5.HashData (Encoding.UTF8.GetBytes (pass))) == user : AccountOf (pass) == user;
		}

		/// <summary>A bound session becomes routable; an older session of the same account is replaced.</summary>
		internal void Bound (Session s)
		{
			Session old;
			lock (sessions) {
				old = sessions.Find (x => x != s && x.Account == s.Account && x.Resource != null);
				sessions.Remove (old);
			}
			lock (this)
				s.Player = PlayerOf (s.Account);
			old?.Close ("conflict", "Replaced by new connection");
		}

		/// <summary>A connection ends: a player who was present is gone, unless another login of theirs is.</summary>
		internal void Closed (Session s)
		{
			lock (sessions) sessions.Remove (s);
			if (s.Available && !SessionsOf (s.Player).Any (x => x.Available))
				Presence (s, false);
		}

		/// <summary>The connected player a JID names (node@host[/resource]), or null.</summary>
		public Session Find (string jid)
		{
			if (jid == null || !jid.Contains ('@'))
				return null;
			string node = jid.Substring (0, jid.IndexOf ('@')).ToLowerInvariant (), rest = jid.Substring (node.Length + 1);
			string host = rest.Split ('/') [0], resource = rest.Contains ('/') ? rest.Substring (host.Length + 1) : null;
			lock (sessions)
				return Hosts.Contains (host) ? sessions.Find (s => s.Resource != null && s.Account == node && (resource == null || resource == s.Resource)) : null;
		}

		public static bool Serves (string jid)
		{
			string host = jid.Substring (jid.IndexOf ('@') + 1).Split ('/') [0];
			return host == GameService || Hosts.Contains (host);
		}
	}

	/// <summary>One client connection: the stream, its negotiation and the stanzas it sends.</summary>
	public class Session
	{
		const string Streams = "http://etherx.jabber.org/streams", Tls = "urn:ietf:params:xml:ns:xmpp-tls",
			Sasl = "urn:ietf:params:xml:ns:xmpp-sasl", BindNs = "urn:ietf:params:xml:ns:xmpp-bind";
		readonly Server server;
		readonly TcpClient tcp;
		readonly object sendLock = new object ();
		Stream stream;
		XmlReader reader;
		bool tls;
		public string Host, Account, Resource;
		public Player Player;
		public bool Available;
		/// <summary>Run once the reply to the request being handled is sent (e.g. a money push that must follow it).</summary>
		public Action After;

		public string Jid { get { return Account + "@" + Host + "/" + Resource; } }

		public Session (Server server, TcpClient tcp)
		{
			this.server = server;
			this.tcp = tcp;
			stream = tcp.GetStream ();
		}

		public void Run ()
		{
			try {
				bool restart = true;
				while (true) {
					if (restart)
						OpenStream ();
					XElement e = Next ();
					if (e == null)
						break;
					server.Log?.WriteLine ("<- " + e.ToString (SaveOptions.DisableFormatting));
					restart = Handle (e);
				}
				Close (null, null);
			} catch (StreamError err) {
				Close (err.Message, null);
			} catch (Exception e) when (e is IOException || e is XmlException || e is ObjectDisposedException || e is System.Security.Authentication.AuthenticationException) {
				Close (null, null);
			} finally {
				server.Closed (this);
			}
		}

		class StreamError : Exception
		{
			public StreamError (string condition) : base (condition) { }
		}

		void OpenStream ()
		{
			reader = XmlReader.Create (stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, CloseInput = false });
			while (reader.Read () && reader.NodeType != XmlNodeType.Element) { }
			if (reader.EOF)
				throw new IOException ("closed");
			Host = reader.GetAttribute ("to");
			Send ("<?xml version='1.0'?><stream:stream xmlns='jabber:client' xmlns:stream='" + Streams + "' id='" + Guid.NewGuid ().ToString ("N") +
				"' from='" + (Server.Hosts.Contains (Host) ? Host : Server.Hosts [0]) + "' version='1.0' xml:lang='en'>");
			if (reader.LocalName != "stream" || reader.NamespaceURI != Streams)
				throw new StreamError ("invalid-namespace");
			if (!Server.Hosts.Contains (Host))
				throw new StreamError ("host-unknown");
			string features = !tls ? "<starttls xmlns='" + Tls + "'><required/></starttls>"
				: Account == null ? "<mechanisms xmlns='" + Sasl + "'><mechanism>PLAIN</mechanism></mechanisms>"
				: "<bind xmlns='" + BindNs + "'/><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/>";
			Send ("<stream:features>" + features + "</stream:features>");
		}

		/// <summary>
		/// Reads one top-level element, returning as soon as its end tag is read (reading on would
		/// wait for the next stanza); null at the end of the stream. jabber:client names lose their
		/// namespace, so they are written back without one, inheriting the stream's.
		/// </summary>
		XElement Next ()
		{
			XElement cur = null;
			while (reader.Read ()) {
				switch (reader.NodeType) {
				case XmlNodeType.Element:
					XElement e = new XElement (reader.NamespaceURI == "jabber:client" ? XName.Get (reader.LocalName) : XName.Get (reader.LocalName, reader.NamespaceURI));
					bool empty = reader.IsEmptyElement;
					while (reader.MoveToNextAttribute ())
						if (reader.NamespaceURI != "http://www.w3.org/2000/xmlns/")
							e.SetAttributeValue (XName.Get (reader.LocalName, reader.NamespaceURI), reader.Value);
					cur?.Add (e);
					if (!empty)
						cur = e;
					else if (cur == null)
						return e;
					break;
				case XmlNodeType.Text:
				case XmlNodeType.CDATA:
				case XmlNodeType.Whitespace:
				case XmlNodeType.SignificantWhitespace:
					cur?.Add (new XText (reader.Value));
					break;
				case XmlNodeType.EndElement:
					if (cur == null || cur.Parent == null)
						return cur;
					cur = cur.Parent;
					break;
				}
			}
			return null;
		}

		/// <summary>Returns true when the stream restarts (after TLS and after SASL).</summary>
		bool Handle (XElement e)
		{
			if (!tls) {
				if (e.Name != XName.Get ("starttls", Tls))
					throw new StreamError ("policy-violation");
				Send ("<proceed xmlns='" + Tls + "'/>");
				SslStream ssl = new SslStream (stream);
				ssl.AuthenticateAsServer (new SslServerAuthenticationOptions { ServerCertificate = server.Cert });
				stream = ssl;
				return tls = true;
			}
			if (Account == null) {
				if (e.Name != XName.Get ("auth", Sasl))
					throw new StreamError ("not-authorized");
				string[] p = null;
				try {
					p = Encoding.UTF8.GetString (Convert.FromBase64String (e.Value.Trim ())).Split ('\0');
				} catch (FormatException) {
				}
				if ((string)e.Attribute ("mechanism") != "PLAIN" || p == null || p.Length != 3 || !Server.CheckLogin (p [1].ToLowerInvariant (), p [2])) {
					Send ("<failure xmlns='" + Sasl + "'><not-authorized/></failure>");
					return false;
				}
				Account = p [1].ToLowerInvariant ();
				Send ("<success xmlns='" + Sasl + "'/>");
				return true;
			}
			string to = (string)e.Attribute ("to"), type = (string)e.Attribute ("type");
			XElement query = e.Elements ().FirstOrDefault ();
			Session target = server.Find (to);
			if (e.Name == "iq" && query != null && query.Name == XName.Get ("bind", BindNs) && type == "set") {
				Resource = (string)query.Element (XName.Get ("resource", BindNs));
				if (string.IsNullOrEmpty (Resource))
					Resource = Guid.NewGuid ().ToString ("N");
				server.Bound (this);
				Send (Reply (e, new XElement (XName.Get ("bind", BindNs), new XElement (XName.Get ("jid", BindNs), Jid))));
			} else if (Resource == null)
				throw new StreamError ("not-authorized");
			else if (target != null && target != this) {
				XElement copy = new XElement (e);
				copy.SetAttributeValue ("from", Jid);
				target.Send (copy);
			} else if (e.Name == "iq" && (type == "get" || type == "set"))
				Iq (e, to, query);
			else if (e.Name == "presence" && to == null) {
				bool first = !Available && type == null, gone = Available && type == "unavailable";
				Available = type != "unavailable";
				if (first)
					server.PushMoney (this);
				if (first || gone)
					server.Presence (this, first);
			}
			return false;
		}

		/// <summary>
		/// Answers an IQ to the server or a domain it serves, with an empty result when nothing
		/// handles its query; one to a player not connected or to a foreign domain gets an error.
		/// </summary>
		void Iq (XElement iq, string to, XElement query)
		{
			if (to == null || to.StartsWith (Account + "@") || Server.Serves (to) && (!to.Contains ('@') || to.Contains ("@" + Server.GameService))) {
				Send (server.Answer (this, iq, query));
				After?.Invoke ();
				After = null;
				return;
			}
			XElement error = Reply (iq, new XElement ("error", new XAttribute ("type", "cancel"),
				new XElement (XName.Get (Server.Serves (to) ? "service-unavailable" : "remote-server-not-found", "urn:ietf:params:xml:ns:xmpp-stanzas"))));
			error.SetAttributeValue ("type", "error");
			Send (error);
		}

		/// <summary>A result to the sender, from the address the request was sent to.</summary>
		public XElement Reply (XElement iq, params object[] content)
		{
			return new XElement ("iq", new XAttribute ("type", "result"), new XAttribute ("id", (string)iq.Attribute ("id") ?? ""),
				new XAttribute ("to", Jid), iq.Attribute ("to") != null ? new XAttribute ("from", (string)iq.Attribute ("to")) : null, content);
		}

		public void Send (XElement e)
		{
			Send (e.ToString (SaveOptions.DisableFormatting));
		}

		public void Send (string text)
		{
			server.Log?.WriteLine ("-> " + (Account ?? "?") + " " + text);
			byte[] bytes = Encoding.UTF8.GetBytes (text);
			try {
				lock (sendLock) {
					stream.Write (bytes, 0, bytes.Length);
					stream.Flush ();
				}
			} catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) {
			}
		}

		/// <summary>Ends the stream, with a stream error when a condition is given, and the connection.</summary>
		public void Close (string condition, string text)
		{
			const string ns = "urn:ietf:params:xml:ns:xmpp-streams";
			if (condition != null)
				Send ("<stream:error><" + condition + " xmlns='" + ns + "'/>" + (text == null ? "" : "<text xmlns='" + ns + "'>" + text + "</text>") + "</stream:error>");
			Send ("</stream:stream>");
			tcp.Close ();
		}
	}
}
