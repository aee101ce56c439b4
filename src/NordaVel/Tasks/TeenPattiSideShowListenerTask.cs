/*
 * Receives server-pushed iq stanzas with a query in the cryl:iq:broadcast:sideshow namespace and
 * raises OnSideShowReceived with the table id, both players, the bet and a timeout value.
 * HandleStanza claims and queues a matching stanza and calls ParseResponse at once. ProcessStart
 * later answers each queued stanza with an empty iq result and blocks when none is left.
 */
using System;
using NordaVel.Structs;
using NordaVel.Helpers;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;

using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base;

namespace NordaVel.Tasks
{
    public class TeenPattiSideShowListenerTask : XmppTask
    {
        public TeenPattiSideShowListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE) { }

        public event EventHandler<GenericEventArgs5<string, string, string, string, long>> OnSideShowReceived;

        /// <summary>
        /// One queued stanza is acknowledged per run; returning STATE_START brings the task back
        /// here for the next.
        /// </summary>
        protected override TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null) return TaskState.STATE_BLOCKED;
            SendResponseToServer(stanza);
            return TaskState.STATE_START;
        }

        protected void SendResponseToServer(XmlElement stanza)
        {
            XmlElement response = MakeIqResult(stanza);
            SendStanza(response);
        }

        /// <summary>
        /// Only an iq carrying a sideshow query child is claimed and parsed; null or any other
        /// stanza returns false.
        /// </summary>
        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement queryMelvizoSideShow = stanza.FirstNamed(QN_MELVIZO_SIDE_SHOW_QUERY);
                if (stanza.Name().Equals(XmppConstants.QN_IQ) && queryMelvizoSideShow != null)
                {
                    QueueStanza(stanza);
                    ParseResponse(stanza);
                    return true;
                }
            }
            return false;
        }

        protected virtual void ParseResponse(XmlElement stanza)
        {
            XmlElement queryElement = stanza.FirstNamed(QN_MELVIZO_SIDE_SHOW_QUERY);
            Jid fromJid = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            string tableId = fromJid.BareJid.Str();
            // These are the values reported when a child is missing: null players, a bet of "0"
            // and a timeout of 0, so a zero timeout means the stanza carried none.
            string toPlayer = null;
            string fromPlayer = null;
            string bet = "0";
            long timeout = 0;
            if (queryElement != null)
            {
                XmlElement toplayerElem = queryElement.FirstNamed(QN_MELVIZO_SIDE_SHOW_TO_PLAYER);
                if (toplayerElem != null)
                {
                    toPlayer = toplayerElem.BodyText();
                }
                XmlElement fromplayerElem = queryElement.FirstNamed(QN_MELVIZO_SIDE_SHOW_FROM_PLAYER);
                if (fromplayerElem != null)
                {
                    fromPlayer = fromplayerElem.BodyText();
                }
                XmlElement fromplayerBetElem = queryElement.FirstNamed(QN_MELVIZO_SIDE_SHOW_FROM_PLAYER_BET);
                if (fromplayerBetElem != null)
                {
                    bet = fromplayerBetElem.BodyText();
                }
                XmlElement fromtimeoutElem = queryElement.FirstNamed(QN_MELVIZO_SIDE_SHOW_TIMEOUT);
                if (fromtimeoutElem != null)
                {
                    string stringtimeout = fromtimeoutElem.BodyText();
                    // The received value is added to TimeParser.getCurrentTime(), so the event
                    // carries a value on that clock rather than the raw text; for example, a
                    // current time of 1000 and a body of "15" give 1015. A body that is not an
                    // integer makes Convert.ToInt64 throw out of HandleStanza after the stanza was
                    // queued.
                    timeout = TimeParser.getCurrentTime() + Convert.ToInt64(stringtimeout);
                }

                // Fired only when the query is found, which HandleStanza has already ensured. The
                // argument order is tableId, toPlayer, fromPlayer, bet, timeout.
                FireSideShowReceived(tableId, toPlayer, fromPlayer,bet,timeout);
            }
        }

        protected virtual void FireSideShowReceived(string tableId, string toPlayer,string fromPlayer,string bet, long timeout)
        {
            this.OnSideShowReceived?.Invoke(this, new GenericEventArgs5<string, string,string,string,long>(tableId, toPlayer,fromPlayer,bet,timeout));
        }

        protected static readonly string NS_MELVIZO_SIDE_SHOW = "cryl:iq:broadcast:sideshow";
        protected static readonly QName QN_MELVIZO_SIDE_SHOW_QUERY = new QName(true, NS_MELVIZO_SIDE_SHOW, "query");
        protected static readonly QName QN_MELVIZO_SIDE_SHOW_TO_PLAYER = new QName(true, NS_MELVIZO_SIDE_SHOW, "toplayer");
        protected static readonly QName QN_MELVIZO_SIDE_SHOW_FROM_PLAYER = new QName(true, NS_MELVIZO_SIDE_SHOW, "fromplayer");
        protected static readonly QName QN_MELVIZO_SIDE_SHOW_FROM_PLAYER_BET = new QName(true, NS_MELVIZO_SIDE_SHOW, "bet");
        protected static readonly QName QN_MELVIZO_SIDE_SHOW_TIMEOUT = new QName(true, NS_MELVIZO_SIDE_SHOW, "timeout");
    }
}
