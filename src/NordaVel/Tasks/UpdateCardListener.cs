namespace NordaVel.Tasks
{
    using libjingleCSharp.Source.talk_base;
    using libjingleCSharp.Source.talk_base.TalkEventArgs;
    using libjingleCSharp.Source.XMLLite;
    using libjingleCSharp.Source.XMPP;
    using System;
    using libjingleCSharp.Interfaces.XMLLite;
    using NordaVel.Structs;

    public class UpdateCardListener : XmppTask
    {
        public UpdateCardListener(Task parent) : base(parent, HandlerLevel.HL_TYPE)
        {

        }

        protected static readonly String NS_MELVIZO_PLAYER_SPAWN = "cryl:iq:update:card";
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_QUERY = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "query");
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_ERROR = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "error");
        /// <summary>
        /// These are the child names for the player, card and level values inside the query, all
        /// qualified by the update:card namespace.
        /// </summary>
        protected static readonly QName QN_MELVIZO_PLAYER_ID = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "playerid");
        protected static readonly QName QN_MELVIZO_CARD_ID = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "cardid");
        protected static readonly QName QN_MELVIZO_LEVEL_ID = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "level");


        public event EventHandler<GenericEventArgs1<UpgradeCardInfoStruct>> OnUpgradeCardReceived;

        public void SendResponseToServer(XmlElement stanza)
        {
            XmlElement response = MakeIqResult(stanza);
            response.SetAttr(XmppConstants.QN_ID, stanza.Attr(XmppConstants.QN_ID));
            SendStanza(response);
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            return false;
        }

        /// <summary>
        /// Returns the body text of parent's first element named tagName, or an empty string when
        /// none is found.
        /// </summary>
        private string getValueFromPacket(QName tagName, XmlElement parent)
        {
            XmlElement element = parent.FirstNamed(tagName);
            if (element != null)
            {
                return element.BodyText();
            }
            return string.Empty;
        }

        protected override TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
                return TaskState.STATE_BLOCKED;
            // Only set iqs get a result reply, and other types are dequeued without a response.
            if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET))
            {
                SendResponseToServer(stanza);
            }
            return TaskState.STATE_START;
        }

        protected virtual void FireDealerMessageReceived(UpgradeCardInfoStruct gds)
        {
            // The handler is copied to a local before the null check so that an unsubscribe in
            // between can't lead to a null call.
            EventHandler<GenericEventArgs1<UpgradeCardInfoStruct>> handler = OnUpgradeCardReceived;

            if (handler != null)
            {
                handler(this, new GenericEventArgs1<UpgradeCardInfoStruct>(gds));
            }
        }
    }
}
