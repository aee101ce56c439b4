/*
 * Requests a dealer store listing from a server over XMPP and reports the parsed result through
 * two events. A caller first calls getDealerStoreItems while the task is still in its initial
 * state, which builds and keeps an IQ get stanza. The task framework then runs ProcessStart to
 * send it and ProcessResponse to wait. Replies arrive through HandleStanza, which matches them by
 * request id, queues them so ProcessResponse can finish, and parses them at once, so the success
 * or error event fires from HandleStanza itself. A 30-second timeout fires the error event
 * instead.
 */
using System;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
    public class GetDealerStoreItemsTask : XmppTask
    {
        protected static readonly string NS_DEALER_ITEMS = "game:iq:dealersitems";
        protected static readonly QName QN_DEALER_ITEMS_QUERY = new QName(true, NS_DEALER_ITEMS, "query");
        protected static readonly QName QN_DEALER_ITEMS_ITEMSCOUNT = new QName(true, NS_DEALER_ITEMS, "rowcount");
        protected static readonly QName QN_DEALER_ITEMS_IMAGEURL = new QName(true, NS_DEALER_ITEMS, "url2");
        protected static readonly QName QN_DEALER_ITEMS_ITEM = new QName(true, NS_DEALER_ITEMS, "dealeritem");
        protected static readonly QName QN_DEALER_ITEMS_ITEM_NAME = new QName(true, NS_DEALER_ITEMS, "name");
        protected static readonly QName QN_DEALER_ITEMS_ITEM_COST = new QName(true, NS_DEALER_ITEMS, "cost");
        protected static readonly QName QN_DEALER_ITEMS_ITEM_TIPS = new QName(true, NS_DEALER_ITEMS, "tips");
        protected static readonly QName QN_DEALER_ITEMS_ITEM_INDEX = new QName(true, NS_DEALER_ITEMS, "index");

        /// <summary>
        /// Shared by every instance, so ids differ across tasks in one process: the first two
        /// requests get "GetDealerStoreItemsTask0" and "GetDealerStoreItemsTask1".
        /// </summary>
        private static int nextId_ = 0;
        private string id_;
        private XmlElement stanza_;
        private string dealerHash_;

        public GetDealerStoreItemsTask(Task parent) : base(parent, HandlerLevel.HL_SINGLE)
        {
            set_timeout_seconds(30);
        }

        public event EventHandler<GenericEventArgs1<GameDealerStoreStruct>> OnDealerStoreItemsRetrieveSuccess;
        public event EventHandler<GenericEventArgs1<string>> OnDealerStoreItemsRetrieveError;

        public XmppReturnStatus getDealerStoreItems(string server, string dealerHash)
        {
            if (GetState() != TaskState.STATE_INIT)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }
            // Kept only to be copied into the parsed result as m_hash; the reply is not read for
            // it.
            dealerHash_ = dealerHash;
            id_ = NextId();
            XmlElement iq = MakeIq("get", new Jid(server), id_);
            XmlElement query = new XmlElement(QN_DEALER_ITEMS_QUERY, true);
            iq.AddElement(query);
            // Sending is deferred to ProcessStart; a second call after the task has left
            // STATE_INIT returns XMPP_RETURN_BADSTATE and leaves the stored stanza and id
            // unchanged.
            stanza_ = iq;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        public override void Destructor()
        {
            base.Destructor();
            // Clearing the events after base teardown drops subscriber references so no handler
            // runs for this task afterwards.
            OnDealerStoreItemsRetrieveSuccess = null;
            OnDealerStoreItemsRetrieveError = null;
        }

        protected override TaskState OnTimeout()
        {
            // Error handlers run before the base timeout handling decides the next state.
            FireGetDealerStoreItemsError("Task timeout!!");
            return base.OnTimeout();
        }

        protected string NextId()
        {
            return "GetDealerStoreItemsTask" + nextId_++;
        }

        protected override TaskState ProcessStart()
        {
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return TaskState.STATE_ERROR;
            }
            return TaskState.STATE_RESPONSE;
        }

        /// <summary>
        /// Returns STATE_BLOCKED until HandleStanza has queued a reply; parsing has already
        /// happened by then, so this step only ends the task.
        /// </summary>
        protected override TaskState ProcessResponse()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }
            return TaskState.STATE_DONE;
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            Jid from = XmppConstants.JID_EMPTY;
            // A reply is accepted when its id matches id_, with the empty Jid passed as the
            // expected sender; returning false leaves non-matching stanzas to other handlers.
            if (!MatchResponseIqFromArbitrary(stanza, from, id_))
            {
                return false;
            }
            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }

        protected void ParseResponse(XmlElement stanza)
        {
            // Any type other than result, such as an error IQ, raises the error event with fixed
            // text and no details from the reply.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                FireGetDealerStoreItemsError("Dealer store retrieve error!!");
            }
            else
            {
                GameDealerStoreStruct dealerStore = new GameDealerStoreStruct();
                dealerStore.m_hash = dealerHash_;
                XmlElement query = stanza.FirstNamed(QN_DEALER_ITEMS_QUERY);
                XmlElement itemsCount = query.FirstNamed(QN_DEALER_ITEMS_ITEMSCOUNT);
                if (itemsCount != null)
                {
                    // The rowcount text is stored in m_iconsPerRow; Convert.ToInt32 throws on text
                    // that is not an integer or does not fit 32 bits, as do the index and tips
                    // conversions below (tips to 64 bits).
                    dealerStore.m_iconsPerRow = Convert.ToInt32(itemsCount.BodyText());
                }
                XmlElement imageUrl = query.FirstNamed(QN_DEALER_ITEMS_IMAGEURL);
                if (imageUrl != null)
                {
                    dealerStore.m_imageUrl = imageUrl.BodyText();
                }
                // Walks every dealeritem sibling in document order; each becomes one DealerStruct
                // appended in that order, and a missing name, cost, index or tips child leaves
                // that field at its default.
                XmlElement item = query.FirstNamed(QN_DEALER_ITEMS_ITEM);
                while (item != null)
                {
                    DealerStruct dealer = new DealerStruct();
                    XmlElement name = item.FirstNamed(QN_DEALER_ITEMS_ITEM_NAME);
                    if (name != null)
                    {
                        dealer.m_dealerName = name.BodyText();
                    }
                    XmlElement cost = item.FirstNamed(QN_DEALER_ITEMS_ITEM_COST);
                    if (cost != null)
                    {
                        dealer.m_buyVal = cost.BodyText();
                    }
                    XmlElement index = item.FirstNamed(QN_DEALER_ITEMS_ITEM_INDEX);
                    if (index != null)
                    {
                        dealer.m_index = Convert.ToInt32(index.BodyText());
                    }
                    XmlElement tips = item.FirstNamed(QN_DEALER_ITEMS_ITEM_TIPS);
                    if (tips != null)
                    {
                        dealer.m_totalTips = Convert.ToInt64(tips.BodyText());
                    }
                    dealerStore.dealersList.Add(dealer);
                    item = item.NextNamed(QN_DEALER_ITEMS_ITEM);
                }
                // Fires once per result reply, even when no dealeritem elements were present.
                FireGetDealerStoreItemsSuccess(dealerStore);
            }
        }

        /// <summary>
        /// Copying the delegate to a local first means an unsubscribe between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected virtual void FireGetDealerStoreItemsError(string error)
        {
            EventHandler<GenericEventArgs1<string>> handler = OnDealerStoreItemsRetrieveError;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<string>(error));
            }
        }

        protected virtual void FireGetDealerStoreItemsSuccess(GameDealerStoreStruct dealersStore)
        {
            EventHandler<GenericEventArgs1<GameDealerStoreStruct>> handler = OnDealerStoreItemsRetrieveSuccess;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<GameDealerStoreStruct>(dealersStore));
            }
        }
    }
}
