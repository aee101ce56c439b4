/*
 * Receives server-pushed iq stanzas with a query in the cryl:iq:broadcast:showreply namespace and
 * raises OnShowReplyReceived with the table id, both players and a yes/no flag. Parsing and the
 * event happen inside HandleStanza. ProcessStart then returns an empty iq result for every stanza
 * it takes from the queue.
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
    public class TeenPattiShowReplyListenerTask : XmppTask
    {
        public TeenPattiShowReplyListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE) { }

        public event EventHandler<GenericEventArgs4<string, string, string,bool>> OnShowReplyReceived;

        /// <summary>
        /// Each run acknowledges one queued stanza and returns STATE_START; an empty queue returns
        /// STATE_BLOCKED until the next stanza is queued.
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

        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement showReplyElement = stanza.FirstNamed(QN_MELVIZO_SHOW_REPLY_QUERY);
                // Only an iq carrying a showreply query child is claimed; everything else,
                // including null, returns false.
                if (stanza.Name().Equals(XmppConstants.QN_IQ) && showReplyElement != null)
                {
                    QueueStanza(stanza);
                    Jid fromJid = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                    // The table id is the sender's bare JID, so any resource part is dropped.
                    string tableId = fromJid.BareJid.Str();
                    string fromPlayer = null;
                    string toPlayer = null;
                    // The reply defaults to false and becomes true only if a yes child exists; a
                    // no child and the absence of both give the same false.
                    bool reply = false;
                    if (showReplyElement != null)
                    {
                        XmlElement fromPlayerElem = showReplyElement.FirstNamed(QN_MELVIZO_SHOW_REPLY_FROM_PLAYER);
                        if (fromPlayerElem != null)
                        {
                            fromPlayer = fromPlayerElem.BodyText();
                        }
                        XmlElement toPlayerElem = showReplyElement.FirstNamed(QN_MELVIZO_SHOW_REPLY_TO_PLAYER);
                        if (toPlayerElem != null)
                        {
                            toPlayer = toPlayerElem.BodyText();
                        }
                        XmlElement yesElement = showReplyElement.FirstNamed(QN_MELVIZO_SHOW_REPLY_YES);
                        if (yesElement != null)
                        {
                            reply = true;
                        }
                        // Event arguments are ordered tableId, fromPlayer, toPlayer, reply;
                        // missing player elements arrive as null.
                        FireShowReplyReceived(tableId, fromPlayer, toPlayer,reply);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every parsed reply reaches subscribers through this virtual hook; nothing is raised when
        /// no handler is attached.
        /// </summary>
        protected virtual void FireShowReplyReceived(string tableId, string fromPlayer,string toPlayer, bool reply)
        {
            this.OnShowReplyReceived?.Invoke(this, new GenericEventArgs4<string, string, string, bool>(tableId, fromPlayer, toPlayer, reply));
        }

        /// <summary>
        /// All element names below share this namespace; a query element has to be in it to match
        /// HandleStanza.
        /// </summary>
        protected static readonly string NS_MELVIZO_SHOW_REPLY = "cryl:iq:broadcast:showreply";
        protected static readonly QName QN_MELVIZO_SHOW_REPLY_QUERY = new QName(true, NS_MELVIZO_SHOW_REPLY, "query");
        protected static readonly QName QN_MELVIZO_SHOW_REPLY_FROM_PLAYER = new QName(true, NS_MELVIZO_SHOW_REPLY, "fromplayer");
        protected static readonly QName QN_MELVIZO_SHOW_REPLY_TO_PLAYER = new QName(true, NS_MELVIZO_SHOW_REPLY, "toplayer");
        protected static readonly QName QN_MELVIZO_SHOW_REPLY_YES = new QName(true, NS_MELVIZO_SHOW_REPLY, "yes");
        protected static readonly QName QN_MELVIZO_SHOW_REPLY_NO = new QName(true, NS_MELVIZO_SHOW_REPLY, "no");
    }
}
