/*
 * Listens for friend invitations that a server pushes as IQ stanzas and raises one event per
 * invitation, carrying its table id, sender, name, boot value and destroy flag. HandleStanza
 * claims any IQ carrying an invitation query, queues it and parses it at once. parseResponse acts
 * only on set IQs and takes the table id from the sender's bare JID. ProcessStart later sends a
 * result reply for each queued stanza and loops back to STATE_START to wait for the next one.
 */
using System;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;

using NordaVel.Structs;

namespace NordaVel.Tasks
{
    public class FriendInvitationListenerTask : XmppTask
    {
        #region Constructors

        public FriendInvitationListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE)
        {
        }

        #endregion

        #region Variables

        protected static readonly string NS_MELVIZO_FRIENDINVITATION = "cryl:iq:invitation";

        /* xmlns = cryl:iq:invitation */
        protected static readonly QName QN_MELVIZO_FRIENDINVITATION_QUERY = new QName(true, NS_MELVIZO_FRIENDINVITATION, "query");
        protected static readonly QName QN_MELVIZO_FRIENDINVITATION_SENDER = new QName(true, NS_MELVIZO_FRIENDINVITATION, "sender");
        protected static readonly QName QN_MELVIZO_FRIENDINVITATION_SENDER_NAME = new QName(true, NS_MELVIZO_FRIENDINVITATION, "name");
        protected static readonly QName QN_MELVIZO_FRIENDINVITATION_TABLETYPE = new QName(true, NS_MELVIZO_FRIENDINVITATION, "tabletype");
        protected static readonly QName QN_MELVIZO_FRIENDINVITATION_DESTROY = new QName(true, NS_MELVIZO_FRIENDINVITATION, "destroy");
        /// <summary>
        /// Despite the field's name, it reads the bootvalue element.
        /// </summary>
        protected static readonly QName QN_MELVIZO_FRIENDINVITATION_POINTVALUE = new QName(true, NS_MELVIZO_FRIENDINVITATION, "bootvalue");

        #endregion

        #region Events

        /// <summary>
        /// Arguments in order are table id, sender, sender name, boot value text, and whether a
        /// destroy element was present. A text element that is absent arrives as null.
        /// </summary>
        public event EventHandler<GenericEventArgs5<string, string, string, string, bool>> OnFriendInvitationReceived;

        #endregion

        #region Protected functions

        protected override TaskState ProcessStart()
        {
            XmlElement next = NextStanza();
            if (next == null)
            {
                return TaskState.STATE_BLOCKED;
            }
            // Each queued stanza is acknowledged whatever its type, whereas parseResponse acts
            // only on set IQs.
            SendResponseToServer(next);
            return TaskState.STATE_START;
        }

        public void SendResponseToServer(XmlElement stanza)
        {
            XmlElement response = MakeIqResult(stanza);
            // The incoming id is copied onto the reply so the server can match the acknowledgement
            // to its push.
            response.SetAttr(XmppConstants.QN_ID, stanza.Attr(XmppConstants.QN_ID));
            SendStanza(response);
        }

        #endregion

        #region Public functions

        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement invite = stanza.FirstNamed(QN_MELVIZO_FRIENDINVITATION_QUERY);

                // Other stanzas are declined so that the remaining handlers can see them.
                if (!stanza.Name().Equals(XmppConstants.QN_IQ) || invite == null)
                {
                    return false;
                }

                // Queueing lets ProcessStart send the reply later, so the event below fires before
                // the server is acknowledged.
                QueueStanza(stanza);
                parseResponse(stanza);
                return true;
            }
            return false;
        }

        public void parseResponse(XmlElement stanza)
        {

            Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));

            // IQs of any other type are still claimed and acknowledged, but they raise no event.
            if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET))
            {
                XmlElement query = stanza.FirstNamed(QN_MELVIZO_FRIENDINVITATION_QUERY);
                string tableId = from.BareJid.Str();
                string sender = null;
                string name = null;
                string pointValue = null;
                bool destroy = false;
                if (query != null)
                {

                    XmlElement sdr = query.FirstNamed(QN_MELVIZO_FRIENDINVITATION_SENDER);
                    if (sdr != null)
                    {
                        sender = sdr.BodyText();
                    }

                    XmlElement senderName = query.FirstNamed(QN_MELVIZO_FRIENDINVITATION_SENDER_NAME);
                    if (senderName != null)
                    {
                        name = senderName.BodyText();
                    }

                    XmlElement pointvalue = query.FirstNamed(QN_MELVIZO_FRIENDINVITATION_POINTVALUE);
                    if (pointvalue != null)
                    {
                        pointValue = pointvalue.BodyText();
                    }

                    // Only the presence of destroy matters; its text is never read.
                    XmlElement destroyTable = query.FirstNamed(QN_MELVIZO_FRIENDINVITATION_DESTROY);
                    if (destroyTable != null)
                    {
                        destroy = true;
                    }

                    FireFriendInvitationReceived(tableId, sender, name, pointValue, destroy);
                }
            }
        }

        #endregion

        #region Virtual Functions

        protected virtual void FireFriendInvitationReceived(string tableId, string sender, string name, string pointValue, bool forDestroy)
        {
            if (OnFriendInvitationReceived != null)
            {
                OnFriendInvitationReceived(this, new GenericEventArgs5<string, string, string, string, bool>(tableId, sender, name, pointValue, forDestroy));
            }
        }

        #endregion
    }
}
