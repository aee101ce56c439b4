/*
 * Sends the local player's accept-or-deny answer to a private-table invitation and reports the
 * server's verdict. The caller runs ReplyInvite on an unstarted task, which builds the "set" IQ
 * addressed to the table JID and stores it. ProcessStart sends it once the task starts and moves
 * to waiting for the response. HandleStanza claims only the result or error carrying this
 * request's id, from any sender. ParseResponse turns it into a success event built from the stored
 * playerId and choice, or into an error event with a message. The task has a 30-second timeout.
 */
using System;
using System.Text;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Structs;
using UnityEngine;

namespace NordaVel.Tasks
{
    public class ReplyInviteToPrivateTableTask : XmppTask
    {
        protected static readonly String NS_MELVIZO_INVITEFRIEND = "cryl:iq:invitereply";
        protected static readonly QName QN_MELVIZO_INVITEFRIEND_QUERY = new QName(true, NS_MELVIZO_INVITEFRIEND, "query");
        protected static readonly QName QN_MELVIZO_INVITEFRIEND_ACCEPT = new QName(true, NS_MELVIZO_INVITEFRIEND, "accept");
        protected static readonly QName QN_MELVIZO_INVITEFRIEND_DENY = new QName(true, NS_MELVIZO_INVITEFRIEND, "deny");
        protected static readonly QName QN_MELVIZO_INVITEFRIEND_VARIATION = new QName(true, NS_MELVIZO_INVITEFRIEND, "variation");
        protected static readonly QName QN_MELVIZO_INVITEFRIEND_VARIATION_PRIVATE = new QName(true, NS_MELVIZO_INVITEFRIEND, "variation_private");
        protected static readonly QName QN_MELVIZO_INVITEFRIEND_DECK_ELEMENT = new QName(true, NS_MELVIZO_INVITEFRIEND, "deck_ele");
        protected static readonly QName QN_MELVIZO_INVITEFRIEND_ERROR = new QName(true, NS_MELVIZO_INVITEFRIEND, "error");

        /// <summary>
        /// Shared by all instances, so ids stay distinct across every reply task in the process.
        /// </summary>
        protected static int next_id = 0;

        /// <summary>
        /// Request id, set by ReplyInvite and used by HandleStanza to recognise the matching
        /// response.
        /// </summary>
        private string id_;
        private string playerId;
        /// <summary>
        /// The prepared request, built in ReplyInvite and sent by ProcessStart; ReplyInvite must
        /// run first.
        /// </summary>
        private XmlElement stanza_;
        private string table_id_;
        private bool isAccept;


        /// <summary>
        /// HL_SINGLE with a 30-second timeout: the task waits for one response and times out if
        /// none arrives in that window.
        /// </summary>
        public ReplyInviteToPrivateTableTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
        {
            set_timeout_seconds(30);
        }
        public event EventHandler<GenericEventArgs1<InviteReply>> OnReplyInviteToPrivateTableSuccess;
        public event EventHandler<GenericEventArgs2<string, string>> OnReplyInviteToPrivateTableError;

        public override void Destructor()
        {
            // Dropping the subscribers after base teardown means no handler is called through this
            // task once it is destroyed.
            base.Destructor();
            OnReplyInviteToPrivateTableSuccess = null;
            OnReplyInviteToPrivateTableError = null;
        }

        /// <summary>
        /// Invite to private table. This needs to be sent by UNSTARTED task
        /// </summary>
        public XmppReturnStatus ReplyInvite(InviteReply data)
        {
            // Only an unstarted task can be configured; after start the prepared stanza may
            // already have been sent.
            if (GetState() != TaskState.STATE_INIT)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }

            Debug.LogError("inside invite task tableId : " + data.tableId_ + " PlayerId : " + playerId);

            table_id_ = data.tableId_;
            playerId = data.playerId;
            id_ = NextId();
            // The request goes to the table's JID, so tableId_ must be a valid JID string.
            XmlElement iq = MakeIq(XmppConstants.STR_SET, new Jid(table_id_), id_);
            XmlElement query = new XmlElement(QN_MELVIZO_INVITEFRIEND_QUERY, true);
            // Exactly one of accept or deny is added, and the choice is remembered for the success
            // event.
            if (data.isAccept)
            {
                isAccept = true;
                query.AddElement(new XmlElement(QN_MELVIZO_INVITEFRIEND_ACCEPT));
            }
            else
            {
                isAccept = false;
                query.AddElement(new XmlElement(QN_MELVIZO_INVITEFRIEND_DENY));
            }

            XmlElement ele = new XmlElement(QN_MELVIZO_INVITEFRIEND_DECK_ELEMENT);
            // The deck element is created either way but attached only when defaultCharStr has
            // text; null or "" omits it.
            if (!string.IsNullOrEmpty(data.defaultCharStr))
            {
                ele.SetBodyText(data.defaultCharStr);
                query.AddElement(ele);
            }
            iq.AddElement(query);
            stanza_ = iq;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        protected override Task.TaskState OnTimeout()
        {
            return base.OnTimeout();
        }

        protected String NextId()
        {
            // With next_id at 0 this returns "ReplyInviteToPrivateTableTask0" and leaves next_id
            // at 1.
            StringBuilder _id = new StringBuilder("ReplyInviteToPrivateTableTask");
            _id.Append(next_id++);
            return _id.ToString();
        }

        protected override Task.TaskState ProcessStart()
        {
            // A failed send ends the task in the error state without waiting; success moves it to
            // waiting for the reply.
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return TaskState.STATE_ERROR;
            }
            return TaskState.STATE_RESPONSE;
        }

        protected override Task.TaskState ProcessResponse()
        {
            // Finishes once the response queued by HandleStanza is present; the events have
            // already fired in ParseResponse.
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }
            return TaskState.STATE_DONE;
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            // An empty JID makes the match depend on the response id rather than on who sent it.
            Jid arbitrary = XmppConstants.JID_EMPTY;
            if (!MatchResponseIqFromArbitrary(stanza, arbitrary, id_))
            {
                return false;
            }

            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }

        protected void ParseResponse(XmlElement stanza)
        {
            Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            // Uses the full JID of the responder, resource included, as the table id in both
            // events.
            string tableJid = from.Str();
            // Any type other than "result" counts as failure, including a missing type.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                string error;
                XmlElement errorElement = stanza.FirstNamed(QN_MELVIZO_INVITEFRIEND_ERROR);
                if (errorElement != null)
                {
                    error = errorElement.BodyText();
                }
                else
                {
                    // Fallback message when the error response carries no error element in this
                    // namespace.
                    error = "Table Has been killed.";
                }
                Debug.LogError("Error String in Invite reply packet : " + error);
                FireReplyInviteToPrivateTableError(tableJid, error);
                return;
            }

            XmlElement query = stanza.FirstNamed(QN_MELVIZO_INVITEFRIEND_QUERY);
            // A result without the query element fires neither event.
            if (query != null)
            {
                InviteReply inviteReply = new InviteReply();
                inviteReply.tableId_ = tableJid;
                inviteReply.playerId = playerId;
                inviteReply.isAccept = isAccept;
                FireReplyInviteToPrivateTableSuccess(inviteReply);
            }
        }

        protected virtual void FireReplyInviteToPrivateTableSuccess(InviteReply inviteReply)
        {
            if (OnReplyInviteToPrivateTableSuccess != null)
            {
                OnReplyInviteToPrivateTableSuccess(this, new GenericEventArgs1<InviteReply>(inviteReply));
            }
        }
        protected virtual void FireReplyInviteToPrivateTableError(string table_id, string str)
        {
            if (OnReplyInviteToPrivateTableError != null)
            {
                OnReplyInviteToPrivateTableError(this, new GenericEventArgs2<string, string>(table_id, str));
            }
        }
    }
}
