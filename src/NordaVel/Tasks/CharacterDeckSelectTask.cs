/*
 * Sends one IQ set asking the server to make a given character the player's default, then waits
 * for the matching reply and reports it through a success or an error event. The caller creates
 * the task and calls sendCharacterToDefault while the task is still in its initial state. Once the
 * task runs, ProcessStart sends the stored stanza and HandleStanza picks out the reply with the
 * same id, queues it and parses it. ProcessResponse finishes the task once that queued reply is
 * there. Request ids come from a counter shared by every instance of the class.
 */
using System;
using System.Text;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
    /// <summary>
    /// Handles client to set a character as default to a player
    /// </summary>
    public class CharacterDeckSelectTask : XmppTask
    {
        /// <summary>
        /// Carries the default_ele text from the reply's query, or an empty string when the reply
        /// has none.
        /// </summary>
        public event EventHandler<GenericEventArgs1<string>> OnCharacterSetToDefaultSuccess;
        /// <summary>
        /// Arguments are the error text, then the default_ele text; both are empty when parsing the
        /// reply threw.
        /// </summary>
        public event EventHandler<GenericEventArgs2<string,string>> OnCharacterSetToDefaultError;

        protected static readonly string NS_MELVIZO_PLAYER_SPAWN = "cryl:iq:default:character";
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_QUERY 
            = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "query");
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_ERROR 
            = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "error");
        protected static readonly QName QN_MELVIZO_PLAYER_DEFAULT_ELEMENT
             = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "default_ele");

        /// <summary>
        /// Static, so all instances draw from one sequence and each request id gets a distinct
        /// suffix.
        /// </summary>
        protected static int next_id = 0;

        private string id_;
        /// <summary>
        /// Built by sendCharacterToDefault and sent as is by ProcessStart, so the send method has
        /// to run before the task is started.
        /// </summary>
        XmlElement stanza_;

        public CharacterDeckSelectTask(Task parent)
            : base(parent, HandlerLevel.HL_SINGLE)
        {
            set_timeout_seconds(MainApplication.mApp.timeOutDurationForPackets);
        }

        public XmppReturnStatus sendCharacterToDefault(Jid server, string playerInfo_)
        {
            try
            {
                // Only a fresh task can build a request. A started task, or a null server or
                // character, gets BADSTATE and leaves id_ and stanza_ untouched.
                if (GetState() != TaskState.STATE_INIT
                || server == null || playerInfo_ == null)
                    return XmppReturnStatus.XMPP_RETURN_BADSTATE;
                // Kept so HandleStanza can recognise the reply that carries the same id.
                id_ = NextId();

                XmlElement iq = MakeIq(XmppConstants.STR_SET, server, id_);

                // The request shape is an iq of type set holding a query in this namespace, with
                // one default_ele child whose body is playerInfo_.
                XmlElement queryCharacterSetDefault = new XmlElement(QN_MELVIZO_PLAYER_SPAWN_QUERY, true);

                XmlElement defaultPlayer = new XmlElement(QN_MELVIZO_PLAYER_DEFAULT_ELEMENT);
                defaultPlayer.SetBodyText(playerInfo_);
                queryCharacterSetDefault.AddElement(defaultPlayer);
                iq.AddElement(queryCharacterSetDefault);

                this.stanza_ = iq;
            }
            catch (Exception exce)
            {
                if (MainApplication.mApp != null)
                    MainApplication.mApp.HandleException(exce.ToString());
            }
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        public override void Destructor()
        {
            base.Destructor();
            // Once the task is torn down, no handler runs and no subscriber stays referenced.
            OnCharacterSetToDefaultSuccess = null;
            OnCharacterSetToDefaultError = null;
        }


        protected override TaskState OnTimeout()
        {
            return base.OnTimeout();
        }

        /// <summary>
        /// The counter is used and then advanced: with next_id at 0 the id is characterToDefault0,
        /// and the counter becomes 1.
        /// </summary>
        protected string NextId()
        {
            StringBuilder sb = new StringBuilder("characterToDefault");
            sb.Append(next_id++);
            return sb.ToString();
        }

        protected override TaskState ProcessStart()
        {
            // A failed send ends the task in error; otherwise it waits in the response state for
            // HandleStanza to queue the reply.
            if (XmppReturnStatus.XMPP_RETURN_OK != SendStanza(this.stanza_))
                return TaskState.STATE_ERROR;
            return TaskState.STATE_RESPONSE;
        }


        protected override TaskState ProcessResponse()
        {
            // The reply was already parsed and its event raised in HandleStanza, so here only its
            // arrival matters: block until it is queued, then finish.
            XmlElement stanza = NextStanza();
            if (stanza == null)
                return TaskState.STATE_BLOCKED;
            return TaskState.STATE_DONE;
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            Jid server = XmppConstants.JID_EMPTY;
            // The server argument is an empty JID rather than the request's target. Stanzas not
            // matching id_ return false so other handlers can take them.
            if (!MatchResponseIqFromArbitrary(stanza, server, id_))
                return false;
            // Queueing wakes ProcessResponse; the parse that follows raises the event during this
            // same call.
            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }

        protected void ParseResponse(XmlElement stanza)
        {
            try
            {

                Jid jidInvitee = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                // Any type other than result takes the error path.
                if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
                {
                    //error
                    string errorString = string.Empty;
                    XmlElement queryElement = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_QUERY);
                    string cardId = string.Empty;
                    if (queryElement != null)
                    {
                        // The error text is read from an error child inside the query. A query
                        // without one gives the fixed fallback message, and a reply with no query
                        // leaves both strings empty.
                        XmlElement errorElement = queryElement.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_ERROR);
                        if (errorElement != null)
                            errorString = errorElement.BodyText();
                        else
                            errorString = "Error occured while spawing player";

                        cardId = getValueFromPacket(QN_MELVIZO_PLAYER_DEFAULT_ELEMENT, queryElement );
                    }
                    FirePlayerSpawnError(errorString, cardId);
                }
                else
                {
                    XmlElement queryElement = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_QUERY);
                    string cardId = string.Empty;
                    if (queryElement != null)
                    {
                        cardId = getValueFromPacket(QN_MELVIZO_PLAYER_DEFAULT_ELEMENT, queryElement);
                    }
                    FirePlayerSpawnSuccess(cardId);
                }
            }
            catch (Exception exce)
            {
                // A parse failure still raises the error event with two empty strings so listeners
                // hear an outcome, but only when the application instance exists.
                if (MainApplication.mApp != null)
                {
                    //to take care of apps operations
                    FirePlayerSpawnError(string.Empty, string.Empty);
                    MainApplication.mApp.HandleException(exce.ToString());
                }
            }
        }

        private string getValueFromPacket(QName tagName, XmlElement parent)
        {
            XmlElement ele = parent.FirstNamed(tagName);
            if (ele != null)
                return ele.BodyText();
            return string.Empty;
        }




        protected virtual void FirePlayerSpawnSuccess(string playerInfo_)
        {
            // Copying the delegate keeps the null check and the call on the same handler list,
            // even if a handler unsubscribes in between.
            EventHandler< GenericEventArgs1<string>> copy = OnCharacterSetToDefaultSuccess;
            if (copy != null)
                copy(this, new GenericEventArgs1< string>(playerInfo_));
        }

        protected virtual void FirePlayerSpawnError(string errorStr_, string cardId_)
        {
            EventHandler<GenericEventArgs2< string,string>> copy = OnCharacterSetToDefaultError;
            if (copy != null)
                copy(this, new GenericEventArgs2< string,string>(errorStr_, cardId_));
        }


    }
}
