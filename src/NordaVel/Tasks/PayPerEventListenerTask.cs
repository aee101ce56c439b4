/*
 * Listens for pay-per-event IQs pushed by the server, reports each event id and acknowledges it.
 * HandleStanza claims any stanza with a payperevent query, queues it and fires
 * OnPayPerEventReceived at once. ProcessStart later takes queued stanzas one at a time and answers
 * each with an IQ result.
 */
namespace NordaVel.Tasks {
	using System;
	using UnityEngine;
	using libjingleCSharp.Source.XMPP;
	using libjingleCSharp.Source.talk_base;
	using libjingleCSharp.Source.XMLLite;
	using libjingleCSharp.Interfaces.XMLLite;
	using libjingleCSharp.Source.talk_base.TalkEventArgs;

	public class PayPerEventListenerTask : XmppTask
	{
		// ------------------------------------------------- EVENTS -------------------------------------------------
		public event EventHandler<GenericEventArgs1<string>> OnPayPerEventReceived;

		protected static readonly string NS_MELVIZO_PAY_PER_EVENT;
		protected static readonly QName QN_MELVIZO_PPE_QUERY; 
		protected static readonly QName QN_MELVIZO_PPE_EVENT_ID; 

		static PayPerEventListenerTask()
		{
			NS_MELVIZO_PAY_PER_EVENT = "cryl:iq:payperevent";
			QN_MELVIZO_PPE_QUERY = new QName(true, NS_MELVIZO_PAY_PER_EVENT, "query");
			QN_MELVIZO_PPE_EVENT_ID = new QName(true, NS_MELVIZO_PAY_PER_EVENT, "eventid");
		}

		public PayPerEventListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE) { }


		protected override TaskState ProcessStart()
		{
			XmlElement stanza = NextStanza();
			if (stanza == null)
			{
				return TaskState.STATE_BLOCKED;
			}
			// Returning STATE_START keeps the task looping so it can answer the next queued
			// stanza.
			SendResponseToServer(stanza);
			return TaskState.STATE_START;
		}

		protected void SendResponseToServer(XmlElement stanza) {
			XmlElement iq = MakeIqResult (stanza);
			// The result reuses the incoming id so the sender can pair the acknowledgement with
			// its push.
			iq.SetAttr (XmppConstants.QN_ID, stanza.Attr (XmppConstants.QN_ID));
			SendStanza(iq);
		}

		public override Boolean HandleStanza(XmlElement stanza)
		{
			if (stanza != null && stanza.FirstNamed (QN_MELVIZO_PPE_QUERY) != null) {
				QueueStanza(stanza);

				XmlElement query = stanza.FirstNamed (QN_MELVIZO_PPE_QUERY);
				string strEventId = null;
				XmlElement eventid = query.FirstNamed(QN_MELVIZO_PPE_EVENT_ID);
				if(eventid!=null)
				{
					// A missing eventid element leaves the event argument null.
					strEventId = eventid.BodyText();
				}

				FirePayPerEventReceived(strEventId);

				return true;
			}
			// Stanzas without the payperevent query are left for other handlers.
			return false;
		}

		private void FirePayPerEventReceived(string item) {
			if (OnPayPerEventReceived != null)
				OnPayPerEventReceived(this,  new GenericEventArgs1<string>(item));
		}
	}
}
