/*
 * Builds an IQ get carrying an empty query in the game:iq:activetable namespace, addressed to the
 * given server. ProcessStart sends it, and the task then waits up to 30 seconds for the reply with
 * the matching id. The reply is parsed inside HandleStanza: a table Jid fires
 * OnActiveTableRetrieved, and a non-result reply or a timeout fires OnActiveTableRetrieveError.
 * GetActiveTables must be called while the task is still in its init state, before it starts,
 * because ProcessStart sends whatever stanza_ holds.
 */
using libjingleCSharp.Source.XMPP;
using System.Xml;
using System.Text;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;

namespace libjingleCSharp.Source.GameCommonTasks {
	public class ActiveTableGetTask : XmppTask {

	protected static readonly string NS_ACTIVE_TABLE = "game:iq:activetable";
	protected static readonly QName QN_ACTIVE_TABLE_QUERY = new QName(true, NS_ACTIVE_TABLE, "query");
	protected static readonly QName QN_ACTIVE_TABLE_TABLE = new QName(true, NS_ACTIVE_TABLE, "table");
	protected static readonly QName QN_ACTIVE_TABLE_ERROR = new QName(true, NS_ACTIVE_TABLE,"error");
	
	/// <summary>
	/// Shared by all instances, so ids run "ActiveTableGetTask0", "ActiveTableGetTask1", and so on.
	/// </summary>
	private static int nextId_ = 0;
	
	protected string id_;
	protected Interfaces.XMLLite.XmlElement stanza_;

	public ActiveTableGetTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE) {
		set_timeout_seconds(30);
	}

	/*
		* @EVENT
		*/
	public event System.EventHandler<GenericEventArgs1<Jid>> OnActiveTableRetrieved;

	/*
		* @EVENT
		*/
	public event System.EventHandler<GenericEventArgs1<string>> OnActiveTableRetrieveError;

	public XmppReturnStatus GetActiveTables(Jid server) {
		// Also refuses a second call, because the task is no longer in its init state.
		if (GetState() != TaskState.STATE_INIT || server == null) {
			return XmppReturnStatus.XMPP_RETURN_BADSTATE;
		}

		id_ = nextId();

		Interfaces.XMLLite.XmlElement iq = MakeIq(XmppConstants.STR_GET, server, id_);
		Interfaces.XMLLite.XmlElement query = new Interfaces.XMLLite.XmlElement(QN_ACTIVE_TABLE_QUERY, true);
		iq.AddElement(query);

		stanza_ = iq;

		return XmppReturnStatus.XMPP_RETURN_OK;
	}

	public override bool HandleStanza(Interfaces.XMLLite.XmlElement stanza) {
		Jid from = XmppConstants.JID_EMPTY;
			// Stanzas whose response id differs from id_ return false and are left for other
			// handlers.
			if (!MatchResponseIqFromArbitrary(stanza, from, id_)) {
			return false;
		}

		QueueStanza(stanza);
		// Both events fire from here; ProcessResponse only pulls the queued stanza to finish the
		// task.
		parseResponse(stanza);
		return true;
	}

	protected override TaskState OnTimeout() {
		// Sends the same empty code as an error reply with no error element.
		FireActiveTablesGetErrorEvent(string.Empty);

		return base.OnTimeout();
	}

	protected override TaskState ProcessStart() {
		if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK) {
			return TaskState.STATE_ERROR;
		}

		return TaskState.STATE_RESPONSE;
	}

	protected override TaskState ProcessResponse() {
		Interfaces.XMLLite.XmlElement stanza = NextStanza();
		if (stanza == null) {
			return TaskState.STATE_BLOCKED;
		}
		
		return TaskState.STATE_DONE;
	}

	protected string nextId() {
		StringBuilder alloc = new StringBuilder("ActiveTableGetTask");
		alloc.Append(nextId_ ++);
		return alloc.ToString();
	}

	protected void parseResponse(Interfaces.XMLLite.XmlElement stanza) {
		if (stanza == null) {
			return;
		}
		
		string type = stanza.Attr(XmppConstants.QN_TYPE);
		if (type == null || !type.Equals(XmppConstants.STR_RESULT)) {
			Interfaces.XMLLite.XmlElement error = stanza.FirstNamed(QN_ACTIVE_TABLE_ERROR);
			// The error code is the body text of the error element, or empty when that element is
			// absent.
			string errorCode = error == null? string.Empty : error.BodyText();
			
			FireActiveTablesGetErrorEvent(errorCode);
		} else {
			Interfaces.XMLLite.XmlElement query = stanza.FirstNamed(QN_ACTIVE_TABLE_QUERY);
			if (query == null) {
				// A result with no query element fires neither event.
				return;
			}

			Interfaces.XMLLite.XmlElement table = query.FirstNamed(QN_ACTIVE_TABLE_TABLE);
			string strTableId = table == null? string.Empty : table.BodyText();
			// A missing or empty table element still fires the success event, with a null Jid.
			Jid tableId = !string.IsNullOrEmpty(strTableId)? new Jid(strTableId) : null;
			
			FireActiveTablesGetSuccessEvent(tableId);
		}
	}

	protected void FireActiveTablesGetSuccessEvent(Jid tableId) {
		System.EventHandler<GenericEventArgs1<Jid>> h = OnActiveTableRetrieved;
		if (h != null) {
			h(this, new GenericEventArgs1<Jid>(tableId));
		}
	}

	protected void FireActiveTablesGetErrorEvent(string error) {
		System.EventHandler<GenericEventArgs1<string>> h = OnActiveTableRetrieveError;
		if (h != null) {
			h(this, new GenericEventArgs1<string>(error));
		}
	}
}
}
