/*
 * Builds an IQ "set" request carrying a character's file text, table id and an optional process
 * flag, sends it, and reports the server's reply through success or error events. The caller fills
 * the request with sendSendPlayerDestroyed while the task is still in its initial state.
 * ProcessStart then sends the stored stanza and the task waits in the response state. HandleStanza
 * claims the reply whose id matches, queues it so ProcessResponse can finish the task, and parses
 * it straight away to fire an event.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using System.Text;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
	public class SendPlayerDestroyedTask : XmppTask
	{
		#region private variables

		/// <summary>
		/// Every element name below is built in this one namespace, so the request's query, its
		/// children and the reply's error element must all use it.
		/// </summary>
		protected static readonly string NS_MELVIZO_PLAYER_SPAWN = "cryl:iq:clientsync";
		protected readonly static XMLLite.QName QN_MELVIZO_PLAYER_SPAWN_QUERY = new XMLLite.QName (true, NS_MELVIZO_PLAYER_SPAWN, "query");
		protected readonly static XMLLite.QName QN_MELVIZO_PLAYER_SPAWN_ERROR = new XMLLite.QName (true, NS_MELVIZO_PLAYER_SPAWN, "error");

		protected readonly static XMLLite.QName QN_MELVIZO_FILE = new XMLLite.QName (true, NS_MELVIZO_PLAYER_SPAWN, "data");
		protected readonly static XMLLite.QName QN_MELVIZO_TABLE_ID = new XMLLite.QName (true, NS_MELVIZO_PLAYER_SPAWN, "table");
		protected readonly static XMLLite.QName QN_MELVIZO_PROCESS = new XMLLite.QName (true, NS_MELVIZO_PLAYER_SPAWN, "process");

		/// <summary>
		/// Static, so the counter is shared by every instance and each request gets a distinct id:
		/// "clientsync0", then "clientsync1", and so on.
		/// </summary>
		protected static int next_id = 0;
		string id_;
		XmlElement stanza_;


		#endregion
		#region public functions

		#region implicit variables

		public event System.EventHandler<GenericEventArgs1<CharacterDestroyedInfo>> OnSendPlayerDestroyedSuccess;
		public event System.EventHandler<GenericEventArgs1<string>> OnSendPlayerDestroyedError;

		#endregion


		public SendPlayerDestroyedTask (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			// If no matching reply arrives within 30 seconds, OnTimeout runs and only defers to
			// the base behaviour, so no error event is fired.
			set_timeout_seconds (30);
		}

		/// <summary>
		/// Call this before the task starts, because ProcessStart sends stanza_ as built here. It
		/// returns BADSTATE if the task has left STATE_INIT or either argument is null.
		/// </summary>
		public XmppReturnStatus sendSendPlayerDestroyed(Jid server, CharacterDestroyedInfo playerInfo_ )
		{

			try {
			if (state_ != TaskState.STATE_INIT || server == null || playerInfo_ == null)
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			// Kept in id_ because HandleStanza matches the reply against this id.
			id_ = NextId ();
			XmlElement stanza = MakeIq (XmppConstants.STR_SET, server, id_);     
			XmlElement create_table_query = new XmlElement (QN_MELVIZO_PLAYER_SPAWN_QUERY, true);
		  

			XmlElement file = new XmlElement (QN_MELVIZO_FILE);
			file.SetBodyText (playerInfo_.fileText);
			create_table_query.AddElement (file);

			XmlElement tableid = new XmlElement (QN_MELVIZO_TABLE_ID);
			tableid.SetBodyText (playerInfo_.tableId);
			create_table_query.AddElement (tableid);
			UnityEngine.Debug.LogError ("******************process flag value is " + playerInfo_.bToProcess);
			// The process element has no body, so only its presence carries the flag.
			if (playerInfo_.bToProcess) {
				UnityEngine.Debug.LogError ("processing flag ");
				XmlElement id = new XmlElement (QN_MELVIZO_PROCESS);
				create_table_query.AddElement (id);
			}
			stanza.AddElement (create_table_query);
			// Stored only once the query is fully assembled.
			stanza_ = stanza;
			} catch(Exception e)
			{
				UnityEngine.Debug.LogError (" exception caught in task clientsync "+e);
			}
			return XmppReturnStatus.XMPP_RETURN_OK;
		}
		public override void Destructor ()
		{
			base.Destructor ();
			OnSendPlayerDestroyedSuccess = null;
			OnSendPlayerDestroyedError = null;
		}
		#endregion

		#region proctected functions

		protected override TaskState OnTimeout ()
		{
			return base.OnTimeout ();
		}

		protected string NextId ()
		{
			StringBuilder sb = new StringBuilder ("clientsync");
			sb.Append (next_id++);
			return sb.ToString ();
		}

		/// <summary>
		/// A failed send ends the task in STATE_ERROR. Otherwise it moves to STATE_RESPONSE to wait
		/// for the reply.
		/// </summary>
		protected override TaskState ProcessStart ()
		{

			if (SendStanza (stanza_) != XmppReturnStatus.XMPP_RETURN_OK) {
				return TaskState.STATE_ERROR;
			}

			return TaskState.STATE_RESPONSE;
		}

		/// <summary>
		/// Blocks until HandleStanza has queued the matching reply, then finishes. The reply was
		/// already parsed and reported in HandleStanza.
		/// </summary>
		protected override TaskState ProcessResponse ()
		{
			XmlElement stanza = NextStanza ();
			if (stanza == null) {
				return TaskState.STATE_BLOCKED;
			}
			return TaskState.STATE_DONE;
		}

		/// <summary>
		/// Passes the empty JID with id_ to MatchResponseIqFromArbitrary, so the match rests on the
		/// id. Returning true claims the stanza. Queuing it wakes ProcessResponse, and the event
		/// fires synchronously here.
		/// </summary>
		public override bool HandleStanza (XmlElement stanza)
		{
			Jid dealerid = XmppConstants.JID_EMPTY;

			if (!MatchResponseIqFromArbitrary (stanza, dealerid,id_)) {
				return false;
			}
			QueueStanza(stanza);
			this.ParseResponse (stanza);
			return true;
		}
			
		/// <summary>
		/// Any type other than "result" fires the error event, with the error element's text or a
		/// fixed message. A result fires success only when the query element is present. The event
		/// info has only bToProcess set from a process child, and the other fields keep their
		/// defaults. Exceptions on this path are swallowed.
		/// </summary>
		protected void ParseResponse(XmlElement stanza)
		{
			Jid dealerId = new Jid(stanza.Attr(XmppConstants.QN_FROM));
			string dealerJidStr = dealerId.BareJid.Str ();

			if (!stanza.Attr (XmppConstants.QN_TYPE).Equals (XmppConstants.STR_RESULT)) {
				string errString;
				XmlElement eElem = stanza.FirstNamed (QN_MELVIZO_PLAYER_SPAWN_ERROR);
				if ( eElem != null  ) {
					errString = eElem.BodyText();
				}
				else {
					errString = "Error occured while spawing character.";
				}
				FireSendPlayerDestroyedError(errString);
			}
			else 
			{
				try
				{
					CharacterDestroyedInfo info1 = new CharacterDestroyedInfo();
					XmlElement eElem = stanza.FirstNamed (QN_MELVIZO_PLAYER_SPAWN_QUERY);
					if (eElem != null) {
						XmlElement process = eElem.FirstNamed (QN_MELVIZO_PROCESS);
						if (process != null)
						{
							info1.bToProcess = true;
						}
						FireSendPlayerDestroyedSuccess (info1);
					}
				} catch(Exception)
				{

				}
			}
		}

		/// <summary>
		/// Returns the first child's body text, or an empty string when no such child exists.
		/// </summary>
		private string getValueFromPacket( XMLLite.QName tagName, XmlElement parent )
		{
			XmlElement pElem = parent.FirstNamed( tagName );
			if( pElem != null ) {
				return pElem.BodyText();
			}
			else {
				return string.Empty;
			}
		}

		/// <summary>
		/// Raised only when at least one handler is subscribed. It is virtual so a subclass can
		/// intercept it.
		/// </summary>
		protected virtual void FireSendPlayerDestroyedSuccess(CharacterDestroyedInfo playerInfo_)
		{
			if( OnSendPlayerDestroyedSuccess != null ) {
				OnSendPlayerDestroyedSuccess (this, new GenericEventArgs1<CharacterDestroyedInfo> (playerInfo_));
			}
		}

		/// <summary>
		/// The parameter carries the error text chosen in ParseResponse, not a table id.
		/// </summary>
		protected virtual void FireSendPlayerDestroyedError(string tableId)
		{
			if( OnSendPlayerDestroyedError != null ) {
				OnSendPlayerDestroyedError (this, new GenericEventArgs1<string> (tableId));
			}
		}

		#endregion

	}
}
