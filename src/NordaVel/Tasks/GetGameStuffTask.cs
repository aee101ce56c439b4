/*
 * Requests game configuration from a server over XMPP with an iq "get" carrying an empty query,
 * and turns the reply into a GameStuffData. The caller first calls GetGameStuff while the task is
 * still in its initial state; this builds the request and keeps it in stanza_. When the task runs,
 * ProcessStart sends it. HandleStanza picks out the matching reply by its id and parses it at
 * once, so listeners are notified from inside HandleStanza, before ProcessResponse dequeues the
 * reply and ends the task. A failed reply or a timeout raises OnGameStuffError instead of
 * OnGameStuffSuccess.
 */
using System.Text;
using UnityEngine;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using System;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.Tasks
{
	public class GetGameStuffTask : XmppTask
	{
		public event EventHandler<GenericEventArgs1<GameStuffData>> OnGameStuffSuccess;
		public event EventHandler<GenericEventArgs1<string>> OnGameStuffError;
		/// <summary>
		/// A single instance that ParseResponse fills in place and hands by reference to success
		/// listeners; each tutorial element it reads is appended to its tutorialData list.
		/// </summary>
		private GameStuffData gameInfoData = new GameStuffData();
		protected static readonly string NS_MELVIZO_GAMESTUFF = "cryl:iq:gamestuff";
		protected static readonly QName QN_MELVIZO_GAMESTUFF_QUERY = new QName (true, NS_MELVIZO_GAMESTUFF, "query");
		protected static readonly QName QN_MELVIZO_GAMESTUFF_INFO_ACTION_BTN = new QName (true, NS_MELVIZO_GAMESTUFF, "action_button");
		protected static readonly QName QN_MELVIZO_GAMESTUFF_INFO_ACTION_BTN_URL = new QName (true, NS_MELVIZO_GAMESTUFF, "action_url");
		protected static readonly QName QN_MELVIZO_GAMESTUFF_INFO_ACTION_BTN_IMAGE_URL = new QName (true, NS_MELVIZO_GAMESTUFF, "image_url");
		protected static readonly QName QN_MELVIZO_GAMESTUFF_ERROR = new QName (true, NS_MELVIZO_GAMESTUFF, "error");
		protected static readonly QName QN_MELVIZO_TUTORIAL = new QName (true, NS_MELVIZO_GAMESTUFF, "tutorial");
		protected static readonly QName QN_MELVIZO_TUTORIAL_EVENT_TYPE = new QName (true, NS_MELVIZO_GAMESTUFF, "tut_event");
		protected static readonly QName QN_MELVIZO_TUTORIAL_MESSAGE = new QName (true, NS_MELVIZO_GAMESTUFF, "tut_msg");
		protected static readonly QName QN_MELVIZO_TUTORIAL_BTN_MSG = new QName (true, NS_MELVIZO_GAMESTUFF, "btn_msg");
		protected static readonly QName QN_MELVIZO_APP_START_DEEPLINK = new QName (true, NS_MELVIZO_GAMESTUFF, "appstartdl");

		/// <summary>
		/// If no matching reply arrives within 30 seconds, OnTimeout reports an error with an empty
		/// message.
		/// </summary>
		public GetGameStuffTask (Task parent) : base (parent, HandlerLevel.HL_SINGLE)
		{
			set_timeout_seconds (30);
		}

		/// <summary>
		/// Clears both events after base cleanup, so no listener is still referenced or called once
		/// the task is destroyed.
		/// </summary>
		public override void Destructor ()
		{
			base.Destructor ();
			OnGameStuffSuccess = null;
			OnGameStuffError = null;
		}

		/// <summary>
		/// Static, so every instance of this class shares one counter; ids stay distinct across
		/// tasks within the process.
		/// </summary>
		protected static int next_id = 0;
		private string id_;
		private XmlElement stanza_;

		/// <summary>
		/// Returns XMPP_RETURN_BADSTATE, and builds nothing, once the task has left STATE_INIT, so
		/// the request must be prepared before the task starts. It only builds and stores the iq;
		/// sending happens later in ProcessStart.
		/// </summary>
		public XmppReturnStatus GetGameStuff (Jid server)
		{
			if (GetState () != TaskState.STATE_INIT)
				return XmppReturnStatus.XMPP_RETURN_BADSTATE;
			
			id_ = NextId ();
			XmlElement gameStuffRequestStanza = MakeIq ("get", server, id_);
			XmlElement queryStanza = new XmlElement (QN_MELVIZO_GAMESTUFF_QUERY, true);
			gameStuffRequestStanza.AddElement (queryStanza);
			stanza_ = gameStuffRequestStanza;
			return XmppReturnStatus.XMPP_RETURN_OK;
		}

		/// <summary>
		/// Appends the shared counter to a fixed prefix, then increments it: the first call gives
		/// "GetGameStuffTask0", the next "GetGameStuffTask1". HandleStanza matches replies against
		/// this id.
		/// </summary>
		protected virtual string NextId ()
		{
			StringBuilder id = new StringBuilder ();
			id.Append ("GetGameStuffTask");
			id.Append (next_id++);
			return id.ToString ();
		}

		protected override TaskState OnTimeout ()
		{
			// Listeners receive an empty string rather than a server message, which tells them
			// apart from replies that failed.
			FireGetGameStuffError (string.Empty);
			return base.OnTimeout ();
		}

		protected override TaskState ProcessStart ()
		{
			// A failed send moves the task to STATE_ERROR without raising OnGameStuffError.
			if (XmppReturnStatus.XMPP_RETURN_OK != SendStanza (stanza_))
				return TaskState.STATE_ERROR;
			return TaskState.STATE_RESPONSE;
		}

		protected override TaskState ProcessResponse ()
		{
			// Until HandleStanza has queued the reply, the task blocks. The reply has already been
			// parsed when it was queued, so here it is only consumed.
			XmlElement stanza = NextStanza ();
			if (stanza == null)
				return TaskState.STATE_BLOCKED;

			return TaskState.STATE_DONE;
		}

		public override bool HandleStanza (XmlElement stanza)
		{
			// An empty JID lets a reply from any sender match, as long as it is an iq response
			// carrying id_. Returning false leaves unmatched stanzas for other handlers.
			Jid from = XmppConstants.JID_EMPTY;
			if (!MatchResponseIqFromArbitrary (stanza, from, id_))
				return false;

			QueueStanza (stanza);
			ParseResponse (stanza);
			return true;
		}

		protected void ParseResponse (XmlElement stanza)
		{
			Jid from = new Jid (stanza.Attr (XmppConstants.QN_FROM));

			// Any type other than "result" counts as failure. The server's error element text is
			// passed on when present, otherwise a fixed message.
			if (!stanza.Attr (XmppConstants.QN_TYPE).Equals (XmppConstants.STR_RESULT)) {
				string errorMsg;
				XmlElement errorElem = stanza.FirstNamed (QN_MELVIZO_GAMESTUFF_ERROR);
				if (null != errorElem)
					errorMsg = errorElem.BodyText ();
				else
					errorMsg = "Can't retrive from server.";
				FireGetGameStuffError (errorMsg);
				return;
			} 
			Debug.LogError ("%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%");
			XmlElement queryElement = stanza.FirstNamed (QN_MELVIZO_GAMESTUFF_QUERY);
			// A result without a query element raises neither event, so only the timeout can then
			// report anything.
			if (queryElement != null) {
				XmlElement buttonElement = queryElement.FirstNamed(QN_MELVIZO_GAMESTUFF_INFO_ACTION_BTN);
				if (buttonElement != null) {
					// The button counts as present as soon as the element exists, even if it has
					// no URL or image children.
					gameInfoData.buttonState = true;
					XmlElement actionElement = buttonElement.FirstNamed (QN_MELVIZO_GAMESTUFF_INFO_ACTION_BTN_URL);
					if (actionElement != null) {
						gameInfoData.actionBtnUrl = actionElement.BodyText();
					}
					XmlElement imageElement = buttonElement.FirstNamed (QN_MELVIZO_GAMESTUFF_INFO_ACTION_BTN_IMAGE_URL);
					if (imageElement != null) {
						gameInfoData.imageUrl = imageElement.BodyText();
					}
				}

				XmlElement appStartElement = queryElement.FirstNamed (QN_MELVIZO_APP_START_DEEPLINK);
				if (appStartElement != null) {
					gameInfoData.appStartDeepLink = appStartElement.BodyText();
				}

				// Tutorial

				XmlElement tutorialE = queryElement.FirstNamed (QN_MELVIZO_TUTORIAL);
				Debug.LogError("tutorialE null " + (tutorialE==null));

				// Walks every tutorial sibling in document order and adds one TutorialData per
				// element, so three tutorial elements give three entries.
				while(tutorialE!=null)
				{
					Debug.LogError("inside while tutorialE null " + (tutorialE==null)); 
					string tutorialEvent = getValueFromPacket(QN_MELVIZO_TUTORIAL_EVENT_TYPE, tutorialE);
					string tutorialMessage = getValueFromPacket(QN_MELVIZO_TUTORIAL_MESSAGE, tutorialE);
					// Any missing child becomes an empty string rather than null.
					string tutorialbutton = getValueFromPacket(QN_MELVIZO_TUTORIAL_BTN_MSG, tutorialE);

					var tutorialData = new TutorialData();
					tutorialData.btnMsg=tutorialbutton;
					tutorialData.messgage=tutorialMessage;
					try
					{
						// Enum.Parse with this overload matches names case-sensitively and throws
						// on an empty or unknown name. The exception is logged, tutorialEvent
						// keeps its default value, and the entry is still added.
						tutorialData.tutorialEvent=(Tutorial.EventEnum)Enum.Parse(typeof(Tutorial.EventEnum),tutorialEvent);
					}
					catch (Exception e)
					{
						Debug.LogError (" excepction caught "+e);
					}

					gameInfoData.tutorialData.Add(tutorialData);
					tutorialE=tutorialE.NextNamed(QN_MELVIZO_TUTORIAL);
				}
				// Raised only on the result path with a query element present, after all tutorials
				// are collected.
				FireGetGameStuffSuccess (gameInfoData);
			}
		}




		/// <summary>
		/// Returns the body text of the first child named tagName, or string.Empty if there is
		/// none.
		/// </summary>
		private string getValueFromPacket(QName tagName, XmlElement parent)
		{
			XmlElement tagElement = parent.FirstNamed (tagName);
			if (tagElement != null) {	
				return tagElement.BodyText();
			}
			return string.Empty;
		}

		protected virtual void FireGetGameStuffSuccess (GameStuffData data)
		{
			// Copying the delegate first means a listener that unsubscribes between the null check
			// and the call cannot cause a null invocation.
			EventHandler<GenericEventArgs1<GameStuffData>> onGameStuffSuccess = OnGameStuffSuccess;
			if (onGameStuffSuccess != null) {
				onGameStuffSuccess (this, new GenericEventArgs1<GameStuffData> (data));
			}
		}

		protected virtual void FireGetGameStuffError (string str)
		{
			EventHandler<GenericEventArgs1<string>> onGameStuffError = OnGameStuffError;
			if (onGameStuffError != null) {
				onGameStuffError (this, new GenericEventArgs1<string> (str));
			}
		}
	}
}
