/*
 * Asks a table to seat the player at a given index by sending one "set" IQ and reports the reply
 * through a success or an error event. SelectDesiredSeat must be called in STATE_INIT to build
 * stanza_ and remember the index, and only then does ProcessStart send it. When a reply with the
 * same id arrives, HandleStanza queues it and parses it immediately, so the events fire before
 * ProcessResponse consumes the queued reply and marks the task done.
 */
using System;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

//cryl:iq:chooseindex
namespace NordaVel.Tasks {
	public class SelectDesiredSeatTask : XmppTask {
		protected static readonly string NS_MELVIZO_SELECTDESIREDSEAT_INDEX = "cryl:iq:chooseindex";
		protected static readonly QName QN_MELVIZO_SELECTDESIREDSEAT_QUERY
			= new QName(true,NS_MELVIZO_SELECTDESIREDSEAT_INDEX, "query");
		protected static readonly QName QN_MELVIZO_SELECTDESIREDSEAT_INDEX
			= new QName(true, NS_MELVIZO_SELECTDESIREDSEAT_INDEX, "index");
		protected static readonly QName QN_MELVIZO_SELECTDESIREDSEAT_ERROR
			= new QName (true, NS_MELVIZO_SELECTDESIREDSEAT_INDEX, "error");
		/// <summary>
		/// Static and shared by all instances, so the first request is "SelectDesiredSeatTask0" and
		/// each later one counts up.
		/// </summary>
		private static int next_id = 0;
		
		private string id_;
		private XmlElement stanza_;
		
		//For error popups
		private string index_;
		
		public SelectDesiredSeatTask(Task parent) :
			base(parent,HandlerLevel.HL_SINGLE) {
			set_timeout_seconds (30); // 30 seconds.
		}
		
		public event EventHandler<GenericEventArgs2 <string, string>> OnSelectDesiredSeatSuccess;
		public event EventHandler<GenericEventArgs3 <string, string, string>> OnSelectDesiredSeatError;
		
		public override void Destructor() {	
			base.Destructor();
			
			// Release all managed references.
			OnSelectDesiredSeatSuccess = null;
			OnSelectDesiredSeatError = null;
		}
		
		protected override TaskState OnTimeout() {
			return base.OnTimeout();
		}
		
		/// <summary>
		/// Builds a query holding one index element whose text is the index as given. For example,
		/// index "3" yields a query with an index child containing "3".
		/// </summary>
		public XmppReturnStatus SelectDesiredSeat(string tableId, string index) {
			if (GetState() != TaskState.STATE_INIT) {
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			
			// Save off ID
			id_ = NextId();
			
			XmlElement stanza = MakeIq("set", new Jid(tableId), id_);		
			
			// Query element
			XmlElement query = new XmlElement(QN_MELVIZO_SELECTDESIREDSEAT_QUERY, true);
			
			// Kept because an error reply is never read for an index, so the error event reports
			// the index that was requested.
			index_ = index;
			//SelectIndex element
			XmlElement selectIndexTag = new XmlElement(QN_MELVIZO_SELECTDESIREDSEAT_INDEX);
			selectIndexTag.AddText(index);
			query.AddElement(selectIndexTag);			
			
			stanza.AddElement(query);
			
			stanza_ = stanza;
			
			return XmppReturnStatus.XMPP_RETURN_OK;
		}
		
		protected string NextId() {
			return "SelectDesiredSeatTask" + next_id++;
		}
		
		protected override TaskState ProcessStart() {
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK) {
				return TaskState.STATE_ERROR;
			}
			
			return TaskState.STATE_RESPONSE;
		}
		
		protected override TaskState ProcessResponse() {
			XmlElement stanza = NextStanza();
			if (stanza == null) {
				return TaskState.STATE_BLOCKED;
			}
			
			return TaskState.STATE_DONE;
		}
		
		public override bool HandleStanza(XmlElement stanza) {
			Jid from = XmppConstants.JID_EMPTY;
			// Only the id is checked; the empty Jid accepts a reply from any sender.
			if (!MatchResponseIqFromArbitrary(stanza, from, id_)) {
				return false;
			}
			
			QueueStanza(stanza);
			ParseResponse(stanza);
			return true;
		}
		
		public void ParseResponse(XmlElement stanza) {
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			
			// The table id is the sender's bare Jid and is used in both outcomes.
			string tableId = from.BareJid.Str();
			
			// Any non-result reply raises the error event, with or without a payload.
			if(!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) {
				string error;
				// Unlike the success path, the error element is looked for directly under the
				// stanza, not inside the query.
				XmlElement errorTag = stanza.FirstNamed (QN_MELVIZO_SELECTDESIREDSEAT_ERROR);
				if(errorTag != null) {
					error = errorTag.BodyText ();
				} else {
					error = "Error occured while selecting seat. Please try again.";
				}
				
				FireSelectDesiredSeatError(tableId, index_, error);
				
			} else  {
				// A result reply without a query element raises no event.
				XmlElement queryTag = stanza.FirstNamed(QN_MELVIZO_SELECTDESIREDSEAT_QUERY);
				
				if(queryTag != null) {
					
					// The success event carries the index echoed back by the server, or null if
					// the query has no index element.
					string index = null;
					XmlElement selectIndexTag = queryTag.FirstNamed(QN_MELVIZO_SELECTDESIREDSEAT_INDEX);
					if(selectIndexTag != null) {
						index = selectIndexTag.BodyText ();
					}					
					FireSelectDesiredSeatSuccess (tableId, index);
				}
			}
		}
		
		/// <summary>
		/// Copying the delegate first keeps the null check and the call on the same subscriber
		/// list.
		/// </summary>
		private void FireSelectDesiredSeatError(string tableId, string index, string error) {
			EventHandler<GenericEventArgs3<string,string,string>> onSelectDesiredSeatError = OnSelectDesiredSeatError;
			
			if (onSelectDesiredSeatError != null) {
				onSelectDesiredSeatError(this,new GenericEventArgs3<string,string,string>(tableId, index, error));
			}
		}
		
		private void FireSelectDesiredSeatSuccess(string tableId, string index) {
			EventHandler<GenericEventArgs2<string,string>> onSelectDesiredSeatSuccess = OnSelectDesiredSeatSuccess;
			
			if (onSelectDesiredSeatSuccess != null) {
				onSelectDesiredSeatSuccess(this,new GenericEventArgs2<string,string>(tableId,index));
			}
		}		
	}
}
