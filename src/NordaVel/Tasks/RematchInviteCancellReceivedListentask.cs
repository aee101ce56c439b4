/*
 * Listens for server iq set requests that cancel a rematch invite, and raises an event with the
 * message text for each one. HandleStanza claims any set iq that carries a query in the
 * cancel-rematch namespace and queues it. ProcessStart takes queued requests one at a time and
 * returns STATE_START so the task keeps running for the next one. It blocks when the queue is
 * empty.
 */
using System;
using UnityEngine;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.Tasks
{
	public class RematchInviteCancellReceivedListentask : XmppTask
	{
		#region members
		private static readonly string NS_NORDAVEL_MESSAGE_CANCEL_REMATCHINVITE;
		private static readonly QName QN_NORDAVEL_MESSAGE_QUERY_CANCEL_REMATCHINVITE;
		private static readonly QName QN_NORDAVEL_MESSAGE_MESSAGE_CANCEL_REMATCHINVITE;
		#endregion
		#region Constructor_Destructor
		static RematchInviteCancellReceivedListentask()
		{
			NS_NORDAVEL_MESSAGE_CANCEL_REMATCHINVITE = "cryl:iq:cancelrematch";
			QN_NORDAVEL_MESSAGE_QUERY_CANCEL_REMATCHINVITE = new QName(true,NS_NORDAVEL_MESSAGE_CANCEL_REMATCHINVITE,"query");
			QN_NORDAVEL_MESSAGE_MESSAGE_CANCEL_REMATCHINVITE = new QName(true,NS_NORDAVEL_MESSAGE_CANCEL_REMATCHINVITE,"msg");
		}
		/// <summary>
		/// Type-level handler that listens for matching requests rather than waiting for one reply.
		/// </summary>
		public RematchInviteCancellReceivedListentask(Task parent): base(parent, HandlerLevel.HL_TYPE)
		{

		}
		#endregion

		#region events
		/// <summary>
		/// Raised with the msg body, or with an empty string when the query has no msg element.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> onRematchCancellReceived;
		#endregion

		#region Override_Methods

		public override bool HandleStanza(XmlElement stanza)
		{
			// Only set iqs with the cancel-rematch query are claimed; returning false leaves other
			// stanzas unhandled by this task.
			if (!MatchRequestIq(stanza,XmppConstants.STR_SET,QN_NORDAVEL_MESSAGE_QUERY_CANCEL_REMATCHINVITE))
			{
				return false;
			}
			QueueStanza(stanza);
			return true;
		}

		#endregion

		#region Protected_Method
		protected override TaskState ProcessStart()
		{
			XmlElement stanza = NextStanza();
			if(stanza == null)
			{
				return TaskState.STATE_BLOCKED;
			}
			XmlElement query = stanza.FirstNamed(QN_NORDAVEL_MESSAGE_QUERY_CANCEL_REMATCHINVITE);
			string adminData = string.Empty;
			if (query != null) 
			{
				XmlElement msg =  query.FirstNamed(QN_NORDAVEL_MESSAGE_MESSAGE_CANCEL_REMATCHINVITE);
				if(msg != null)
				{
					adminData = msg.BodyText();

					Debug.Log("Invitation Cancelled");
				}
				// Fires whenever the query exists, even without a msg element; a stanza without
				// the query fires nothing but is still consumed.
				FireIncomingServerNotificationEvent(adminData);
			}
			// Returning to start makes the task process the next queued request instead of ending
			// the listener.
			return TaskState.STATE_START;

		}
		#endregion

		#region Event_Firing_Methods Methods
		protected virtual void FireIncomingServerNotificationEvent(string adminData)
		{
			EventHandler<GenericEventArgs1<string>> eh = onRematchCancellReceived;
			if (eh != null)
			{
				eh(this, new GenericEventArgs1<string>(adminData));
			}
		}
		#endregion

	}
}
