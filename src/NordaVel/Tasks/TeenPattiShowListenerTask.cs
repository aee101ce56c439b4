/*
 * Receives server-pushed iq stanzas with a query in the cryl:iq:broadcast:show namespace and
 * raises OnShowReceived with the table id and the toplayer, fromplayer and bet texts. HandleStanza
 * queues and parses a matching stanza immediately. ProcessStart later sends each queued stanza an
 * empty iq result and then waits for the next.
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
    public class TeenPattiShowListenerTask : XmppTask
    {
        public TeenPattiShowListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE) { }

        public event EventHandler<GenericEventArgs4<string, string, string,string>> OnShowReceived;

        /// <summary>
        /// With nothing queued the task blocks; each run acknowledges one stanza and returns
        /// STATE_START, so repeated runs drain the queue.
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
        /// Matches only an iq that has a show query child; returning true claims the stanza, while
        /// null or anything else returns false.
        /// </summary>
        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement queryMelvizoShow = stanza.FirstNamed(QN_MELVIZO_SHOW_QUERY);
                if (stanza.Name().Equals(XmppConstants.QN_IQ) && queryMelvizoShow != null)
                {
                    QueueStanza(stanza);
                    Jid fromJid = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                    // The sender's bare JID, which is the from address without its resource,
                    // identifies the table.
                    string tableId = fromJid.BareJid.Str();
                    // Each field stays null when its element is missing, and the event is still
                    // raised with the nulls; for example, a query with only a bet child gives
                    // (tableId, null, null, bet).
                    string toplayer = null;
                    string fromplayer = null;
                    string bet = null;
                    if (queryMelvizoShow != null)
                    {
                        XmlElement toplayerElem = queryMelvizoShow.FirstNamed(QN_MELVIZO_SHOW_TO_PLAYER);
                        if (toplayerElem != null)
                        {
                            toplayer = toplayerElem.BodyText();
                        }
                        XmlElement fromplayerElem = queryMelvizoShow.FirstNamed(QN_MELVIZO_SHOW_FROM_PLAYER);
                        if (fromplayerElem != null)
                        {
                            fromplayer = fromplayerElem.BodyText();
                        }
                        XmlElement betElem = queryMelvizoShow.FirstNamed(QN_MELVIZO_SHOW_FROM_PLAYER_BET);
                        if (betElem != null)
                        {
                            bet = betElem.BodyText();
                        }

                        // Raised synchronously, before the acknowledgement goes out from
                        // ProcessStart.
                        FireShowReceived(tableId, toplayer, fromplayer, bet);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Event arguments keep the order tableId, toplayer, fromplayer, bet; the show reply
        /// listener orders its two players the other way round.
        /// </summary>
        protected virtual void FireShowReceived(string tableId, string toplayer, string fromplayer, string bet)
        {
            this.OnShowReceived?.Invoke(this, new GenericEventArgs4<string, string, string,string>(tableId, toplayer, fromplayer,bet));
        }

        protected static readonly string NS_MELVIZO_SHOW = "cryl:iq:broadcast:show";
        protected static readonly QName QN_MELVIZO_SHOW_QUERY = new QName(true, NS_MELVIZO_SHOW, "query");
        protected static readonly QName QN_MELVIZO_SHOW_TO_PLAYER = new QName(true, NS_MELVIZO_SHOW, "toplayer");
        protected static readonly QName QN_MELVIZO_SHOW_FROM_PLAYER = new QName(true, NS_MELVIZO_SHOW, "fromplayer");
        protected static readonly QName QN_MELVIZO_SHOW_FROM_PLAYER_BET = new QName(true, NS_MELVIZO_SHOW, "bet");
    }
}
