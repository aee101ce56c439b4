/*
 * Builds and sends one XMPP "set" request that asks a server to cancel joining a public table,
 * then reports the server's reply through a success event and an error event. A caller first
 * invokes CancelJoinPublicTable while the task is still in its initial state, which stores the
 * request in stanza_ under a freshly generated id. ProcessStart later sends that stored stanza and
 * moves the task to waiting for a response. HandleStanza accepts only the reply whose id matches
 * id_, queues it so ProcessResponse can finish the task, and parses it at once to raise an event.
 * A timeout raises the error event with an empty message before the base timeout handling runs.
 */
using System;
using System.Text;
using NordaVel.Structs;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using UnityEngine;

namespace NordaVel.Tasks
{
    class CancelJoinPublicTableTask : XmppTask
    {
        /// <summary>
        /// The query, cancel, error and platform element names below share this namespace, so
        /// request and reply elements are all matched in it.
        /// </summary>
        protected static readonly string NS_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE = "cryl:iq:canceljoin";
        protected static readonly QName QN_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE_QUERY = new QName(true, NS_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE, "query");
        protected static readonly QName QN_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE_CANCEL = new QName(true, NS_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE, "cancel");
        protected static readonly QName QN_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE_ERROR = new QName(true, NS_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE, "error");
        protected static readonly QName QN_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE_PLATFORM = new QName(true, NS_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE, "platform");


        /// <summary>
        /// Static, so every instance of this class shares the counter and each request gets its own
        /// numeric suffix.
        /// </summary>
        protected static int nextId_ = 0;
        /// <summary>
        /// Id of the pending request; HandleStanza compares incoming replies against it.
        /// </summary>
        private string id_;
        private XmlElement stanza_;

        public CancelJoinPublicTableTask(Task parent)
            : base(parent, HandlerLevel.HL_SINGLE)
        {
            // After 30 seconds without a reply, OnTimeout raises the error event.
            this.set_timeout_seconds(30);
        }
        public event EventHandler<GenericEventArgs1<string>> OnCancelJoinError;
        public event EventHandler<GenericEventArgs1<string>> OnCancelJoinSuccess;

        public override void Destructor()
        {
            // Clearing both events after base cleanup drops subscriber references, so no handler
            // is called afterwards.
            base.Destructor();
            this.OnCancelJoinSuccess = null;
            this.OnCancelJoinError = null;
        }

        public XmppReturnStatus CancelJoinPublicTable(Jid server, string Cancel,string platform)
        {
            // A null server or a task already past STATE_INIT is rejected, so one task instance
            // builds at most one request.
            if (server == null || GetState() != TaskState.STATE_INIT)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }

            id_ = NextId();

            var iq = MakeIq(XmppConstants.STR_SET,server, id_);
            var query = new XmlElement(CancelJoinPublicTableTask.QN_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE_QUERY, true);
            // The cancel child is added only for a non-empty value, while the platform child below
            // is always added, even for an empty platform.
            if (!string.IsNullOrEmpty(Cancel))
            {
                var cancel = new XmlElement(CancelJoinPublicTableTask.QN_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE_CANCEL, true);
                cancel.SetBodyText(Cancel);
                query.AddElement(cancel);
            }
            iq.AddElement(query);
            var platf = new XmlElement(QN_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE_PLATFORM);
            platf.SetBodyText(platform);
            query.AddElement(platf);
            
            // The request is stored rather than sent here; ProcessStart sends it once the task
            // runs.
            stanza_ = iq;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        public string NextId()
        {
            // With the counter at 0, the first call returns "CancelJoinPublicTableTask0" and
            // leaves the counter at 1.
            var builder = new StringBuilder("CancelJoinPublicTableTask");
            builder.Append(nextId_++);
            return builder.ToString();
        }

        protected override TaskState OnTimeout()
        {
            FireCancelJoinPublicTableError(string.Empty);
            return base.OnTimeout();
        }

        protected override TaskState ProcessStart()
        {
            // A failed send ends the task in STATE_ERROR without raising either event.
            if (this.SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return TaskState.STATE_ERROR;
            }
            return TaskState.STATE_RESPONSE;
        }

        protected override TaskState ProcessResponse()
        {
            // HandleStanza queues the reply. Until one arrives the task stays blocked, and any
            // queued reply finishes it.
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
            // A reply whose id differs from id_ returns false, leaving it for other handlers.
            if (!this.MatchResponseIqFromArbitrary(stanza, ownerIdJid, this.id_))
            {
                return false;
            }

            this.QueueStanza(stanza);
            this.ParseResponse(stanza);
            return true;
        }

        protected void ParseResponse(XmlElement stanza)
        {
            var jid = new Jid(stanza.Attr(XmppConstants.QN_FROM));//Server jid
            // Any type other than "result" counts as failure. The message comes from the error
            // child if there is one, otherwise it is a fixed default text.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                var error = string.Empty;
                var errorElement = stanza.FirstNamed(QN_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE_ERROR);
                if (errorElement != null)
                {

                    error = errorElement.BodyText();
                }
                else
                {
                    error = "not canceled";
                }
                var isDynamicCardRoyale = false;
                var queryElement = stanza.FirstNamed(QN_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE_QUERY);

                this.FireCancelJoinPublicTableError(error);
            }
            else
            {
                var queryElement = stanza.FirstNamed(QN_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE_QUERY);
                // A result without a query element raises no event at all.
                if (queryElement != null)
                {
                    var cancel = "cancel done";

                    // The cancel text is looked up on the stanza itself, and "cancel done" is
                    // passed on when no such element is found.
                    var cancelElement = stanza.FirstNamed(QN_MELVIZO_CANCEL_JOIN_PUBLIC_TABLE_CANCEL);
                    if (cancelElement != null)
                        cancel = cancelElement.BodyText();
                    this.FireCancelJoinPublicTableSuccess(cancel);
                }
            }
        }

        protected virtual void FireCancelJoinPublicTableSuccess(string cancel)
        {
            Debug.LogError("FireCancelJoinPublicTableSuccess "+cancel);
            var handler = this.OnCancelJoinSuccess;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<string>(cancel));
            }
        }

        protected virtual void FireCancelJoinPublicTableError(string error)
        {
            // Copying the handler to a local before the null check means the check and the call
            // use the same delegate.
            var handler = this.OnCancelJoinError;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<string>(error));
            }
        }
    }
}
