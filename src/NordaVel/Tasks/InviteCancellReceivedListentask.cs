/*
 * Handles server-pushed iq "set" stanzas that carry a cancel-invite query. HandleStanza claims and
 * queues them. ProcessStart takes them one at a time, logs the msg text and raises
 * onInviteCancellReceived with it. This code sends no iq reply.
 */
using UnityEngine;
using System;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using Managers;

namespace NordaVel.Tasks
{
    public class InviteCancellReceivedListentask : XmppTask
    {
        public event EventHandler<GenericEventArgs1<String>> onInviteCancellReceived;

        private static readonly string NS_NORDAVEL_MESSAGE_CANCELINVITE = "carrom:iq:broadcast:cancelinvite";
        private static readonly QName QN_NORDAVEL_MESSAGE_QUERY_CANCELINVITE = new QName(true, NS_NORDAVEL_MESSAGE_CANCELINVITE, Constants.STR_QUERY);
        private static readonly QName QN_NORDAVEL_MESSAGE_MESSAGE_CANCELINVITE = new QName(true, NS_NORDAVEL_MESSAGE_CANCELINVITE, "msg");


        public GameObject gameController;
        DialogManager dialogmanager;

        /// <summary>
        /// Kept between stanzas: if a later stanza lacks a msg element, the event carries the
        /// previous text, or null if none has been seen.
        /// </summary>
        String data;

        public InviteCancellReceivedListentask(Task parent) :

     base(parent, HandlerLevel.HL_TYPE)
        { }

        public override bool HandleStanza(XmlElement stanza)
        {
            // Only iq stanzas of type "set" carrying the cancel-invite query are taken; others
            // return false and are left for other handlers.
            if (!MatchRequestIq(stanza, Constants.STR_SET, QN_NORDAVEL_MESSAGE_QUERY_CANCELINVITE))
            {
                return false;
            }
            QueueStanza(stanza);
            return true;
        }

        protected override Task.TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                return Task.TaskState.STATE_BLOCKED;
            }
            XmlElement bcastData = stanza.FirstNamed(QN_NORDAVEL_MESSAGE_QUERY_CANCELINVITE);
            if (bcastData != null)
            {
                XmlElement msg = bcastData.FirstNamed(QN_NORDAVEL_MESSAGE_MESSAGE_CANCELINVITE);
                if (msg != null)
                {

                    data = msg.BodyText();
                    Debug.LogError(data);
                    Debug.Log("Invitation Cancelled");
                }

                FireIncomingServerNotificationEvent(data);
            }
            // STATE_START loops back to handle the next queued stanza, blocking once the queue is
            // empty.
            return Task.TaskState.STATE_START;
        }

        protected virtual void FireIncomingServerNotificationEvent(String adminData)
        {
            if (onInviteCancellReceived != null)
                onInviteCancellReceived(this, new GenericEventArgs1<String>(adminData));
        }
    }
}
