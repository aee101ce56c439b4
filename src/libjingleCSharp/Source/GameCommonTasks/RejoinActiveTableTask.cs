/*
 * Builds one iq get that asks a game table whether the player rejoins, and reports the reply
 * through events. RejoinActiveTables must be called first, while the task is still in STATE_INIT:
 * it picks a fresh id, records the table and the choice, and stores the finished stanza in
 * stanza_. ProcessStart later sends that stored stanza. HandleStanza accepts the reply whose id
 * matches, queues it and parses it at once, so the success or error event fires during stanza
 * dispatch, before ProcessResponse moves the task to STATE_DONE. If the 30-second timeout expires
 * first, the error event is raised with empty error text.
 */
using System;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;

namespace libjingleCSharp.Source.GameCommonTasks
{
    public class RejoinActiveTableTask : XmppTask
    {
        #region Fields
        /// <summary>
        /// Namespace shared by the query, platform, choice and error elements below.
        /// </summary>
        protected static readonly string NS_JOIN_ACTIVE_TABLE = "game:iq:joinactivetable";

        protected static readonly QName QN_ACTIVE_TABLE_QUERY =
            new QName(true, NS_JOIN_ACTIVE_TABLE, "query");

        protected static readonly QName QN_ACTIVE_TABLE_PLATFORM =
            new QName(true, NS_JOIN_ACTIVE_TABLE, "platform");

        protected static readonly QName QN_ACTIVE_TABLE_CHOICE =
            new QName(true, NS_JOIN_ACTIVE_TABLE, "choice");

        protected static readonly QName QN_ACTIVE_TABLE_ERROR =
           new QName(true, NS_JOIN_ACTIVE_TABLE, "error");

        protected static readonly string STR_YES = "yes";

        protected static readonly string STR_NO = "no";

        /// <summary>
        /// Static counter shared by every instance; nextId reads it and then increments it.
        /// </summary>
        private static int nextId_ = 0;

        /// <summary>
        /// Public, and echoed into both events, so handlers learn which choice the reply answers.
        /// </summary>
        public bool rejoin_;

        /// <summary>
        /// Id of the outgoing iq; HandleStanza accepts only a reply that carries this id.
        /// </summary>
        protected string id_;

        protected Jid tableId_;

        protected XmlElement stanza_;

        #endregion
        #region .Ctors

        public RejoinActiveTableTask(Task parent)
            : base(parent, HandlerLevel.HL_SINGLE)
        {
            // Covers the wait for the reply; when it expires, OnTimeout reports an error.
            set_timeout_seconds(30);
            rejoin_ = false;
        }

        #endregion
        #region Public  Events

        public event EventHandler<GenericEventArgs2<Jid, bool>>
            OnRejoinTableSuccess;

        public event EventHandler<GenericEventArgs3<Jid, bool, string>>
            OnRejoinTableError;

        #endregion
        #region Public Interfaces

        /**
        * 
        * @param tableId - Id of the Table to join
        * @param join - True if the player wants to join else false
        * @param platform - Type of platform
        * @return XMPP return
        */
        public XmppReturnStatus RejoinActiveTables(Jid tableId, bool join,
            string platform)
        {
            // Validation
            if (GetState() != TaskState.STATE_INIT || tableId == null)
            {
                // Rejects a second call once the task has left STATE_INIT, and rejects a null
                // table jid, leaving all fields untouched.
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }

            // Set the variables
            id_ = nextId();
            tableId_ = tableId;
            rejoin_ = join;

            // Construct the stanza
            XmlElement iq = MakeIq(XmppConstants.STR_GET, tableId, id_);
            // Resulting shape: an iq of type get addressed to tableId, holding a query with a
            // platform child that carries the platform text and a choice child that carries yes or
            // no.
            XmlElement query = new XmlElement(QN_ACTIVE_TABLE_QUERY, true);
            iq.AddElement(query);

            // Add platform element
            XmlElement platformElem = new XmlElement(QN_ACTIVE_TABLE_PLATFORM);
            platformElem.SetBodyText(platform);
            query.AddElement(platformElem);

            // Add choice element
            XmlElement choiceElem = new XmlElement(QN_ACTIVE_TABLE_CHOICE);
            if (join)
            {
                choiceElem.SetBodyText(STR_YES);
            }
            else
            {
                choiceElem.SetBodyText(STR_NO);
            }
            query.AddElement(choiceElem);

            // Kept until ProcessStart sends it, so this method must run before the task is
            // started.
            stanza_ = iq;

            return XmppReturnStatus.XMPP_RETURN_OK;
        }
        #endregion
        #region Overriden Methods

        public override bool HandleStanza(XmlElement stanza)
        {
            // An empty jid is passed as the sender to match, so in practice only the id has to
            // equal id_.
            Jid jid = XmppConstants.JID_EMPTY;

            // Check if the iq receiving is same as the one sent.
            if (!MatchResponseIqFromArbitrary(stanza, jid, id_))
            {
                // Non-matching stanzas return false and remain available to other handlers.
                return false;
            }

            // Queued only so that ProcessResponse can finish; the outcome is reported by
            // parseResponse right here.
            QueueStanza(stanza);
            parseResponse(stanza);
            return true;
        }

        protected override TaskState OnTimeout()
        {
            // Reports the timeout with an empty error string, the same shape as an error reply
            // that has no error element, then lets the base class pick the next state.
            FireRejoinTableErrorEvent(tableId_, rejoin_, string.Empty);
            return base.OnTimeout();
        }

        protected override TaskState ProcessStart()
        {
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                // A failed send ends the task without raising either event.
                return TaskState.STATE_ERROR;

            }
            return TaskState.STATE_RESPONSE;
        }

        protected override TaskState ProcessResponse()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                // No reply yet, so the task blocks until HandleStanza queues one.
                return TaskState.STATE_BLOCKED;
            }
            return TaskState.STATE_DONE;
        }
        #endregion
        #region private and protected Interfaces

        protected string nextId()
        {
            System.Text.StringBuilder buf = 
                new System.Text.StringBuilder("RejoinActiveTableTask");
            // The first call gives RejoinActiveTableTask0, the next RejoinActiveTableTask1, and so
            // on across all instances.
            buf.Append(nextId_++);
            return buf.ToString();
        }

        protected void parseResponse(XmlElement stanza)
        {
            if (stanza == null)
            {
                return;
            }

            var sType = stanza.Attr(XmppConstants.QN_TYPE);

            // Any type other than the result constant, including a missing type attribute, counts
            // as failure.
            if (string.IsNullOrEmpty(sType) ||
                !sType.Equals(XmppConstants.STR_RESULT))
            {
                // The error element is looked up with FirstNamed on the iq itself, not inside the
                // query; its body text becomes the error, or an empty string when it is absent.
                XmlElement errElem = stanza.FirstNamed(QN_ACTIVE_TABLE_ERROR);
                var error = errElem == null ? string.Empty : errElem.BodyText();
                FireRejoinTableErrorEvent(tableId_, rejoin_, error);
            }
            else
            {
                FireRejoinTableSuccessEvent(tableId_, rejoin_);
            }
        }

        protected void FireRejoinTableSuccessEvent(Jid tableId, bool join)
        {
            // Copying the delegate first means that a handler removed after the null check cannot
            // cause a null invocation.
            EventHandler<GenericEventArgs2<Jid, bool>> localEvent =
                OnRejoinTableSuccess;

            if (localEvent != null)
            {
                localEvent(this,
                            new GenericEventArgs2<Jid, bool>(
                                tableId, join));
            }
        }

        protected void FireRejoinTableErrorEvent(
            Jid tableId, bool join, string error)
        {
            // Uses the same local-copy pattern as the success event.
            EventHandler<GenericEventArgs3<Jid, bool, string>> localHandler =
                OnRejoinTableError;

            if (localHandler != null)
            {
                localHandler(
                    this, new GenericEventArgs3<Jid, bool, string>(
                        tableId, join, error));
            }
        }
        #endregion
    }
}
