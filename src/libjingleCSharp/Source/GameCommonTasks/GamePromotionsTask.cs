/*
 * Fetches a list of promotional games for a platform over an XMPP IQ exchange and reports the
 * result through two events. A caller first calls GetPromotionalGames while the task is still in
 * its initial state. That call builds the request and keeps it in stanza_, and ProcessStart then
 * sends it and moves the task to the response state. HandleStanza accepts the reply whose id
 * matches id_, from any sender, queues it and parses it right away, so the success or error event
 * fires from inside HandleStanza. ProcessResponse only drains the queue to finish the task, and a
 * 30-second timeout raises the error event with a message.
 */
namespace libjingleCSharp.Source.GameCommonTasks
{
	using System;
	using System.Collections.Generic;
	using System.Text;

	using libjingleCSharp.Interfaces.XMLLite;
	using libjingleCSharp.Source.talk_base;
	using libjingleCSharp.Source.XMPP;
	using libjingleCSharp.Source.XMLLite;
	using TalkEventArgs = libjingleCSharp.Source.talk_base.TalkEventArgs;

	public class GamePromotionsTask : XmppTask
	{


		public event EventHandler<TalkEventArgs.GenericEventArgs1<List<libjingleCSharp.Source.engine.PromotionalGame>>> OnPromotionalGamesSuccess;

		public event EventHandler<TalkEventArgs.GenericEventArgs1<String>> OnPromotionalGamesError;


		protected static readonly string NS_NORDAVEL_PROMOTIONS = "game:iq:promotions";
		protected static readonly QName QN_NORDAVEL_PROMOTIONS_QUERY = new QName(true, NS_NORDAVEL_PROMOTIONS, "query");
		protected static readonly QName QN_NORDAVEL_PROMOTIONS_PLATFORM = new QName(true, NS_NORDAVEL_PROMOTIONS, "platform");
		protected static readonly QName QN_NORDAVEL_PROMOTIONS_APP = new QName(true, NS_NORDAVEL_PROMOTIONS, "app");
		protected static readonly QName QN_NORDAVEL_PROMOTIONS_NAME = new QName(true, NS_NORDAVEL_PROMOTIONS, "name");
		protected static readonly QName QN_NORDAVEL_PROMOTIONS_IMAGEURL = new QName(true, NS_NORDAVEL_PROMOTIONS, "imageurl");
		protected static readonly QName QN_NORDAVEL_PROMOTIONS_APPLINK = new QName(true, NS_NORDAVEL_PROMOTIONS, "applink");
		/// <summary>
		/// Static, so every instance shares this counter. Ids run "GamePromotionsTask0",
		/// "GamePromotionsTask1" and so on across all tasks of this type.
		/// </summary>
		private static int nextId_ = 0;

		/// <summary>
		/// Id of the request that was sent; HandleStanza uses it to pick out the matching reply.
		/// </summary>
		protected string id_;

		protected XmlElement stanza_;

		public GamePromotionsTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds(30);
		}

		/// <summary>
		/// Returns BADSTATE and builds nothing if the task has left its initial state or server is
		/// null. Otherwise the request is an IQ get carrying a query with one platform child that
		/// holds the given text.
		/// </summary>
		public XmppReturnStatus GetPromotionalGames(Jid server, string platform)
		{
			if (GetState() != Task.TaskState.STATE_INIT || server == null)
			{
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			}
			this.id_ = this.nextId();
			XmlElement element_request_iq = MakeIq(XmppConstants.STR_GET, server, id_);
			XmlElement element_query = new XmlElement(QN_NORDAVEL_PROMOTIONS_QUERY, true);
			element_request_iq.AddElement(element_query);
			XmlElement element_platform = new XmlElement(QN_NORDAVEL_PROMOTIONS_PLATFORM);
			element_platform.AddText(platform);
			element_query.AddElement(element_platform);
			stanza_ = element_request_iq;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		public override bool HandleStanza(XmlElement stanza)
		{
			Jid toJid = XmppConstants.JID_EMPTY;
			// Passing JID_EMPTY as the expected sender lets a reply from any address match, as
			// long as it is an IQ response carrying id_.
			if (!MatchResponseIqFromArbitrary(stanza, toJid, this.id_))
			{
				return false;
			}
			// Queuing the reply is what lets ProcessResponse leave the blocked state and finish
			// the task.
			this.QueueStanza(stanza);
			this.parseResponse(stanza);
			return true;
		}

		protected override Task.TaskState OnTimeout()
		{
			// The timeout is the only path that gives the error event a message; parse failures
			// pass null.
			this.firePromotionalGamesGetErrorEvent("GamePromotionsTask task timeout.");
			return base.OnTimeout();
		}

		protected override Task.TaskState ProcessStart()
		{
			if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
			{
				return Task.TaskState.STATE_ERROR;
			}
			return Task.TaskState.STATE_RESPONSE;
		}

		protected override Task.TaskState ProcessResponse()
		{
			// Returns BLOCKED until HandleStanza has queued the reply. The reply's contents are
			// ignored here because parseResponse has already handled them.
			XmlElement stanza = NextStanza();
			if (stanza == null)
			{
				return Task.TaskState.STATE_BLOCKED;
			}
			return Task.TaskState.STATE_DONE;
		}

		protected string nextId()
		{
			StringBuilder sb = new StringBuilder("GamePromotionsTask");
			sb.Append(nextId_++);
			return sb.ToString();
		}

		protected void parseResponse(XmlElement stanza)
		{
			if (stanza == null)
			{
				return;
			}

			string type = stanza.Attr(XmppConstants.QN_TYPE);
			// Any type other than result, including a missing type, ends with the error event and
			// a null message.
			if (string.IsNullOrEmpty(type) || !type.Equals(XmppConstants.STR_RESULT))
			{
				this.firePromotionalGamesGetErrorEvent(null);
				return;
			}

			XmlElement element_query = stanza.FirstNamed(QN_NORDAVEL_PROMOTIONS_QUERY);
			if (element_query == null)
			{
				this.firePromotionalGamesGetErrorEvent(null);
				return;
			}

			List<libjingleCSharp.Source.engine.PromotionalGame> promotional_games = new List<libjingleCSharp.Source.engine.PromotionalGame>();
			XmlElement element_app = element_query.FirstNamed(QN_NORDAVEL_PROMOTIONS_APP);
			// Walks each app child in document order. An app missing name, imageurl or applink
			// still yields a game, with null for that field. A query with no app children gives an
			// empty list and still fires the success event.
			while (element_app != null)
			{
				XmlElement element_name = element_app.FirstNamed(QN_NORDAVEL_PROMOTIONS_NAME);
				string name = element_name == null ? null : element_name.BodyText();
				XmlElement element_image_url = element_app.FirstNamed(QN_NORDAVEL_PROMOTIONS_IMAGEURL);
				string image_url = element_image_url == null ? null : element_image_url.BodyText();
				XmlElement element_app_link = element_app.FirstNamed(QN_NORDAVEL_PROMOTIONS_APPLINK);
				string app_link = element_app_link == null ? null : element_app_link.BodyText();

				libjingleCSharp.Source.engine.PromotionalGame game = new libjingleCSharp.Source.engine.PromotionalGame(name, image_url, app_link);
				promotional_games.Add(game);

				element_app = element_app.NextNamed(QN_NORDAVEL_PROMOTIONS_APP);
			}

			this.firePromotionalGamesGetSuccessEvent(promotional_games);
		}

		protected void firePromotionalGamesGetErrorEvent(String error)
		{
			if (OnPromotionalGamesError != null)
			{
				OnPromotionalGamesError(this, new TalkEventArgs.GenericEventArgs1<string>(error));
			}
		}

		protected void firePromotionalGamesGetSuccessEvent(List<libjingleCSharp.Source.engine.PromotionalGame> games)
		{
			if (OnPromotionalGamesSuccess != null)
			{
				OnPromotionalGamesSuccess(this, new TalkEventArgs.GenericEventArgs1<List<libjingleCSharp.Source.engine.PromotionalGame>>(games));
			}
		}

	}
}
