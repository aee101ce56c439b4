/*
 * Listens for the server's notice that an invited friend has answered an invitation to the local
 * player's table. HandleStanza accepts IQ stanzas with a query in the invitation-reply namespace,
 * queues them and parses them at once. ParseResponse raises OnReplyOfInvitationReceived for "set"
 * stanzas only. ProcessStart answers every queued stanza with an IQ result and stays in the start
 * state to keep listening.
 */
using System;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using UnityEngine;

namespace NordaVel.Tasks
{
    public class ReplyOfInvitationListenerTask : XmppTask
    {
        protected static readonly String NS_MELVIZO_INVITEREPLY = "cryl:iq:invitationreply";
        protected static readonly QName QN_MELVIZO_INVITEREPLY_QUERY = new QName(true, NS_MELVIZO_INVITEREPLY, "query");
        protected static readonly QName QN_MELVIZO_INVITEREPLY_FRIEND = new QName(true, NS_MELVIZO_INVITEREPLY, "friend");
        protected static readonly QName QN_MELVIZO_INVITEREPLY_ACCEPT = new QName(true, NS_MELVIZO_INVITEREPLY, "accepted");
        protected static readonly QName QN_MELVIZO_INVITEREPLY_DENY = new QName(true, NS_MELVIZO_INVITEREPLY, "refused");


        public ReplyOfInvitationListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE)
        {

        }
        /// <summary>
        ///  string tableId, string frnd and bool accept
        /// </summary>
        public event EventHandler<GenericEventArgs3<string, string, bool>> OnReplyOfInvitationReceived;

        protected override Task.TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                // With nothing queued the task blocks until HandleStanza supplies another stanza.
                return TaskState.STATE_BLOCKED;
            }

            // Every queued stanza is acknowledged, including ones ParseResponse ignored for not
            // being "set".
            SendResponseToServer(stanza);
            return TaskState.STATE_START;
        }

        public void SendResponseToServer(XmlElement stanza)
        {
            XmlElement iq = MakeIqResult(stanza);
            SendStanza(iq);
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement query = stanza.FirstNamed(QN_MELVIZO_INVITEREPLY_QUERY);
                // Non-IQ stanzas and IQs without this query are declined so other handlers can
                // take them.
                if (!stanza.Name().Equals(XmppConstants.QN_IQ) || query == null)
                {
                    return false;
                }

                // Queued before parsing so the acknowledgement goes out even if a subscriber
                // throws.
                QueueStanza(stanza);
                ParseResponse(stanza);
                return true;
            }
            return false;
        }

        protected virtual void ParseResponse(XmlElement stanza)
        {
            Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            // Only "set" notifications produce an event; other IQ types are acknowledged but
            // otherwise ignored.
            if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET))
            {
                XmlElement query = stanza.FirstNamed(QN_MELVIZO_INVITEREPLY_QUERY);
                String tableId = null;
                String frnd = null;
                bool accept = false;
                if (query != null)
                {
                    // The table id is the sender's bare JID, so a resource part on the sender does
                    // not change it.
                    tableId = from.BareJid.Str();
                    XmlElement frndEle = query.FirstNamed(QN_MELVIZO_INVITEREPLY_FRIEND);
                    if (frndEle != null)
                    {
                        // frnd stays null when the friend element is absent, and the event still
                        // fires.
                        frnd = frndEle.BodyText();
                    }

                    // An "accepted" element wins; "refused" or neither leaves accept false, so a
                    // reply with no verdict counts as a refusal.
                    if (query.FirstNamed(QN_MELVIZO_INVITEREPLY_ACCEPT) != null)
                    {
                        accept = true;
                    }
                    else if (query.FirstNamed(QN_MELVIZO_INVITEREPLY_DENY) != null)
                    {
                        accept = false;
                    }

                    FireReplyOfInvitationReceived(tableId, frnd, accept);
                }

            }

        }


        protected void FireReplyOfInvitationReceived(string tableId, string frnd, bool accept)
        {
            if (OnReplyOfInvitationReceived != null)
            {
                OnReplyOfInvitationReceived(this, new GenericEventArgs3<string, string, bool>(tableId, frnd, accept));
            }
        }
    }


}
