/*
 * Asks the server for another round. PlayAgain, called while the task is in its init state, builds
 * an iq set holding an empty play-again query addressed to the given server and remembers that
 * server. ProcessStart sends it, HandleStanza accepts only the reply matching its id, queues it
 * and parses it at once, and ProcessResponse dequeues it to finish. Both outcome events report the
 * server passed to PlayAgain, not the reply's sender.
 */
using System;
using UnityEngine;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
public class PlayAgainTask : XmppTask
{

	public PlayAgainTask(Task parent)
			: base(parent, HandlerLevel.HL_SINGLE)
	{
		// The timeout is fixed at 30 seconds.
		set_timeout_seconds(30);
	}

	/**
	 * external event for a successful play again request
	 */
	public event EventHandler<GenericEventArgs1<Jid>> OnPlayAgainSuccess;

	/**
	 * external event for a failed play again request with the given error string
	 */
	public event EventHandler<GenericEventArgs2<Jid, string>> OnPlayAgainError;

	public XmppReturnStatus PlayAgain(Jid server)
	{
		if (GetState() != TaskState.STATE_INIT || server == null)
		{
			return XmppReturnStatus.XMPP_RETURN_BADSTATE;
		}

		//unless, system breaks server task wont start the second time for the same task.
		//hence building a new object which is hacky.
		id_ = NextId();
		// Kept so both outcome events can name the server this request was sent to.
		tableId = server;

		XmlElement stanza = MakeIq(XmppConstants.STR_SET, server, id_);
		// The query has no children, so the request is just this empty element.
		XmlElement info = new XmlElement(QN_PLAY_AGAIN_QUERY, true);
		stanza.AddElement(info);
		stanza_ = stanza;
		return XmppReturnStatus.XMPP_RETURN_OK;
	}

	public override bool HandleStanza(XmlElement stanza)
	{
	    Jid jid = XmppConstants.JID_EMPTY;
		// Only the iq response carrying this request's id_ is accepted; other stanzas return false
		// untouched.
		if (!MatchResponseIqFromArbitrary(stanza, jid, id_))
		{
			return false;
		}

		//queue the thing up
		QueueStanza(stanza);
		ParseResponse(stanza);
		
		return true;
	}

	/********** Task Methods. **************/
	protected override TaskState ProcessStart()
	{
		
		// Sends the stanza built by PlayAgain; a failed send puts the task in the error state.
		if (this.SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
		{
		
			return TaskState.STATE_ERROR;
		}
		
		return TaskState.STATE_RESPONSE;
	}

	protected override TaskState ProcessResponse()
	{
		
		// The reply was already parsed in HandleStanza; this step only dequeues it, reporting
		// blocked until it arrives.
		XmlElement stanza = NextStanza();
		if (stanza == null)
		{
			return TaskState.STATE_BLOCKED;
		}

		return TaskState.STATE_DONE;
	}

	/********** End Task Methods. **************/
	protected string NextId()
	{
		// The static counter is shared across instances, giving PlayAgainTask0, PlayAgainTask1 and
		// so on.
		return new System.Text.StringBuilder("PlayAgainTask").Append(nextId_++).ToString();
	}

	protected static readonly string NS_PLAY_AGAIN = "cryl:iq:playagain";

	protected static readonly QName QN_PLAY_AGAIN_QUERY = new QName(true,
			NS_PLAY_AGAIN, "query");

	protected static readonly QName QN_PLAY_AGAIN_ERROR = new QName(true,
			NS_PLAY_AGAIN, "error");

	protected static int nextId_ = 0;
	private string id_;

	private XmlElement stanza_;

	private Jid tableId;

	protected void ParseResponse(XmlElement stanza)
	{
		if (stanza == null) 
		{
			return;
		}
        string type = stanza.Attr(XmppConstants.QN_TYPE);

        // A missing, empty or non-result type counts as failure. The error string is the body of
        // the error element, or null when the reply has none.
        if (string.IsNullOrEmpty(type) || !type.Equals(XmppConstants.STR_RESULT))
        {
            string errorStr = null;

            XmlElement errorElm = stanza.FirstNamed(QN_PLAY_AGAIN_ERROR);
            errorStr = (errorElm != null)? errorElm.BodyText(): null;

            this.FirePlayAgainError(this.tableId,errorStr);
        }
        else
        {
            this.FirePlayAgainSuccess(this.tableId);
        }

	}
	protected virtual void FirePlayAgainError(Jid tableId, string error)
	{
		EventHandler<GenericEventArgs2<Jid, string>> eh = OnPlayAgainError;
		if (eh != null)
		{
			eh(this, new GenericEventArgs2<Jid, string>(tableId, error));
		}
	}
	protected virtual void FirePlayAgainSuccess(Jid tableId)
	{
		EventHandler<GenericEventArgs1<Jid>> eh = OnPlayAgainSuccess;
		if (eh != null)
		{
			eh(this, new GenericEventArgs1<Jid>(tableId));
		}
	}

}
