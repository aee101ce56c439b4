/*
 * Sends one spawn request to the server and reports its outcome. sendPlayerSpawn must be called
 * while the task is still in its init state: it builds an iq set from a PlayerSpawnInfo and stores
 * it, and ProcessStart later sends that stored stanza. HandleStanza accepts only the reply matched
 * to this request's id, queues it and parses it at once, raising OnPlayerSpawnSuccess or
 * OnPlayerSpawnError. ProcessResponse then dequeues the reply and ends the task. The card
 * selection sent in the request is kept and copied into the success info, since the reply is not
 * read for it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using UnityEngine;

namespace NordaVel.Tasks
{
    public class playerSpawnTask : XmppTask
    {
        /// <summary>
        /// All request and reply elements use this namespace, which is not the one the broadcast
        /// listener reads.
        /// </summary>
        protected static readonly string NS_MELVIZO_PLAYER_SPAWN = "cryl:iq:spawn:character";

        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_QUERY = new QName(true,
                NS_MELVIZO_PLAYER_SPAWN, "query");

        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_ERROR = new QName(true,
                    NS_MELVIZO_PLAYER_SPAWN, "error");

        protected static readonly QName QN_MELVIZO_PLAYER_ELEMENT_ID = new QName(true,
            NS_MELVIZO_PLAYER_SPAWN, "elementid");

        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_ID = new QName(true,
            NS_MELVIZO_PLAYER_SPAWN, "cardid");
        
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_BUILDING_ID = new QName(true,
                NS_MELVIZO_PLAYER_SPAWN, "building");

        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_SAVED_CHARACTER = new QName(true,
                NS_MELVIZO_PLAYER_SPAWN, "saved_character");

        /// <summary>
        /// The request sends spawnTime in this element, and the reply's value is read back into
        /// spawnTime.
        /// </summary>
        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_TIME = new QName(true,
                NS_MELVIZO_PLAYER_SPAWN, "time");

        protected static readonly QName QN_MELVIZO_SPELL = new QName(true,NS_MELVIZO_PLAYER_SPAWN,"spell");

        protected static readonly QName QN_MELVIZO_SPELL_TYPE = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "type");

        protected static readonly QName QN_MELVIZO_PLAYER_CARD_SELECTED = new QName(true,
               NS_MELVIZO_PLAYER_SPAWN, "card_selected");
        public playerSpawnTask(Task parent)
            : base(parent, HandlerLevel.HL_SINGLE)
        {
            // The timeout comes from the application-wide packet timeout setting; OnTimeout below
            // simply defers to the base class.
            set_timeout_seconds(MainApplication.mApp.timeOutDurationForPackets);
        }

        /**
         * external event for a successful spawn
         */
        public event EventHandler<GenericEventArgs1<PlayerSpawnInfo>> OnPlayerSpawnSuccess;

        /**
         * external event for a failed spawn with the given error info
         */
        public event EventHandler<GenericEventArgs1<PlayerSpawnErrorInfo>> OnPlayerSpawnError;

        /// <summary>
        /// Returns BADSTATE without building anything when the task has left its init state or
        /// either argument is null. OK means stanza_ is ready for ProcessStart to send.
        /// </summary>
        public XmppReturnStatus sendPlayerSpawn(Jid server, PlayerSpawnInfo playerInfo_)
        {
            try
            {

                if (GetState() != TaskState.STATE_INIT || server == null || playerInfo_ == null)
                {
                    return XmppReturnStatus.XMPP_RETURN_BADSTATE;
                }

                //unless, system breaks server task wont start the second time for the same task.
                //hence building a new object which is hacky.
                id_ = NextId();
                // Each call draws a new id from the shared counter, and HandleStanza later accepts
                // only a reply bearing that id.
                XmlElement stanza = MakeIq(XmppConstants.STR_SET, server, id_);
                XmlElement info = new XmlElement(QN_MELVIZO_PLAYER_SPAWN_QUERY, true);
             
                // create card id element
                XmlElement elementId = new XmlElement(QN_MELVIZO_PLAYER_SPAWN_ID);
                elementId.SetBodyText(playerInfo_.cardId.ToString());
                info.AddElement(elementId);

                // adding spell
                if (playerInfo_.elementType == ElementType.SPELL)
                {
                    // A spell is sent as a nested spell element holding its type and element id,
                    // for example <spell><type>…</type><elementid>12</elementid></spell>.
                    XmlElement spell = new XmlElement(QN_MELVIZO_SPELL);
                    XmlElement spellType = new XmlElement(QN_MELVIZO_SPELL_TYPE);
                    XmlElement spellElemenType = new XmlElement(QN_MELVIZO_PLAYER_ELEMENT_ID);

                    spellType.SetBodyText(playerInfo_.spellType.ToString());
                    spell.AddElement(spellType);

                    spellElemenType.SetBodyText(playerInfo_.elementId.ToString());
                    spell.AddElement(spellElemenType);
                    info.AddElement(spell);
                }

                if (playerInfo_.isSavedCharacterSpawned)
                {
                    // A saved character is marked by an empty saved_character element, and its
                    // elementid is added beside it directly under the query. If the card is also a
                    // spell, elementid then appears both inside spell and under the query.
                    XmlElement savedElement = new XmlElement(QN_MELVIZO_PLAYER_SPAWN_SAVED_CHARACTER);
                    info.AddElement(savedElement);
                    XmlElement elementIdType = new XmlElement(QN_MELVIZO_PLAYER_ELEMENT_ID);

                    elementIdType.SetBodyText(playerInfo_.elementId.ToString());
                    info.AddElement(elementIdType);
                }

                // add card selection
                this.cardSelected_ = playerInfo_.cardSelected;
                // cardSelected_ holds a reference to the caller's list rather than a copy, so
                // later edits to that list show up in the success info. Each entry becomes its own
                // card_selected element: {3, 7} yields two elements with bodies 3 and 7, and an
                // empty list yields none. A null list throws here and ends in the catch with
                // BADSTATE.
                foreach (int eleType in playerInfo_.cardSelected)
                {
                    XmlElement cardSelType = new XmlElement(QN_MELVIZO_PLAYER_CARD_SELECTED);
                    cardSelType.SetBodyText(eleType.ToString());
                    info.AddElement(cardSelType);
                }
                XmlElement buildingId = new XmlElement(QN_MELVIZO_PLAYER_SPAWN_BUILDING_ID);
                buildingId.SetBodyText(playerInfo_.buildingId.ToString());
                info.AddElement(buildingId);

                XmlElement spawnTime = new XmlElement(QN_MELVIZO_PLAYER_SPAWN_TIME);

                spawnTime.SetBodyText(playerInfo_.spawnTime.ToString());
                info.AddElement(spawnTime);

                stanza.AddElement(info);
                this.stanza_ = stanza;
            }
            catch (Exception ex)
            {
                // If building the stanza throws, an error status is returned and stanza_ keeps
                // whatever it held before.
                Debug.LogError(" exception caught in player spawn task sendPlayerSpawn " + ex);
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }

            return XmppReturnStatus.XMPP_RETURN_OK;
        }

        /// <summary>
        /// Clearing both events drops all subscribers, so the Fire methods find no handler after
        /// teardown.
        /// </summary>
        public override void Destructor()
        {
            base.Destructor();
            OnPlayerSpawnSuccess = null;
            OnPlayerSpawnError = null;

        }

        protected override TaskState OnTimeout()
        {
            return base.OnTimeout();
        }

        protected string NextId()
        {
            // The counter is static and shared by every instance, so ids run PlayerSpawnTask0,
            // PlayerSpawnTask1 and so on across all spawn tasks.
            return new System.Text.StringBuilder("PlayerSpawnTask").Append(next_id++).ToString();
        }



        /********** Task Methods. **************/
        protected override TaskState ProcessStart()
        {
            // Relies on sendPlayerSpawn having stored stanza_. A failed send moves the task to the
            // error state; otherwise it goes on to wait for the reply.
            if (this.SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return TaskState.STATE_ERROR;
            }

            return TaskState.STATE_RESPONSE;
        }

        protected override TaskState ProcessResponse()
        {
            // The reply was already parsed and its event raised in HandleStanza, so this step only
            // dequeues it to finish the task, reporting blocked until it is queued.
            XmlElement stanza = NextStanza();

            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }

            return TaskState.STATE_DONE;
        }

        /********** End Task Methods. **************/

        public override bool HandleStanza(XmlElement stanza)
        {
            Jid jid = XmppConstants.JID_EMPTY;

            // Only the iq response carrying this request's id_ passes, with JID_EMPTY given as the
            // expected sender; anything else returns false untouched.
            if (!MatchResponseIqFromArbitrary(stanza, jid, id_))
            {
                return false;
            }
            //queue the thing up
            QueueStanza(stanza);
            // Parsing here rather than in ProcessResponse means the events fire as soon as the
            // reply arrives.
            ParseResponse(stanza);
            return true;
        }



        /// <summary>
        /// Shared by all instances and incremented by NextId.
        /// </summary>
        protected static int next_id = 0;

        /// <summary>
        /// Id of the current request, set by sendPlayerSpawn and matched in HandleStanza.
        /// </summary>
        private string id_;

        private XmlElement stanza_;

        /// <summary>
        /// Set by sendPlayerSpawn and handed to the success info.
        /// </summary>
        private List<int> cardSelected_;

        protected void ParseResponse(XmlElement stanza)
        {
            Jid jid = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            string bareJID = jid.BareJid.Str();

            // Any reply type other than STR_RESULT is handled as a failure.
            if (!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                string errorStr;

                // The error text comes from an error element in the spawn namespace; without one,
                // a fixed message is used.
                XmlElement errorElm = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_ERROR);
                if (errorElm != null)
                {
                    errorStr = errorElm.BodyText();
                }
                else
                {
                    errorStr = "Error occured while spawing player";
                }

                XmlElement spawnQuery = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_QUERY);
                string cardId = string.Empty;
                // Failures while reading the card id are swallowed so that the error event still
                // fires, with an empty card id when the query or cardid is absent.
                try
                {
                    if (spawnQuery != null)
                    {
                        cardId = getValueFromPacket(QN_MELVIZO_PLAYER_SPAWN_ID, spawnQuery);
                    }
                }
                catch (Exception)
                {

                }
                FirePlayerSpawnError(errorStr, cardId);
            }
            else
            {
                PlayerSpawnInfo playerInfo = new PlayerSpawnInfo();
                // get the first child ( card query)
                XmlElement playerSpawnQuery = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_QUERY);
                // A result without a query raises neither event.
                if (playerSpawnQuery != null)
                {
                    string playerCardId = getValueFromPacket(QN_MELVIZO_PLAYER_SPAWN_ID, playerSpawnQuery);
                    playerInfo.cardId = playerCardId;
                    string buildingString = getValueFromPacket(QN_MELVIZO_PLAYER_SPAWN_BUILDING_ID, playerSpawnQuery);
                    // TryParse leaves 0 for a missing or non-numeric building or time; for example
                    // <time>250</time> gives spawnTime 250.
                    int.TryParse(buildingString, out playerInfo.buildingId);

                    string spawnTimeString = getValueFromPacket(QN_MELVIZO_PLAYER_SPAWN_TIME, playerSpawnQuery);
                    int.TryParse(spawnTimeString, out playerInfo.spawnTime);

                    playerInfo.cardSelected = cardSelected_;
                    FirePlayerSpawnSuccess(playerInfo);
                }
            } // end of else part
        }

        /// <summary>
        /// Returns the body text of the first matching child, or an empty string when it is absent.
        /// </summary>
        private string getValueFromPacket(QName tagName, XmlElement parent)
        {
            XmlElement data = parent.FirstNamed(tagName);
            if (data != null)
            {
                return data.BodyText();
            }
            return string.Empty;
        }

        protected virtual void FirePlayerSpawnSuccess(PlayerSpawnInfo playerInfo_)
        {

            // The local copy guards against the event being emptied between the null check and the
            // call.
            EventHandler<GenericEventArgs1<PlayerSpawnInfo>> eh = OnPlayerSpawnSuccess;
            if (eh != null)
            {
                eh(this, new GenericEventArgs1<PlayerSpawnInfo>(playerInfo_));
            }
        }

        protected virtual void FirePlayerSpawnError(string errorStr_, string cardId_)
        {
            // The error info pairs the message with the card id, which may be empty.
            PlayerSpawnErrorInfo errorInfo = new PlayerSpawnErrorInfo();
            errorInfo.characterId_ = cardId_;
            errorInfo.errorStr = errorStr_;

            EventHandler<GenericEventArgs1<PlayerSpawnErrorInfo>> eh = OnPlayerSpawnError;
            if (eh != null)
            {
                eh(this, new GenericEventArgs1<PlayerSpawnErrorInfo>(errorInfo));
            }
        }
    }
}
