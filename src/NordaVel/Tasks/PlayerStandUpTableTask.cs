/*
 * Asks the server to stand the player up from a table, either at once or deferred, and reports the
 * result through two events. StandUpFromTable builds and stores the iq set while the task is still
 * in its initial state, and ProcessStart sends it. The reply matching the request id is parsed in
 * HandleStanza, before ProcessResponse dequeues it and ends the task. The now flag given to the
 * request is kept and echoed back in the success event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.Tasks
{
	public class PlayerStandUpTableTask : XmppTask
	{
		
		public event EventHandler<GenericEventArgs2<string,bool>> OnPlayerStandUpFromTableSuccess; 
		public event EventHandler<GenericEventArgs1<string>> OnPlayerStandUpFromTableError; 

		protected static readonly string NS_MELVIZO_STANDUP_TABLE = "cryl:iq:standup";
		protected static readonly QName QN_MELVIZO_STANDUP_TABLE_QUERY = new QName (true, NS_MELVIZO_STANDUP_TABLE, "query");
		protected static readonly QName QN_MELVIZO_STANDUP_TABLE_NEXT = new QName (true, NS_MELVIZO_STANDUP_TABLE, "next");
		protected static readonly QName QN_MELVIZO_STANDUP_TABLE_ERROR = new QName (true, NS_MELVIZO_STANDUP_TABLE, "error");

		/// <summary>
		/// All instances of this class share this counter, giving ids PlayerStandUpTableTask0,
		/// PlayerStandUpTableTask1 and so on.
		/// </summary>
		protected static int  next_id = 0;

		private string id_;
		private XmlElement stanza_;
		private bool now_;



		public PlayerStandUpTableTask (Task parent) : base(parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds (30);

		}

		public override void Destructor ()
		{
			base.Destructor ();
			// Nullify event handlers to avoid leak
			OnPlayerStandUpFromTableSuccess = null;
			OnPlayerStandUpFromTableError = null;
		}

		public  XmppReturnStatus StandUpFromTable (string tableId,bool now,int set)
		{
			if (GetState () != TaskState.STATE_INIT) {
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}

			id_ = NextId ();
			XmlElement stanza = MakeIq ("set", new Jid (tableId), id_);


			XmlElement query = new XmlElement (QN_MELVIZO_STANDUP_TABLE_QUERY, true);

			// Saved so that the success event can report which kind of stand-up was asked for; the
			// reply is not read for this.
			now_ = now;


			// A deferred stand-up adds a next child holding set as decimal text, so set 2 gives
			// <next>2</next>. An immediate stand-up sends an empty query and ignores set.
			if ( ! now) {
				XmlElement next = new XmlElement (QN_MELVIZO_STANDUP_TABLE_NEXT, true);
				next.AddText(set + string.Empty);
				query.AddElement(next);

			}


			stanza.AddElement (query);

			stanza_ = stanza;

			return XmppReturnStatus.XMPP_RETURN_OK;
		}


		protected string NextId()
		{
			var builder = new StringBuilder("PlayerStandUpTableTask");
			builder.Append(next_id++);
			return builder.ToString();
		}
		
		protected override TaskState OnTimeout ()
		{

			return base.OnTimeout ();
		}

		protected override TaskState ProcessStart ()
		{

			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
				return TaskState.STATE_ERROR;

			return TaskState.STATE_RESPONSE;
		}
		
		protected override TaskState ProcessResponse()
		{

			XmlElement stanza = NextStanza();
			// The reply was already parsed in HandleStanza; an empty queue blocks until it
			// arrives.
			if (stanza == null)
				return TaskState.STATE_BLOCKED;
			
			return TaskState.STATE_DONE;
		}
		
		public override bool HandleStanza (XmlElement stanza)
		{

			Jid empty = XmppConstants.JID_EMPTY;
			// Replies with any other id are refused by returning false.
			if (! MatchResponseIqFromArbitrary(stanza, empty,id_))
				return false;
			
			// Queue up this stanza for processing in ProcessResponse
			QueueStanza(stanza);
			ParseResponse(stanza);
			return true;
		}
		
		public void ParseResponse(XmlElement stanza)
		{



			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			
			string tableId = from.BareJid.Str ();
			
			// The error event here carries the table's bare JID, not any error text from the
			// reply.
			if (!stanza.Attr (XmppConstants.QN_TYPE).Equals (XmppConstants.STR_RESULT)) {
				FirePlayerStandUpFromTableError (tableId);
				
			} else {



				XmlElement queryEle = stanza.FirstNamed( QN_MELVIZO_STANDUP_TABLE_QUERY );

				// A result without a query child fires no event.
				if (queryEle != null) {

					FirePlayerStandUpFromTableSuccess (tableId,now_);

				}
				
			}
		}

		
		protected virtual void FirePlayerStandUpFromTableSuccess(string tableId,bool now)
		{

			var tmp = OnPlayerStandUpFromTableSuccess; 
			if (tmp != null) {
				tmp (this, new GenericEventArgs2<string,bool> (tableId,now)); 
			}
		}
		
		protected virtual void FirePlayerStandUpFromTableError(string tableId)
		{
			var tmp = OnPlayerStandUpFromTableError; 
			if (tmp != null) {
				tmp (this, new GenericEventArgs1<string> (tableId)); 
			}
		}

	}
}
