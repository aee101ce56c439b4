/*
 * Requests a time sync from a server with one XMPP set iq and reports the reply through two
 * events. The caller builds the request with sendSyncTime while the task is still in its initial
 * state. ProcessStart then sends that stored stanza and waits. HandleStanza takes the reply whose
 * id matches, queues it and parses it at once, firing OnSyncTimeSuccess with the returned timesync
 * text or OnSyncTimeError with a message. ProcessResponse then dequeues the reply and ends the
 * task.
 */
namespace NordaVel.Tasks
{
    using libjingleCSharp.Source.talk_base;
    using libjingleCSharp.Source.talk_base.TalkEventArgs;
    using libjingleCSharp.Source.XMLLite;
    using libjingleCSharp.Source.XMPP;
    using System;
    using System.Text;
    using UnityEngine;
    using libjingleCSharp.Interfaces.XMLLite;

    public class SyncTimeTask : XmppTask
    {
        public SyncTimeTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
        {
            // If no reply arrives within 30 seconds the task goes through OnTimeout, which here
            // only defers to the base behaviour.
            set_timeout_seconds(30);
        }

        /// <summary>
        /// Every element name below is qualified by this namespace, so the server's query, timesync
        /// and error elements must carry it to be found.
        /// </summary>
        protected static readonly String NS_MELVIZO_PLAYER_SPAWN = "cryl:iq:time:sync2";
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_QUERY = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "query");
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_ERROR = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "error");
        protected static readonly QName QN_MELVIZO_CARD_TYPE = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "card_type");
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_ID = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "cardid");
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_BUILDING_ID = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "building");
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_TIME = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "timesync");

        public event EventHandler<GenericEventArgs1<string>> OnSyncTimeSuccess;
        public event EventHandler<GenericEventArgs1<string>> OnSyncTimeError;

        /// <summary>
        /// This counter is static, so ids keep rising across all instances: the first call yields
        /// "SyncTimeTask0" and the next "SyncTimeTask1".
        /// </summary>
        protected static int next_id = 0;

        private string id_;
        private XmlElement stanza_;

        /// <summary>
        /// Only builds and stores the request, and nothing is sent until ProcessStart runs, so this
        /// must be called first. It returns XMPP_RETURN_BADSTATE, leaving the stored stanza
        /// untouched, if the task has left STATE_INIT or either argument is null.
        /// </summary>
        public XmppReturnStatus sendSyncTime(Jid server, string time)
        {
            if (GetState() != TaskState.STATE_INIT || server == null || time == null)
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            id_ = NextId();
            Debug.LogError("sendSyncTime " + server.Str());

            XmlElement iq = MakeIq(XmppConstants.STR_SET, server, id_);

            XmlElement query = new XmlElement(QN_MELVIZO_PLAYER_SPAWN_QUERY, true);

            XmlElement specTimejing = new XmlElement(QN_MELVIZO_PLAYER_SPAWN_TIME);
            specTimejing.SetBodyText(time);
            query.AddElement(specTimejing);

            iq.AddElement(query);

            stanza_ = iq;

            return (XmppReturnStatus.XMPP_RETURN_OK);
        }

        public override void Destructor()
        {
            base.Destructor();
            // Clearing the handlers after base teardown stops a finished task from calling or
            // keeping its subscribers.
            OnSyncTimeSuccess = null;
            OnSyncTimeError = null;
        }

        protected override TaskState OnTimeout()
        {
            return base.OnTimeout();
        }

        protected String NextId()
        {
            StringBuilder id = new StringBuilder("SyncTimeTask");
            id.Append(next_id++);

            return id.ToString();
        }

        protected override TaskState ProcessStart()
        {
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
                return TaskState.STATE_ERROR;
            return TaskState.STATE_RESPONSE;
        }

        protected override TaskState ProcessResponse()
        {
            // The reply was already reported in HandleStanza. This only drains it from the queue,
            // blocking until one is there, and then finishes.
            XmlElement stanza = NextStanza();
            if (stanza == null)
                return TaskState.STATE_BLOCKED;
            return TaskState.STATE_DONE;
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            Jid jTo = XmppConstants.JID_EMPTY;
            // A stanza that doesn't match this request's id_ is declined by returning false. A
            // matching one is queued for ProcessResponse and reported immediately.
            if (!MatchResponseIqFromArbitrary(stanza, jTo, id_))
                return false;
            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }

        protected void ParseResponse(XmlElement stanza)
        {

            Jid jFrom = new Jid(stanza.Attr(XmppConstants.QN_FROM));

            string strBareJid = jFrom.BareJid.Str();

            // Any type other than result counts as failure. The message is the body of an error
            // child in this task's namespace, or a fixed fallback text when there is none.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                string errMsg;
                XmlElement errorElement = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_ERROR);
                if (errorElement != null)
                {
                    errMsg = errorElement.BodyText();
                }
                else
                {
                    errMsg = "Error occured while Sync.";
                }
                FireSyncTimeError(errMsg);
            }
            else
            {
                var querElement = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_QUERY);
                // A result without a query element raises no event at all. A query lacking
                // timesync fires success with an empty string.
                if (querElement != null)
                {
                    var timeSyncData = getValueFromPacket(QN_MELVIZO_PLAYER_SPAWN_TIME, querElement);
                    FireSyncTimeSuccess(timeSyncData);
                }
            }
        }

        private string getValueFromPacket(QName tagName, XmlElement parent)
        {
            // Returns the body text of parent's first element named tagName, or an empty string
            // when none is found.
            XmlElement element = parent.FirstNamed(tagName);
            if (element != null)
            {
                return element.BodyText();
            }
            return string.Empty;
        }

        protected virtual void FireSyncTimeSuccess(string playerInfo_)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call can't cause a null invocation.
            EventHandler<GenericEventArgs1<string>> handler = OnSyncTimeSuccess;

            if (handler != null)
            {
                handler(this, new GenericEventArgs1<string>(playerInfo_));
            }
        }
        protected virtual void FireSyncTimeError(string tableId)
        {
            EventHandler<GenericEventArgs1<string>> handler = OnSyncTimeError;

            if (handler != null)
            {
                handler(this, new GenericEventArgs1<string>(tableId));
            }
        }
    }
}
