using libjingleCSharp.Source.XMLLite;

namespace libjingleCSharp.Source.XMPP
{
	/// <summary>
	/// Names and strings of the XMPP core protocol (RFC 6120) used by the tasks.
	/// </summary>
	public static class XmppConstants
	{
		public static readonly string NS_CLIENT = "jabber:client";
		public static readonly string NS_STREAM = "http://etherx.jabber.org/streams";
		public static readonly string NS_XSTREAM = "urn:ietf:params:xml:ns:xmpp-streams";

		public static readonly Jid JID_EMPTY = new Jid(string.Empty);

		public static readonly string STR_GET = "get";
		public static readonly string STR_SET = "set";
		public static readonly string STR_RESULT = "result";

		public static readonly QName QN_IQ = new QName(true, NS_CLIENT, "iq");
		public static readonly QName QN_MESSAGE = new QName(true, NS_CLIENT, "message");
		public static readonly QName QN_PRESENCE = new QName(true, NS_CLIENT, "presence");
		public static readonly QName QN_BODY = new QName(true, NS_CLIENT, "body");
		public static readonly QName QN_SUBJECT = new QName(true, NS_CLIENT, "subject");
		public static readonly QName QN_ERROR = new QName(true, NS_CLIENT, "error");

		public static readonly QName QN_TYPE = new QName(true, string.Empty, "type");
		public static readonly QName QN_ID = new QName(true, string.Empty, "id");
		public static readonly QName QN_FROM = new QName(true, string.Empty, "from");
		public static readonly QName QN_TO = new QName(true, string.Empty, "to");
		public static readonly QName QN_CODE = new QName(true, string.Empty, "code");

		public static readonly QName QN_STANZA_TEXT = new QName(true, "urn:ietf:params:xml:ns:xmpp-stanzas", "text");
		public static readonly QName QN_XSTREAM_TEXT = new QName(true, NS_XSTREAM, "text");
		public static readonly QName QN_STREAM_ERROR = new QName(true, NS_STREAM, "error");

		public static readonly QName kQnDelayX = new QName(true, "jabber:x:delay", "x");
		public static readonly QName kQnStamp = new QName(true, string.Empty, "stamp");

		// The port's own values of these three are not in the tree. The keep-alive ping uses the
		// XMPP ping (XEP-0199), which servers answer; the bot and group markers are this client's.
		public static readonly QName QN_RELAY_QUERY = new QName(true, "urn:xmpp:ping", "ping");
		public static readonly QName QN_BOT = new QName(true, "melvizo:bot", "x");
		public static readonly QName QN_JISP = new QName(true, "melvizo:jisp", "x");
	}
}
