/*
 * Sends a player's bet type to a table and reports the server's answer through success or error
 * events. setBet must be called while the task is still in its initial state; it builds a set IQ
 * addressed to the table JID and stores it, and ProcessStart sends it when the task runs.
 * HandleStanza accepts only the reply with the matching id, queues it and parses it immediately.
 * ProcessResponse just drains that queued reply to finish the task. In both events the table id is
 * the bare JID of the reply's sender.
 */
namespace NordaVel.Tasks {
	using UnityEngine;
	using System;
	using System.Text;
	using libjingleCSharp.Source.XMPP;
	using libjingleCSharp.Source.talk_base;
	using libjingleCSharp.Source.XMLLite;
	using libjingleCSharp.Interfaces.XMLLite;
	using libjingleCSharp.Source.talk_base.TalkEventArgs;

	public class PlayerBetSetTask : XmppTask
	{
		// ------------------------------------------------- EVENTS -------------------------------------------------
		public event EventHandler<GenericEventArgs4<String,String,String,String>> OnPlayerBetSetSuccess;
		/// <summary>
		/// Carries the table id, the echoed bet type and the error text; the last two are null when
		/// the reply lacks them.
		/// </summary>
		public event EventHandler<GenericEventArgs3<String,String,String>> OnPlayerBetSetError;
		protected static readonly string NS_MELVIZO_PLAYERBET_SET;
		protected static readonly QName QN_MELVIZO_PLAYERBET_SET_QUERY; 
		protected static readonly QName QN_MELVIZO_PLAYERBET_SET_BETTYPE; 
		protected static readonly QName QN_MELVIZO_PLAYERBET_SET_BET_ERROR; 
	
		// ---------------------------------- FIELDS --------------------------------
		protected static int next_id_;

		private string id_;
		private string betType_;

		private XmlElement stanza_;
		private int callValue_;

		private int raiseValue_;
		// -------------------------------- CONSTRUCTORS -----------------------------------
		static PlayerBetSetTask()
		{
			NS_MELVIZO_PLAYERBET_SET = "cryl:iq:bet";
			QN_MELVIZO_PLAYERBET_SET_QUERY = new QName(true, NS_MELVIZO_PLAYERBET_SET, "query");
			QN_MELVIZO_PLAYERBET_SET_BETTYPE = new QName(true, NS_MELVIZO_PLAYERBET_SET, "betType");
			QN_MELVIZO_PLAYERBET_SET_BET_ERROR = new QName(true, NS_MELVIZO_PLAYERBET_SET, "error");
			next_id_ = 0;
		}

		public PlayerBetSetTask(Task parent) : base(parent,HandlerLevel.HL_SINGLE) { set_timeout_seconds(30); }

		// --------------------------------- EXTERNAL FUNCTIONS -----------------------------------
		public override void Destructor()
		{
			base.Destructor();
			OnPlayerBetSetSuccess = null;
			OnPlayerBetSetError = null;
		}

		// ------------------------------------ METHODS ---------------------------------
		public XmppReturnStatus setBet(string tableId,string betType,long callValue,long raisevalue)
		{
			// Once the task has left its initial state, the request is not rebuilt and
			// XMPP_RETURN_BADSTATE is returned.
			if (GetState() != TaskState.STATE_INIT) 
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			betType_ = betType ;
		
			id_ = NextId();
			// tableId becomes the IQ's destination, so it must be a JID string; the query carries
			// a single betType element.
			XmlElement iq = MakeIq("set", new Jid(tableId), id_);
			XmlElement query = new XmlElement(QN_MELVIZO_PLAYERBET_SET_QUERY, true);
		
			XmlElement streetName = new XmlElement(QN_MELVIZO_PLAYERBET_SET_BETTYPE);
			streetName.AddText(betType);
			query.AddElement(streetName);
			iq.AddElement(query);
		
			// Stored rather than sent: ProcessStart sends it when the task runs.
			stanza_ = iq;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}
		protected string NextId()
		{
			StringBuilder str = new StringBuilder("PlayerBetSetTask");
			str.Append(next_id_++);
			return str.ToString();
			
		}
		//!< Task timeout.
		protected override TaskState OnTimeout()
		{
			// Only the base timeout handling runs, so no error event is raised on timeout.
			return base.OnTimeout();
		}
	
		protected override TaskState ProcessStart()
		{
			XmppReturnStatus status = SendStanza(stanza_);
			if (status != XmppReturnStatus.XMPP_RETURN_OK)
			{
				// A failed send ends the task in the error state without raising
				// OnPlayerBetSetError.
				return TaskState.STATE_ERROR;
			}
			return TaskState.STATE_RESPONSE;
		}

		protected override TaskState ProcessResponse()
		{
			XmlElement stanza = NextStanza();
			if (stanza == null)
			{
				// The reply was already parsed in HandleStanza; this step only waits for the
				// queued copy so the task can finish.
				return TaskState.STATE_BLOCKED;
			}
			return TaskState.STATE_DONE;
		}

		public override Boolean HandleStanza(XmlElement stanza)
		{
			Jid jid = XmppConstants.JID_EMPTY;
	
			// The expected sender is JID_EMPTY, so the id alone decides whether this reply belongs
			// to the task.
			if (!(MatchResponseIqFromArbitrary(stanza, jid, id_)))
			{
				return false;
			}
			QueueStanza(stanza);
			ParseResponse(stanza);
			return true;
		}
	
		protected void ParseResponse(XmlElement stanza)
		{
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) 
			{
				string tableId,bet=null,errorIdentifier=null;
					// The table id is read from the reply's from attribute and reduced to its bare
					// JID.
					tableId = from.BareJid.Str();
				XmlElement query = stanza.FirstNamed(QN_MELVIZO_PLAYERBET_SET_QUERY);
				if(query!=null)
				{
					XmlElement playerBetType = query.FirstNamed(QN_MELVIZO_PLAYERBET_SET_BETTYPE);
					if(playerBetType!=null)
					{
						// The bet type is echoed back from the reply's query when present,
						// otherwise it stays null.
						bet = playerBetType.BodyText();
					}
				}

				// The error element is looked up directly under the IQ, not inside the query.
				XmlElement betSetError= stanza.FirstNamed(QN_MELVIZO_PLAYERBET_SET_BET_ERROR);
				if(betSetError!=null)
				{
					errorIdentifier=betSetError.BodyText();
				}
											 
				FirePlayerBetSetError(tableId,bet,errorIdentifier);
				
			} else if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT)) {

				XmlElement query = stanza.FirstNamed(QN_MELVIZO_PLAYERBET_SET_QUERY);
				// A result without a query raises neither event.
				if(query!=null)
				{
					string tableId,bet=null,call=null,raise=null;
					tableId = from.BareJid.Str ();
					XmlElement playerBetType = query.FirstNamed(QN_MELVIZO_PLAYERBET_SET_BETTYPE);
					if(playerBetType!=null)
					{
						bet = playerBetType.BodyText();
					}
					// Only the bet type is read from the reply; the call and raise arguments are
					// always null here.
					FirePlayerBetSetSuccess(tableId,bet,raise,call);

				}

			} 
		}

		/// <summary>
		/// Virtual, so a subclass can change how a successful reply is reported; it does nothing
		/// when no handler is attached.
		/// </summary>
		protected virtual void FirePlayerBetSetSuccess(string tableId,string bet,string call,string raise)
		{
			if (OnPlayerBetSetSuccess != null)
				OnPlayerBetSetSuccess(this, new GenericEventArgs4<String,String,String,String>(tableId,bet,call,raise));
		}

		/// <summary>
		/// Virtual, like the success path, and it does nothing when no handler is attached.
		/// </summary>
		protected virtual void FirePlayerBetSetError(string tableId,string bet,string error)
		{
			if (OnPlayerBetSetError != null)
				OnPlayerBetSetError(this, new GenericEventArgs3<String,String,String>(tableId,bet,error));
		}
	}
}
