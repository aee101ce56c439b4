/*
 * Sends a cancel-rematch query as an iq get to a table's Jid and reports the outcome through two
 * string events. CancelRematch builds and stores the request while the task is in its initial
 * state, and ProcessStart sends it. HandleStanza takes the reply with the matching id, queues it
 * so ProcessResponse can finish, and parses it immediately. The success event carries the id text
 * from the reply, while error replies and the 30 second timeout raise the error event.
 */
using System;
using System.Text;
using libjingleCSharp.Source;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Structs;
using UnityDebug = UnityEngine.Debug;

namespace NordaVel.Tasks
{
	public class GetCancelRematch : XmppTask
	{
		#region Constants
		protected static readonly string NS_MELVIZO_CANCEL_REMATCH = "cryl:iq:cancelrematch";
		protected static readonly QName QN_MELVIZO_CANCEL_REMATCH_QUERY = new QName(true, NS_MELVIZO_CANCEL_REMATCH, "query");

		protected static readonly QName QN_MELVIZO_CANCEL_REMATCH_ID = new QName (true, NS_MELVIZO_CANCEL_REMATCH, "id");
		protected static readonly QName QN_MELVIZO_CANCEL_REMATCH_ERROR = new QName (true, NS_MELVIZO_CANCEL_REMATCH, "error");
		#endregion
		#region Fields
		/// <summary>
		/// One counter for all instances of this class; the ids run GetCancelRematchTask0,
		/// GetCancelRematchTask1 and so on.
		/// </summary>
		protected static int next_id = 0;
		private string id_ = null;
		private XmlElement stanza_ = null;
		#endregion
		#region Events
		public event System.EventHandler<GenericEventArgs1<string>> OnCancelRematchSuccess = null;
		public event System.EventHandler<GenericEventArgs1<string>> OnCancelRematchError = null;
		#endregion
		#region Methods
		public GetCancelRematch (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			//timeout after 30 seconds
			set_timeout_seconds(30);
		}
		
		public override void Destructor ()
		{
			base.Destructor ();
			
			OnCancelRematchSuccess = null;
			OnCancelRematchError = null;
		}

		/// <summary>
		/// The iq goes to tableId itself with type get. Outside STATE_INIT nothing is built and
		/// XMPP_RETURN_BADSTATE comes back.
		/// </summary>
		public XmppReturnStatus CancelRematch(Jid tableId)
		{
			if (GetState() != TaskState.STATE_INIT)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			
			id_ = NextId();
			
			XmlElement iq = MakeIq(XmppConstants.STR_GET, tableId, id_);
			
			XmlElement rematchQuery = new XmlElement(QN_MELVIZO_CANCEL_REMATCH_QUERY, true);

			iq.AddElement(rematchQuery);
			
			stanza_ = iq;
			
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		/// <summary>
		/// Virtual, so a subclass may supply its own ids.
		/// </summary>
		protected virtual string NextId()
		{
			StringBuilder id = new StringBuilder("GetCancelRematchTask");
			id.Append(next_id++);
			return id.ToString();
		}

		protected override TaskState OnTimeout()
		{
			// Timeouts reach the error event with an empty string.
			FireGetCancelRematchError(string.Empty);
			return base.OnTimeout();
		}
		
		protected override TaskState ProcessStart()
		{
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
			{
				return TaskState.STATE_ERROR;
			}
			
			return TaskState.STATE_RESPONSE;
		}
		
		/// <summary>
		/// Returns STATE_BLOCKED until a matching reply is queued, then STATE_DONE.
		/// </summary>
		protected override TaskState ProcessResponse()
		{
			XmlElement stanza = NextStanza();
			if (stanza == null)
			{
				//unblocked when a result arrives
				return TaskState.STATE_BLOCKED;
			}
			return TaskState.STATE_DONE;
		}
		
		public override bool HandleStanza(XmlElement stanza)
		{
			Jid expected_from = XmppConstants.JID_EMPTY;
			
			// The sender is not checked; matching rests on id_ alone.
			if (!MatchResponseIqFromArbitrary(stanza, expected_from, id_))
			{
				return false;
			}
			QueueStanza(stanza);
			ParseResponse(stanza);
			return true;
		}
		
		protected void ParseResponse(XmlElement stanza){
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			
			if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
			{
				string msg = null;
				XmlElement error = stanza.FirstNamed(QN_MELVIZO_CANCEL_REMATCH_ERROR);
				if (error != null)
				{
					msg = error.BodyText();
				}else{
					msg = "Can't retrive from server.";
				}
				FireGetCancelRematchError(msg);
			}else {
				
				XmlElement query_cancel_rematch = stanza.FirstNamed(QN_MELVIZO_CANCEL_REMATCH_QUERY);
				
				// A result missing the query element raises no event at all.
				if(query_cancel_rematch != null){
					string id = null;
					XmlElement name = query_cancel_rematch.FirstNamed(QN_MELVIZO_CANCEL_REMATCH_ID);
					if(name != null){
						// If the id child is absent, id stays null and the success event still
						// fires with null data.
						id = name.BodyText();
					}
					FireGetCancelRematchSuccess(id);
				}

			}
		}
		#endregion
		#region Event Dispatch
		protected virtual void FireGetCancelRematchSuccess(string data) {
			// The local copy guards against a subscriber detaching between the null check and the
			// invocation.
			System.EventHandler<GenericEventArgs1<string>> TempEvent = OnCancelRematchSuccess; 
			if (TempEvent != null)  TempEvent(this, new GenericEventArgs1<string>(data)); 
		}
		
		protected virtual void FireGetCancelRematchError(string str)  { 
			System.EventHandler<GenericEventArgs1<string>> TempEvent = OnCancelRematchError; 
			if (TempEvent != null)  TempEvent(this, new GenericEventArgs1<string>(str)); 
		}
		#endregion
	}
}
