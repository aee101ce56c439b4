/*
 * Sends a private-table invitation for a list of friends and reports the result through success
 * and error events. InviteFriend must run while the task is in its initial state. It builds an iq
 * "set" addressed to the table's JID and stores it for ProcessStart to send. HandleStanza accepts
 * only the reply carrying the same id, parses it immediately in ParseResponse and queues it so
 * ProcessResponse can end the task. A 30-second timeout reports an error with an empty message.
 */
using System;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using UnityEngine.UI;
using UnityEngine;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
    public class InviteFriendsToPrivateTableTask : XmppTask
    {
        protected static readonly string NS_MELVIZO_INVITEFRIEND = "cryl:iq:invitefriend";
        protected static readonly QName QN_MELVIZO_INVITEFRIEND_QUERY = new QName(true, NS_MELVIZO_INVITEFRIEND, Constants.STR_QUERY);
        protected static readonly QName QN_MELVIZO_INVITEFRIEND_FRIEND = new QName(true, NS_MELVIZO_INVITEFRIEND, "friend");
        protected static readonly QName QN_MELVIZO_INVITEFRIEND_ERROR = new QName(true, NS_MELVIZO_INVITEFRIEND, "error");
        /// <summary>
        /// Shared by all instances, so each request gets a distinct id such as
        /// "InviteFriendsToPrivateTableTask0", then "InviteFriendsToPrivateTableTask1".
        /// </summary>
        protected static int next_id = 0;
        public event EventHandler<GenericEventArgs2<string, string>> OnInviteFriendsToPrivateTableSuccess;
        public event EventHandler<GenericEventArgs2<string, string>> OnInviteFriendsToPrivateTableError;
        private string table_id_;
        private string id_;
        /// <summary>
        /// The friend list is passed back unchanged in the success event, so subscribers can tell
        /// which invitation succeeded.
        /// </summary>
        private string frnd_list_;
        private XmlElement stanza_;
        public InviteFriendsToPrivateTableTask(Task parent)
              : base(parent, HandlerLevel.HL_SINGLE)
        {
            this.set_timeout_seconds(30);
        }
        public override void Destructor()
        {
            base.Destructor();
            // Clearing both events after the base teardown releases this task's references to its
            // subscribers.
            OnInviteFriendsToPrivateTableSuccess = null;
            OnInviteFriendsToPrivateTableError = null;
        }

        public XmppReturnStatus InviteFriend(string tableId, string frndList)
        {
            frnd_list_ = frndList;
            if (GetState() != Task.TaskState.STATE_INIT)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }
            table_id_ = tableId;
            id_ = NextId();

            // The table id is parsed as a JID and used as the iq's recipient.
            XmlElement q_stz = XmppTask.MakeIq(Constants.STR_SET, new Jid(tableId), id_);

            XmlElement sendData = new XmlElement(QN_MELVIZO_INVITEFRIEND_QUERY, true);
            XmlElement data = new XmlElement(QN_MELVIZO_INVITEFRIEND_FRIEND);
            // The whole friend list goes into one friend element as text, without being split or
            // parsed.
            data.AddText(frndList);
            sendData.AddElement(data);
            q_stz.AddElement(sendData);

            stanza_ = q_stz;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }
        protected override Task.TaskState OnTimeout()
        {
            // The error carries the table id and an empty string; the base timeout handling then
            // decides the next state.
            FireInviteFriendsToPrivateTableError(table_id_, string.Empty);
            return base.OnTimeout();
        }
        protected string NextId()
        {
            return "InviteFriendsToPrivateTableTask" + next_id++;
        }

        protected override Task.TaskState ProcessStart()
        {
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return Task.TaskState.STATE_ERROR;
            }
            return Task.TaskState.STATE_RESPONSE;
        }
        protected override Task.TaskState ProcessResponse()
        {
            XmlElement stanza = this.NextStanza();
            if (stanza == null)
            {
                return Task.TaskState.STATE_BLOCKED;
            }
            return Task.TaskState.STATE_DONE;
        }
        public override bool HandleStanza(XmlElement stanza)
        {
            // The expected sender is empty, so the reply is matched on id_ alone and may come from
            // any address.
            Jid to = XmppConstants.JID_EMPTY;
            if (!MatchResponseIqFromArbitrary(stanza, to, id_))
            {
                return false;
            }
            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }
        protected void ParseResponse(XmlElement stanza)
        {
            Jid from_ = new Jid(stanza.Attr(XmppConstants.QN_FROM));

            // Anything other than type "result" is a failure. The error element on the iq supplies
            // the text, or a fixed fallback message is used if it is absent.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                string errMsg;
                XmlElement resError = stanza.FirstNamed(QN_MELVIZO_INVITEFRIEND_ERROR);
                if (resError != null)
                {
                    errMsg = resError.BodyText();
                }
                else
                {
                    errMsg = "Error occured while syncing game";
                }
                FireInviteFriendsToPrivateTableError(table_id_, errMsg);
            }
            else
            {
                XmlElement respData = stanza.FirstNamed(QN_MELVIZO_INVITEFRIEND_QUERY);
                // A result without the invite query raises neither event.
                if (respData != null)
                {
                    FireInviteFriendsToPrivateTableSuccess(table_id_, frnd_list_);
                }
            }
        }
        /// <summary>
        /// Protected virtual, so a subclass can change how the events are raised.
        /// </summary>
        protected virtual void FireInviteFriendsToPrivateTableSuccess(string table_id, string frnd_list)
        {
            if (OnInviteFriendsToPrivateTableSuccess != null)
                OnInviteFriendsToPrivateTableSuccess(this, new GenericEventArgs2<string, string>(table_id, frnd_list));
        }
        protected virtual void FireInviteFriendsToPrivateTableError(string table_id, string str)
        {
            if (OnInviteFriendsToPrivateTableError != null)
                OnInviteFriendsToPrivateTableError(this, new GenericEventArgs2<string, string>(table_id, str));
        }
    }
}
