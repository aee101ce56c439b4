/*
 * Claims incoming IQ set requests that carry a query in the game:iq:fbpost namespace and queues
 * them. For each queued stanza, it raises OnFbPostRequest with the body text of the query's first
 * post element. After each stanza it returns to its start state, so it keeps listening and never
 * finishes on its own.
 */
using System.Xml;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using System;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using NordaVel;

namespace libjingleCSharp.Source.GameCommonTasks
{
	public class FacebookPostListenerTask : XmppTask
	{
		public FacebookPostListenerTask(Task parent) : base(parent, libjingleCSharp.Source.XMPP.HandlerLevel.HL_TYPE)
		{
		}

		private static readonly string NS_NORDAVEL_FB_POST = "game:iq:fbpost";
		private static readonly QName QN_NORDAVEL_FB_POST_QUERY = new QName(true, NS_NORDAVEL_FB_POST, "query");
		private static readonly QName QN_NORDAVEL_FB_POST_POST = new QName(true, NS_NORDAVEL_FB_POST, "post");

		/// <summary>
		/// Occurs when a post request arrives.
		/// </summary>
		public event System.EventHandler<GenericEventArgs1<string>> OnFbPostRequest;

		public override bool HandleStanza(Interfaces.XMLLite.XmlElement stanza)
		{
			// Only set-type requests with this query are claimed; everything else returns false
			// and passes on.
			if (!MatchRequestIq(stanza, XmppConstants.STR_SET, QN_NORDAVEL_FB_POST_QUERY))
			{
				return false;
			}

			QueueStanza(stanza);
			return true;
		}

		protected override TaskState ProcessStart()
		{
			Interfaces.XMLLite.XmlElement stanza = NextStanza();
			if (stanza == null)
			{
				// Waits when the queue is empty.
				return TaskState.STATE_BLOCKED;
			}

			Interfaces.XMLLite.XmlElement query = stanza.FirstNamed(QN_NORDAVEL_FB_POST_QUERY);

			if (query != null)
			{
				Interfaces.XMLLite.XmlElement post = query.FirstNamed(QN_NORDAVEL_FB_POST_POST);

				if (post != null)
				{
					// A query without a post element is dropped without raising the event.
					FireFbPostRequestEvent(post.BodyText());
				}
			}

			// Returns to the start state so the next queued request is handled.
			return TaskState.STATE_START;
		}

		protected virtual void FireFbPostRequestEvent(string e)
		{
			if (OnFbPostRequest != null)
				OnFbPostRequest(this, new GenericEventArgs1<string>(e));
		}
	}
}
