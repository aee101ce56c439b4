/*
 * Checks the connection by sending relay-query IQ pings in a repeating cycle and raises Error when
 * an awaited reply does not arrive in time. Each ProcessStart alternates between two kinds of
 * round. In an unwatched round, HandleStanza ignores the reply, so the round ends by timeout after
 * 30 seconds. In a watched round, the matching reply restarts the cycle, and a timeout (30 or 180
 * seconds, chosen through changeTimeout) signals Error and ends the task. After Suspend, the next
 * start, response or timeout finishes the task.
 */
using System;
using System.Linq;
using System.Text;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;

namespace libjingleCSharp.Source.engine
{
    public class PeriodicPingOutTask : XmppTask
    {
        private XmppClient client_;
        private XmlElement stanza_;
        /// <summary>
        /// Flips on every ProcessStart, and true marks a watched round. It starts false, so the
        /// first round is watched.
        /// </summary>
        private bool actual;
        private bool suspend;
        private string last_id;
        /// <summary>
        /// Shared by all instances, so ids such as "ping0" and "ping1" stay distinct across tasks.
        /// </summary>
        private static int m_nextId;
        bool delay_;

        static PeriodicPingOutTask()
        {

            m_nextId = 0;
        }

        public PeriodicPingOutTask(XmppClient parent)
            : base(parent, HandlerLevel.HL_SINGLE)
        {
            this.suspend = false;
            this.client_ = parent;
            set_timeout_seconds(30);
            this.actual = false;
            delay_ = false;
        }


        public event EventHandler Error;

        public override void Destructor()
        {
            Error = null;
            base.Destructor();
        }

        public string NextId()
        {
            StringBuilder stringBuilder = new StringBuilder("ping");
            stringBuilder.Append(PeriodicPingOutTask.m_nextId++);
            return stringBuilder.ToString();
        }

        public XmppReturnStatus Send()
        {
            if (GetState() != TaskState.STATE_INIT)
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;

            Jid to = new Jid(XmlConstants.STR_EMPTY);
            // ProcessStart builds a fresh ping with a new id each round and overwrites stanza_
            // with it.
            last_id = NextId();
            XmlElement pingIq = MakeIq("get", to, last_id);
            pingIq.AddElement(new XmlElement(XmppConstants.QN_RELAY_QUERY, true));
            this.stanza_ = pingIq;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        protected override TaskState ProcessStart()
        {
            if (suspend == true)
                return TaskState.STATE_DONE;

            actual = !actual;
            if (actual == false)
            {
                set_timeout_seconds(30);
            }
            else
            {
                // delay_ affects only watched rounds, so a change made through changeTimeout
                // applies from the next watched round.
                if(delay_)
                    set_timeout_seconds(180);
                else
                    set_timeout_seconds(30);
            }
            Jid to = new Jid(XmlConstants.STR_EMPTY);
            // HandleStanza matches replies against last_id, so each round accepts only the reply
            // to its own ping.
            last_id = NextId();
            XmlElement pingIq = MakeIq("get", to, last_id);
            pingIq.AddElement(new XmlElement(XmppConstants.QN_RELAY_QUERY, true));
            this.stanza_ = pingIq;
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
                return TaskState.STATE_ERROR;

            return TaskState.STATE_RESPONSE;
        }

        protected override TaskState ProcessResponse()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
                return TaskState.STATE_BLOCKED;

            if (suspend == true)
                return TaskState.STATE_DONE;

            return TaskState.STATE_START;
        }

        public override Boolean HandleStanza(XmlElement stanza)
        {
            // In an unwatched round the reply is left unclaimed, so this task waits out its
            // timeout.
            if (actual == false)
                return false;

            Jid to = XmppConstants.JID_EMPTY;
            if (!MatchResponseIq(stanza, to, last_id))
                return false;

            QueueStanza(stanza);
            return true;
        }

        public void Suspend()
        {
            suspend = true;
        }

        public void changeTimeout(bool delay)
        {
            delay_ = delay;
        }

        protected override TaskState OnTimeout()
        {
            if (suspend == true)
                return TaskState.STATE_DONE;

            // An unwatched round's timeout is the normal path to the next ping; only a watched
            // round's timeout counts as a lost reply.
            if (actual == false)
                return TaskState.STATE_START;

            SignalError(EventArgs.Empty);
            return TaskState.STATE_DONE;
        }

        protected virtual void SignalError(EventArgs e)
        {
            if (Error != null)
                Error(this, e);
        }
    }
}
