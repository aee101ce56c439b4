/*
 * Listens for IQ stanzas whose query is in "cryl:iq:broadcast:cards", acknowledges each with an IQ
 * result, and raises OnDistributeCardsReceived with the sending table and the cardscount text.
 * HandleStanza queues the stanza and fires the event at once. ProcessStart sends the
 * acknowledgement on a later run, one stanza per pass.
 */
using System;
using System.Linq;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;

namespace NordaVel.Tasks
{
    public class TeenPattiDistributeCardsListenerTask : XmppTask
    {
        protected static readonly String NS_MELVIZO_DISTRIBUTE_CARDS = "cryl:iq:broadcast:cards";
        protected static readonly QName QN_MELVIZO_DISTRIBUTE_CARDS_QUERY = new QName(true, TeenPattiDistributeCardsListenerTask.NS_MELVIZO_DISTRIBUTE_CARDS, "query");
        protected static readonly QName QN_MELVIZO_DISTRIBUTE_CARDS_COUNT = new QName(true, TeenPattiDistributeCardsListenerTask.NS_MELVIZO_DISTRIBUTE_CARDS, "cardscount");

        public TeenPattiDistributeCardsListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE) { }

        /// <summary>
        /// Args are the table id and the card count as unparsed text.
        /// </summary>
        public event EventHandler<GenericEventArgs2<String, String>> OnDistributeCardsReceived;

        protected override Task.TaskState ProcessStart()
        {
            // An empty queue blocks the task; otherwise one stanza is acknowledged and STATE_START
            // schedules another check.
            XmlElement next = NextStanza();
            if (next == null)
            {
                return Task.TaskState.STATE_BLOCKED;
            }
            SendResponseToServer(next);
            return Task.TaskState.STATE_START;
        }

        protected void SendResponseToServer(XmlElement stanza)
        {
            XmlElement response = MakeIqResult(stanza);
            SendStanza(response);
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement query = stanza.FirstNamed(QN_MELVIZO_DISTRIBUTE_CARDS_QUERY);
                // Anything but an iq carrying this query returns false, leaving it for other
                // handlers.
                if (!stanza.Name().Equals(XmppConstants.QN_IQ) || query == null) { return false; }
                QueueStanza(stanza);
                Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                // The table id is the sender's bare JID, so "t2@host/r" gives "t2@host".
                String tableId = from.BareJid.Str();

                // Defaults to "0", so a query without cardscount still fires and reports zero. The
                // text is passed on unparsed, so non-numeric content reaches subscribers as is.
                String cardsCount = "0";
                XmlElement cardsCountEl = query.FirstNamed(QN_MELVIZO_DISTRIBUTE_CARDS_COUNT);

                if (cardsCountEl != null)
                {
                    cardsCount = cardsCountEl.BodyText();
                }
                FireDistributeCardsReceived(tableId, cardsCount);
                return true;
            }
            return false;
        }

        protected virtual void FireDistributeCardsReceived(String tableId, String cardsCount)
        {
            // The local copy keeps the null check and the invoke on the same delegate if
            // subscribers change in between.
            EventHandler<GenericEventArgs2<String, String>> h = this.OnDistributeCardsReceived;
            if (h != null)
            {
                h(this, new GenericEventArgs2<String, String>(tableId, cardsCount));
            }
        }

    }
}
