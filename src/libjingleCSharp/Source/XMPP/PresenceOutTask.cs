/*
 * Builds one outgoing presence stanza and sends it as the task's single step. A caller first calls
 * Send or SendSubscribe, each of which replaces stanza_ and returns OK, and then starts the task.
 * ProcessStart sends what was built and ends the task as done, or as an error when the client does
 * not accept the stanza.
 */
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMLLite;

namespace libjingleCSharp.Source.XMPP
{
	/// <summary>
	/// The user's presence as sent to the server.
	/// </summary>
	public class Status
	{
		public enum Show
		{
			SHOW_ONLINE
		}

		public Jid jid;
		public bool Available;
		public int Priority;
		public string Version;
		public bool know_capabilities, phone_capability, fileshare_capability, video_capability, is_google_client;
		public Show show;
	}

	/// <summary>
	/// Sends one presence stanza built by Send or SendSubscribe when started.
	/// </summary>
	public class PresenceOutTask : XmppTask
	{
		private static readonly QName QN_PRIORITY = new QName(true, XmppConstants.NS_CLIENT, "priority");
		private static readonly QName QN_CAPS_C = new QName(true, "http://jabber.org/protocol/caps", "c");
		private XmlElement stanza_;

		public PresenceOutTask(XmppClient client) : base(client)
		{
		}

		/// <summary>
		/// Available (with priority and, when known, the capabilities) or unavailable presence.
		/// </summary>
		public XmppReturnStatus Send(Status s)
		{
			stanza_ = new XmlElement(XmppConstants.QN_PRESENCE);
			// Unavailable presence carries only the type, with no priority or capabilities.
			if (!s.Available)
			{
				stanza_.AddAttr(XmppConstants.QN_TYPE, "unavailable");
				return XmppReturnStatus.XMPP_RETURN_OK;
			}
			XmlElement priority = new XmlElement(QN_PRIORITY);
			priority.SetBodyText(s.Priority.ToString());
			stanza_.AddElement(priority);
			if (s.know_capabilities)
			{
				XmlElement c = new XmlElement(QN_CAPS_C, true);
				c.AddAttr(new QName(true, string.Empty, "node"), "http://www.google.com/xmpp/client/caps");
				c.AddAttr(new QName(true, string.Empty, "ver"), s.Version);
				// ext lists the flags that are set. Phone and video give "voice-v1 video-v1".
				// Phone alone gives "voice-v1 ", which Trim reduces to "voice-v1". Neither gives
				// an empty attribute.
				c.AddAttr(new QName(true, string.Empty, "ext"), ((s.phone_capability ? "voice-v1 " : "") + (s.video_capability ? "video-v1" : "")).Trim());
				stanza_.AddElement(c);
			}
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		public XmppReturnStatus SendSubscribe(Jid jid, bool add)
		{
			stanza_ = new XmlElement(XmppConstants.QN_PRESENCE);
			stanza_.AddAttr(XmppConstants.QN_TO, jid.Str());
			stanza_.AddAttr(XmppConstants.QN_TYPE, add ? "subscribe" : "unsubscribe");
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		protected override TaskState ProcessStart()
		{
			// The task is done right after sending and waits for no reply, since this constructor
			// registers it at no handler level.
			return SendStanza(stanza_) == XmppReturnStatus.XMPP_RETURN_OK ? TaskState.STATE_DONE : TaskState.STATE_ERROR;
		}
	}
}
