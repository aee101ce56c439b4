/*
 * Listens for server-pushed iq set requests in the buygiftRes namespace that report a gift
 * purchase outcome. For each one it raises OnBuyGiftSuccess with the cost text and sends an
 * acknowledgement. HandleStanza accepts only set requests that contain the namespaced query,
 * queues them and parses them at once. ProcessStart later sends an iq result for each queued
 * stanza and keeps the task running.
 */
using System;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.Tasks
{
    public class BuyGiftItemResponseListenerTask : XmppTask
    {
        protected static readonly String NS_HEARTS_BUY_GIFT = "game:iq:buygiftRes";
        protected static readonly QName QN_HEARTS_BUY_GIFT_QUERY = new QName(true, NS_HEARTS_BUY_GIFT, "query");
        protected static readonly QName QN_HEARTS_BUY_GIFT_COST = new QName(true, NS_HEARTS_BUY_GIFT, "cost");

        // Constructors
        public BuyGiftItemResponseListenerTask(Task parent)
            : base(parent, HandlerLevel.HL_TYPE)
        {
        }

        public event EventHandler<GenericEventArgs1<String>> OnBuyGiftSuccess;
        public event EventHandler OnBuyGiftError;

        //Request but ack. 
        public override bool HandleStanza(XmlElement stanza)
        {
            // MatchRequestIq requires an iq of type set with the query child; anything else is
            // left for other handlers.
            if (stanza == null ||
                !MatchRequestIq(stanza, XmppConstants.STR_SET, QN_HEARTS_BUY_GIFT_QUERY))
            {
                return false;
            }
            QueueStanza(stanza);
            parseResponse(stanza);
            
            return true;
        }

        // Task
        protected void SendResponse(XmlElement stanza)
        {
            if (stanza == null)
            {
                return;
            }
            XmlElement response = MakeIqResult(stanza);

            SendStanza(response);
        }

        protected override Task.TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }

            // Returning STATE_START keeps the listener alive for the next queued request; an empty
            // queue blocks it.
            SendResponse(stanza);

            return TaskState.STATE_START;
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
       
        protected void parseResponse(XmlElement stanza)
        {
            if (stanza == null)
            {
                return;
            }
            String type = stanza.Attr(XmppConstants.QN_TYPE);
            // A missing, empty or non-set type raises OnBuyGiftError instead of reading the cost.
            if (String.IsNullOrEmpty(type) || !type.Equals(XmppConstants.STR_SET))
            {
                fireBuyGiftErrorEvent();
            }
            else if (type != null)
            {
                String cost = null;
                XmlElement query = stanza.FirstNamed(QN_HEARTS_BUY_GIFT_QUERY);
                // With no query element the method returns without raising either event.
                if (query == null)
                {
                    return;
                }
                XmlElement tag = query.FirstNamed(QN_HEARTS_BUY_GIFT_COST);
                // A missing cost child still counts as success, and the handler then receives null
                // as the cost.
                if (tag != null)
                {
                    cost = tag.BodyText();
                }
                fireBuyGiftSuccessEvent(cost);
            }
        }

        protected virtual void fireBuyGiftSuccessEvent(String cost)
        {
            // Copying the delegate before the null check avoids a race with a handler that
            // unsubscribes.
            EventHandler<GenericEventArgs1<String>> handler = OnBuyGiftSuccess;
                if (handler != null)
                {
                    handler(this, new GenericEventArgs1<String>(cost));
                }
        }

        protected virtual void fireBuyGiftErrorEvent()
        {
            EventHandler handler = OnBuyGiftError;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
        }
    }
}
