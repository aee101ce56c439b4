/*
 * Sends a single relay-query IQ ping and waits up to 15 seconds for the reply. Send builds the
 * ping while the task is in its initial state, and ProcessStart sends it. HandleStanza claims a
 * reply whose id matches the fixed id "pingx", and ProcessResponse then ends the task. If no reply
 * arrives in time, OnTimeout raises Error and also ends the task.
 */
using System;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;

namespace libjingleCSharp.Source.engine
{
    public class PingOutTask : XmppTask
    {
        XmppClient client_;
        XmlElement stanza_;

        public PingOutTask(XmppClient parent)
            : base(parent, HandlerLevel.HL_SINGLE)
        {
            this.client_ = parent;
            set_timeout_seconds(15);
        }

        public XmppReturnStatus Send()
        {
            if (GetState() != TaskState.STATE_INIT)
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            
            Jid to = new Jid(XmlConstants.STR_EMPTY);
            // HandleStanza matches replies against this same literal id.
            string id = "pingx";
            XmlElement pingIq = MakeIq("get", to, id);
            pingIq.AddElement(new XmlElement(XmppConstants.QN_RELAY_QUERY, true));
            this.stanza_ = pingIq;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }


        protected override TaskState ProcessStart()
        {
            set_timeout_seconds(15);
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
                return TaskState.STATE_ERROR;

            return TaskState.STATE_RESPONSE;
        }

        protected override TaskState ProcessResponse()
        {
            XmlElement stanza = NextStanza();

            if (stanza == null)
                return TaskState.STATE_BLOCKED;

            // Any matched reply ends the task; its content is not inspected.
            return TaskState.STATE_DONE;

        }

        public override Boolean HandleStanza(XmlElement stanza)
        {
            Jid to = new Jid(XmlConstants.STR_EMPTY);
            if (!MatchResponseIq(stanza, to, "pingx"))
                return false;

            QueueStanza(stanza);
            return true;
        }

        /// <summary>
        /// This overrides the base OnTimeout, so it runs when the base class calls the timeout
        /// handler.
        /// </summary>
        protected override TaskState OnTimeout()
        {
            
            SignalError(EventArgs.Empty);
            return TaskState.STATE_DONE;

        }

        public event EventHandler Error;

        /// <summary>
        /// Raises Error only when handlers are subscribed; OnTimeout finishes the task in
        /// STATE_DONE either way.
        /// </summary>
        protected virtual void SignalError(EventArgs e)
        {
            if (Error != null)
                Error(this, e);
        }
    }
}
