/*
 * Asks the server to take the player off a table and reports the outcome through a success event
 * or an error event. LeaveTable must be called while the task is still in its initial state. It
 * builds an iq set addressed to the table, holding an empty query child, and stores it for
 * ProcessStart to send. When the reply with the matching id arrives, HandleStanza queues it and
 * parses it at once. So the success or error event fires before ProcessResponse dequeues that
 * reply and ends the task.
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
using NordaVel.Structs;


namespace NordaVel.Tasks
{
	public class PlayerLeaveTableTask : XmppTask
	{
		
		public event EventHandler<GenericEventArgs1<PlayerLeaveStruct>> OnPlayerLeaveTableSuccess; 
		public event EventHandler<GenericEventArgs1<string>> OnPlayerLeaveTableError; 

		protected static readonly string NS_MELVIZO_LEAVETABLE = "cryl:iq:leavetable";
		protected static readonly QName QN_MELVIZO_LEAVETABLE_QUERY = new QName (true, NS_MELVIZO_LEAVETABLE, "query");
		protected static readonly QName QN_MELVIZO_LEAVETABLE_ERROR = new QName (true, NS_MELVIZO_LEAVETABLE, "error");
		protected static readonly QName QN_MELVIZO_TOURNAMENT = new QName (true, NS_MELVIZO_LEAVETABLE, "tournament");
		protected static readonly QName QN_MELVIZO_TOURNAMENT_WIN = new QName (true, NS_MELVIZO_LEAVETABLE, "win_count");
		protected static readonly QName QN_MELVIZO_TOURNAMENT_LOSE = new QName (true, NS_MELVIZO_LEAVETABLE, "lose_count");




		/// <summary>
		/// All instances of this class share this counter, and it only goes up, so each request
		/// gets its own id: PlayerLeaveTableTask0, then PlayerLeaveTableTask1, and so on.
		/// </summary>
		protected static int  next_id = 0;

		private string id_;
		private XmlElement stanza_;


		public PlayerLeaveTableTask (Task parent) : base(parent, HandlerLevel.HL_SINGLE)
		{
			// Sets a 30 second timeout for the request and reply exchange.
			set_timeout_seconds (30);
		}

		public override void Destructor ()
		{
			base.Destructor ();
			// Nullify event handlers to avoid leak
			OnPlayerLeaveTableSuccess = null;
			OnPlayerLeaveTableError = null;
		}

		public  XmppReturnStatus LeaveTable (string tableId)
		{
			// Any state other than the initial one returns BADSTATE and leaves the stored request
			// untouched, so each task instance carries one request.
			if (GetState () != TaskState.STATE_INIT)
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;

			id_ = NextId ();
			XmlElement stanza = MakeIq ("set", new Jid (tableId), id_);
			XmlElement query = new XmlElement (QN_MELVIZO_LEAVETABLE_QUERY, true);
			stanza.AddElement (query);

			// Nothing is sent here; the stanza waits until the task runs ProcessStart.
			stanza_ = stanza;

			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		protected override TaskState OnTimeout ()
		{
			return base.OnTimeout ();
		}

		protected string NextId()
		{
			var builder = new StringBuilder("PlayerLeaveTableTask");
			builder.Append(next_id++);
			return builder.ToString();
		}
		
		protected override TaskState ProcessStart ()
		{
			// If the send fails, the task ends in error and neither event fires; otherwise the
			// task waits in the response state.
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
				return TaskState.STATE_ERROR;
			
			return TaskState.STATE_RESPONSE;
		}
		
		protected override TaskState ProcessResponse()
		{
			
			// The reply was already parsed in HandleStanza, so this step only removes it from the
			// queue. An empty queue blocks the task until a reply arrives.
			XmlElement stanza = NextStanza();
			if (stanza == null)
				return TaskState.STATE_BLOCKED;
			
			return TaskState.STATE_DONE;
		}
		
		public override bool HandleStanza (XmlElement stanza)
		{
			Jid empty = XmppConstants.JID_EMPTY;
			// Only the response iq carrying this request's id_ is taken; for any other stanza this
			// returns false.
			if (! MatchResponseIqFromArbitrary(stanza, empty,id_))
				return false;
			
			// Queue up this stanza for processing in ProcessResponse
			QueueStanza(stanza);
			ParseResponse(stanza);
			return true;
		}

		protected void ParseResponse(XmlElement stanza)
		{
			// The table id is the sender's bare JID, so any resource part after the slash is
			// dropped.
			Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            
			string tableId = from.BareJid.Str ();
			
			// Any type other than result goes to the error event. The text comes from the error
			// child, or from a fixed fallback message when that child is absent.
			if (!stanza.Attr (XmppConstants.QN_TYPE).Equals (XmppConstants.STR_RESULT)) {
				XmlElement errorEle = stanza.FirstNamed( QN_MELVIZO_LEAVETABLE_ERROR );
                string errorString;
                if (errorEle != null)
                    errorString = errorEle.BodyText();
                else
                    errorString = "Error occured while leaving game";
                FirePlayerLeaveTableError(errorString);
				
			} else {

				// A result without a query child fires no event at all.
				XmlElement queryEle = stanza.FirstNamed( QN_MELVIZO_LEAVETABLE_QUERY );

				if (queryEle != null) {

					PlayerLeaveStruct  tableStruct = new PlayerLeaveStruct ();
	
					tableStruct.tableId = tableId;

					// Without a tournament child, isTournament and both counts keep their default
					// values.
					XmlElement tournamentEle = queryEle.FirstNamed( QN_MELVIZO_TOURNAMENT);
					if(tournamentEle != null){
						tableStruct.isTournament = true;

						XmlElement TournamentWinEle = tournamentEle.FirstNamed( QN_MELVIZO_TOURNAMENT_WIN);
						UnityEngine.Debug.Log("[tournament] TournamentWinEle null "+(TournamentWinEle == null));
						if(TournamentWinEle != null){
							string tourWinStr = TournamentWinEle.BodyText();
							UnityEngine.Debug.Log("[tournament] TournamentWinEle tourWinStr "+tourWinStr);
							// int.TryParse writes 0 into the field when the text is not a number.
							// For example, "3" gives 3 and "x" gives 0.
							int.TryParse(tourWinStr,out tableStruct.tournamentWinCount);

						}
					

						XmlElement TournamentLoseEle = tournamentEle.FirstNamed( QN_MELVIZO_TOURNAMENT_LOSE);
						UnityEngine.Debug.Log("[tournament] TournamentLoseEle null "+(TournamentLoseEle == null));
						if(TournamentLoseEle != null){
							string tourLoseStr = TournamentLoseEle.BodyText();
							UnityEngine.Debug.Log("[tournament] TournamentLoseEle tourLoseStr "+tourLoseStr);

							int.TryParse(tourLoseStr,out tableStruct.tournamentLoseCount);
						}

					}



					FirePlayerLeaveTableSuccess (tableStruct);
				}
				
			}
		}

		
		protected virtual void FirePlayerLeaveTableSuccess(PlayerLeaveStruct tableId)
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null dereference.
			var tmp = OnPlayerLeaveTableSuccess; 
			if (tmp != null) {
				tmp (this, new GenericEventArgs1<PlayerLeaveStruct> (tableId)); 
			}
		}
		
		/// <summary>
		/// The string passed here is the error text built in ParseResponse, not a table id.
		/// </summary>
		protected virtual void FirePlayerLeaveTableError(string tableId)
		{
			var tmp = OnPlayerLeaveTableError; 
			if (tmp != null) {
				tmp (this, new GenericEventArgs1<string> (tableId)); 
			}
		}

	}
}
