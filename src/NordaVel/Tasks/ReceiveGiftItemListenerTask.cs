/*
 * Handles incoming gift notifications: "set" IQs with a query in the receive-gift namespace. Each
 * matching stanza is queued and parsed at once in HandleStanza. A gift event goes out with the
 * sender id, the recipient id and the gift index. ProcessStart then drains the queue one stanza
 * per run and replies to each with an IQ result. The event is raised only when an index element is
 * present and parses as an int. Missing from_id or to_id elements reach subscribers as null.
 */
using System;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using UnityEngine;

namespace NordaVel.Tasks
{
    public class ReceiveGiftItemListenerTask : XmppTask
    {
        protected static readonly String NS_HEARTS_RECV_GIFT = "game:iq:recvgift";
        protected static readonly QName QN_HEARTS_RECV_GIFT_QUERY = new QName(true, NS_HEARTS_RECV_GIFT, "query");
        protected static readonly QName QN_HEARTS_RECV_GIFT_FROMID = new QName(true, NS_HEARTS_RECV_GIFT, "from_id");
        protected static readonly QName QN_HEARTS_RECV_GIFT_TOID = new QName(true, NS_HEARTS_RECV_GIFT, "to_id");
        protected static readonly QName QN_HEARTS_RECV_GIFT_INDEX = new QName(true, NS_HEARTS_RECV_GIFT, "index");

        public ReceiveGiftItemListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE)
        {

        }

        public event EventHandler<GenericEventArgs3<String, String, int>> OnRecvGiftItemSuccess;   

        public override bool HandleStanza(XmlElement stanza)
        {
            // MatchRequestIq checks both the "set" type and the query name, so anything else is
            // declined and left for other handlers.
            if (stanza == null || !MatchRequestIq(stanza, XmppConstants.STR_SET, QN_HEARTS_RECV_GIFT_QUERY))
            {
                return false;
            }            

            // Queued first so the result reply is still sent from ProcessStart even when parsing
            // fires no event.
            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }

        /// <summary>
        /// A null stanza is ignored; otherwise a result IQ built from the request is sent back.
        /// </summary>
        protected void sendResponse(XmlElement stanza)
        {
            if (stanza == null)
            {
                return;
            }
            XmlElement iq = MakeIqResult(stanza);
            SendStanza(iq);
        }

        protected override Task.TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }           
            // Every queued stanza gets a result; returning the start state keeps the task
            // listening for further gifts.
            sendResponse(stanza);
            return TaskState.STATE_START;
        }

        protected override Task.TaskState ProcessResponse()
        {
            // Completes the task as soon as any stanza is queued, without inspecting it.
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }
            return TaskState.STATE_DONE;
        }
       
        protected void ParseResponse(XmlElement stanza)
        {
            if (stanza == null)
            {
                return;
            }
            string type = stanza.Attr(XmppConstants.QN_TYPE);
            // HandleStanza has already required type "set", so this repeats that guard for direct
            // callers of ParseResponse.
            if (type == null || !type.Equals(XmppConstants.STR_SET))
            {
                return;
            }
            if (type != null)
            {
                // Stays -1 only if no event is fired; a fired event always carries the parsed
                // value.
                int giftIndex = -1;                
                string fromId = null;
                string toId = null;

                XmlElement query = stanza.FirstNamed(QN_HEARTS_RECV_GIFT_QUERY);
                if (query == null)
                    return;
                XmlElement fromIdXml = query.FirstNamed(QN_HEARTS_RECV_GIFT_FROMID);
                if (fromIdXml != null)
                {
                    fromId = fromIdXml.BodyText();
                }
                XmlElement toIdXml = query.FirstNamed(QN_HEARTS_RECV_GIFT_TOID);
                if (toIdXml != null)
                {
                    toId = toIdXml.BodyText();
                }                
                XmlElement indexXml = query.FirstNamed(QN_HEARTS_RECV_GIFT_INDEX);
                if (indexXml != null)
                {
                    try
                    {
                        // An index body of "3" fires with giftIndex 3; a non-numeric body throws
                        // FormatException, which is swallowed below so no event is fired. Only
                        // FormatException is caught here, so other exceptions from the conversion
                        // reach the caller.
                        giftIndex = Convert.ToInt32(indexXml.BodyText());
                        fireRecvGiftSuccessEvent(fromId, toId, giftIndex);
                    }
                    catch (FormatException)
                    {
                    }
                }
            }

        }

        /// <summary>
        /// Raises OnRecvGiftItemSuccess only when there is at least one subscriber; fromId and toId
        /// may be null.
        /// </summary>
        protected void fireRecvGiftSuccessEvent(string fromId, string toId, int giftIndex)
        {
            if (OnRecvGiftItemSuccess != null)
            {
                OnRecvGiftItemSuccess(this, new GenericEventArgs3<string, string, int>(fromId, toId, giftIndex));
            }
        }
    }
}
