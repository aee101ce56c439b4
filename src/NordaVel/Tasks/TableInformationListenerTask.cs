/*
 * Handles the server's table-information IQ stanzas for an XMPP task. HandleStanza accepts only an
 * IQ with a query child and queues it. It then parses the query into a new NordaVelTableInfoStruct
 * in a fixed order: table-wide settings, then each seat with its character, spell and saved lists,
 * then the active spells and spawned characters, the counters and timeouts, and last the winner
 * state. It raises OnTableInformationReceived synchronously with that struct. ProcessStart is
 * driven by the task runner and takes queued stanzas one at a time, answering each with an empty
 * IQ result. If parsing throws, the error is logged and the event is not raised, but the stanza
 * was already queued, so the reply is still sent.
 */
namespace NordaVel.Tasks
{
    using UnityEngine;
    using System.Linq;
    using libjingleCSharp.Source.talk_base;
    using libjingleCSharp.Source.XMPP;
    using libjingleCSharp.Source.XMLLite;
    using libjingleCSharp;
    using libjingleCSharp.Interfaces.XMLLite;
    using System;
    using NordaVel;
    using libjingleCSharp.Source.talk_base.TalkEventArgs;
    using NordaVel.Structs;

    /// <summary>
    /// Listens for the server's table-information IQ, replies with an empty IQ result and turns the
    /// query payload into a NordaVelTableInfoStruct for OnTableInformationReceived listeners. All
    /// child names sit in NS_MELVIZO_TABLEINFO except the "comb" attribute.
    /// </summary>
    public class TableInformationListenerTask: XmppTask {
        /// <summary>
        /// FirstNamed matches on both namespace and local name, so a child with the right local
        /// name in any other namespace is not found by these QNames.
        /// </summary>
        protected static readonly string NS_MELVIZO_TABLEINFO = "cryl:iq:tableinfo";
        /// <summary>
        /// Acts as the filter in HandleStanza: an IQ without a direct child of this name is not
        /// claimed by this task.
        /// </summary>
        protected static readonly QName QN_MELVIZO_TABLEINFO_QUERY = new QName(true, NS_MELVIZO_TABLEINFO, "query");
        /// <summary>
        /// Has the same qualified name as QN_MELVIZO_SPELL_TYPE and QN_MELVIZO_HAND_TYPE. Directly
        /// under the query, its body is stored as the raw table type string.
        /// </summary>
        protected static readonly QName QN_MELVIZO_TABLEINFO_TABLE_TYPE = new QName(true, NS_MELVIZO_TABLEINFO, "type");
        protected static readonly QName QN_MELVIZO_TABLEINFO_MAXPLAYERS = new QName(true, NS_MELVIZO_TABLEINFO, "maxplayers");
        protected static readonly QName QN_MELVIZO_TABLEINFO_POT_LIMIT = new QName(true, NS_MELVIZO_TABLEINFO, "pot_limit");
        protected static readonly QName QN_MELVIZO_TABLEINFO_TABLE_LEVEL = new QName(true, NS_MELVIZO_TABLEINFO, "tablelevel");
        /// <summary>
        /// On a seat, this name is read first as an attribute and then as a child element. A child
        /// element, when present, is parsed second and overwrites the attribute value.
        /// </summary>
        protected static readonly QName QN_MELVIZO_TABLEINFO_INDEX = new QName(true, NS_MELVIZO_TABLEINFO, "index");
        /// <summary>
        /// Under a seat, its body text is kept verbatim in m_playerJid. The same qualified name is
        /// searched under winstate through QN_MELVIZO_WINNER_PLAYER.
        /// </summary>
        protected static readonly QName QN_MELVIZO_TABLEINFO_PLAYER = new QName(true, NS_MELVIZO_TABLEINFO, "player");
        /// <summary>
        /// Under a seat, this is the player's display name. Under a character or spell, the same
        /// name is found through QN_MELVIZO_CARD_TYPE.
        /// </summary>
        protected static readonly QName QN_MELVIZO_TABLEINFO_PLAYER_NAME = new QName(true, NS_MELVIZO_TABLEINFO, "name");
        protected static readonly QName QN_MELVIZO_TABLEINFO_PLAYER_IMAGE_URL = new QName(true, NS_MELVIZO_TABLEINFO, "url");
        protected static readonly QName QN_MELVIZO_TABLEINFO_PLAYER_VCARD = new QName(true, NS_MELVIZO_TABLEINFO, "vcard");
        protected static readonly QName QN_MELVIZO_TABLEINFO_LEVEL = new QName(true, NS_MELVIZO_TABLEINFO, "level");
        protected static readonly QName QN_MELVIZO_TABLEINFO_MONEY = new QName(true, NS_MELVIZO_TABLEINFO, "money");
        protected static readonly QName QN_MELVIZO_TABLEINFO_GEMS = new QName(true, NS_MELVIZO_TABLEINFO, "gems");
        /// <summary>
        /// Parsed as an int into allowedScoreDiffForGameOver only when the child exists and has a
        /// non-empty body.
        /// </summary>
        protected static readonly QName QN_MELVIZO_SCORE_DIFF_FOR_GAMEOVER = new QName(true, NS_MELVIZO_TABLEINFO, "score_diff_to_gameover");
        protected static readonly QName QN_MELVIZO_TABLEINFO_SEAT = new QName(true, NS_MELVIZO_TABLEINFO, "seat");
        protected static readonly QName QN_MELVIZO_TABLEINFO_STATE = new QName(true, NS_MELVIZO_TABLEINFO, "state");
        /// <summary>
        /// Stored as raw comma-separated text in m_spellPriceCSV. No splitting or parsing happens
        /// here.
        /// </summary>
        protected static readonly QName QN_MELVIZO_TABLEINFO_SPELL_PRICE = new QName(true, NS_MELVIZO_TABLEINFO, "spells_price");
        /// <summary>
        /// Stored as raw comma-separated text in m_saveCharCSV, the same way as the spell prices.
        /// </summary>
        protected static readonly QName QN_MELVIZO_TABLEINFO_SAVE_CHARACTER_PRICE = new QName(true, NS_MELVIZO_TABLEINFO, "slots_price");
        /// <summary>
        /// Parsed as an int into m_saveCharSlotAvaialble. An absent or empty body leaves the field
        /// at its default.
        /// </summary>
        protected static readonly QName QN_MELVIZO_TABLEINFO_SAVE_CHARACTER_SLOT_UNLOCKED = new QName(true, NS_MELVIZO_TABLEINFO, "slots_available");
        protected static readonly QName QN_MELVIZO_TABLEINFO_PLAYER_SCORE = new QName(true, NS_MELVIZO_TABLEINFO, "score");
        protected static readonly QName QN_MELVIZO_TABLEINFO_TABLE_STATE = new QName(true, NS_MELVIZO_TABLEINFO, "tablestate");
        /// <summary>
        /// The same element is read twice, once into m_tableTimeout and once into totalGameTime.
        /// </summary>
        protected static readonly QName QN_MELVIZO_TABLEINFO_CURRENT_TIMEOUT = new QName(true, NS_MELVIZO_TABLEINFO, "totaltimeout");
        protected static readonly QName QN_MELVIZO_TABLEINFO_CAMERA_ANGLE = new QName(true, NS_MELVIZO_TABLEINFO, "angle");
        /// <summary>
        /// Parsed into startDT, which is then reduced by one unless it is zero.
        /// </summary>
        protected static readonly QName QN_MELVIZO_TABLEINFO_TIME_TO_START=new QName(true, NS_MELVIZO_TABLEINFO, "current_dt");


        /// <summary>
        /// Read under each allcharacters entry as playerId. It has the same qualified name as
        /// QN_MELVIZO_WINNER_PLAYER_ID.
        /// </summary>
        protected static readonly QName QN_MELVIZO_PLAYER_ID = new QName(true, NS_MELVIZO_TABLEINFO, "playerid");
        /// <summary>
        /// Repeated directly under the query. Each occurrence becomes one CHARACTER entry in
        /// characterList.
        /// </summary>
        protected static readonly QName QN_MELVIZO_ALL_CHARACTERS = new QName(true, NS_MELVIZO_TABLEINFO, "allcharacters");
        protected static readonly QName QN_MELVIZO_CARD_ID = new QName(true, NS_MELVIZO_TABLEINFO, "cardid");
        /// <summary>
        /// Shares the local name "name" with QN_MELVIZO_TABLEINFO_PLAYER_NAME, so a "name" child
        /// matches either one depending on which parent it is searched under.
        /// </summary>
        protected static readonly QName QN_MELVIZO_CARD_TYPE = new QName(true, NS_MELVIZO_TABLEINFO, "name");
        /// <summary>
        /// Under allspells, a spell is kept only when this child has a non-empty body.
        /// </summary>
        protected static readonly QName QN_MELVIZO_CARD_TYPE_ON_TABLE = new QName(true, NS_MELVIZO_TABLEINFO, "cardtype");
        protected static readonly QName QN_MELVIZO_CHARACTER_SPAWN_BUILDING_ID = new QName(true, NS_MELVIZO_TABLEINFO, "buildingid");
        /// <summary>
        /// Spawn time of a single character or spell entry. Not to be confused with the top-level
        /// "dtime" below.
        /// </summary>
        protected static readonly QName QN_MELVIZO_CHARACTER_SPAWN_TIME = new QName(true, NS_MELVIZO_TABLEINFO, "dt");
        /// <summary>
        /// Read only directly under the query, into deltaTime.
        /// </summary>
        protected static readonly QName QN_MELVIZO_CHARACTER_DELTA_TIME = new QName(true, NS_MELVIZO_TABLEINFO, "dtime");

        /// <summary>
        /// Parsed as an int into distanceCovered, whereas "startlocation" is parsed as a float.
        /// </summary>
        protected static readonly QName QN_MELVIZO_CHARACTER_POSITION = new QName(true, NS_MELVIZO_TABLEINFO, "position");


        protected static readonly QName QN_MELVIZO_CHARACTER_HEALTH = new QName(true, NS_MELVIZO_TABLEINFO, "health");


        /// <summary>
        /// Has the same qualified name as QN_MELVIZO_TABLEINFO_STATE. Under an allcharacters entry,
        /// its raw text is stored in state.
        /// </summary>
        protected static readonly QName QN_MELVIZO_CHARACTER_STATE = new QName(true, NS_MELVIZO_TABLEINFO, "state");
        protected static readonly QName QN_MELVIZO_CHARACTER_OPPONENT = new QName(true, NS_MELVIZO_TABLEINFO, "opponent");
        /// <summary>
        /// Parsed as a float into distanceCoveredByStartOfCurrentState, using the current culture's
        /// number format.
        /// </summary>
        protected static readonly QName QN_MELVIZO_CHARACTER_STATE_START_POSITION = new QName(true, NS_MELVIZO_TABLEINFO, "startlocation");
        protected static readonly QName QN_MELVIZO_CHARACTER_STATE_START_TIME = new QName(true, NS_MELVIZO_TABLEINFO, "start_time");


        /// <summary>
        /// Read directly under the query into totalCharactersSpawned. An absent or unparseable
        /// value gives 0.
        /// </summary>
        protected static readonly QName QN_MELVIZO_CHARACTER_INSTANTIATED_COUNT = new QName(true, NS_MELVIZO_TABLEINFO, "spawncount");
        /// <summary>
        /// A container on a seat whose "character" children each become one CHARACTER playerInfo.
        /// </summary>
        protected static readonly QName QN_MELVIZO_CHARACTER_SELECTED = new QName(true, NS_MELVIZO_TABLEINFO, "character_selected");
        protected static readonly QName QN_MELVIZO_CHARACTER = new QName(true, NS_MELVIZO_TABLEINFO, "character");
        /// <summary>
        /// A container on a seat whose "spell" children each become one SPELL playerInfo, subject
        /// to the spell-type duplicate check.
        /// </summary>
        protected static readonly QName QN_MELVIZO_SPELL_SELECTED = new QName(true, NS_MELVIZO_TABLEINFO, "spell_selected");
        protected static readonly QName QN_MELVIZO_SPELL = new QName(true, NS_MELVIZO_TABLEINFO, "spell");
        protected static readonly QName QN_MELVIZO_SPELL_DURATION = new QName(true, NS_MELVIZO_TABLEINFO, "duration");
        /// <summary>
        /// A container on a seat. The element ids of its spell children are collected as ints in
        /// availableSpells.
        /// </summary>
        protected static readonly QName QN_MELVIZO_SPELL_RECEIVED = new QName(true, NS_MELVIZO_TABLEINFO, "spells_available");
        /// <summary>
        /// A container on a seat whose repeated "elementid" children list saved characters.
        /// </summary>
        protected static readonly QName QN_MELVIZO_SAVED_CHARACTER = new QName(true, NS_MELVIZO_TABLEINFO, "saved_character");
        /// <summary>
        /// Only its presence matters: it sets m_spellsAvialable, and its body is never read.
        /// </summary>
        protected static readonly QName QN_MELVIZO_SPELL_AVAILABLE = new QName(true, NS_MELVIZO_TABLEINFO, "spell_available");
        /// <summary>
        /// A query-level container of spells currently active on the table. They are added to
        /// characterList ahead of the allcharacters entries.
        /// </summary>
        protected static readonly QName QN_MELVIZO_SPELL_ACTIVE = new QName(true, NS_MELVIZO_TABLEINFO, "allspells");
        protected static readonly QName QN_MELVIZO_SPELL_RANGE_VALUE = new QName(true, NS_MELVIZO_TABLEINFO, "range");
        protected static readonly QName QN_MELVIZO_SPELL_FACTOR = new QName(true, NS_MELVIZO_TABLEINFO, "factor");
        protected static readonly QName QN_MELVIZO_SPELL_TYPE = new QName(true, NS_MELVIZO_TABLEINFO, "type");

        protected static readonly QName QN_MELVIZO_CHARACTER_ATTACK = new QName(true, NS_MELVIZO_TABLEINFO, "attack");
        protected static readonly QName QN_MELVIZO_CHARACTER_ATTACK_SPEED = new QName(true, NS_MELVIZO_TABLEINFO, "attack_speed");
        protected static readonly QName QN_MELVIZO_CHARACTER_LEVEL = new QName(true, NS_MELVIZO_TABLEINFO, "char_level");

        protected static readonly QName QN_MELVIZO_CHARACTER_SPEED = new QName(true, NS_MELVIZO_TABLEINFO, "speed");
        /// <summary>
        /// Read directly under the query into nextCardUnlockTime.
        /// </summary>
        protected static readonly QName QN_MELVIZO_TIME_NEXT_CARD_UNLOCK = new QName(true, NS_MELVIZO_TABLEINFO, "cardspawntime");
        protected static readonly QName QN_MELVIZO_CHARACTER_POWER_SPAWN = new QName(true, NS_MELVIZO_TABLEINFO, "power_spawn");
        /// <summary>
        /// Same qualified name as QN_MELVIZO_TABLEINFO_PLAYER_SCORE and QN_MELVIZO_SCORE; the
        /// parent element searched decides which meaning applies.
        /// </summary>
        protected static readonly QName QN_MELVIZO_CHARACTER_SCORE = new QName(true, NS_MELVIZO_TABLEINFO, "score");

        /// <summary>
        /// Body holds comma-separated "index:value" pairs, which are loaded into the seat's
        /// cardSequenceList.
        /// </summary>
        protected static readonly QName QN_MELVIZO_CARD_SEQUENCE = new QName(true, NS_MELVIZO_TABLEINFO, "cardsopendt");
        /// <summary>
        /// Read with FirstNamed and then TryParse, so a present but empty child gives 0.
        /// </summary>
        protected static readonly QName QN_MELVIZO_CARD_UNLOCK = new QName(true, NS_MELVIZO_TABLEINFO, "cards_unlock");
        protected static readonly QName QN_MELVIZO_CARD_USED = new QName(true, NS_MELVIZO_TABLEINFO, "cards_used");
        /// <summary>
        /// Read on each seat into deadCharCount, with no presence check. A missing child therefore
        /// gives 0.
        /// </summary>
        protected static readonly QName QN_MELVIZO_DEAD_CHARACTER_COUNT = new QName(true, NS_MELVIZO_TABLEINFO, "deadcharacters");

        //winner related parameter
        protected static readonly QName QN_MELVIZO_WINNER_STATE = new QName(true, NS_MELVIZO_TABLEINFO, "winstate");
        /// <summary>
        /// Same qualified name as QN_MELVIZO_TABLEINFO_PLAYER; it is only ever looked up under
        /// &lt;winstate&gt;.
        /// </summary>
        protected static readonly QName QN_MELVIZO_WINNER_PLAYER = new QName(true, NS_MELVIZO_TABLEINFO, "player");
        protected static readonly QName QN_MELVIZO_WINNER_PLAYER_ID = new QName(true, NS_MELVIZO_TABLEINFO, "playerid");
        protected static readonly QName QN_MELVIZO_WINNER_INDEX = new QName(true, NS_MELVIZO_TABLEINFO, "index");
        protected static readonly QName QN_MELVIZO_WINNER_AMOUNT = new QName(true, NS_MELVIZO_TABLEINFO, "winamount");
        protected static readonly QName QN_MELVIZO_WINNER_WINNERID = new QName(true, NS_MELVIZO_TABLEINFO, "winnerid");
        /// <summary>
        /// Searched only under a winstate player, where its body is kept as the raw string m_score.
        /// </summary>
        protected static readonly QName QN_MELVIZO_SCORE = new QName(true, NS_MELVIZO_TABLEINFO, "score");

        //table info winner part
        protected static readonly QName QN_MELVIZO_HAND = new QName(true, NS_MELVIZO_TABLEINFO, "hand");
        /// <summary>
        /// Searched under a hand element, where its body becomes hand_Name.
        /// </summary>
        protected static readonly QName QN_MELVIZO_HAND_TYPE = new QName(true, NS_MELVIZO_TABLEINFO, "type");
        protected static readonly QName QN_MELVIZO_HAND_COUNT = new QName(true, NS_MELVIZO_TABLEINFO, "count");
        /// <summary>
        /// Repeated under a hand element. Each occurrence adds one int to that hand's cardIndex
        /// list.
        /// </summary>
        protected static readonly QName QN_MELVIZO_HAND_CARD_INDEX = new QName(true, NS_MELVIZO_TABLEINFO, "cardindex");

        /// <summary>
        /// Appears under characters, spells and allcharacters entries, and also as the repeated
        /// child of saved_character.
        /// </summary>
        protected static readonly QName QN_MELVIZO_ELEMENT_ID = new QName(true, NS_MELVIZO_TABLEINFO, "elementid");
        protected static readonly QName QN_MELVIZO_ARENA_ID = new QName(true, NS_MELVIZO_TABLEINFO, "arena");


        /// <summary>
        /// Body is a list of int groups: groups are separated by ';' and numbers within a group by
        /// ','. The optional "comb" attribute names a HandType.
        /// </summary>
        protected static readonly QName QN_MELVIZO_COMBINATION = new QName(true, NS_MELVIZO_TABLEINFO, "combination");



        protected static readonly QName QN_MELVIZO_COMBINATION_NEW_LOGIC = new QName(true, NS_MELVIZO_TABLEINFO, "combination_new");
        /// <summary>
        /// Parsed into minnionCount of a selected character.
        /// </summary>
        protected static readonly QName QN_MELVIZO_MINNION_COUNT = new QName(true, NS_MELVIZO_TABLEINFO, "spawn_count");
        /// <summary>
        /// Parsed into minnionId of a selected character.
        /// </summary>
        protected static readonly QName QN_MELVIZO_MINNION_ID  = new QName(true, NS_MELVIZO_TABLEINFO, "death_spawn");
        /// <summary>
        /// Only its presence matters: it marks an allcharacters entry with isAddedFromServer.
        /// </summary>
        protected static readonly QName QN_MELVIZO_CARD_ADDED_SERVER = new QName(true, NS_MELVIZO_TABLEINFO, "added_char");
        /// <summary>
        /// Built with an empty namespace because it is read as an attribute of &lt;combination&gt;,
        /// and attributes here carry no namespace; the element names around it use
        /// NS_MELVIZO_TABLEINFO.
        /// </summary>
        protected static readonly QName QN_MELVIZO_COMBINATION_TYPE = new QName(true, string.Empty, "comb");
        /// <summary>
        /// Parsed into fight_distance only when present and non-empty.
        /// </summary>
        protected static readonly QName QN_MELVIZO_FIGHT_DISTANCE = new QName(true, NS_MELVIZO_TABLEINFO, "fight_distance");

        /// <summary>
        /// The three timing values below are read directly under the query, each into an int field,
        /// and only when non-empty.
        /// </summary>
        protected static readonly QName QN_MELVIZO_SYNC_TIME_FOR_DELAY = new QName(true, NS_MELVIZO_TABLEINFO, "sync_time_delay");
        protected static readonly QName QN_MELVIZO_MAX_SIMUL_TIME_DIFF_DT = new QName(true, NS_MELVIZO_TABLEINFO, "max_simulate_time_diff");
        protected static readonly QName QN_MELVIZO_ALLOWED_DT_DIFF_CLIENT_SERVER = new QName(true, NS_MELVIZO_TABLEINFO, "allow_dt_diff_client_server");
        /// <summary>
        /// Under a seat, read as the raw string message. A missing child gives an empty string, not
        /// null.
        /// </summary>
        protected static readonly QName QN_MELVIZO_MESSAGE = new QName(true, NS_MELVIZO_TABLEINFO, "msg");
        protected static readonly QName QN_MELVIZO_LAST_CHAR_ID = new QName(true, NS_MELVIZO_TABLEINFO, "last_char_id");
        /// <summary>
        /// Only its presence matters: it sets m_cardInfoAvialable on the seat.
        /// </summary>
        protected static readonly QName QN_MELVIZO_SHOW_CARD_INFO = new QName(true, NS_MELVIZO_TABLEINFO, "card_info");
        /// <summary>
        /// Registers with the parent task at the HL_TYPE handler level, which sets where this task
        /// sits among the client's stanza handlers.
        /// </summary>
        public TableInformationListenerTask(libjingleCSharp.Source.talk_base.Task parent) : base(parent, HandlerLevel.HL_TYPE) {}

        /// <summary>
        /// Raised synchronously inside HandleStanza, with a newly built struct for each accepted
        /// stanza. It is not raised when any parsing step throws.
        /// </summary>
        public event EventHandler<GenericEventArgs1<NordaVelTableInfoStruct>> OnTableInformationReceived;
        /**
     * Called to handle the task's START state.
     * 
     * Note, ProcessStart() will not be called again after it
     * returns anything other than the START state!
     */
        override protected libjingleCSharp.Source.talk_base.Task.TaskState ProcessStart() {
            // Takes the oldest stanza that HandleStanza queued. Null means nothing is waiting.
            XmlElement stanza = this.NextStanza();
           
            if (stanza == null) {
                // A blocked task is not run again until it is woken, which happens when
                // HandleStanza queues another stanza.
                return libjingleCSharp.Source.talk_base.Task.TaskState.STATE_BLOCKED;
            }
            // Every queued stanza gets exactly one reply, whether or not its parsing succeeded.
            SendResponseToServer(stanza);
           
            // Staying in START makes the runner call ProcessStart again, so the queue drains one
            // stanza per step until it reaches BLOCKED.
            return libjingleCSharp.Source.talk_base.Task.TaskState.STATE_START;
        }

        /// <summary>
        /// MakeIqResult builds an IQ result addressed back to the sender and carrying the request's
        /// id, with no payload; SendStanza then writes it out.
        /// </summary>
        protected void SendResponseToServer(XmlElement stanza) {
            XmlElement aa= MakeIqResult(stanza);

            SendStanza(aa);
        }
        /// <summary>
        /// Returning true claims the stanza so that no later handler sees it. That happens only for
        /// an IQ with a query child, even when parsing fails; everything else returns false.
        /// </summary>
        public override bool HandleStanza(XmlElement stanza) {
            
            if (stanza != null) {
                // FirstNamed looks only at direct children, so a query nested deeper inside the IQ
                // is not found.
                XmlElement toEl = stanza.FirstNamed(QN_MELVIZO_TABLEINFO_QUERY);
                // Only the element name is compared. The IQ type, such as get or set, is not
                // checked.
                if (!stanza.Name().Equals(XmppConstants.QN_IQ) || toEl == null) {
                    return false;
                }
                // Queued before parsing starts, so the reply in ProcessStart does not depend on
                // the parse below succeeding.
                QueueStanza(stanza);
                try {
                    // A fresh struct for each stanza. Any field whose child is absent keeps its
                    // initial value.
                    NordaVelTableInfoStruct melvizoInfoStruct = new NordaVelTableInfoStruct();
                    // The table id is the sender's bare JID, with the resource removed. For
                    // example, "table@host/r1" gives "table@host".
                    Jid fromJid = new Jid(stanza.Attr(XmppConstants.QN_FROM));
                    melvizoInfoStruct.m_tableId = fromJid.BareJid.Str();
                    XmlElement timeToStartEl = toEl.FirstNamed(QN_MELVIZO_TABLEINFO_TIME_TO_START);
                    if (timeToStartEl != null) {
                        // Int32.TryParse writes 0 on failure, so an unparseable body yields
                        // startDT 0. This rule holds for every TryParse into a field in this
                        // method.
                        Int32.TryParse(timeToStartEl.BodyText(), out melvizoInfoStruct.startDT);
                        // Worked example: a body of "5" stores 4. A body of "0", or an unparseable
                        // one, stays 0 and never becomes -1.
                        if (melvizoInfoStruct.startDT != 0)
                            melvizoInfoStruct.startDT -= 1;
                    }
                   
                    // getValueFromPacket returns an empty string for a missing child. The
                    // IsNullOrEmpty guard therefore leaves the field at its default instead of
                    // forcing 0.
                    string scoreDiffForGameOversereaAsstr = getValueFromPacket(QN_MELVIZO_SCORE_DIFF_FOR_GAMEOVER, toEl);
                    if (!string.IsNullOrEmpty(scoreDiffForGameOversereaAsstr)) {
                        Int32.TryParse(scoreDiffForGameOversereaAsstr, out melvizoInfoStruct.allowedScoreDiffForGameOver);
                    }

                    string fightDistanceAsSt = getValueFromPacket(QN_MELVIZO_FIGHT_DISTANCE, toEl);
                    if (!string.IsNullOrEmpty(fightDistanceAsSt)) {
                        Int32.TryParse(fightDistanceAsSt, out melvizoInfoStruct.fight_distance);
                    }
                    
                    string syncTimeForDelayAsstr = getValueFromPacket(QN_MELVIZO_SYNC_TIME_FOR_DELAY, toEl);
                    if (!string.IsNullOrEmpty(syncTimeForDelayAsstr)) {
                        Int32.TryParse(syncTimeForDelayAsstr, out melvizoInfoStruct.sync_time_for_delay);
                    }
                    string maxSimulationTimeDiffAsstr = getValueFromPacket(QN_MELVIZO_MAX_SIMUL_TIME_DIFF_DT, toEl);
                    if (!string.IsNullOrEmpty(maxSimulationTimeDiffAsstr)) {
                        Int32.TryParse(maxSimulationTimeDiffAsstr, out melvizoInfoStruct.max_simulation_time_diff);
                    }
                    string allowedTimeDiffAsstr = getValueFromPacket(QN_MELVIZO_ALLOWED_DT_DIFF_CLIENT_SERVER, toEl);
                    if (!string.IsNullOrEmpty(allowedTimeDiffAsstr)) {
                        Int32.TryParse(allowedTimeDiffAsstr, out melvizoInfoStruct.allowed_dt_diff);
                    }


                    // These lookups have no emptiness guard. A present but empty child still
                    // overwrites the field with 0.
                    XmlElement deltaTimeEl = toEl.FirstNamed(QN_MELVIZO_CHARACTER_DELTA_TIME);
                    if (deltaTimeEl != null) {
                        Int32.TryParse(deltaTimeEl.BodyText(), out melvizoInfoStruct.deltaTime);
                    }

                    XmlElement nexCardUnlockTimeEl = toEl.FirstNamed(QN_MELVIZO_TIME_NEXT_CARD_UNLOCK);
                    if (nexCardUnlockTimeEl != null) {
                        Int32.TryParse(nexCardUnlockTimeEl.BodyText(), out melvizoInfoStruct.nextCardUnlockTime);
                    }
                    XmlElement cardUnlock = toEl.FirstNamed(QN_MELVIZO_CARD_UNLOCK);
                    if (cardUnlock != null) {
                        Int32.TryParse(cardUnlock.BodyText(), out melvizoInfoStruct.cardsUnlocked);
                    }
                    string cardUsed = getValueFromPacket(QN_MELVIZO_CARD_USED, toEl);
                    if (!string.IsNullOrEmpty(cardUsed)) {
                        Int32.TryParse(cardUsed, out melvizoInfoStruct.cardUsed);
                    }
                    // The table type, max players and table level are stored as raw strings
                    // without numeric validation.
                    XmlElement tableType = toEl.FirstNamed(QN_MELVIZO_TABLEINFO_TABLE_TYPE);
                    if (tableType != null) {
                        melvizoInfoStruct.m_tableType = tableType.BodyText();
                    }
                    XmlElement maxPlayers = toEl.FirstNamed(QN_MELVIZO_TABLEINFO_MAXPLAYERS);
                    if (maxPlayers != null) {
                        melvizoInfoStruct.m_maxPlayers = maxPlayers.BodyText();
                    }
                    // An arena id is only set for a non-empty child. A non-numeric body still
                    // gives 0.
                    string arenaIdAsSt = getValueFromPacket(QN_MELVIZO_ARENA_ID, toEl);
                    if (!string.IsNullOrEmpty(arenaIdAsSt)) {
                        Int32.TryParse(arenaIdAsSt, out melvizoInfoStruct.arenaId);
                    }
                    XmlElement tableLevel = toEl.FirstNamed(QN_MELVIZO_TABLEINFO_TABLE_LEVEL);
                    if (tableLevel != null) {
                        melvizoInfoStruct.m_tableLevel = tableLevel.BodyText();
                    }
   
                    // Walks every seat child in document order. Each one is fully parsed before it
                    // is appended to m_seats.
                    XmlElement seat = toEl.FirstNamed(QN_MELVIZO_TABLEINFO_SEAT);
                    while (seat != null) {
                        SeatInfoStruct seatInfoStruct = new SeatInfoStruct();
                        // With no guard, a missing deadcharacters child gives "" and then 0.
                        string deadCharCount= getValueFromPacket(QN_MELVIZO_DEAD_CHARACTER_COUNT,seat);
                        int.TryParse(deadCharCount, out seatInfoStruct.deadCharCount);
                        // Both strings become empty, never null, when their child is absent.
                        seatInfoStruct.lastCardId = getValueFromPacket(QN_MELVIZO_LAST_CHAR_ID, seat);
                        seatInfoStruct.message = getValueFromPacket(QN_MELVIZO_MESSAGE, seat);
                        XmlElement saveCharacterPriceEl= seat.FirstNamed(QN_MELVIZO_TABLEINFO_SAVE_CHARACTER_PRICE);
                        if (saveCharacterPriceEl != null) {
                            seatInfoStruct.m_saveCharCSV = saveCharacterPriceEl.BodyText();
                        }
                        XmlElement saveCharSlotUnlocked = seat.FirstNamed(QN_MELVIZO_TABLEINFO_SAVE_CHARACTER_SLOT_UNLOCKED);
                        if (saveCharSlotUnlocked != null) {
                            string saveCharSlotUnlockedSt = saveCharSlotUnlocked.BodyText();
                            if (!string.IsNullOrEmpty(saveCharSlotUnlockedSt)) {
                                int.TryParse(saveCharSlotUnlockedSt, out seatInfoStruct.m_saveCharSlotAvaialble);
                            }
                        }
                        // Presence alone sets the flag. An empty element still counts as true.
                        XmlElement isSpellAvailable = seat.FirstNamed(QN_MELVIZO_SPELL_AVAILABLE);
                        if (isSpellAvailable != null) {
                            seatInfoStruct.m_spellsAvialable = true;
                        }

                        XmlElement showCardInfo = seat.FirstNamed(QN_MELVIZO_SHOW_CARD_INFO);
                        if (showCardInfo != null) {
                            seatInfoStruct.m_cardInfoAvialable = true;
                        }
                        
                        
                        XmlElement spellPriceEel = seat.FirstNamed(QN_MELVIZO_TABLEINFO_SPELL_PRICE);
                        if (spellPriceEel != null) {
                            seatInfoStruct.m_spellPriceCSV = spellPriceEel.BodyText();
                        }

                        // Convert.ToInt32 throws on non-numeric text. That exception is caught
                        // only by the outer handler, which abandons the whole stanza and raises no
                        // event.
                        if (seat.HasAttr(QN_MELVIZO_TABLEINFO_INDEX)) {
                            seatInfoStruct.m_index = System.Convert.ToInt32(seat.Attr(QN_MELVIZO_TABLEINFO_INDEX));
                        }
                        // Parsed after the attribute, so when both exist the child wins. A
                        // non-numeric child body resets m_index to 0.
                        XmlElement indexEl = seat.FirstNamed(QN_MELVIZO_TABLEINFO_INDEX);
                        if (indexEl != null) {
                            string indexsreaAsSt = indexEl.BodyText();
                            Int32.TryParse(indexsreaAsSt, out seatInfoStruct.m_index);
                        }

                        // Worked example: "3:120,4:90" gives {3→120, 4→90}. Entries without
                        // exactly one colon, with a non-numeric side, with index -1, or with an
                        // index already seen are skipped, so the first occurrence of an index
                        // wins.
                        XmlElement cardSequence = seat.FirstNamed(QN_MELVIZO_CARD_SEQUENCE);
                        if (cardSequence != null) {
                            string cardSequenceAsStr = cardSequence.BodyText();
                            string[] cardSequenceAsStrArr = cardSequenceAsStr.Split(',');
                            foreach (string cardSequenceStr in cardSequenceAsStrArr) {
                                string[] indexValueAsStr = cardSequenceStr.Split(':');
                                int index = -1;
                                int value = -1;
                                // The value is parsed before the index. Because of
                                // short-circuiting, the index is only parsed and checked once the
                                // value is known to be numeric.
                                if (indexValueAsStr.Length == 2 && Int32.TryParse(indexValueAsStr[1], out value) && Int32.TryParse(indexValueAsStr[0], out index) && !seatInfoStruct.cardSequenceList.ContainsKey(index) && index != -1) {
                                    seatInfoStruct.cardSequenceList.Add(index, value);
                                }
                            }
                        }
                        XmlElement cameraAngle = seat.FirstNamed(QN_MELVIZO_TABLEINFO_CAMERA_ANGLE);
                        if (cameraAngle != null) {
                            // The camera angle and score are parsed as ints. An empty or bad body
                            // gives 0.
                            Int32.TryParse(cameraAngle.BodyText(), out seatInfoStruct.cameraAngle);
                        }
                        XmlElement score = seat.FirstNamed(QN_MELVIZO_TABLEINFO_PLAYER_SCORE);
                        if (score != null) {
                            Int32.TryParse(score.BodyText(), out seatInfoStruct.score);
                        }
                        XmlElement player = seat.FirstNamed(QN_MELVIZO_TABLEINFO_PLAYER);
                        if (player != null) {
                            // Keeps the player's body text as-is. This is the only per-seat
                            // identifier besides the index.
                            seatInfoStruct.m_playerJid = player.BodyText();
                        }
                        XmlElement playerName = seat.FirstNamed(QN_MELVIZO_TABLEINFO_PLAYER_NAME);
                        if (playerName != null) {
                            seatInfoStruct.m_playerName = playerName.BodyText();
                        }
                        XmlElement playerImageUrl = seat.FirstNamed(QN_MELVIZO_TABLEINFO_PLAYER_IMAGE_URL);
                        if (playerImageUrl != null) {
                            seatInfoStruct.m_playerImageUrl = playerImageUrl.BodyText();
                        }
                        XmlElement playerVcardHash = seat.FirstNamed(QN_MELVIZO_TABLEINFO_PLAYER_VCARD);
                        if (playerVcardHash != null) {
                            seatInfoStruct.m_playerVcardHash = playerVcardHash.BodyText();
                        }
                        XmlElement level = seat.FirstNamed(QN_MELVIZO_TABLEINFO_LEVEL);
                        if (level != null) {
                            seatInfoStruct.m_level = level.BodyText();
                        }
                        XmlElement money = seat.FirstNamed(QN_MELVIZO_TABLEINFO_MONEY);
                        if (money != null) {
                            seatInfoStruct.m_money = money.BodyText();
                        }
                        XmlElement gems = seat.FirstNamed(QN_MELVIZO_TABLEINFO_GEMS);
                        if (gems != null) {
                            seatInfoStruct.m_gems = gems.BodyText();
                        }

                        // Each character child becomes one CHARACTER playerInfo in
                        // allAvailableCharacterList, in document order.
                        XmlElement characterSelected = seat.FirstNamed(QN_MELVIZO_CHARACTER_SELECTED);
                        if (characterSelected != null) {

                            XmlElement character = characterSelected.FirstNamed(QN_MELVIZO_CHARACTER);
                            while (character != null) {
                                playerInfo pInfo = new playerInfo();

                                // The combination is optional. When absent, handTypeAllowed and
                                // combination stay as initialised.
                                XmlElement combinationEl = character.FirstNamed(QN_MELVIZO_COMBINATION);

                                if (combinationEl != null) {
                                    if (combinationEl.HasAttr(QN_MELVIZO_COMBINATION_TYPE)) {
                                        string hT = combinationEl.Attr(QN_MELVIZO_COMBINATION_TYPE);
                                        try {
                                            // Enum.Parse is case-sensitive and accepts either a
                                            // member name or a numeric string. On failure the
                                            // error is logged, the default is kept, and parsing of
                                            // this character continues.
                                            pInfo.handTypeAllowed = (NordaVel.Helpers.HandType)System.Enum.Parse(typeof(NordaVel.Helpers.HandType), hT);
                                        } catch (Exception ex) {
                                            Debug.LogError("EXCEPTION CAUGHT while parsing combination type in table info" + ex);
                                        }
                                    }
                                    try {
                                        string combinationAsStr = combinationEl.BodyText();
                                        if (!string.IsNullOrEmpty(combinationAsStr)) {
                                            // Worked example: "1,2,3;4,5" adds [1,2,3] and then
                                            // [4,5]. In "1,2;x", the group [1,2] is added before
                                            // int.Parse throws on "x", so the groups already added
                                            // stay and the rest are dropped.
                                            string[] combinationSt = combinationAsStr.Split(';');
                                            for (int i = 0; i < combinationSt.Length; i++) {
                                                // int.Parse throws on any empty token, so a trailing
                                                // ';' or ',' also ends the loop at that point.
                                                int[] combArr = combinationSt[i].Split(',').Select(int.Parse).ToArray<int>();                                     
                                                pInfo.combination.Add(combArr);
                                           }
                                        }

                                    }catch (Exception ex) {
                                        Debug.LogError("EXCEPTION CAUGHT while parsing combination string seperated by , in table info"+ex);

                                    }

                                }
                                XmlElement minnionIdEl = character.FirstNamed(QN_MELVIZO_MINNION_ID);
                                if(minnionIdEl!=null)
                                    Int32.TryParse(minnionIdEl.BodyText(),out pInfo.minnionId);

                                XmlElement minionsCountEl = character.FirstNamed(QN_MELVIZO_MINNION_COUNT);
                                if (minionsCountEl != null)
                                    Int32.TryParse(minionsCountEl.BodyText(), out pInfo.minnionCount);

                                XmlElement healthEl = character.FirstNamed(QN_MELVIZO_CHARACTER_HEALTH);
                                if (healthEl != null)
                                    Int32.TryParse(healthEl.BodyText(), out pInfo.health);

                                XmlElement attackSpeedEl = character.FirstNamed(QN_MELVIZO_CHARACTER_ATTACK_SPEED);
                                // float.TryParse uses the current culture's decimal separator, so
                                // "1.5" only parses where '.' is the decimal mark.
                                if (attackSpeedEl != null)
                                    float.TryParse(attackSpeedEl.BodyText(), out pInfo.attackSpeed);

                                // An absent char_level defaults to 15. A present but non-numeric
                                // one gives 0.
                                XmlElement characterLevel = character.FirstNamed(QN_MELVIZO_CHARACTER_LEVEL);
                                if (characterLevel != null)
                                    Int32.TryParse(characterLevel.BodyText(), out pInfo.charLevel);
                                else
                                    pInfo.charLevel = 15;

                                XmlElement attackEl = character.FirstNamed(QN_MELVIZO_CHARACTER_ATTACK);
                                if (attackEl != null)
                                    Int32.TryParse(attackEl.BodyText(), out pInfo.attackCapacity);

                                XmlElement speedEl = character.FirstNamed(QN_MELVIZO_CHARACTER_SPEED);
                                if (speedEl != null)
                                    Int32.TryParse(speedEl.BodyText(), out pInfo.speed);

                                XmlElement powerSpawnEl = character.FirstNamed(QN_MELVIZO_CHARACTER_POWER_SPAWN);
                                if (powerSpawnEl != null)
                                    Int32.TryParse(powerSpawnEl.BodyText(), out pInfo.PowerTakenToSpawn);

                                // Under a character, "score" is the score this character adds,
                                // stored in scoreAdded.
                                XmlElement scoreEl = character.FirstNamed(QN_MELVIZO_CHARACTER_SCORE);
                                if (scoreEl != null)
                                    Int32.TryParse(scoreEl.BodyText(), out pInfo.scoreAdded);

                                // Under a character, "name" is the card's name. It is assigned
                                // only when non-empty, so an empty element leaves characterName at
                                // its default.
                                XmlElement cardtypeAsStE = character.FirstNamed(QN_MELVIZO_CARD_TYPE);

                                try {

                                    if(cardtypeAsStE!=null) {
                                        string chraType = cardtypeAsStE.BodyText();
                                        if (!string.IsNullOrEmpty(chraType))
                                            pInfo.characterName = chraType;
                                    }
                       
                                }
                                catch (Exception e){
                                    // If reading the name throws, the character is skipped: the
                                    // loop advances without adding pInfo.
                                    Debug.LogError(" exception caught in table information lister "+e);
                                    character = character.NextNamed(QN_MELVIZO_CHARACTER);
                                    continue;
                                }
                                pInfo.elementType = ElementType.CHARACTER;
                                // A missing element id leaves elementId at its default. A
                                // non-numeric one gives 0.
                                string elementIdSt = getValueFromPacket(QN_MELVIZO_ELEMENT_ID, character);
                                if (!string.IsNullOrEmpty(elementIdSt)) {
                                    Int32.TryParse(elementIdSt, out pInfo.elementId);
                                }
                                // Advancing before the Add is harmless, because the Add uses the
                                // already-built pInfo.
                                character = character.NextNamed(QN_MELVIZO_CHARACTER); ;
                                seatInfoStruct.allAvailableCharacterList.Add(pInfo);
                            }            
                        }

                        // Spells are added to the same allAvailableCharacterList as characters,
                        // after them, and marked as SPELL.
                        XmlElement spellSelected = seat.FirstNamed(QN_MELVIZO_SPELL_SELECTED);
                        if (spellSelected != null) {
                            XmlElement spell = spellSelected.FirstNamed(QN_MELVIZO_SPELL);
                            while (spell != null) {
                                playerInfo pInfo = new playerInfo();
                                pInfo.elementType = ElementType.SPELL;

                                XmlElement cardType = spell.FirstNamed(QN_MELVIZO_CARD_TYPE);
                                if (cardType != null)
                                    pInfo.characterName = cardType.BodyText();

                                XmlElement duration = spell.FirstNamed(QN_MELVIZO_SPELL_DURATION);
                                if (duration != null) {
                                    string mAsStr = duration.BodyText();
                                    Int32.TryParse(mAsStr, out pInfo.duration);
                                }
                                XmlElement sFactor = spell.FirstNamed(QN_MELVIZO_SPELL_FACTOR);
                                if (sFactor != null) {
                                    string sfAsStr = sFactor.BodyText();
                                    Int32.TryParse(sfAsStr, out pInfo.spellFactor);
                                }

                                XmlElement rangeEl = spell.FirstNamed(QN_MELVIZO_SPELL_RANGE_VALUE);
                                if (rangeEl != null) {
                                    string rangeElAsStr = rangeEl.BodyText();
                                    Int32.TryParse(rangeElAsStr, out pInfo.Range);
                                }
                                
                                string elementIdSt = getValueFromPacket(QN_MELVIZO_ELEMENT_ID, spell);
                                if (!string.IsNullOrEmpty(elementIdSt)){
                                    Int32.TryParse(elementIdSt, out pInfo.elementId);
                                    // The element id doubles as the SpellType value through a
                                    // direct cast. Without an element id, spellType keeps its
                                    // default.
                                    pInfo.spellType = (SpellType)pInfo.elementId;
                                }
                                bool exists = false;
                                   // A spell is dropped when any entry already in the list,
                                   // including the character entries added above, has the same
                                   // spellType. For example, two spells with elementid 3 keep only
                                   // the first.
                                   foreach (playerInfo pinfoo in seatInfoStruct.allAvailableCharacterList){
                                    if (pinfoo.spellType == pInfo.spellType) {
                                        exists = true;
                                    }   
                                }
                                if (!exists) {
                                    seatInfoStruct.allAvailableCharacterList.Add(pInfo);
                                }
                                spell = spell.NextNamed(QN_MELVIZO_SPELL);
                            }
                        }

                        // Collects element ids, with duplicates allowed. A spell without an
                        // element id is skipped, while a non-numeric one is added as 0.
                        XmlElement spellReceived = seat.FirstNamed(QN_MELVIZO_SPELL_RECEIVED);
                        if (spellReceived != null) {
                            XmlElement spell = spellReceived.FirstNamed(QN_MELVIZO_SPELL);
                            while (spell != null) {
                                string cardTypeOnTableAsSt = getValueFromPacket(QN_MELVIZO_CARD_TYPE_ON_TABLE, spell);
                                int elementId = 0;
                                string elementIdSt = getValueFromPacket(QN_MELVIZO_ELEMENT_ID, spell);
                                if (!string.IsNullOrEmpty(elementIdSt)){
                                    Int32.TryParse(elementIdSt, out elementId);
                                }else {
                                    spell = spell.NextNamed(QN_MELVIZO_SPELL);
                                    continue;
                                }
                                seatInfoStruct.availableSpells.Add(elementId);
                                spell = spell.NextNamed(QN_MELVIZO_SPELL);
                            }
                        }

                        XmlElement savedCharacters = seat.FirstNamed(QN_MELVIZO_SAVED_CHARACTER);
                        if (savedCharacters != null) {
                            // The repeated children here are elementid elements themselves, not
                            // spell elements. A value of 0 or an unparseable value is skipped.
                            XmlElement spell = savedCharacters.FirstNamed(QN_MELVIZO_ELEMENT_ID);
                            while (spell != null) {
                                string elementIdSt= spell.BodyText();
                                int elementId = 0;
                                Int32.TryParse(elementIdSt, out elementId);
                                if (elementId != 0) {
                                    seatInfoStruct.savedCharactersList.Add(elementId);
                                }
                                spell = spell.NextNamed(QN_MELVIZO_ELEMENT_ID);
                            }
                        }

                        // Advancing before the Add is harmless, because seatInfoStruct is already
                        // complete.
                        seat = seat.NextNamed(QN_MELVIZO_TABLEINFO_SEAT);
                        melvizoInfoStruct.m_seats.Add(seatInfoStruct);
                    }
                    
                    

                    // Active spells go into characterList first, so they come before every
                    // allcharacters entry in that list.
                    XmlElement spellActive = toEl.FirstNamed(QN_MELVIZO_SPELL_ACTIVE);
                    if (spellActive != null) {
                        XmlElement spell = spellActive.FirstNamed(QN_MELVIZO_SPELL);
                        while (spell != null) {
                            string cardTypeOnTableAsSt = getValueFromPacket(QN_MELVIZO_CARD_TYPE_ON_TABLE, spell);
                            // Only a spell with a non-empty cardtype is recorded. Its value is
                            // used solely as this gate.
                            if (!string.IsNullOrEmpty(cardTypeOnTableAsSt)) {
                                PlayerSpawnInfo playerSpawnInfo = new PlayerSpawnInfo();
                                try
                                {
                                    string buildIdAsSt = getValueFromPacket(QN_MELVIZO_CHARACTER_SPAWN_BUILDING_ID, spell);
                                    // A missing buildingid gives "" and then 0. The same holds for
                                    // the spawn time below.
                                    Int32.TryParse(buildIdAsSt, out playerSpawnInfo.buildingId);
                                    playerSpawnInfo.cardId = getValueFromPacket(QN_MELVIZO_CARD_ID, spell);
                                    playerSpawnInfo.elementType = ElementType.SPELL;
                                    string elementIdSt = getValueFromPacket(QN_MELVIZO_ELEMENT_ID, spell);
                                    if (!string.IsNullOrEmpty(elementIdSt)) {
                                        Int32.TryParse(elementIdSt, out playerSpawnInfo.elementId);
                                    }
                                    // Without an element id, elementId is 0 and the cast yields
                                    // SpellType 0.
                                    playerSpawnInfo.spellType=(SpellType)playerSpawnInfo.elementId;
                                    string spawnTimeAsSt = getValueFromPacket(QN_MELVIZO_CHARACTER_SPAWN_TIME, spell);
                                    Int32.TryParse(spawnTimeAsSt, out playerSpawnInfo.spawnTime);
                                    melvizoInfoStruct.characterList.Add(playerSpawnInfo);
                                }catch(Exception e)
                                {
                                    Debug.LogError(" exception caught at spell received "+e);
                                    // If anything in the try throws, that spell is skipped and
                                    // parsing moves on to the next sibling.
                                    spell = spell.NextNamed(QN_MELVIZO_SPELL);
                                    continue;
                                }
                            }
                            spell = spell.NextNamed(QN_MELVIZO_SPELL);
                        }
                    }

                    XmlElement per = toEl.FirstNamed(QN_MELVIZO_ALL_CHARACTERS);
                    while (per != null) {
                        // Each entry becomes a CHARACTER spawn record. No field is required, so
                        // missing children give 0 or an empty string.
                        PlayerSpawnInfo playerSpawnInfo = new PlayerSpawnInfo();

                        string cardId = getValueFromPacket(QN_MELVIZO_CARD_ID, per);
                        playerSpawnInfo.cardId = cardId;

                        playerSpawnInfo.playerId = getValueFromPacket(QN_MELVIZO_PLAYER_ID,per);

                        string buildIdAsSt = getValueFromPacket(QN_MELVIZO_CHARACTER_SPAWN_BUILDING_ID, per);
                        // Card and player ids are kept as strings, while the building id, element
                        // id, spawn time and health are parsed as ints.
                        Int32.TryParse(buildIdAsSt, out playerSpawnInfo.buildingId);

                        string cardTypeOnTableAsSt = getValueFromPacket(QN_MELVIZO_CARD_TYPE_ON_TABLE, per);

                        string elementIdSt = getValueFromPacket(QN_MELVIZO_ELEMENT_ID, per);
                        Int32.TryParse(elementIdSt, out playerSpawnInfo.elementId);
                        playerSpawnInfo.elementType = ElementType.CHARACTER;


                        string spawnTimeAsSt = getValueFromPacket(QN_MELVIZO_CHARACTER_SPAWN_TIME,per);
                        
                        Int32.TryParse(spawnTimeAsSt, out playerSpawnInfo.spawnTime);
                        playerSpawnInfo.spawnTime = playerSpawnInfo.spawnTime;
                        
                        string healthAsSt = getValueFromPacket(QN_MELVIZO_CHARACTER_HEALTH, per);
                        Int32.TryParse(healthAsSt, out playerSpawnInfo.health);
                        // "position" is parsed as an int distance. A fractional body such as
                        // "12.5" fails and gives 0.
                        string distanceCoveredSt = getValueFromPacket(QN_MELVIZO_CHARACTER_POSITION, per);
                        Int32.TryParse(distanceCoveredSt, out playerSpawnInfo.distanceCovered);
                        playerSpawnInfo.distanceCovered = playerSpawnInfo.distanceCovered;

                        string timeOfCurrentStateStartedSt = getValueFromPacket(QN_MELVIZO_CHARACTER_STATE_START_TIME, per);
                        Int32.TryParse(timeOfCurrentStateStartedSt, out playerSpawnInfo.timeByStartOfCurrentState);
                        playerSpawnInfo.timeByStartOfCurrentState = playerSpawnInfo.timeByStartOfCurrentState;  

                        string distanceCoveredByCurrentStateStartedSt = getValueFromPacket(QN_MELVIZO_CHARACTER_STATE_START_POSITION, per);
                        float.TryParse(distanceCoveredByCurrentStateStartedSt, out playerSpawnInfo.distanceCoveredByStartOfCurrentState);
                        playerSpawnInfo.distanceCoveredByStartOfCurrentState = playerSpawnInfo.distanceCoveredByStartOfCurrentState;   

                        // The state and opponent are kept as raw strings. An empty string means
                        // the child was absent.
                        playerSpawnInfo.state = getValueFromPacket(QN_MELVIZO_CHARACTER_STATE, per);
                        playerSpawnInfo.opponentId = getValueFromPacket(QN_MELVIZO_CHARACTER_OPPONENT, per);
                        XmlElement isAddedFromServer = per.FirstNamed(QN_MELVIZO_CARD_ADDED_SERVER);
                        if (isAddedFromServer != null) {
                            playerSpawnInfo.isAddedFromServer = true;
                        }
                        // Advancing before the Add is harmless, because playerSpawnInfo is already
                        // built.
                        per = per.NextNamed(QN_MELVIZO_ALL_CHARACTERS);
                        melvizoInfoStruct.characterList.Add(playerSpawnInfo);

                    }
                    // This is the query-level spawn count. An absent or unparseable value gives 0.
                    string instCounAsStr = getValueFromPacket(QN_MELVIZO_CHARACTER_INSTANTIATED_COUNT, toEl);
                    int instCount = 0;
                    Int32.TryParse(instCounAsStr, out instCount);
                    melvizoInfoStruct.totalCharactersSpawned = instCount;

                    long tableTimeout = 0;
                    XmlElement time = toEl.FirstNamed(QN_MELVIZO_TABLEINFO_CURRENT_TIMEOUT);
                    // A non-empty body goes through Convert.ToInt64, which throws on non-numeric
                    // text. That exception reaches the outer catch, so the event is not raised.
                    if (time != null && time.BodyText().Length > 0) {
                        tableTimeout = System.Convert.ToInt64(time.BodyText());
                    }
                    melvizoInfoStruct.m_tableTimeout = tableTimeout;

                    // Reads the same totaltimeout element again, this time with long.TryParse into
                    // totalGameTime.
                    XmlElement totalTime = toEl.FirstNamed(QN_MELVIZO_TABLEINFO_CURRENT_TIMEOUT);
                    if (totalTime != null && totalTime.BodyText().Length > 0) {
                        long.TryParse(totalTime.BodyText(), out melvizoInfoStruct.totalGameTime);
                    }
                   
                    XmlElement tableState = toEl.FirstNamed(QN_MELVIZO_TABLEINFO_TABLE_STATE);
                    if (tableState != null) {
                        melvizoInfoStruct.m_tableState = tableState.BodyText();
                    }
                    //parse the winner state variables if present
                    ParseWinnerStateVariables(melvizoInfoStruct, toEl);
                        // Handlers run synchronously inside this try. An exception thrown by a
                        // handler is also caught and logged below, and the stanza still counts as
                        // handled.
                        FireTableInformationReceived(melvizoInfoStruct);
                } catch (Exception ex) {
                    // Logged and swallowed. The stanza is still claimed and has already been
                    // queued for its reply.
                    Debug.LogError(" exception caught "+ex);
                }
                return true;
            }
            // A null stanza is never claimed.
            return false;
        }

        /// <summary>
        /// Adds one NordaVelPlayerStruct per &lt;player&gt; under &lt;winstate&gt; to
        /// info.winnerState.m_players. Without &lt;winstate&gt;, the list is left untouched.
        /// </summary>
        private void ParseWinnerStateVariables(NordaVelTableInfoStruct info, XmlElement query) {
            // winstate is looked up only as a direct child of the query. Without it, nothing below
            // runs.
            XmlElement winnerState = query.FirstNamed(QN_MELVIZO_WINNER_STATE);
            NordaVelResultStruct struc = info.winnerState;
            if (winnerState != null) {
                // Each player element directly under winstate becomes one NordaVelPlayerStruct, in
                // document order.
                XmlElement winnerPlayerEl = winnerState.FirstNamed(QN_MELVIZO_WINNER_PLAYER);
                while (winnerPlayerEl != null) {
                    NordaVelPlayerStruct melvizoPlayerStruct = new NordaVelPlayerStruct();
                    XmlElement winnerPlayerId = winnerPlayerEl.FirstNamed(QN_MELVIZO_WINNER_PLAYER_ID);
                    if (winnerPlayerId != null) {
                        melvizoPlayerStruct.m_playerId = winnerPlayerId.BodyText();
                    }
                    XmlElement winnerPlayerIndex = winnerPlayerEl.FirstNamed(QN_MELVIZO_WINNER_INDEX);
                    if (winnerPlayerIndex != null) {
                        // Convert.ToInt32 throws on non-numeric text. Because this runs inside
                        // HandleStanza's try, that throw abandons the whole stanza and no event is
                        // raised.
                        melvizoPlayerStruct.m_playerIndex = System.Convert.ToInt32(winnerPlayerIndex.BodyText());
                    }


                    // Each hand element becomes one cardInfoStruct holding a name, a used count
                    // and its card indexes.
                    XmlElement handEl = winnerPlayerEl.FirstNamed(QN_MELVIZO_HAND);
                    while (handEl != null) {
                        cardInfoStruct playerHand = new cardInfoStruct();
                        XmlElement handType = handEl.FirstNamed(QN_MELVIZO_HAND_TYPE);
                        if (handType != null) {
                            playerHand.hand_Name = handType.BodyText();
                        }
                        XmlElement handCountEl = handEl.FirstNamed(QN_MELVIZO_HAND_COUNT);
                        if (handCountEl != null) {
                            Int32.TryParse(handCountEl.BodyText(), out playerHand.usedCount);
                        }

                        XmlElement cardIndexEl = handEl.FirstNamed(QN_MELVIZO_HAND_CARD_INDEX);

                        while (cardIndexEl != null) {
                            int cardIndex = -12;
                            
                            // Int32.TryParse sets cardIndex to 0 on failure, so an unparseable
                            // entry is stored as 0.
                            Int32.TryParse(cardIndexEl.BodyText(), out cardIndex);

                            playerHand.cardIndex.Add(cardIndex);
                            cardIndexEl = cardIndexEl.NextNamed(QN_MELVIZO_HAND_CARD_INDEX);
                        }

                        // A hand is added even when it has no type, count or indexes.
                        melvizoPlayerStruct.cardUsedInfo.Add(playerHand);
                        handEl = handEl.NextNamed(QN_MELVIZO_HAND);
                    }


                    XmlElement winnerPlayerAmount = winnerPlayerEl.FirstNamed(QN_MELVIZO_WINNER_AMOUNT);
                    if (winnerPlayerAmount != null) {
                        // The win amount and score are stored as raw strings with no numeric
                        // check.
                        melvizoPlayerStruct.m_winAmount = winnerPlayerAmount.BodyText();
                    }
                    XmlElement scoreEl = winnerPlayerEl.FirstNamed(QN_MELVIZO_SCORE);
                    if (scoreEl != null) {
                        melvizoPlayerStruct.m_score = scoreEl.BodyText();
                    }
                    // Each winner is appended to the existing m_players list of info.winnerState,
                    // after any entries it already holds.
                    struc.m_players.Add(melvizoPlayerStruct);
                    winnerPlayerEl = winnerPlayerEl.NextNamed(QN_MELVIZO_WINNER_PLAYER);
                }
            }
        }

        /// <summary>
        /// Returns the body text of the first direct child with the given name, or an empty string
        /// when there is none. It never returns null, so callers can use IsNullOrEmpty or parse the
        /// result directly.
        /// </summary>
        string getValueFromPacket(QName tagName, XmlElement parent) {
            XmlElement playerVcardHash = parent.FirstNamed(tagName);
            if (playerVcardHash != null) {
                return playerVcardHash.BodyText();
            }else {
                return string.Empty;
            }
        }

        /// <summary>
        /// Being virtual, this method can be overridden by a subclass to change or add to delivery.
        /// The null check covers the case of no subscribers.
        /// </summary>
        protected virtual void FireTableInformationReceived(NordaVelTableInfoStruct tableInfo) {
            if (OnTableInformationReceived != null) {
                OnTableInformationReceived(this, new GenericEventArgs1<NordaVelTableInfoStruct>(tableInfo));
            }
        }
    }


}
