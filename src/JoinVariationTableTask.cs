/*
 * Sends one XMPP iq set asking a server to join a variation table, carrying a version and a
 * platform, and reports the reply through two events. The caller builds the request with
 * joinVariationTable while the task is still in its init state. ProcessStart then sends the stored
 * stanza and waits for a response. HandleStanza claims the reply whose id matches, queues it so
 * ProcessResponse can finish the task, and raises success or error at once. After 30 seconds
 * without a reply, the error event fires with a fixed message.
 */
using System;
using libjingleCSharp.Source;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Structs;

public class JoinVariationTableTask : XmppTask
{
	/// <summary>
	/// Every child element name shares this namespace, including the buy_chips marker looked up
	/// under the reply's query element.
	/// </summary>
	private static readonly string NS_MELVIZO_JOIN_VARIATION_TABLE = "cryl:iq:joinvariation";
	private static readonly QName QN_MELVIZO_JOIN_VARIATION_TABLE_QUERY = new QName(true, NS_MELVIZO_JOIN_VARIATION_TABLE, "query");
	private static readonly QName QN_MELVIZO_JOIN_VARIATION_TABLE_ERROR = new QName(true, NS_MELVIZO_JOIN_VARIATION_TABLE, "error");
	private static readonly QName QN_MELVIZO_JOIN_VARIATION_TABLE_VERSION = new QName(true, NS_MELVIZO_JOIN_VARIATION_TABLE, "version");
	private static readonly QName QN_MELVIZO_JOIN_VARIATION_TABLE_PLATFORM = new QName(true, NS_MELVIZO_JOIN_VARIATION_TABLE, "platform");
	private static readonly QName QN_MELVIZO_JOIN_VARIATION_TABLE_ERROR_MESSAGE_BUY_CHIPS = new QName(true, NS_MELVIZO_JOIN_VARIATION_TABLE, "buy_chips");
	/// <summary>
	/// Shared by every instance, so ids stay distinct across tasks: the first call yields
	/// "JoinVariationTableTask0" and the next "JoinVariationTableTask1".
	/// </summary>
	private static int next_id = 0;

	private XmlElement stanza_;
	private string id_;
	public event EventHandler OnJoinVariationTableSuccess;
	/// <summary>
	/// The bool is true only when the error reply's query element holds a buy_chips child; a
	/// timeout always passes false.
	/// </summary>
	public event EventHandler<GenericEventArgs2<string /* error */, bool /*showalert to buy*/>> OnJoinVariationTableError;


	public JoinVariationTableTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
	{
		set_timeout_seconds(30);
	}
	protected override TaskState OnTimeout()
	{
		SignalJoinVariationTableError("JoinVariationTable task timeout", false);
		return TaskState.STATE_DONE;
	}
	public XmppReturnStatus joinVariationTable(Jid server, string platform, string version)
	{
		// A request can be built only before the task starts, so a request already sent is never
		// replaced.
		if (GetState() != TaskState.STATE_INIT)
		{
			return XmppReturnStatus.XMPP_RETURN_BADSTATE;
		}
		// The id is kept so HandleStanza can pick out the reply to this request.
		id_ = NextId();
		XmlElement iq = MakeIq("set", server, id_);
		XmlElement query = new XmlElement(QN_MELVIZO_JOIN_VARIATION_TABLE_QUERY, true);
		XmlElement versionEle = new XmlElement(QN_MELVIZO_JOIN_VARIATION_TABLE_VERSION);
		XmlElement platformEle = new XmlElement(QN_MELVIZO_JOIN_VARIATION_TABLE_PLATFORM);
		versionEle.SetBodyText(version);
		platformEle.SetBodyText(platform);
		query.AddElement(versionEle);
		query.AddElement(platformEle);
		iq.AddElement(query);
		// The stanza is stored, not sent; ProcessStart sends it once the task runs, so this method
		// must be called before the task starts.
		stanza_ = iq;
		return XmppReturnStatus.XMPP_RETURN_OK;
	}
	public string NextId()
	{
		return "JoinVariationTableTask" + JoinVariationTableTask.next_id++;
	}
	protected override TaskState ProcessStart()
	{
		if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
		{
			return TaskState.STATE_ERROR;
		}
		return TaskState.STATE_RESPONSE;
	}
	protected override TaskState ProcessResponse()
	{
		XmlElement stanza = NextStanza();
		if (stanza == null)
		{
			// The task stays blocked until HandleStanza queues the matching reply; one reply
			// completes it.
			return TaskState.STATE_BLOCKED;
		}
		return TaskState.STATE_DONE;

	}
	public override bool HandleStanza(XmlElement stanza)
	{
		Jid JID_EMPTY = XmppConstants.JID_EMPTY;
		// Only an iq response carrying this task's id is claimed; any other stanza returns false
		// so other handlers can take it.
		if (!MatchResponseIqFromArbitrary(stanza, JID_EMPTY, id_))
		{
			return false;
		}
		QueueStanza(stanza);
		// Events fire here, during stanza handling, before ProcessResponse dequeues the same
		// stanza.
		Signal(stanza);
		return true;
	}
	private void Signal(XmlElement stanza)
	{
		// Any type other than result, such as error, is treated as failure.
		if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
		{
			string error = string.Empty;
			bool buychips = false;
			if (stanza.FirstNamed(QN_MELVIZO_JOIN_VARIATION_TABLE_ERROR) != null)
			{
				error = stanza.FirstNamed(QN_MELVIZO_JOIN_VARIATION_TABLE_ERROR).BodyText();
			}
			XmlElement queryelem = stanza.FirstNamed(QN_MELVIZO_JOIN_VARIATION_TABLE_QUERY);
			if(queryelem != null)
            {
				// The alert flag depends only on whether buy_chips is present, not on its text;
				// the message comes from a top-level error element and stays empty if there is
				// none.
				buychips = (queryelem.FirstNamed(QN_MELVIZO_JOIN_VARIATION_TABLE_ERROR_MESSAGE_BUY_CHIPS) != null) ? true : false;
            }
			SignalJoinVariationTableError(error, buychips);
		}
		else if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
		{
			SignalJoinVariationTableSuccess();
		}
	}
	private void SignalJoinVariationTableSuccess()
	{
		if (OnJoinVariationTableSuccess != null)
		{
			OnJoinVariationTableSuccess(this, EventArgs.Empty);
		}
	}
	private void SignalJoinVariationTableError(string error, bool showBuyChipsAlert)
	{
		if (OnJoinVariationTableError != null)
		{
			OnJoinVariationTableError(this, new GenericEventArgs2<string, bool>(error, showBuyChipsAlert));
		}
	}
}
