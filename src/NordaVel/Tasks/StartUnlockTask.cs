/*
 * Requests that a chest, identified by its id, start unlocking by sending one "get" IQ to the
 * given server and reports the outcome through one of two events. GetStartUnlock must run in
 * STATE_INIT to build stanza_ and remember the server Jid, and only then does ProcessStart send
 * it. A reply with a matching id is queued and parsed in HandleStanza, so the success or error
 * event fires before ProcessResponse ends the task. If no reply arrives within the 30-second
 * timeout, OnTimeout raises the error event instead.
 */
using System;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using SimpleJSON;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using System.Text;
using UnityEngine;

namespace NordaVel.Tasks
{
	public class StartUnlockTask : XmppTask
	{
		// Keep these in sync with the server side
	
		protected static readonly string NS_MELVIZO_UNLOCK_CHEST ="cryl:iq:unlockchest";
		protected static readonly QName QN_MELVIZO_UNLOCK_CHEST_QUERY
			= new QName(true, NS_MELVIZO_UNLOCK_CHEST, "query");
		protected static readonly QName QN_MELVIZO_UNLOCK_CHEST_ID
			= new QName(true, NS_MELVIZO_UNLOCK_CHEST, "id");
		protected static readonly QName QN_MELVIZO_UNLOCK_CHEST_ERROR
			= new QName(true, NS_MELVIZO_UNLOCK_CHEST, "error");
		protected static int next_id = 0;

		/// <summary>
		/// Kept only so OnTimeout has a value to report.
		/// </summary>
		private Jid table_id_;
		private string id_;
		private XmlElement stanza_;
		
		public StartUnlockTask (Task parent): base(parent,HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds(30);
		}

		public event EventHandler<GenericEventArgs1 <string>> OnStartUnlockSuccess;
		public event EventHandler<GenericEventArgs1 <string>> OnStartUnlockError;
		
		public override void Destructor()
		{
			base.Destructor ();
			OnStartUnlockSuccess = null;
			OnStartUnlockError = null;
		}
		
		
		/// <summary>
		/// For chestId "c7", the stored stanza is a get IQ whose query holds an id element with the
		/// text "c7". A call outside STATE_INIT returns XMPP_RETURN_BADSTATE without touching
		/// stored state.
		/// </summary>
		public XmppReturnStatus GetStartUnlock(Jid server, string chestId)
		{
			Debug.Log ("<color=green>  Task : GetStartUnlock </color>");
			if (GetState() != TaskState.STATE_INIT)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			
			table_id_ = server;
			
			// Save off ID
			id_ = NextId();
			
			XmlElement stanza = MakeIq("get", server, id_);	
			
			// Add query element
			XmlElement query = new XmlElement(QN_MELVIZO_UNLOCK_CHEST_QUERY, true);
			
			XmlElement unlockChestId = null;
			unlockChestId = new XmlElement (QN_MELVIZO_UNLOCK_CHEST_ID);
			unlockChestId.AddText (chestId);
			query.AddElement(unlockChestId);

			stanza.AddElement(query);
			
			stanza_ = stanza;
			
			return XmppReturnStatus.XMPP_RETURN_OK;
		}
		
		protected string NextId ()
		{
			// Static counter shared by all instances: ids run "StartUnlockTask0",
			// "StartUnlockTask1" and onward.
			StringBuilder getTablesId = new StringBuilder("StartUnlockTask");
			getTablesId.Append(next_id++);
			return getTablesId.ToString();
		}
		
		protected override TaskState OnTimeout() {
			
			// The error event here carries the stored server Jid as a string, or null if
			// GetStartUnlock never set it, rather than error text.
			SignalChestUnlockingError(table_id_ != null ? table_id_.Str() : null);
			
			return base.OnTimeout();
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
            Debug.Log ("<color=green>  Task : HandleStanza </color>");
			Jid from = XmppConstants.JID_EMPTY;
			// Matches by request id only; the empty Jid does not restrict the sender.
			if (!MatchResponseIqFromArbitrary (stanza, from, id_)) {
				return false;
			}

			
			QueueStanza (stanza);
			ParseResponse (stanza);
			return true;
		}
		
		public void ParseResponse(XmlElement stanza) {
            Debug.Log ("<color=green>  Task : ParseResponse </color>");
			string chestId = null;	
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			
			// Any type other than result fires the error event, with the error element's text or
			// the fixed fallback string.
			if(!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) {

				string error;
				XmlElement errorTag = stanza.FirstNamed (QN_MELVIZO_UNLOCK_CHEST_ERROR);
				if(errorTag != null) {
					error = errorTag.BodyText ();
				} else {
					error = "Error occured  ";
				}
				
				SignalChestUnlockingError(error);
				
			} else {
				XmlElement queryTag = stanza.FirstNamed(QN_MELVIZO_UNLOCK_CHEST_QUERY);
				
				// Success needs the query element; if the id element is missing, the event still
				// fires with a null chestId.
				if(queryTag != null) {
					XmlElement idTag = queryTag.FirstNamed (QN_MELVIZO_UNLOCK_CHEST_ID);
					if(idTag != null) {
						chestId = idTag.BodyText ();
					}
                    Debug.Log ("<color=green>  Task : chestId :  </color>   " + chestId);

					SignalChestUnlockingSuccess(chestId);
				}
				
			}
			
		}
		
		/// <summary>
		/// Public, so code outside the response path can also raise the success event.
		/// </summary>
		public void SignalChestUnlockingSuccess(string chestId)
		{

            Debug.Log ("<color=green>  Task : SignalChestUnlockingSuccess  </color>   ");
			EventHandler<GenericEventArgs1<string>> onStartUnlockSuccess = OnStartUnlockSuccess;
			
			if (onStartUnlockSuccess != null) {
				onStartUnlockSuccess(this,new GenericEventArgs1<string>(chestId));
			}	
		}
		
		public void SignalChestUnlockingError(string Error)
		{
			// Local copy keeps a concurrent unsubscribe from turning the delegate null between the
			// check and the call.
			EventHandler<GenericEventArgs1<string>> onStartUnlockError = OnStartUnlockError;
			
			if (onStartUnlockError != null) {
				onStartUnlockError(this,new GenericEventArgs1<string>(Error));
			}
		}		
	}
}
