/*
 * Listens for spawn notices pushed by the server. HandleStanza accepts an iq whose query child
 * lies in this class's spawn namespace, queues it, reads the query's child elements into a
 * PlayerSpawnInfo and raises OnPlayerSpawnReceived at once. ProcessStart then takes queued stanzas
 * one at a time and, for those of type set, sends back an iq result carrying the same id. Because
 * parsing and the event both happen inside HandleStanza, subscribers run before the
 * acknowledgement is sent. Every QName below shares one namespace, so elements with the same local
 * name in another namespace are not read.
 */
using System;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.talk_base;
using UnityEngine;

namespace NordaVel.Tasks
{
    public class PlayerSpawnListnerTask : XmppTask
    {
        protected static readonly string NS_MELVIZO_PLAYER_SPAWN = "cryl:iq:broadcast:spawn:character";

        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_QUERY = new QName(true,
                NS_MELVIZO_PLAYER_SPAWN, "query");

        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_ERROR = new QName(true,
                    NS_MELVIZO_PLAYER_SPAWN, "error");

        protected static readonly QName QN_MELVIZO_PLAYER_ID = new QName(true,
            NS_MELVIZO_PLAYER_SPAWN, "playerid");

        protected static readonly QName QN_MELVIZO_CARD_GameID = new QName(true,
            NS_MELVIZO_PLAYER_SPAWN, "cardid");

        protected static readonly QName QN_MELVIZO_CARD_INDEX = new QName(true,
           NS_MELVIZO_PLAYER_SPAWN, "cardindex");

        protected static readonly QName QN_MELVIZO_COMBINATION_NAME = new QName(true,
           NS_MELVIZO_PLAYER_SPAWN, "combname");

        protected static readonly QName QN_MELVIZO_CARD_Id = new QName(true,
            NS_MELVIZO_PLAYER_SPAWN, "elementid");

        protected static readonly QName QN_MELVIZO_CARD_TYPE = new QName(true,
          NS_MELVIZO_PLAYER_SPAWN, "card_type");

        protected static readonly QName QN_MELVIZO_CARD_HEALTH = new QName(true,
          NS_MELVIZO_PLAYER_SPAWN, "health");

        protected static readonly QName QN_MELVIZO_CARD_SPELL_FACTOR = new QName(true,
            NS_MELVIZO_PLAYER_SPAWN, "power");

        protected static readonly QName QN_MELVIZO_CARD_SPELL_DURATION = new QName(true,
            NS_MELVIZO_PLAYER_SPAWN, "duration");

        protected static readonly QName QN_MELVIZO_CARD_ADDED_SERVER = new QName(true,
            NS_MELVIZO_PLAYER_SPAWN, "added_char");

        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_BUILDING_ID = new QName(true,
                NS_MELVIZO_PLAYER_SPAWN, "building");

        protected static readonly QName QN_MELVIZO_PLAYER_SPAWN_TIME = new QName(true,
                NS_MELVIZO_PLAYER_SPAWN, "dt");

        protected static readonly QName QN_MELVIZO_PLAYER_SERVER_SIMULATED_TIME = new QName(true,
                NS_MELVIZO_PLAYER_SPAWN, "serverdt");


        /// <summary>
        /// The task is created under a parent and registered at HL_TYPE level, and nothing else is
        /// set up here. Handlers should therefore be attached to OnPlayerSpawnReceived before
        /// notices arrive.
        /// </summary>
        public PlayerSpawnListnerTask(Task parent)
            : base(parent, HandlerLevel.HL_TYPE)
        {
        }

        /// <summary>
        /// Raised once for each accepted spawn stanza, carrying the parsed info, from within
        /// HandleStanza; with no subscribers the info is dropped.
        /// </summary>
        public event EventHandler<GenericEventArgs1<PlayerSpawnInfo>> OnPlayerSpawnReceived;

        // send back acknowledgement if server requests.
        public void SendResponseToServer(XmlElement stanza)
        {
            // The reply is built from the incoming stanza, and its id is then set to the request's
            // id, because an iq result must carry the id of the set it answers.
            XmlElement msg = (XmlElement)MakeIqResult(stanza);
            msg.SetAttr(XmppConstants.QN_ID, stanza.Attr(XmppConstants.QN_ID));

            this.SendStanza(msg);
        }

        public override bool HandleStanza(XmlElement stanza)
        {
            try
            {
                // A null stanza skips to the final return false, so it is reported as not handled.
                if (stanza != null)
                {
                    XmlElement query = stanza.FirstNamed(QN_MELVIZO_PLAYER_SPAWN_QUERY);

                    // Both checks must pass, the stanza being an iq and holding the spawn query;
                    // anything else returns false before queuing, so only spawn iqs ever reach
                    // ProcessStart.
                    if (!stanza.Name().Equals(XmppConstants.QN_IQ) || query == null)
                    {
                        return false;
                    }
                    // Queued before parsing so that ProcessStart can still acknowledge the stanza
                    // after the event has fired.
                    QueueStanza(stanza);


                    Jid jid = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                    string from = jid.BareJid.Str();
                    if (query != null)
                    {
                        // fire for the callback.
                        PlayerSpawnInfo playerInfo = new PlayerSpawnInfo();

                        // Text values are taken as found, and absent elements come back as empty
                        // strings through getValueFromPacket.
                        string cardId = getValueFromPacket(QN_MELVIZO_CARD_GameID, query);
                        playerInfo.cardId = cardId;

                        playerInfo.playerId = getValueFromPacket(QN_MELVIZO_PLAYER_ID, query);

                       

                        string elementId = getValueFromPacket(QN_MELVIZO_CARD_Id, query);
                        // The guard means an absent elementid leaves the field at whatever
                        // PlayerSpawnInfo starts it with, instead of TryParse writing 0.
                        if (!string.IsNullOrEmpty(elementId))
                        {
                            int.TryParse(elementId, out playerInfo.elementId);
                        }

                        string cardIndexList = getValueFromPacket(QN_MELVIZO_CARD_INDEX, query);
                        if(!string.IsNullOrEmpty(cardIndexList))
                        {
                            // The raw cardindex text is handed over unchanged; an absent or empty
                            // value skips the call.
                            playerInfo.SetCardIndexList(cardIndexList);
                        }

                        playerInfo.combinaitonName = getValueFromPacket(QN_MELVIZO_COMBINATION_NAME, query);


                        // retrieve the building and dt from query.
                        string buildingId = getValueFromPacket(QN_MELVIZO_PLAYER_SPAWN_BUILDING_ID, query);
                        // int.TryParse writes 0 when parsing fails, so a missing or non-numeric
                        // building gives buildingId 0: <building>4</building> gives 4 and
                        // <building/> gives 0. The dt, serverdt, power, duration and health fields
                        // below follow the same rule.
                        int.TryParse(buildingId, out playerInfo.buildingId);

                        string cardType = getValueFromPacket(QN_MELVIZO_CARD_TYPE, query);

                        string dtValue = getValueFromPacket(QN_MELVIZO_PLAYER_SPAWN_TIME, query);
                        int.TryParse(dtValue, out playerInfo.dtCount);

                        string serverDtValue = getValueFromPacket(QN_MELVIZO_PLAYER_SERVER_SIMULATED_TIME, query);
                        int.TryParse(serverDtValue, out playerInfo.serverSimulatedDTCount);

                        string spellFactorValue = getValueFromPacket(QN_MELVIZO_CARD_SPELL_FACTOR, query);
                        int.TryParse(spellFactorValue, out playerInfo.spellFactor);

                        string spellDurationValue = getValueFromPacket(QN_MELVIZO_CARD_SPELL_DURATION, query);
                        int.TryParse(spellDurationValue, out playerInfo.spellDuration);

                        // Only the element's presence matters: an empty <added_char/> sets
                        // isAddedFromServer and its text is ignored. When the element is absent,
                        // the flag keeps its PlayerSpawnInfo value.
                        XmlElement addedFromServer = query.FirstNamed(QN_MELVIZO_CARD_ADDED_SERVER);
                        if (addedFromServer != null)
                        {
                            playerInfo.isAddedFromServer = true;
                        }

                        string health = getValueFromPacket(QN_MELVIZO_CARD_HEALTH, query);
                        int.TryParse(health, out playerInfo.health);

                        FireDealerMessageReceived(playerInfo);

                    }

                    // Reached only for accepted spawn iqs, telling the caller that the stanza was
                    // consumed.
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading the stanza is logged, and the method falls through
                // to return false.
                Debug.LogError(" exceptio cuaght in spawn listner " + ex);
            }
            return false;

        }

        /// <summary>
        /// Returns the body text of the first child matching tagName, or an empty string when there
        /// is none, so callers cannot tell a missing element from an empty one.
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

        protected override TaskState ProcessStart()
        {
            // Takes the next queued spawn stanza; with none queued, the task reports blocked.
            XmlElement stanza = NextStanza();
            if (stanza == null)
            {
                return TaskState.STATE_BLOCKED;
            }

            // if the stanza is of type, request
            if (stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_SET))
            {
                // Only set stanzas are acknowledged; other types are dequeued without a reply.
                SendResponseToServer(stanza);
            }

            // Returning STATE_START rather than a done state keeps the task in its start step,
            // ready for the next notice.
            return TaskState.STATE_START;
        }


        protected virtual void FireDealerMessageReceived(PlayerSpawnInfo gds)
        {

            // The delegate is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            EventHandler<GenericEventArgs1<PlayerSpawnInfo>> eh = OnPlayerSpawnReceived;
            if (eh != null)
            {
                eh(this, new GenericEventArgs1<PlayerSpawnInfo>(gds));
            }
        }
    }
}
