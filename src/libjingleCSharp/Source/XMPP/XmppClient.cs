/*
 * Runs an XMPP client session. Connect must be called on a TalkThread: it records that thread,
 * raises STATE_START and starts a background reader thread. The reader connects, upgrades to TLS
 * when required, authenticates with SASL PLAIN, binds a resource and then reads stanzas. It
 * reports states and stanzas only by posting MSG_STATE and MSG_STANZA to the recorded thread,
 * whose OnMessage changes state, offers stanzas to the registered handlers and runs tasks. Writes
 * from both threads share one lock, so their bytes are never interleaved on the stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using XmlException = System.Xml.XmlException;
using XmlNodeType = System.Xml.XmlNodeType;
using XmlReader = System.Xml.XmlReader;
using XmlReaderSettings = System.Xml.XmlReaderSettings;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Interfaces.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;

namespace libjingleCSharp.Source.XMPP
{
	/// <summary>
	/// Login reads Server, Host, User, Pass, Resource and UseTLS from these settings, and
	/// XmppSocket reads IgnoreBadCert.
	/// </summary>
	public class XmppClientSettings
	{
		/// <summary>
		/// The TCP endpoint; Host is the XMPP domain (stream "to", TLS certificate name).
		/// </summary>
		public TalkSocketAddress Server;
		public string Host, User, Pass, Resource, Platform, Version, Game, AuthType;
		public bool UseTLS, IgnoreBadCert;
		public gameCenterAuth gcAuthDetail = new gameCenterAuth();
	}

	public class gameCenterAuth
	{
		public string publicUrl_, salt_, signature_, timeStamp_, PlayerIdGC_, bundleId_;
	}

	// Named by fields and interfaces that nothing fills.
	public class XmppLoginTask
	{
	}

	public class SaslMechanism
	{
	}

	public class CaptchaChallenge
	{
	}

	/// <summary>
	/// Holds the client; DoLogin connects it with the given settings and socket.
	/// </summary>
	public class XmppPump
	{
		private readonly XmppClient client_ = new XmppClient();

		public XmppPump(XmppPumpNotify notify)
		{
		}

		public XmppClient client()
		{
			return client_;
		}

		/// <summary>
		/// The socket must be an XmppSocket, or the cast throws InvalidCastException. The call must
		/// come from a TalkThread, because Connect records TalkThread.Current.
		/// </summary>
		public void DoLogin(XmppClientSettings xcs, XmppAsyncSocket socket, PreXmppAuth auth, bool flag)
		{
			client_.Connect(xcs, (XmppSocket)socket);
		}

		public void DoDisconnect()
		{
			client_.Disconnect();
		}

		/// <summary>
		/// Polling runs the same three steps as OnMessage, so a caller can drive the tasks without
		/// any message being posted.
		/// </summary>
		public void PollTasks()
		{
			client_.Poll();
		}
	}

	/// <summary>
	/// The XMPP session and the root of its tasks. Connect runs the login (TCP, STARTTLS when
	/// UseTLS, SASL PLAIN, resource bind, session) on a reader thread of its own, which then reads
	/// the stanzas. States and stanzas go to the TalkThread that called Connect: StateChange is
	/// raised there, stanzas are offered to the task handlers (PEEK, SINGLE, SENDER, TYPE, ALL; the
	/// first non-PEEK handler that takes one ends the round) and the tasks run there.
	/// </summary>
	public class XmppClient : Task, MessageHandler
	{
		/// <summary>
		/// These are the message ids understood by OnMessage; only MSG_STATE and MSG_STANZA carry
		/// data.
		/// </summary>
		private const int MSG_RUN = 0, MSG_TIMEOUT = 1, MSG_STATE = 2, MSG_STANZA = 3;
		private const string NS_TLS = "urn:ietf:params:xml:ns:xmpp-tls", NS_SASL = "urn:ietf:params:xml:ns:xmpp-sasl";
		private const string NS_BIND = "urn:ietf:params:xml:ns:xmpp-bind";
		private static readonly QName QN_STARTTLS = new QName(true, NS_TLS, "starttls");
		private static readonly QName QN_PROCEED = new QName(true, NS_TLS, "proceed");
		private static readonly QName QN_MECHANISMS = new QName(true, NS_SASL, "mechanisms");
		private static readonly QName QN_MECHANISM = new QName(true, NS_SASL, "mechanism");
		private static readonly QName QN_SUCCESS = new QName(true, NS_SASL, "success");
		private static readonly QName QN_BIND = new QName(true, NS_BIND, "bind");
		private static readonly QName QN_RESOURCE = new QName(true, NS_BIND, "resource");
		private static readonly QName QN_JID = new QName(true, NS_BIND, "jid");
		private static readonly QName QN_SESSION = new QName(true, "urn:ietf:params:xml:ns:xmpp-session", "session");
		/// <summary>
		/// HL_PEEK comes first, so peeking handlers see every stanza before any other handler can
		/// claim it.
		/// </summary>
		private static readonly HandlerLevel[] levels_ = { HandlerLevel.HL_PEEK, HandlerLevel.HL_SINGLE, HandlerLevel.HL_SENDER, HandlerLevel.HL_TYPE, HandlerLevel.HL_ALL };

		private class StreamFail : Exception
		{
			public readonly XmppError error;
			public StreamFail(XmppError error) { this.error = error; }
		}

		/// <summary>
		/// Handlers are kept in registration order, so within one level the handler registered
		/// first is offered the stanza first.
		/// </summary>
		private readonly List<KeyValuePair<HandlerLevel, XmppStanzaHandler>> handlers_ = new List<KeyValuePair<HandlerLevel, XmppStanzaHandler>>();
		/// <summary>
		/// The lock is shared by the reader thread and the TalkThread. It also keeps the order of
		/// LogOutput events the same as the order on the wire.
		/// </summary>
		private readonly object write_ = new object();
		private TalkThread thread_;
		private XmppClientSettings settings_;
		private XmppSocket socket_;
		private XmppState xstate_ = XmppState.STATE_NONE;
		private XmppError error_ = XmppError.ERROR_NONE;
		private System.Net.Sockets.SocketError subcode_ = System.Net.Sockets.SocketError.Success;
		private XmlElement streamError_;
		private Jid jid_ = XmppConstants.JID_EMPTY;
		/// <summary>
		/// Disconnect sets this flag on the TalkThread and Login reads it on the reader thread,
		/// which is why it is volatile.
		/// </summary>
		private volatile bool closing_;
		/// <summary>
		/// This flag merges repeated WakeTasks calls into a single pending MSG_RUN.
		/// </summary>
		private bool runPosted_;

		public event EventHandler<TypedEventArgs<XmppState>> StateChange;
		public event EventHandler<LogEventArgs> LogInput;
		public event EventHandler<LogEventArgs> LogOutput;

		public XmppClient() : base(null)
		{
		}

		/// <summary>
		/// The full jid the server bound.
		/// </summary>
		public Jid jid()
		{
			return jid_;
		}

		/// <summary>
		/// The &lt;stream:error&gt; that ended the session, or null.
		/// </summary>
		public XmlElement GetStreamError()
		{
			return streamError_;
		}

		/// <summary>
		/// The subcode is set only when the TCP connect fails, which is reported as ERROR_SOCKET.
		/// </summary>
		public XmppError GetError(ref System.Net.Sockets.SocketError subcode)
		{
			subcode = subcode_;
			return error_;
		}

		/// <summary>
		/// The client does no in-band registration, so there are no register errors to report.
		/// </summary>
		public void GetRegisterErrorStrings(out string code, out string type, out string name, out string text)
		{
			code = type = name = text = string.Empty;
		}

		public XmppReturnStatus SendStanza(XmlElement stanza)
		{
			if (stanza == null)
				return XmppReturnStatus.XMPP_RETURN_BADARGUMENT;
			// Tasks cannot send stanzas during login, because Login writes the stream directly
			// until it posts STATE_OPEN.
			if (xstate_ != XmppState.STATE_OPEN)
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			return Write(stanza.ToXml(XmppConstants.NS_CLIENT)) ? XmppReturnStatus.XMPP_RETURN_OK : XmppReturnStatus.XMPP_RETURN_UNEXPECTED;
		}

		internal void AddXmppTask(XmppStanzaHandler task, HandlerLevel level)
		{
			handlers_.Add(new KeyValuePair<HandlerLevel, XmppStanzaHandler>(level, task));
		}

		internal void RemoveXmppTask(XmppStanzaHandler task)
		{
			// All registrations of the task are removed, at every level.
			handlers_.RemoveAll(h => h.Value == task);
		}

		internal void Connect(XmppClientSettings settings, XmppSocket socket)
		{
			thread_ = TalkThread.Current;
			settings_ = settings;
			socket_ = socket;
			// STATE_START is raised synchronously on the caller's thread. Every later state
			// arrives through a posted message.
			ChangeState(XmppState.STATE_START);
			// The thread is a background thread, so a reader blocked on the socket does not keep
			// the process alive.
			new Thread(Login) { IsBackground = true }.Start();
		}

		/// <summary>
		/// Ends the stream and closes the socket; the session then closes with ERROR_NONE.
		/// </summary>
		internal void Disconnect()
		{
			if (socket_ == null || closing_)
				return;
			closing_ = true;
			// Closing the socket makes the reader's blocking read fail. Because closing_ is
			// already set, Login then reports the close as ERROR_NONE.
			Write("</stream:stream>");
			socket_.Close();
		}

		internal void Poll()
		{
			CheckTimeouts();
			RunTasks();
			ScheduleTimeout();
		}

		public void OnMessage(Message msg)
		{
			// All posted data is wrapped as TypedMessageData<object>. MSG_RUN and MSG_TIMEOUT
			// carry null.
			object data = msg.pdata == null ? null : ((TypedMessageData<object>)msg.pdata).data();
			switch (msg.messageID)
			{
				// Clearing the flag lets the next WakeTasks post again. The RunTasks call below
				// does the actual work.
				case MSG_RUN: runPosted_ = false; break;
				case MSG_TIMEOUT: CheckTimeouts(); break;
				case MSG_STATE: ChangeState((XmppState)data); break;
				case MSG_STANZA: Dispatch((XmlElement)data); break;
			}
			RunTasks();
			ScheduleTimeout();
		}

		protected override void WakeTasks()
		{
			// thread_ is null until Connect runs, so tasks woken before that get no MSG_RUN.
			if (runPosted_ || thread_ == null)
				return;
			runPosted_ = true;
			thread_.Post(this, MSG_RUN);
		}

		private void ScheduleTimeout()
		{
			if (thread_ == null)
				return;
			// Clearing first keeps at most one timeout pending. For example, a deadline 250.4 ms
			// away posts a delay of 251 ms, and a deadline already past posts 0 ms.
			thread_.Clear(this, MSG_TIMEOUT);
			DateTime next = NextTimeout();
			if (next != DateTime.MaxValue)
				thread_.PostDelayed((int)Math.Max(0, Math.Ceiling((next - DateTime.UtcNow).TotalMilliseconds)), this, MSG_TIMEOUT, null);
		}

		private void ChangeState(XmppState state)
		{
			// STATE_CLOSED is final. A later state, such as a STATE_OPEN still queued when the
			// session closed, is ignored and raises no event.
			if (xstate_ == XmppState.STATE_CLOSED)
				return;
			xstate_ = state;
			if (state == XmppState.STATE_CLOSED)
			{
				// Aborting the tasks and dropping the handlers ensures no stanza is offered to
				// anything after the close.
				AbortTasks();
				handlers_.Clear();
			}
			if (StateChange != null)
				StateChange(this, new TypedEventArgs<XmppState>(state));
		}

		private void Dispatch(XmlElement stanza)
		{
			if (LogInput != null)
			{
				// The logged input is the parsed element serialized again, not the raw bytes the
				// socket received.
				byte[] bytes = Encoding.UTF8.GetBytes(stanza.ToXml(XmppConstants.NS_CLIENT));
				LogInput(this, new LogEventArgs { bytes = bytes, size = bytes.Length });
			}
			// The loop walks a copy of the list, because a handler may add or remove registrations
			// inside HandleStanza.
			foreach (HandlerLevel level in levels_)
				foreach (KeyValuePair<HandlerLevel, XmppStanzaHandler> h in handlers_.ToArray())
					if (h.Key == level && h.Value.HandleStanza(stanza) && level != HandlerLevel.HL_PEEK)
						return;
		}

		private void Post(int id, object data)
		{
			thread_.Post(this, id, new TypedMessageData<object>(data));
		}

		private bool Write(string xml)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(xml);
			lock (write_)
			{
				if (LogOutput != null)
					LogOutput(this, new LogEventArgs { bytes = bytes, size = bytes.Length });
				return socket_.Write(bytes, (uint)bytes.Length);
			}
		}

		/// <summary>
		/// The reader thread: logs in, then hands each stanza to the TalkThread until the stream
		/// ends, and then reports the session closed with what ended it.
		/// </summary>
		private void Login()
		{
			XmppError error;
			try
			{
				// On a failed TCP connect, the socket error code is saved for GetError.
				if (!socket_.Connect(settings_.Server))
				{
					subcode_ = socket_.GetError();
					throw new StreamFail(XmppError.ERROR_SOCKET);
				}
				Post(MSG_STATE, XmppState.STATE_OPENING);
				// The stream is restarted after TLS and after SASL success, each time with a fresh
				// reader that waits for the server's stream header.
				XmlReader r = OpenStream();
				XmlElement features = Read(r);
				if (settings_.UseTLS)
				{
					if (features.FirstNamed(QN_STARTTLS) == null)
						throw new StreamFail(XmppError.ERROR_TLS);
					Write("<starttls xmlns=\"" + NS_TLS + "\"/>");
					// Any reply other than proceed, or a failed TLS handshake, ends the session
					// with ERROR_TLS.
					if (Read(r).Name() != QN_PROCEED || !socket_.StartTls(settings_.Host))
						throw new StreamFail(XmppError.ERROR_TLS);
					// StartTls replaced socket_.stream_ with the TLS stream, so the new reader
					// reads through TLS.
					r = OpenStream();
					features = Read(r);
				}
				bool plain = false;
				XmlElement mechanisms = features.FirstNamed(QN_MECHANISMS);
				// When there is no mechanisms element, plain stays false and the session ends with
				// ERROR_AUTH.
				for (XmlElement m = mechanisms == null ? null : mechanisms.FirstNamed(QN_MECHANISM); m != null; m = m.NextNamed(QN_MECHANISM))
					plain |= m.BodyText() == "PLAIN";
				if (!plain)
					throw new StreamFail(XmppError.ERROR_AUTH);
				// SASL PLAIN sends an empty authorization id, NUL, user, NUL, password, in base64.
				// For example, user "a" and password "b" give bytes 00 61 00 62, which encode as
				// "AGEAYg==".
				string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + settings_.User + "\0" + settings_.Pass));
				Write("<auth xmlns=\"" + NS_SASL + "\" mechanism=\"PLAIN\">" + credentials + "</auth>");
				// Any reply other than success, for example a failure element, is reported as
				// ERROR_UNAUTHORIZED.
				if (Read(r).Name() != QN_SUCCESS)
					throw new StreamFail(XmppError.ERROR_UNAUTHORIZED);
				r = OpenStream();
				features = Read(r);

				XmlElement bind = new XmlElement(QN_BIND, true);
				// With no resource requested, the server chooses one, and jid_ receives whatever
				// it returns.
				if (!string.IsNullOrEmpty(settings_.Resource))
				{
					XmlElement resource = new XmlElement(QN_RESOURCE);
					resource.SetBodyText(settings_.Resource);
					bind.AddElement(resource);
				}
				XmlElement bound = SetIq(r, "bind_1", bind).FirstNamed(QN_BIND);
				jid_ = new Jid(bound == null ? string.Empty : bound.FirstNamedBodyText(QN_JID));
				// A bind reply without a jid element leaves jid_ empty and ends the session with
				// ERROR_BIND.
				if (jid_.Str().Length == 0)
					throw new StreamFail(XmppError.ERROR_BIND);
				// A session iq is sent only when the server advertises session. SetIq reports its
				// failure as ERROR_BIND as well.
				if (features.FirstNamed(QN_SESSION) != null)
					SetIq(r, "session_1", new XmlElement(QN_SESSION, true));
				Post(MSG_STATE, XmppState.STATE_OPEN);
				// This loop ends only by an exception: a read failure, a stream error or the
				// server closing the stream.
				while (true)
					Post(MSG_STANZA, Read(r));
			}
			catch (StreamFail f)
			{
				error = f.error;
			}
			catch (XmlException)
			{
				error = XmppError.ERROR_XML;
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
				error = XmppError.ERROR_CONNECTION_CLOSED;
			}
			// The socket is closed for each of the handled outcomes, before the close is reported.
			socket_.Close();
			error_ = closing_ ? XmppError.ERROR_NONE : error;
			Post(MSG_STATE, XmppState.STATE_CLOSED);
		}

		private XmlReader OpenStream()
		{
			// Host is escaped because it is placed inside an XML attribute.
			Write("<?xml version=\"1.0\"?><stream:stream to=\"" + System.Security.SecurityElement.Escape(settings_.Host)
				+ "\" xmlns=\"" + XmppConstants.NS_CLIENT + "\" xmlns:stream=\"" + XmppConstants.NS_STREAM + "\" version=\"1.0\">");
			// MoveToContent blocks until the server's stream root element arrives. Read then
			// returns the children of that root.
			XmlReader r = XmlReader.Create(socket_.stream_, new XmlReaderSettings { IgnoreWhitespace = true });
			r.MoveToContent();
			return r;
		}

		/// <summary>
		/// The next top-level element of the stream; a stream error or the stream's end ends the
		/// session.
		/// </summary>
		private XmlElement Read(XmlReader r)
		{
			do
			{
				// EndOfStreamException derives from IOException, so Login reports the end of the
				// data as ERROR_CONNECTION_CLOSED.
				if (!r.Read())
					throw new EndOfStreamException();
			} while (r.NodeType != XmlNodeType.Element && r.NodeType != XmlNodeType.EndElement);
			// An end element at this level is the server's closing stream tag.
			if (r.NodeType == XmlNodeType.EndElement)
				throw new StreamFail(XmppError.ERROR_DOCUMENT_CLOSED);
			XmlElement e = XmlElement.Read(r);
			if (e.Name() == XmppConstants.QN_STREAM_ERROR)
			{
				// The error element is kept so that GetStreamError can return it after the session
				// closes.
				streamError_ = e;
				throw new StreamFail(XmppError.ERROR_STREAM);
			}
			return e;
		}

		private XmlElement SetIq(XmlReader r, string id, XmlElement child)
		{
			XmlElement iq = XmppTask.MakeIq(XmppConstants.STR_SET, XmppConstants.JID_EMPTY, id);
			iq.AddElement(child);
			Write(iq.ToXml(XmppConstants.NS_CLIENT));
			// The next element is taken as the reply, without checking its id against the one
			// sent.
			XmlElement reply = Read(r);
			if (reply.Attr(XmppConstants.QN_TYPE) != XmppConstants.STR_RESULT)
				throw new StreamFail(XmppError.ERROR_BIND);
			return reply;
		}
	}
}
