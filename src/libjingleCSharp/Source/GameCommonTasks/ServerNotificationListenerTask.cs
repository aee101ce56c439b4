/*
 * Listens continuously for admin notices that the server pushes as iq set stanzas carrying the
 * admin-message query, and turns each one into an AdminMessageStruct raised through
 * IncomingServerNotification. HandleStanza only filters and queues. ProcessStart then takes one
 * queued stanza per run, copies the message, header, url and msgtype children into the struct and
 * fires the event. It returns STATE_START after each stanza, so the task loops back for the next
 * one, and it blocks when the queue is empty.
 */
using System;
using NordaVel.Structs;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using UnityEngine;

namespace libjingleCSharp.Source.GameCommonTasks
{
    public class ServerNotificationListenerTask : XmppTask
    {
        #region Static and Const Fields

        /// <summary>
        /// Namespace of the query element and of all four child elements read from it.
        /// </summary>
        private static readonly string NS_NORDAVEL_MESSAGE =
            "melvizo:game:adminmessage";

        private static readonly QName QN_NORDAVEL_MESSAGE_QUERY =
            new QName(true, NS_NORDAVEL_MESSAGE, "query");

        private static readonly QName QN_NORDAVEL_MESSAGE_MESSAGE =
            new QName(true, NS_NORDAVEL_MESSAGE, "message");

        private static readonly QName QN_NORDAVEL_MESSAGE_URL =
            new QName(true, NS_NORDAVEL_MESSAGE, "url");
        
        private static readonly QName QN_NORDAVEL_MESSAGE_TYPE =
            new QName(true, NS_NORDAVEL_MESSAGE, "msgtype");

        private static readonly QName QN_NORDAVEL_MESSAGE_HEADER =
            new QName(true, NS_NORDAVEL_MESSAGE, "header");
        
        #endregion Static and Const Fields

        #region Events

        public event EventHandler<GenericEventArgs1<AdminMessageStruct>> IncomingServerNotification;

        #endregion Events

        #region .Ctors

        public ServerNotificationListenerTask(Task parent)
            : base(parent, HandlerLevel.HL_TYPE)
        {
        }

        #endregion .Ctors

        #region Public and Overrides

        public override bool HandleStanza(XmlElement stanza)
        {
            // Accepts only iq stanzas of type set whose payload is the admin-message query;
            // everything else returns false and stays available to other handlers.
            if (!MatchRequestIq(stanza, "set",
                        QN_NORDAVEL_MESSAGE_QUERY))
            {
                return false;
            }

            QueueStanza(stanza);
            return true;
        }

        protected override TaskState ProcessStart()
        {
            // One stanza is handled per pass; the STATE_START returned below brings control back
            // here for any remaining ones.
            var stanza = NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }

            var queryElem = stanza.FirstNamed(QN_NORDAVEL_MESSAGE_QUERY);
            // Without a query element, the stanza is consumed and no event fires.
            if (queryElem != null)
            {
                // Each child read below is optional; a missing one leaves the matching field at
                // its default value.
                var adminMessage = new AdminMessageStruct();
                var messageElem = queryElem.FirstNamed(QN_NORDAVEL_MESSAGE_MESSAGE);
                if (messageElem != null)
                {
                    var message = messageElem.BodyText();
                    adminMessage.Message = message;
                }
                var headerElem = queryElem.FirstNamed(QN_NORDAVEL_MESSAGE_HEADER);
                if (headerElem != null){
                    adminMessage.Header = headerElem.BodyText();
                }

                var urlElem = queryElem.FirstNamed(QN_NORDAVEL_MESSAGE_URL);
                // Both diagnostics go to Unity's error log; this first one prints True or False
                // for whether a url child exists.
                Debug.LogError(" url form packet " + (urlElem != null));
                if (urlElem != null)
                {
                    var url = urlElem.BodyText();
                    Debug.LogError(" url form packet " + url);
                    adminMessage.url = url;
                }
                XmlElement msgType = queryElem.FirstNamed(QN_NORDAVEL_MESSAGE_TYPE);
                if (msgType != null)
                {
                    string type = msgType.BodyText();
                    adminMessage.msgType = type;
                }
                // Raised synchronously, so handlers run inside this ProcessStart call.
                FireIncomingServerNotificationEvent(adminMessage);
            }
            return TaskState.STATE_START;
        }

        #endregion Public and Overrides

        #region Protected and Virtuals

        /// <summary>
        /// Virtual, so a subclass can intercept notices before the event is raised or instead of
        /// it; the local copy guards against a handler being removed after the null check.
        /// </summary>
        protected virtual void FireIncomingServerNotificationEvent(AdminMessageStruct s)
        {
             EventHandler<GenericEventArgs1<AdminMessageStruct>> localEvent = 
                IncomingServerNotification;
            if (localEvent != null)
            {
                localEvent(this, new GenericEventArgs1<AdminMessageStruct>(s));
            }
        }


        #endregion Protected and Virtuals
    }
}
