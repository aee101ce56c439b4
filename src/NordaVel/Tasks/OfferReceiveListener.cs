/*
 * Listens for offer notification iq stanzas in the offerreceive namespace, turns each one into an
 * OfferReceivedData and raises offerReceived. HandleStanza claims any iq with that query child,
 * queues it and parses it immediately, so the event fires before any acknowledgment goes out.
 * ProcessStart then drains the queue one stanza per run and answers stanzas of type set with an iq
 * result. It returns to the start state to keep listening, and blocks when the queue is empty.
 */
using System;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Structs;
using NordaVel.Utils;

namespace NordaVel.Tasks
{
    public class OfferReceiveListener : libjingleCSharp.Source.XMPP.XmppTask
    {
        #region Constructors
        public OfferReceiveListener(Task parent)
            : base(parent, HandlerLevel.HL_TYPE)
        {
        }
        #endregion

        #region Event Definition
        /// <summary>
        /// Raised once per accepted stanza, and only when parsing finishes without an exception.
        /// </summary>
        public event EventHandler<GenericEventArgs1<NordaVel.Structs.OfferReceivedData>> offerReceived;
        #endregion

        #region Protected Static members
        
        protected static readonly string NS_MELVIZO_OFFER_RECEIVE = "cryl:iq:offerreceive";
        protected static readonly QName QN_MELVIZO_OFFER_RECEIVE_QUERY = new QName(true, NS_MELVIZO_OFFER_RECEIVE, "query");
        protected static readonly QName QN_MELVIZO_OFFER_RECEIVE_PRODUCTID = new QName(true, NS_MELVIZO_OFFER_RECEIVE, "productid");
        protected static readonly QName QN_MELVIZO_OFFER_RECEIVE_CHEST = new QName(true, NS_MELVIZO_OFFER_RECEIVE, "chest");
        protected static readonly QName QN_MELVIZO_OFFER_RECEIVE_CHEST_ID = new QName(true, NS_MELVIZO_OFFER_RECEIVE, "chestid");
        /// <summary>
        /// The money element is read at the query level and stored as the coins gained with a
        /// chest.
        /// </summary>
        protected static readonly QName QN_MELVIZO_OFFER_RECEIVE_TROPHY = new QName(true, NS_MELVIZO_OFFER_RECEIVE, "money");
        protected static readonly QName QN_MELVIZO_OFFER_RECEIVE_CHARACTER = new QName(true, NS_MELVIZO_OFFER_RECEIVE, "character");
        protected static readonly QName QN_MELVIZO_OFFER_RECEIVE_CARD_ID = new QName(true, NS_MELVIZO_OFFER_RECEIVE, "cardid");
        protected static readonly QName QN_MELVIZO_OFFER_RECEIVE_CARD_COUNT = new QName(true, NS_MELVIZO_OFFER_RECEIVE, "count");
        protected static readonly QName QN_MELVIZO_OFFER_RECEIVE_GEMS = new QName(true, NS_MELVIZO_OFFER_RECEIVE, "gems");
        /// <summary>
        /// Only the presence of this element is checked; its content is ignored.
        /// </summary>
        protected static readonly QName QN_MELVIZO_OFFER_RECEIVE_CONSUMED = new QName(true, NS_MELVIZO_OFFER_RECEIVE, "consumed");

        #endregion

        #region XmppTask Overrides
        /// <summary>
        /// Each run consumes one queued stanza. STATE_START loops back for the next one, and
        /// STATE_BLOCKED waits when none remain. Stanzas of other types are consumed without a
        /// reply.
        /// </summary>
        protected override TaskState ProcessStart()
        {
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }
            if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET))
            {
                // confirm message received to sender
                SendResponseToServer(stanza);
            }
            return TaskState.STATE_START;
        }
        public void SendResponseToServer(XmlElement stanza)
        {
            // MakeIqResult builds the reply addressed back to the incoming stanza.
            XmlElement iqMsg = MakeIqResult(stanza);
            SendStanza(iqMsg);
        }
        public override bool HandleStanza(XmlElement stanza)
        {
            if (stanza != null)
            {
                XmlElement query = stanza.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_QUERY);
                // Requires both an iq element and an offerreceive query child; anything else
                // returns false and is not queued.
                if (stanza.Name().Equals(XmppConstants.QN_IQ) && query != null)
                {
                    QueueStanza(stanza);
                    parseResponse(stanza);
                    return true;
                }
                return false;
            }
            return false;
        }
        private string getValueFromPacket(QName tagName, XmlElement parent)
        {
            XmlElement element = parent.FirstNamed(tagName);
            if (element != null)
            {
                return element.BodyText();
            }
            return string.Empty;
        }
        /// <summary>
        /// Any exception while reading the offer is logged and swallowed, and no event is raised
        /// for that stanza.
        /// </summary>
        protected void parseResponse(XmlElement stanza)
        {
            try
            {
                NordaVel.Structs.OfferReceivedData offerData = new NordaVel.Structs.OfferReceivedData();

                XmlElement queryParent = stanza.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_QUERY);
                // HandleStanza has already checked for query, so this only guards direct calls.
                if (queryParent == null) return;

                XmlElement gems = queryParent.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_GEMS);
                if (gems != null)
                {
                    offerData.gems = gems.BodyText();
                }
                XmlElement isConsumed = queryParent.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_CONSUMED);
                if (isConsumed != null)
                {
                    // Presence alone sets isConsumed; without the element the struct keeps its
                    // default.
                    offerData.isConsumed = true;
                }

                XmlElement productId = queryParent.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_PRODUCTID);
                if (productId != null)
                {
                    offerData.productId = productId.BodyText();
                }

                XmlElement Chest = queryParent.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_CHEST);
                // chestData is created only when a chest element exists.
                if (Chest != null)
                {
                    offerData.chestData = new OpenChestTaskData();

                    XmlElement chestid = Chest.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_CHEST_ID);
                    if (chestid != null)
                    {
                        string chestId = chestid.BodyText();
                        // Empty chest ids are skipped, so GetChestType only ever receives
                        // non-empty text.
                        if (!string.IsNullOrEmpty(chestId))
                        {
                            offerData.chestData.chestBoxType = Util.GetChestType(chestId);
                            UnityEngine.Debug.LogError("chesttype " + chestId);
                        }
                    }

                    XmlElement gemsGained = Chest.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_GEMS);
                    if (gemsGained != null)
                    {
                        offerData.chestData.gemsGained = gemsGained.BodyText();
                    }

                    // parse character
                    XmlElement character = Chest.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_CHARACTER);
                    // Characters inside the chest go into the same charList as the query-level
                    // characters below, not into chestData.
                    while (character != null)
                    {
                        CardCharacter cardCharacter = new CardCharacter();
                        XmlElement cardId = character.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_CARD_ID);
                        if (cardId != null)
                        {
                            cardCharacter.cardId = cardId.BodyText();
                        }

                        XmlElement count = character.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_CARD_COUNT);
                        if (count != null)
                        {
                            cardCharacter.cardCount = count.BodyText();
                        }

                        offerData.charList.Add(cardCharacter);
                        character = character.NextNamed(QN_MELVIZO_OFFER_RECEIVE_CHARACTER);
                    }

                    // Coins come from the query-level money element, not from inside chest. They
                    // are only read when a chest exists, because chestData must have been created
                    // first.
                    XmlElement gainedTrophy = queryParent.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_TROPHY);
                    if (gainedTrophy != null)
                    {
                        offerData.chestData.coingained = gainedTrophy.BodyText();
                    }
                }

                // Query-level characters are appended after any chest characters. A reply with two
                // characters in the chest and one outside yields three entries in that order.
                XmlElement characterList = queryParent.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_CHARACTER);
                while (characterList != null)
                {
                    CardCharacter cardCharacter = new CardCharacter();
                    XmlElement cardId = characterList.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_CARD_ID);
                    if (cardId != null)
                    {
                        cardCharacter.cardId = cardId.BodyText();
                    }

                    XmlElement count = characterList.FirstNamed(QN_MELVIZO_OFFER_RECEIVE_CARD_COUNT);
                    if (count != null)
                    {
                        cardCharacter.cardCount = count.BodyText();
                    }

                    offerData.charList.Add(cardCharacter);
                    characterList = characterList.NextNamed(QN_MELVIZO_OFFER_RECEIVE_CHARACTER);
                }
                FireDealerMessageReceived(offerData);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Offer Exceptoin " + e.ToString());
            }
        }



        #endregion

        #region events definition
        protected virtual void FireDealerMessageReceived(NordaVel.Structs.OfferReceivedData offerData)
        {
            // The local copy guards against the subscriber list changing between the check and the
            // call.
            EventHandler<GenericEventArgs1<NordaVel.Structs.OfferReceivedData>> oldEvent = offerReceived;
            if (oldEvent != null)
            {
                oldEvent(this, new GenericEventArgs1<NordaVel.Structs.OfferReceivedData>(offerData));
            }
        }
        #endregion
    }
}
