/*
 * Sends one XMPP "set" request addressed to a table JID to cancel matchmaking, and reports the
 * outcome through a success event and an error event. LeaveTable must be called while the task is
 * in its initial state; it builds the request with an empty query element and stores it in stanza_
 * under a new id. ProcessStart sends the stored stanza. HandleStanza picks out the reply with the
 * matching id, queues it so ProcessResponse can end the task, and parses it to raise an event. A
 * timeout raises neither event.
 */
using System;
using System.Text;
using NordaVel.Structs;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;

namespace NordaVel.Tasks
{
    public class CancelMatchMakingTask : XmppTask
    {
        #region Member Variables

        protected static readonly string NS_MELVIZO_LEAVETABLE = "carrom:iq:cancelmatchmaking";
        protected static readonly QName QN_MELVIZO_LEAVETABLE_QUERY = new QName(true, NS_MELVIZO_LEAVETABLE, "query");
        protected static readonly QName QN_MELVIZO_LEAVETABLE_ERROR = new QName(true, NS_MELVIZO_LEAVETABLE, "error");
        /// <summary>
        /// Static counter shared by all instances. The static constructor sets it to 0 and NextId
        /// advances it.
        /// </summary>
        protected static int next_id;

        private string id_;
        private XmlElement stanza_;

        #endregion
        #region Constructors
        static CancelMatchMakingTask()
        {
            next_id = 0;
        }

        public CancelMatchMakingTask(Task parent)
            : base(parent, HandlerLevel.HL_SINGLE)
        {
            this.set_timeout_seconds(30);
        }

        #endregion

        #region EVENTS

        public event EventHandler<GenericEventArgs1<string>> OnCancelMatchMakingSuccess;
        public event EventHandler<GenericEventArgs1<string>> OnCancelMatchMakingError;

        #endregion
        #region Public Methods

        public override void Destructor()
        {
            base.Destructor();
            // Events are cleared after base cleanup so subscribers are no longer referenced or
            // called.
            OnCancelMatchMakingSuccess = null;
            OnCancelMatchMakingError = null;
        }

        /// <summary>
        ///   To leave the table
        /// </summary>
        /// <param name="tableId"></param>
        public XmppReturnStatus LeaveTable(string tableId)
        {
            // The state is checked before the argument, so a task past STATE_INIT reports BADSTATE
            // even for an empty tableId.
            if (GetState() != TaskState.STATE_INIT)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }

            if (string.IsNullOrEmpty(tableId))
                return XmppReturnStatus.XMPP_RETURN_BADARGUMENT;

            this.id_ = NextId();

            // tableId is used directly as the destination JID, so it must be a JID string such as
            // "table@host".
            XmlElement iq = MakeIq("set", new Jid(tableId), this.id_);
            // The query carries no children; its namespace alone identifies the request.
            XmlElement leaveTable = new XmlElement(QN_MELVIZO_LEAVETABLE_QUERY, true);

            iq.AddElement(leaveTable);

            this.stanza_ = iq;

            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        #endregion

        #region Overriden Protected Methods

        protected override TaskState OnTimeout()
        {
            // This only defers to the base timeout handling, so subscribers get no error event on
            // timeout.
            return base.OnTimeout();
        }

        #endregion

        #region Protected Methods

        protected string NextId()
        {
            // With the counter at 2, this returns "CancelMatchMakingTask2" and leaves the counter
            // at 3.
            var builder = new StringBuilder("CancelMatchMakingTask");
            builder.Append(next_id++);
            return builder.ToString();
        }

        protected override TaskState ProcessStart()
        {
            // A failed send ends the task in STATE_ERROR with no event raised.
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return TaskState.STATE_ERROR;
            }
            return TaskState.STATE_RESPONSE;
        }

        protected override TaskState ProcessResponse()
        {
            // The task blocks until HandleStanza queues the matching reply, then finishes.
            var stanza = this.NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }
            return TaskState.STATE_DONE;
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            var ownerIdJid = XmppConstants.JID_EMPTY;
            // A reply whose id differs from id_ returns false and is left for other handlers.
            if (!MatchResponseIqFromArbitrary(stanza, ownerIdJid, this.id_))
            {
                return false;
            }

            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }

        protected void ParseResponse(XmlElement stanza)
        {
            var jid = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            // The success event carries the sender's bare JID, so a reply from "table@host/res"
            // yields "table@host".
            var tableId = jid.BareJid.Str();
            // Any type other than "result" counts as failure. The error child's text is used, or a
            // fixed message when there is no error child.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                string errorMessage;
                var error = stanza.FirstNamed(QN_MELVIZO_LEAVETABLE_ERROR);

                if (error != null)
                {
                    errorMessage = error.BodyText();
                }
                else
                {
                    errorMessage = "Error occured while leaving game";
                }

                this.FirePlayerLeaveTableError(errorMessage);
            }
            else
            {
                var leaveTableElement = stanza.FirstNamed(QN_MELVIZO_LEAVETABLE_QUERY);

                // A result without the query element raises no event.
                if (leaveTableElement != null)
                    this.FirePlayerLeaveTableSuccess(tableId);
            }
        }

        protected virtual void FirePlayerLeaveTableSuccess(string tableId)
        {
            var handler = this.OnCancelMatchMakingSuccess;
            if (handler != null)
                handler(this, new GenericEventArgs1<string>(tableId));
        }

        /// <summary>
        /// ParseResponse calls this with the error message text, which is the value subscribers
        /// receive.
        /// </summary>
        protected virtual void FirePlayerLeaveTableError(string tableId)
        {
            var handler = this.OnCancelMatchMakingError;
            if (handler != null)
                handler(this, new GenericEventArgs1<string>(tableId));
        }

        #endregion
    }
}
