/*
 * Receives server-pushed iq stanzas with a query in the cryl:iq:broadcast:sideshowreply namespace
 * and raises OnSideShowReplyReceived with the table id, both players and whether the answer was
 * yes. HandleStanza claims a matching stanza and parses it at once through ParseResponse.
 * ProcessStart then sends an empty iq result for each stanza it takes from the queue.
 */
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;

using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base;
using System;

namespace NordaVel.Tasks
{
    public class TeenPattiSideShowReplyListenerTask : XmppTask
    {
        public TeenPattiSideShowReplyListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE) { }

        public event EventHandler<GenericEventArgs4<string, string, string, bool>> OnSideShowReplyReceived;

        /// <summary>
        /// Blocks on an empty queue; otherwise it acknowledges one stanza and returns STATE_START
        /// to come back for the next.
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
        /// Claims only an iq with a sideshowreply query child; anything else, null included,
        /// returns false.
        /// </summary>
        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement queryMelvizoSideShowReply = stanza.FirstNamed(QN_MELVIZO_SIDE_SHOW_REPLY_QUERY);
                if (stanza.Name().Equals(XmppConstants.QN_IQ) && queryMelvizoSideShowReply != null)
                {
                    QueueStanza(stanza);
                    ParseResponse(stanza);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Called from HandleStanza with the stanza already matched, so the query lookup here finds
        /// the same element.
        /// </summary>
        protected virtual void ParseResponse(XmlElement stanza)
        {
            XmlElement queryElement = stanza.FirstNamed(QN_MELVIZO_SIDE_SHOW_REPLY_QUERY);
            QueueStanza(stanza);
            Jid fromJid = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            // The table id is the sender's bare JID, without its resource.
            string tableId = fromJid.BareJid.Str();
            string toPlayer = null;
            string fromPlayer = null;
            // The reply is true only when a yes child is present; a no child or neither leaves it
            // false. Missing player elements leave their fields null.
            bool reply = false;
            if (queryElement != null)
            {
                XmlElement toPlayerElem = queryElement.FirstNamed(QN_MELVIZO_SIDE_SHOW_REPLY_TOPLAYER);
                if (toPlayerElem != null)
                {
                    toPlayer = toPlayerElem.BodyText();
                }
                XmlElement fromPlayerElem = queryElement.FirstNamed(QN_MELVIZO_SIDE_SHOW_REPLY_FROMPLAYER);
                if (fromPlayerElem != null)
                {
                    fromPlayer = fromPlayerElem.BodyText();
                }
                XmlElement yesElement = queryElement.FirstNamed(QN_MELVIZO_SIDE_SHOW_REPLY_YES);
                if (yesElement != null)
                {
                    reply = true;
                }
                // Event arguments run tableId, toPlayer, fromPlayer, reply, which is the reverse
                // player order from the show reply listener.
                FireSideShowReplyReceived(tableId, toPlayer,fromPlayer,reply);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can change how the reply is delivered; nothing is raised without
        /// subscribers.
        /// </summary>
        protected virtual void FireSideShowReplyReceived(string tableId, string toPlayer, string fromPlayer, bool reply)
        {
            this.OnSideShowReplyReceived?.Invoke(this, new GenericEventArgs4<string, string, string, bool>(tableId, toPlayer, fromPlayer, reply));
        }

        protected static readonly string NS_MELVIZO_SIDE_SHOW_REPLY = "cryl:iq:broadcast:sideshowreply";
        protected static readonly QName QN_MELVIZO_SIDE_SHOW_REPLY_QUERY = new QName(true, NS_MELVIZO_SIDE_SHOW_REPLY, "query");
        protected static readonly QName QN_MELVIZO_SIDE_SHOW_REPLY_TOPLAYER = new QName(true, NS_MELVIZO_SIDE_SHOW_REPLY, "toplayer");
        protected static readonly QName QN_MELVIZO_SIDE_SHOW_REPLY_FROMPLAYER = new QName(true, NS_MELVIZO_SIDE_SHOW_REPLY, "fromplayer");
        protected static readonly QName QN_MELVIZO_SIDE_SHOW_REPLY_YES = new QName(true, NS_MELVIZO_SIDE_SHOW_REPLY, "yes");
        protected static readonly QName QN_MELVIZO_SIDE_SHOW_REPLY_NO = new QName(true, NS_MELVIZO_SIDE_SHOW_REPLY, "no");
    }
}
