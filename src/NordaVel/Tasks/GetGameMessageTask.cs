/*
 * Fetches game messages and an optional banner from a server with an XMPP IQ get and hands the
 * parsed data to subscribers. GetGameMessage must be called while the task is in its initial state
 * to build the request; the framework then sends it in ProcessStart and waits in ProcessResponse.
 * HandleStanza accepts the reply whose id matches, queues it so the wait ends, and parses it
 * immediately, so the success or error event is raised from there. A 30-second timeout raises the
 * error event with an empty string.
 */
using System;
using System.Text;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
    public class GetGameMessageTask : XmppTask
    {
        protected static readonly string NS_MELVIZO_GAMESMESSAGE = "cryl:iq:getgm";
        protected static readonly QName QN_MELVIZO_GAMEMESSAGE_QUERY = new QName(true, NS_MELVIZO_GAMESMESSAGE, "query");
        protected static readonly QName QN_MELVIZO_GAMEMESSAGE_BANNER_AD = new QName(true, NS_MELVIZO_GAMESMESSAGE, "banneradd");
        protected static readonly QName QN_MELVIZO_GAMEMESSAGE_GAMEMESSAGE = new QName(true, NS_MELVIZO_GAMESMESSAGE, "gm");
        protected static readonly QName QN_MELVIZO_GAMEMESSAGE_MESSAGE_TYPE = new QName(true, NS_MELVIZO_GAMESMESSAGE, "msgtype");
        protected static readonly QName QN_MELVIZO_GAMEMESSAGE_HEADER = new QName(true, NS_MELVIZO_GAMESMESSAGE, "header");
        protected static readonly QName QN_MELVIZO_GAMEMESSAGE_MESSAGE = new QName(true, NS_MELVIZO_GAMESMESSAGE, "message");
        protected static readonly QName QN_MELVIZO_GAMEMESSAGE_ACTION_BTN = new QName(true, NS_MELVIZO_GAMESMESSAGE, "actionbutton");
        /// <summary>
        /// The text, actionurl and imageurl names are reused at different depths: actionurl is read
        /// both under banneradd and under actionbutton, and imageurl both under banneradd and
        /// directly under each gm.
        /// </summary>
        protected static readonly QName QN_MELVIZO_GAMEMESSAGE_ACTION_BTN_TEXT = new QName(true, NS_MELVIZO_GAMESMESSAGE, "text");
        protected static readonly QName QN_MELVIZO_GAMEMESSAGE_ACTION_BTN_URL = new QName(true, NS_MELVIZO_GAMESMESSAGE, "actionurl");
        protected static readonly QName QN_MELVIZO_GAMEMESSAGE_IMAGE_URL = new QName(true, NS_MELVIZO_GAMESMESSAGE, "imageurl");
        protected static readonly QName QN_MELVIZO_GAMEMESSAGE_DATE = new QName(true, NS_MELVIZO_GAMESMESSAGE, "date");
        protected static readonly QName QN_MELVIZO_GAMEMESSAGE_ID = new QName(true, NS_MELVIZO_GAMESMESSAGE, "id");
        protected static readonly QName QN_MELVIZO_GAMEMESSAGE_ERROR = new QName(true, NS_MELVIZO_GAMESMESSAGE, "error");

        /// <summary>
        /// Counter shared by all instances of this task and separate from other task types; being
        /// protected, subclasses can read or change it.
        /// </summary>
        protected static int next_id = 0;
        private string id_;
        private XmlElement stanza_;

        public GetGameMessageTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
        {
            set_timeout_seconds(30);
        }

        public event EventHandler<GenericEventArgs1<GetGameMessageStruct>> OnGameMessageSuccess;
        public event EventHandler<GenericEventArgs1<string>> OnGameMessageError;

        public override void Destructor()
        {
            base.Destructor();
            OnGameMessageSuccess = null;
            OnGameMessageError = null;
        }

        /// <summary>
        /// Returns XMPP_RETURN_BADSTATE without building anything if the task has already started;
        /// otherwise the stanza is stored for ProcessStart to send.
        /// </summary>
        public XmppReturnStatus GetGameMessage(Jid server)
        {
            if (GetState() != TaskState.STATE_INIT)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }
            id_ = NextId();
            XmlElement iq = MakeIq("get", server, id_);
            XmlElement query = new XmlElement(QN_MELVIZO_GAMEMESSAGE_QUERY, true);
            iq.AddElement(query);
            stanza_ = iq;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        /// <summary>
        /// Virtual so subclasses can supply a different id scheme; by default ids run
        /// "GetGameMessageTask0", "GetGameMessageTask1" and so on, one per call.
        /// </summary>
        protected virtual string NextId()
        {
            StringBuilder builder = new StringBuilder("GetGameMessageTask");
            builder.Append(next_id++);
            return builder.ToString();
        }

        protected override TaskState OnTimeout()
        {
            // The error event carries string.Empty here, unlike a failed reply, which always
            // carries some text.
            FireGetGameMessageError(string.Empty);
            return base.OnTimeout();
        }

        protected override TaskState ProcessStart()
        {
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return TaskState.STATE_ERROR;
            }
            return TaskState.STATE_RESPONSE;
        }

        /// <summary>
        /// Blocks until HandleStanza queues the matching reply; the reply is already parsed by
        /// then, so reaching it just marks the task done.
        /// </summary>
        protected override TaskState ProcessResponse()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }
            return TaskState.STATE_DONE;
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            Jid from = XmppConstants.JID_EMPTY;
            // Uses the empty Jid as the expected sender together with id_; a false return leaves
            // the stanza for other handlers.
            if (!MatchResponseIqFromArbitrary(stanza, from, id_))
            {
                return false;
            }
            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }

        protected void ParseResponse(XmlElement stanza)
        {
            // For any non-result reply, the message comes from an error element in this namespace
            // directly under the IQ when present, otherwise from a fixed text.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                string error;
                XmlElement errorElement = stanza.FirstNamed(QN_MELVIZO_GAMEMESSAGE_ERROR);
                if (errorElement != null)
                {
                    error = errorElement.BodyText();
                }
                else
                {
                    error = "Can't retrive from server.";
                }
                FireGetGameMessageError(error);
            }
            else
            {
                XmlElement query = stanza.FirstNamed(QN_MELVIZO_GAMEMESSAGE_QUERY);
                // When the result carries no query element, neither event fires and the task still
                // completes through ProcessResponse.
                if (query != null)
                {
                    GetGameMessageStruct data = new GetGameMessageStruct();
                    // Banner fields stay unset when banneradd or either of its children is absent.
                    XmlElement banner = query.FirstNamed(QN_MELVIZO_GAMEMESSAGE_BANNER_AD);
                    if (banner != null)
                    {
                        XmlElement bannerImage = banner.FirstNamed(QN_MELVIZO_GAMEMESSAGE_IMAGE_URL);
                        if (bannerImage != null)
                        {
                            data.bannerImageUrl = bannerImage.BodyText();
                        }
                        XmlElement bannerAction = banner.FirstNamed(QN_MELVIZO_GAMEMESSAGE_ACTION_BTN_URL);
                        if (bannerAction != null)
                        {
                            data.bannerActionUrl = bannerAction.BodyText();
                        }
                    }
                    XmlElement gameMessage = query.FirstNamed(QN_MELVIZO_GAMEMESSAGE_GAMEMESSAGE);
                    // Each gm sibling, in document order, yields one GetGameMsg appended to
                    // getGameMsz; for a reply with two gm elements where only the first has an id
                    // of "7", the list holds two entries and only the first has id 7.
                    while (gameMessage != null)
                    {
                        GetGameMsg msg = new GetGameMsg();
                        XmlElement id = gameMessage.FirstNamed(QN_MELVIZO_GAMEMESSAGE_ID);
                        if (id != null)
                        {
                            // Convert.ToInt32 throws FormatException or OverflowException on text
                            // that is not a 32-bit integer; the stanza has already been queued by
                            // then.
                            msg.id = Convert.ToInt32(id.BodyText());
                        }
                        XmlElement header = gameMessage.FirstNamed(QN_MELVIZO_GAMEMESSAGE_HEADER);
                        if (header != null)
                        {
                            msg.header = header.BodyText();
                        }
                        XmlElement message = gameMessage.FirstNamed(QN_MELVIZO_GAMEMESSAGE_MESSAGE);
                        if (message != null)
                        {
                            msg.message = message.BodyText();
                        }
                        XmlElement messageType = gameMessage.FirstNamed(QN_MELVIZO_GAMEMESSAGE_MESSAGE_TYPE);
                        if (messageType != null)
                        {
                            msg.msgType = messageType.BodyText();
                        }
                        // Button text and URL are read only from inside actionbutton, so a text
                        // element directly under gm is ignored.
                        XmlElement actionButton = gameMessage.FirstNamed(QN_MELVIZO_GAMEMESSAGE_ACTION_BTN);
                        if (actionButton != null)
                        {
                            XmlElement actionText = actionButton.FirstNamed(QN_MELVIZO_GAMEMESSAGE_ACTION_BTN_TEXT);
                            if (actionText != null)
                            {
                                msg.actionBtntext = actionText.BodyText();
                            }
                            XmlElement actionUrl = actionButton.FirstNamed(QN_MELVIZO_GAMEMESSAGE_ACTION_BTN_URL);
                            if (actionUrl != null)
                            {
                                msg.actionBtnUrl = actionUrl.BodyText();
                            }
                        }
                        XmlElement imageUrl = gameMessage.FirstNamed(QN_MELVIZO_GAMEMESSAGE_IMAGE_URL);
                        if (imageUrl != null)
                        {
                            msg.imageUrl = imageUrl.BodyText();
                        }
                        XmlElement date = gameMessage.FirstNamed(QN_MELVIZO_GAMEMESSAGE_DATE);
                        if (date != null)
                        {
                            msg.noOfDay = Convert.ToDouble(date.BodyText());
                        }
                        data.getGameMsz.Add(msg);
                        gameMessage = gameMessage.NextNamed(QN_MELVIZO_GAMEMESSAGE_GAMEMESSAGE);
                    }
                    // Fires once per result that has a query, even if no gm elements were present,
                    // in which case getGameMsz is as the constructor left it.
                    FireGetGameMessageSuccess(data);
                }
            }
        }

        protected virtual void FireGetGameMessageSuccess(GetGameMessageStruct data)
        {
            EventHandler<GenericEventArgs1<GetGameMessageStruct>> handler = OnGameMessageSuccess;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<GetGameMessageStruct>(data));
            }
        }

        /// <summary>
        /// The local copy of the delegate keeps a concurrent unsubscribe from causing a null
        /// invocation between the check and the call.
        /// </summary>
        protected virtual void FireGetGameMessageError(string str)
        {
            EventHandler<GenericEventArgs1<string>> handler = OnGameMessageError;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<string>(str));
            }
        }
    }
}
