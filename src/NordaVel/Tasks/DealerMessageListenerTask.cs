/*
 * Listens for dealer messages that a game server pushes as IQ stanzas and republishes each one as
 * a GameDealerInfo event. HandleStanza claims any IQ holding a dealermessage query, queues it, and
 * raises the event at once, taking the table id from the sender's bare JID. ProcessStart then
 * takes one queued stanza per run, answers each set IQ with a result that echoes its id, and
 * returns to STATE_START so the task keeps listening.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;

using NordaVel.Structs;

namespace NordaVel.Tasks
{
    public class DealerMessageListenerTask : XmppTask
    {
        #region Constructors

        public DealerMessageListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE)
        {
        }

        #endregion

        #region Variables

        protected static readonly string NS_MELVIZO_DEALER_MESSAGE = "game:iq:broadcast:dealermessage";

        /* xmlns = game:iq:broadcast:dealermessage */
        protected static readonly QName NS_MELVIZO_DEALER_MESSAGE_QUERY = new QName(true, NS_MELVIZO_DEALER_MESSAGE, "query");
        protected static readonly QName QN_MELVIZO_DEALER_MESSAGE_MESSAGE = new QName(true, NS_MELVIZO_DEALER_MESSAGE, "message");
        protected static readonly QName QN_MELVIZO_DEALER_MESSAGE_PLAYER_ID = new QName(true, NS_MELVIZO_DEALER_MESSAGE, "playerid");

        #endregion

        #region Events

        public event EventHandler<GenericEventArgs1<GameDealerInfo>> OnDealerMessageReceived;

        #endregion

        #region Public functions

        public void SendResponseToServer(XmlElement stanza)
        {
            // The incoming id is copied onto the reply explicitly so the server can pair this
            // acknowledgement with its push.
            XmlElement response = MakeIqResult(stanza);
            response.SetAttr(XmppConstants.QN_ID, stanza.Attr(XmppConstants.QN_ID));
            SendStanza(response);
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement story = stanza.FirstNamed(NS_MELVIZO_DEALER_MESSAGE_QUERY);

                // Non-IQ stanzas and IQs without the dealermessage query are declined, which
                // leaves them for other handlers.
                if (!stanza.Name().Equals(XmppConstants.QN_IQ) || story == null)
                {
                    return false;
                }

                // Queued for ProcessStart to acknowledge. The event below fires now, before that
                // acknowledgement is sent.
                QueueStanza(stanza);
                Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                string sessionId = from.BareJid.Str();
                if (story != null)
                {
                    GameDealerInfo gds = new GameDealerInfo();
                    gds.m_tableId = sessionId;
                    // message and playerid are both optional; when one is absent, this code leaves
                    // the matching field of gds unset.
                    XmlElement message = story.FirstNamed(QN_MELVIZO_DEALER_MESSAGE_MESSAGE);
                    if (message != null)
                    {
                        gds.m_message = message.BodyText();
                    }

                    XmlElement playerId = story.FirstNamed(QN_MELVIZO_DEALER_MESSAGE_PLAYER_ID);
                    if (playerId != null)
                    {
                        gds.m_playerid = playerId.BodyText();
                    }

                    FireDealerMessageReceived(gds);
                }
                return true;
            }
            return false;
        }

        #endregion

        #region Protected functions

        protected override TaskState ProcessStart()
        {
            XmlElement next = NextStanza();
            if (next == null)
            {
                return TaskState.STATE_BLOCKED;
            }

            // Only set IQs get a result reply; stanzas of other types are consumed without an
            // answer.
            if (next.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET))
            {
                SendResponseToServer(next);
            }
            // Returning STATE_START runs ProcessStart again, so queued stanzas are handled one at
            // a time and the task blocks when the queue is empty.
            return TaskState.STATE_START;
        }

        #endregion

        #region Virtual Functions

        protected virtual void FireDealerMessageReceived(GameDealerInfo gds)
        {
            if (OnDealerMessageReceived != null)
            {
                OnDealerMessageReceived(this, new GenericEventArgs1<GameDealerInfo>(gds));
            }
        }

        #endregion
    }
}
