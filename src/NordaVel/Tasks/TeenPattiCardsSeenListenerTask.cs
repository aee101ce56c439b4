/*
 * Listens for IQ stanzas whose query is in "cryl:iq:broadcast:see", acknowledges them with IQ
 * results, and raises OnCardsSeenReceived. The event carries the table, a player id, the card
 * texts, three integer chaal values, and a state recording whether show or sideshow elements were
 * present. Parsing and the event happen inside HandleStanza at once. The queued stanza is
 * acknowledged later, when ProcessStart runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
    public class TeenPattiCardsSeenListenerTask : XmppTask
    {
        protected static readonly String NS_MELVIZO_CARDS_SEEN = "cryl:iq:broadcast:see";
        protected static readonly QName QN_MELVIZO_CARDS_SEEN_QUERY = new QName(true, TeenPattiCardsSeenListenerTask.NS_MELVIZO_CARDS_SEEN, "query");
        protected static readonly QName QN_MELVIZO_CARDS_SEEN_PLAYER = new QName(true, TeenPattiCardsSeenListenerTask.NS_MELVIZO_CARDS_SEEN, "player");
        protected static readonly QName QN_MELVIZO_CARDS_SEEN_CARD = new QName(true, TeenPattiCardsSeenListenerTask.NS_MELVIZO_CARDS_SEEN, "card");
        protected static readonly QName QN_MELVIZO_CARDS_SEEN_CHAAL_MIN = new QName(true, TeenPattiCardsSeenListenerTask.NS_MELVIZO_CARDS_SEEN, "chaalmin");
        protected static readonly QName QN_MELVIZO_CARDS_SEEN_CHAAL_MAX = new QName(true, TeenPattiCardsSeenListenerTask.NS_MELVIZO_CARDS_SEEN, "chaalmax");
        protected static readonly QName QN_MELVIZO_CARDS_SEEN_CHAAL_INC = new QName(true, TeenPattiCardsSeenListenerTask.NS_MELVIZO_CARDS_SEEN, "chaalinc");
        protected static readonly QName QN_MELVIZO_CARDS_SEEN_SHOW = new QName(true, TeenPattiCardsSeenListenerTask.NS_MELVIZO_CARDS_SEEN, "show");
        protected static readonly QName QN_MELVIZO_CARDS_SEEN_SIDE_SHOW = new QName(true, TeenPattiCardsSeenListenerTask.NS_MELVIZO_CARDS_SEEN, "sideshow");

        public TeenPattiCardsSeenListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE) { }

        /// <summary>
        /// Arg order is table id, player id, cards, chaalmin, chaalinc, chaalmax, state. The middle
        /// ints come as inc then max, not in the order the QName fields are declared.
        /// </summary>
        public event EventHandler<GenericEventArgs7<String,String,List<String>,int,int,int,ShowSideShowState>> OnCardsSeenReceived;

        protected override Task.TaskState ProcessStart()
        {
            // One queued stanza per run. Nothing queued blocks the task; after a reply,
            // STATE_START makes it check again.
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
                XmlElement query = stanza.FirstNamed(QN_MELVIZO_CARDS_SEEN_QUERY);
                // Non-iq stanzas, or ones without this query, return false and stay available to
                // other handlers.
                if (!stanza.Name().Equals(XmppConstants.QN_IQ) || query == null) { return false; }
                // Queued before parsing, so the acknowledgement still goes out even if parsing
                // below throws.
                QueueStanza(stanza);
                Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                // Bare JID of the sender, e.g. "t9@host/r" becomes "t9@host".
                String tableId = from.BareJid.Str();
                String playerId = null;
                if (query != null)
                {
                    XmlElement player = query.FirstNamed(QN_MELVIZO_CARDS_SEEN_PLAYER);
                    if (player != null)
                    {
                        playerId = player.BodyText();
                    }
                    // Each chaal value stays 0 when its element is absent, so subscribers cannot
                    // tell a missing value from an explicit 0.
                    int chaalMin = 0, chaalInc = 0, chaalMax = 0;
                    List<string> cards = new List<string>();
                    XmlElement card = query.FirstNamed(QN_MELVIZO_CARDS_SEEN_CARD);
                    // Collects every card sibling in document order; three card elements yield a
                    // list of three texts, and none yields an empty list.
                    while (card != null)
                    {
                        String cardType = card.BodyText();
                        cards.Add(cardType);
                        card = card.NextNamed(QN_MELVIZO_CARDS_SEEN_CARD);
                    }

                    XmlElement chaalmin = query.FirstNamed(QN_MELVIZO_CARDS_SEEN_CHAAL_MIN);
                    XmlElement chaalmax = query.FirstNamed(QN_MELVIZO_CARDS_SEEN_CHAAL_MAX);
                    XmlElement chaalinc = query.FirstNamed(QN_MELVIZO_CARDS_SEEN_CHAAL_INC);

                    if (chaalmin != null)
                    {
                        // Convert.ToInt32 parses the body text. Non-integer text throws
                        // FormatException and out-of-range digits throw OverflowException, either
                        // one leaving HandleStanza before the event fires.
                        chaalMin = Convert.ToInt32(chaalmin.BodyText());
                    }

                    if (chaalmax != null)
                    {
                        chaalMax = Convert.ToInt32(chaalmax.BodyText());
                    }

                    if (chaalinc != null)
                    {
                        chaalInc = Convert.ToInt32(chaalinc.BodyText());
                    }

                    // Starts at NO_BUTTON. Sideshow is checked after show, so a query containing
                    // both ends as SIDESHOW_BUTTON.
                    ShowSideShowState state = ShowSideShowState.NO_BUTTON;
                    if (query.FirstNamed(QN_MELVIZO_CARDS_SEEN_SHOW) != null)
                    {
                        state = ShowSideShowState.SHOW_BUTTON;
                    }
                    if (query.FirstNamed(QN_MELVIZO_CARDS_SEEN_SIDE_SHOW) != null)
                    {
                        state = ShowSideShowState.SIDESHOW_BUTTON;
                    }

                    SignalCardsSeenReceived(tableId, playerId, cards, chaalMin, chaalInc, chaalMax, state);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Virtual, so subclasses can change how the event is raised. The local delegate copy keeps
        /// the check and the call consistent.
        /// </summary>
        protected virtual void SignalCardsSeenReceived(String tableId, String playerId, List<String> cards, int chaalMin,int chaalInc,int chaalMax, ShowSideShowState state)
        {
            EventHandler<GenericEventArgs7<String, String, List<String>, int, int, int, ShowSideShowState>> h = this.OnCardsSeenReceived;
            if (h != null)
            {
                h(this, new GenericEventArgs7<String, String, List<String>, int, int, int, ShowSideShowState>(tableId, playerId, cards, chaalMin, chaalInc, chaalMax, state));
            }
        }
    }
}
