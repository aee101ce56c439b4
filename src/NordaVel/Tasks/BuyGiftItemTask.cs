/*
 * Sends one gift purchase request to the server as an iq set and reports whether the server
 * answered with a result. BuyGiftItem must be called first, while the task is still in STATE_INIT,
 * to build and store the stanza. ProcessStart then sends it and waits, HandleStanza picks out the
 * reply by its id from any sender, and ParseResponse calls a success or an error hook. Both hooks
 * are empty here, so only a subclass that overrides them reacts. A 30-second timeout also calls
 * the error hook.
 */
using libjingleCSharp.Source.talk_base;
using System;
using System.Text;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;
using System.Linq;

namespace NordaVel.Tasks
{
    public class BuyGiftItemTask : XmppTask
    {

        protected static readonly String NS_MELVIZO_BUY_GIFT = "game:iq:giftbuy";
        protected static readonly QName QN_MELVIZO_BUY_GIFT_QUERY = new QName(true, NS_MELVIZO_BUY_GIFT, "query");
        protected static readonly QName QN_MELVIZO_BUY_GIFT_TABLEID = new QName(true, NS_MELVIZO_BUY_GIFT, "table_id");
        protected static readonly QName QN_MELVIZO_BUY_GIFT_TOID = new QName(true, NS_MELVIZO_BUY_GIFT, "friend_id");
        protected static readonly QName QN_MELVIZO_BUY_GIFT_INDEX = new QName(true, NS_MELVIZO_BUY_GIFT, "index");
        protected static readonly QName QN_MELVIZO_BUY_GIFT_COST = new QName(true, NS_MELVIZO_BUY_GIFT, "cost");

        /// <summary>
        /// Shared by every instance, so each task gets a distinct id: the first request gets
        /// "BuyGiftItemTask0" and the next "BuyGiftItemTask1".
        /// </summary>
        protected static Int32 nextId_ = 0;

        // Members
        private String id_;
        private XmlElement stanza_ = null;

        // Constructors
        public BuyGiftItemTask(Task parent)
            : base(parent, HandlerLevel.HL_SINGLE)
        {
            set_timeout_seconds(30);
        }
        
        // Methods
        public XmppReturnStatus BuyGiftItem(Jid server, SendGiftInfo sendGiftInfo)
        {
            // Returns BADSTATE without building anything if the task has already started or either
            // argument is null.
            if (GetState() != TaskState.STATE_INIT || server == null || sendGiftInfo == null)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }

            id_ = NextId();
            XmlElement stanza = MakeIq(XmppConstants.STR_SET, server, id_);
            XmlElement query = new XmlElement(QN_MELVIZO_BUY_GIFT_QUERY, true);
            stanza.AddElement(query);

            //92 TableId_TAG
            XmlElement tb_id = new XmlElement(QN_MELVIZO_BUY_GIFT_TABLEID);
            tb_id.SetBodyText(sendGiftInfo.getTableId());
            query.AddElement(tb_id);
            
            //97 ToId_TAg
            while(sendGiftInfo.getToIds().Count > 0){
                String toId = sendGiftInfo.getToIds().ElementAt(0);
                sendGiftInfo.getToIds().RemoveAt(0);

                XmlElement friend_id = new XmlElement(QN_MELVIZO_BUY_GIFT_TOID);
                friend_id.SetBodyText(toId);
                query.AddElement(friend_id);
            }

            //103 Gift index_TAg
            XmlElement itemId = new XmlElement(QN_MELVIZO_BUY_GIFT_INDEX);
            itemId.SetBodyText(sendGiftInfo.getGiftIndex());
            query.AddElement(itemId);
            
            //110 Gift cost_TAg
            XmlElement itemCost = new XmlElement(QN_MELVIZO_BUY_GIFT_COST);
            itemCost.SetBodyText(sendGiftInfo.getGiftCost());
            query.AddElement(itemCost);
            
            // Kept until ProcessStart sends it; BuyGiftItem itself sends nothing.
            this.stanza_ = stanza;
            return (XmppReturnStatus.XMPP_RETURN_OK);
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            Jid from = XmppConstants.JID_EMPTY;
            // JID_EMPTY lets a reply from any address match, as long as its id equals id_.
            if (!MatchResponseIqFromArbitrary(stanza, from, id_))
            {
                return false;
            }
            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }

        protected override Task.TaskState OnTimeout()
        {
            // The error hook runs before the base timeout handling, so a subclass learns of the
            // failure.
            fireBuyGiftErrorEvent();
            return base.OnTimeout();
        }

        protected override Task.TaskState ProcessStart()
        {
            // A failed send ends the task in STATE_ERROR without calling either hook.
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return TaskState.STATE_ERROR;
            }
            return TaskState.STATE_RESPONSE;
        }

        protected override Task.TaskState ProcessResponse()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }
            return TaskState.STATE_DONE;
        }

        protected String NextId()
        {
            StringBuilder java_sucks = new StringBuilder("BuyGiftItemTask");
            java_sucks.Append(nextId_++);
            return java_sucks.ToString();
        }


        protected void ParseResponse(XmlElement stanza)
        {
            if (stanza == null)
            {
                return;
            }
            String type = stanza.Attr(XmppConstants.QN_TYPE);
            // Any type other than result, including error or a missing type, goes to the error
            // hook.
            if (String.IsNullOrEmpty(type) || !type.Equals(XmppConstants.STR_RESULT))
            {
                fireBuyGiftErrorEvent();
            }
            else
            {
                fireBuyGiftSuccessEvent();
            }
        }

        protected virtual void fireBuyGiftSuccessEvent() { }

        protected virtual void fireBuyGiftErrorEvent() { }
    }
}
