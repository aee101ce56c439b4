/*
 * Sends one "set" IQ with an empty query to a table's Jid and reports the reply through a success
 * or an error event. The caller builds the request with seeMyCards while the task is still in
 * STATE_INIT, and ProcessStart later sends the stored stanza_, so that call must come first.
 * HandleStanza claims the reply whose id matches id_, queues it and parses it at once. The events
 * therefore fire before ProcessResponse dequeues the reply and ends the task.
 */
using System;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

//cryl:iq:see
namespace NordaVel.Tasks {
	public class SeeMyCardsTask : XmppTask {
		protected static readonly string NS_MELVIZO_SEE_MY_CARDS_SET = "cryl:iq:see";
		protected static readonly QName QN_MELVIZO_SEE_MY_CARDS_QUERY = new QName(true,NS_MELVIZO_SEE_MY_CARDS_SET,"query");
		protected static readonly QName QN_MELVIZO_SEE_MY_CARDS_ERROR 
			= new QName (true, NS_MELVIZO_SEE_MY_CARDS_SET, "error");
		/// <summary>
		/// Shared by every instance, so ids keep counting across requests: the first is
		/// "SeeMyCardsTask0", the next "SeeMyCardsTask1".
		/// </summary>
		protected static int next_id = 0;
		
		private string id_;
		private XmlElement stanza_;


		public SeeMyCardsTask(Task parent):
		base(parent,HandlerLevel.HL_SINGLE){
			set_timeout_seconds(30); // 30 seconds.
		}
		
		public event EventHandler<GenericEventArgs1<string>> OnSeeMyCardsSuccess;
		public event EventHandler<GenericEventArgs2<string,string>> OnSeeMyCardsError;

		/// <summary>
		/// Clears both events after base teardown, so this task no longer holds subscribers and
		/// cannot call them.
		/// </summary>
		public override void Destructor() {
			base.Destructor();

			OnSeeMyCardsSuccess = null;
			OnSeeMyCardsError = null;
		}
		
		protected override TaskState OnTimeout() {
			return base.OnTimeout();
		}

		/// <summary>
		/// Only builds and stores the request; nothing is sent until ProcessStart runs. Once the
		/// task has left STATE_INIT, a call returns XMPP_RETURN_BADSTATE and changes nothing.
		/// </summary>
		public XmppReturnStatus seeMyCards(string tableId) {
			if (GetState() != TaskState.STATE_INIT) {
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			
			id_ = NextId();
			
			XmlElement stanza = MakeIq("set", new Jid(tableId), id_);
			XmlElement query = new XmlElement(QN_MELVIZO_SEE_MY_CARDS_QUERY, true);
			
			stanza.AddElement(query);
			stanza_ = stanza;           
			
			return XmppReturnStatus.XMPP_RETURN_OK;
		}
				

		protected string NextId() {
			return "SeeMyCardsTask" + next_id++;
		}
		
		protected override TaskState ProcessStart() {
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK) {
				return TaskState.STATE_ERROR;
			}
			
			return TaskState.STATE_RESPONSE;
		}
		
		/// <summary>
		/// The reply was already parsed in HandleStanza, so this step only blocks until the queued
		/// reply is present and then finishes.
		/// </summary>
		protected override TaskState ProcessResponse() {
			XmlElement stanza = NextStanza();
			if (stanza == null) {
				return TaskState.STATE_BLOCKED;
			}
			
			return TaskState.STATE_DONE;
		}
		
		public override bool HandleStanza(XmlElement stanza) {
			Jid from = XmppConstants.JID_EMPTY;
			// Passing an empty Jid means only the id is matched, not the sender. Returning false
			// leaves the stanza for other handlers.
			if (!MatchResponseIqFromArbitrary(stanza, from, id_)) {
				return false;
			}
			
			QueueStanza(stanza);
			ParseResponse(stanza);
			return true;
		}

		protected void ParseResponse(XmlElement stanza) {
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			
			// Any type other than result takes the error path, which needs a query element; a
			// reply without one raises no event.
			if(!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) {
				XmlElement queryError = stanza.FirstNamed(QN_MELVIZO_SEE_MY_CARDS_QUERY);
				if(queryError != null) {
					
					string tableId;
					string error = null;
					
					// The bare Jid drops the resource, so a reply from "t@h/r" reports "t@h".
					tableId = from.BareJid.Str();
					
					// Here the error text is read from inside the query element; without it, error
					// stays null.
					XmlElement errorTag = queryError.FirstNamed(QN_MELVIZO_SEE_MY_CARDS_ERROR);
					if(errorTag != null) {
						error = errorTag.BodyText();
					}
					
					FireSeeMyCardsError (tableId,error); 
				}
				
			} else  {
				XmlElement querySuccess = stanza.FirstNamed(QN_MELVIZO_SEE_MY_CARDS_QUERY);
				
				if(querySuccess != null) {
					
					string tableId = from.BareJid.Str();

					FireSeeMyCardsSuccess(tableId); 
				}
			}
		}
		
		/// <summary>
		/// The delegate is copied to a local so an unsubscribe between the null check and the call
		/// cannot leave a null to invoke.
		/// </summary>
		protected virtual void FireSeeMyCardsError(string tableId , string error) {
			EventHandler<GenericEventArgs2<string,string>> onSeeMyCardsError = OnSeeMyCardsError;
			if(onSeeMyCardsError != null) {
				onSeeMyCardsError(this,new GenericEventArgs2<string,string>(tableId,error));
			}
		}
		
		protected virtual void FireSeeMyCardsSuccess(string tableId) {
			EventHandler<GenericEventArgs1<string>> onSeeMyCardsSuccess = OnSeeMyCardsSuccess;
			if(onSeeMyCardsSuccess != null) {
				onSeeMyCardsSuccess(this,new GenericEventArgs1<string>(tableId));
			}
		}
	}
}
