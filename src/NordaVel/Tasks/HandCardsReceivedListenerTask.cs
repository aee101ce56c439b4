/*
 * Listens for incoming iq stanzas carrying a hand query and turns each into a HandCardsInfoStruct
 * for subscribers. HandleStanza claims any iq with that query, parses it straight away, raises
 * OnTeenPattiHandCardsReceived, and queues it. ProcessStart later takes queued stanzas one at a
 * time and answers each with an iq result. As a result, the event fires before the server's
 * request is acknowledged.
 */
using System;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
    public class HandCardsReceivedListenerTask : XmppTask
    {
        public event EventHandler<GenericEventArgs1<HandCardsInfoStruct>> OnTeenPattiHandCardsReceived;

        protected static readonly string NS_MELVIZO_HANDCARDS = "cryl:iq:hand";
        protected static readonly QName QN_MELVIZO_HANDCARDS_QUERY = new QName(true, NS_MELVIZO_HANDCARDS, Constants.STR_QUERY);
        protected static readonly QName QN_MELVIZO_HANDCARDS_WILDCARD = new QName(true, NS_MELVIZO_HANDCARDS, "wildcard");
        protected static readonly QName QN_MELVIZO_HANDCARDS_FLOORCARD = new QName(true, NS_MELVIZO_HANDCARDS, "floorcard");
        protected static readonly QName QN_MELVIZO_HANDCARDS_CARD = new QName(true, NS_MELVIZO_HANDCARDS, "card");


        /// <summary>
        /// HL_TYPE makes the task see stanzas by type rather than waiting for a single reply, so it
        /// keeps handling every hand iq for its lifetime.
        /// </summary>
        public HandCardsReceivedListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE) { }

        protected override Task.TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                return Task.TaskState.STATE_BLOCKED;
            }
            SendResponseToServer(stanza);
            // Returning STATE_START runs ProcessStart again, draining the queue one stanza per
            // pass until it blocks.
            return Task.TaskState.STATE_START;
        }

        protected void SendResponseToServer(XmlElement stanza)
        {
            XmlElement handCardResponseTask = XmppTask.MakeIqResult(stanza);
            // Copies the request's id onto the result so the server can pair the acknowledgement
            // with its request.
            handCardResponseTask.SetAttr(XmppConstants.QN_ID, stanza.Attr(XmppConstants.QN_ID));
            SendStanza(handCardResponseTask);
        }
        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement handcards = stanza.FirstNamed(QN_MELVIZO_HANDCARDS_QUERY);

                // Rejects anything that is not an iq or lacks the hand query; returning false
                // leaves the stanza for other handlers.
                if (!stanza.Name().Equals(XmppConstants.QN_IQ) || handcards == null)
                {
                    return false;
                }

                QueueStanza(stanza);

                string table_id;
                Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                if (handcards != null)
                {
                    // The table is identified by the bare form of the sender's JID, without any
                    // resource part.
                    table_id = from.BareJid.Str();
                    HandCardsInfoStruct gameState = new HandCardsInfoStruct();
                    gameState.m_tableId = table_id;

                    XmlElement wildcard = handcards.FirstNamed(QN_MELVIZO_HANDCARDS_WILDCARD);
                    if (wildcard != null)
                    {
                        gameState.m_wildcard = wildcard.BodyText();
                    }

                    XmlElement floorcard = handcards.FirstNamed(QN_MELVIZO_HANDCARDS_FLOORCARD);
                    if (floorcard != null)
                    {
                        gameState.m_floorcard = floorcard.BodyText();
                    }

                    XmlElement card = handcards.FirstNamed(QN_MELVIZO_HANDCARDS_CARD);
                    // Cards are appended in document order; a query with no card elements gives an
                    // empty card list.
                    while (card != null)
                    {
                        string myCard = card.BodyText();
                        gameState.m_cards.Add(myCard);
                        card = card.NextNamed((QN_MELVIZO_HANDCARDS_CARD));
                    }

                    FireTeenPattiHandCardsReceived(gameState);
                }
                return true;
            }
            return false;

        }

        private void FireTeenPattiHandCardsReceived(HandCardsInfoStruct item)
        {
            if (OnTeenPattiHandCardsReceived != null)
                OnTeenPattiHandCardsReceived(this, new GenericEventArgs1<HandCardsInfoStruct>(item));
        }
    }
}
