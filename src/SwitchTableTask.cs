/*
 * Sends one "get" IQ with an empty query to a table Jid and reports only failures. switchTable
 * must run in STATE_INIT to build stanza_, which ProcessStart then sends. A reply with the
 * matching id is queued in HandleStanza and checked at once, and a result reply ends the task
 * without raising any event. A non-result reply or a timeout raises OnSwichTableError.
 */
using System;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using SimpleJSON;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using System.Text;


public class SwitchTableTask : XmppTask
{
	
	private static readonly string NS_SWITCH_TABLE = "cryl:iq:switchtable";
	private static readonly QName QN_SWITCH_TABLE_QUERY = new QName(true, NS_SWITCH_TABLE, "query");
	private static readonly QName QN_SWITCH_TABLE_ERROR = new QName(true, NS_SWITCH_TABLE, "error");
	/// <summary>
	/// Shared by all instances, so ids run "SwitchTableTask0", "SwitchTableTask1" and onward.
	/// </summary>
	private static int next_id = 0;
	
	
	private XmlElement stanza_;
	private string id_;
	
	
	public SwitchTableTask(Task parent ): base(parent, HandlerLevel.HL_SINGLE)
	{
		set_timeout_seconds(30);
	}
	
	public event EventHandler<GenericEventArgs1 <string>> OnSwichTableError;
	

	
	/// <summary>
	/// Raises the error event with a fixed message and returns STATE_DONE itself, so the base
	/// timeout handling never runs.
	/// </summary>
	protected override TaskState OnTimeout()
	{
		signalSwitchTableError("Switch table task timeout");
		return TaskState.STATE_DONE;
	}
	
	public XmppReturnStatus switchTable(Jid tableId)
	{
		if (GetState() != TaskState.STATE_INIT)
			return XmppReturnStatus.XMPP_RETURN_BADSTATE;
		
		// Save off ID
		id_ = NextId();
		XmlElement stanza = MakeIq("get", tableId, id_);
		
		// Add query element
		XmlElement query = new XmlElement(QN_SWITCH_TABLE_QUERY, true);
		
		stanza.AddElement(query);
		
		stanza_ = stanza;
		
		return XmppReturnStatus.XMPP_RETURN_OK;
	}
	
	protected string NextId()
	{
		StringBuilder getTablesId = new StringBuilder("SwitchTableTask");
		getTablesId.Append(next_id++);
		return getTablesId.ToString();
	}
	
	protected override TaskState ProcessStart()
	{
		// Send the stanza
		if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
			return TaskState.STATE_ERROR;
		
		return TaskState.STATE_RESPONSE;
	}
	
	protected override TaskState ProcessResponse()
	{
		XmlElement stanza = NextStanza();
		if (stanza == null)
			return TaskState.STATE_BLOCKED;
		
		return TaskState.STATE_DONE;
	}
	
	public override bool HandleStanza(XmlElement stanza)
	{
		Jid from = XmppConstants.JID_EMPTY;
		// Only the request id is matched; any sender is accepted.
		if (!MatchResponseIqFromArbitrary(stanza, from, id_))
			return false;
		
		QueueStanza(stanza);
		
		Signal(stanza);
		
		return true;
	}
	
	private void Signal(XmlElement stanza)
	{
		// A result reply falls through here, so success is signalled only by the task finishing.
		if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
		{
			// Stays empty when the reply has no error element directly under the stanza.
			string error = string.Empty; 
			
			if(stanza.FirstNamed(QN_SWITCH_TABLE_ERROR) != null)
			{
				error =  stanza.FirstNamed(QN_SWITCH_TABLE_ERROR).BodyText();
			}
			
			signalSwitchTableError(error);
		}
	}
	
	private void signalSwitchTableError(string error)
	{
		
		EventHandler<GenericEventArgs1<string>> onSwichTableError = OnSwichTableError;
		
		
		if (onSwichTableError != null)
		{
			onSwichTableError(this,new GenericEventArgs1<string>(error));
		}
	}
}
