/*
 * Listens for winner broadcasts pushed by the server to a game table, acknowledges each one, and
 * turns its XML into a NordaVelResultStruct raised through OnWinnerReceived. HandleStanza claims
 * iq set stanzas that carry the winner query, queues them, and parses them at once. ProcessStart
 * later takes the queued stanzas and answers each one with an iq result. ParseResponse reads the
 * table id from the sender, then the winner id, battle id, chest details, totals, every player
 * with their hands and card indexes, and the tournament counts. An exception while parsing is
 * logged, and no event is raised for that stanza.
 */
using System;
using UnityEngine;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base;

namespace NordaVel.Tasks
{
    /// <summary>
    /// Lives for as long as its parent and handles any number of broadcasts, one stanza per
    /// ProcessStart call.
    /// </summary>
    public class NordaVelWinnerListenerTask : XmppTask
    {
        public NordaVelWinnerListenerTask(Task parent) : base(parent, HandlerLevel.HL_TYPE)
        { 
        }

        /// <summary>
        /// With an empty queue the task blocks until more stanzas are queued. After answering one
        /// stanza it returns STATE_START so the next run checks the queue again, which means the
        /// task never finishes on its own.
        /// </summary>
        protected override TaskState ProcessStart()
        {
            XmlElement packet = NextStanza();
            if (packet == null)
            {
                return TaskState.STATE_BLOCKED;
            }
            else
            {
                SendResponseToServer(packet);
            }
            return TaskState.STATE_START;
        }

        /// <summary>
        /// MakeIqResult builds the reply from the received stanza, so the acknowledgement answers
        /// that exact broadcast. This method does no parsing.
        /// </summary>
        protected void SendResponseToServer(XmlElement stanza)
        {
            XmlElement response=MakeIqResult(stanza);
            SendStanza(response);
        }

        /// <summary>
        /// Every element name below is built in this namespace, so FirstNamed does not find a child
        /// that sits in another namespace.
        /// </summary>
        protected static readonly string NS_MELVIZO_WINNER = "cryl:iq:broadcast:winner";
        protected static readonly QName QN_MELVIZO_WINNER_QUERY = new QName(true, NS_MELVIZO_WINNER, "query");
        protected static readonly QName QN_MELVIZO_WINNER_SEAT=new QName(true, NS_MELVIZO_WINNER, "seat");
        protected static readonly QName QN_MELVIZO_WINNER_PLAYER = new QName(true, NS_MELVIZO_WINNER, "player");
        protected static readonly QName QN_MELVIZO_WINNER_PLAYER_ID = new QName(true, NS_MELVIZO_WINNER, "playerid");
        protected static readonly QName QN_MELVIZO_WINNER_INDEX = new QName(true, NS_MELVIZO_WINNER, "index");
        protected static readonly QName QN_MELVIZO_WINNER_AMOUNT = new QName(true, NS_MELVIZO_WINNER, "winamount");
        protected static readonly QName QN_MELVIZO_WINNER_DRAW = new QName(true, NS_MELVIZO_WINNER, "draw");
        protected static readonly QName QN_MELVIZO_WINNER_TEXT = new QName(true, NS_MELVIZO_WINNER, "result_reason");
        protected static readonly QName QN_MELVIZO_SCORE = new QName(true, NS_MELVIZO_WINNER, "score");
        protected static readonly QName QN_MELVIZO_HAND = new QName(true, NS_MELVIZO_WINNER, "hand");
        protected static readonly QName QN_MELVIZO_HAND_TYPE = new QName(true, NS_MELVIZO_WINNER, "type");
        protected static readonly QName QN_MELVIZO_HAND_COUNT = new QName(true, NS_MELVIZO_WINNER, "count");
        protected static readonly QName QN_MELVIZO_HAND_CARD_INDEX = new QName(true, NS_MELVIZO_WINNER, "cardindex");
        protected static readonly QName QN_MELVIZO_WINNER_ID = new QName(true, NS_MELVIZO_WINNER, "winnerid");
        protected static readonly QName QN_MELVIZO_WINNER_UNIQUE_BATTLEID = new QName(true, NS_MELVIZO_WINNER, "battleid");

        // win chest details tag
        protected static readonly QName QN_MELVIZO_CHESTINFO_WINNER_CHEST = new QName(true, NS_MELVIZO_WINNER, "winnerchest");
        protected static readonly QName QN_MELVIZO_CHESTINFO_SLOT = new QName(true, NS_MELVIZO_WINNER, "slot");
        protected static readonly QName QN_MELVIZO_CHESTINFO_CHEST_ID = new QName(true, NS_MELVIZO_WINNER, "chestid");
        protected static readonly QName QN_MELVIZO_CHESTINFO_UNLOCK_GEMS = new QName(true, NS_MELVIZO_WINNER, "unlockgems");
        protected static readonly QName QN_MELVIZO_CHESTINFO_CARDCOUNT = new QName(true, NS_MELVIZO_WINNER, "cardscount");
        protected static readonly QName QN_MELVIZO_CHESTINFO_GOLD = new QName(true, NS_MELVIZO_WINNER, "money");
        protected static readonly QName QN_MELVIZO_CHESTINFO_ARENA = new QName(true, NS_MELVIZO_WINNER, "arena");
        protected static readonly QName QN_MELVIZO_CHESTINFO_UNLOCK_DURATION = new QName(true, NS_MELVIZO_WINNER, "unlockduration");
        protected static readonly QName QN_MELVIZO_CHESTINFO_TIME_REMAINING_SLOT = new QName(true, NS_MELVIZO_WINNER, "time_remaining");
        protected static readonly QName QN_MELVIZO_CHESTINFO_LOCK_STATE = new QName(true, NS_MELVIZO_WINNER, "lock_state");

        //cpu or real player win count child
        protected static readonly QName QN_MELVIZO_WIN_COUNT = new QName(true, NS_MELVIZO_WINNER, "win_count");
        // Tournament win count
        protected static readonly QName QN_MELVIZO_TOURNAMENT = new QName(true, NS_MELVIZO_WINNER, "tournament");
        protected static readonly QName QN_MELVIZO_TOURNAMENT_WIN = new QName(true, NS_MELVIZO_WINNER, "win");
        protected static readonly QName QN_MELVIZO_TOURNAMENT_LOSE = new QName(true, NS_MELVIZO_WINNER, "loss");
        /// <summary>
        /// Raised synchronously from inside HandleStanza, once for each winner query that parses
        /// without an exception.
        /// </summary>
        public event EventHandler<GenericEventArgs1<NordaVelResultStruct>> OnWinnerReceived;

        /// <summary>
        /// Claims only iq stanzas of type set that carry the winner query, and returning true keeps
        /// other handlers from seeing them. The stanza is queued first so ProcessStart acknowledges
        /// it, then parsed immediately so listeners get the result without waiting for the task to
        /// run.
        /// </summary>
        public override bool HandleStanza(XmlElement stanza)
        {
            if (MatchRequestIq(stanza, XmppConstants.STR_SET, QN_MELVIZO_WINNER_QUERY))
            {
                QueueStanza(stanza);
                ParseResponse(stanza);
                return true;
            }
            return false;
        }

        protected virtual void ParseResponse(XmlElement stanza)
        {
            // The table id is the bare form of the sender JID, so any resource part is dropped.
            Jid from = new Jid(stanza.Attr(XmppConstants.QN_FROM));
            string tableId = from.BareJid.Str();
            XmlElement winner = stanza.FirstNamed(QN_MELVIZO_WINNER_QUERY);
            try
            {
                if (winner != null)
                {
                    NordaVelResultStruct retStruct = new NordaVelResultStruct();
                    retStruct.m_tableId = tableId;
                    retStruct.m_winnerPlayerId = winner.FirstNamedBodyText(QN_MELVIZO_WINNER_ID);
                    // uniqueID
                    XmlElement unique = winner.FirstNamed(QN_MELVIZO_WINNER_UNIQUE_BATTLEID);
                    if (unique != null)
                    {
                        retStruct.unique_ID = unique.BodyText();
                        UnityEngine.Debug.LogError("Inside Winner Packet listener Class : unique_ID : " + retStruct.unique_ID);
                    }
                    //Win Chest Details
                    XmlElement winnerChestDetails = winner.FirstNamed(QN_MELVIZO_CHESTINFO_WINNER_CHEST);
                    // chestCount becomes 1 only when a winnerchest element exists. Without one,
                    // m_winChestDetails and chestCount keep the values the struct was created
                    // with.
                    if (GetWinChestDetails(winnerChestDetails) != null)
                    {
                        retStruct.m_winChestDetails = GetWinChestDetails(winnerChestDetails);
                        retStruct.chestCount = 1;
                    }

                    XmlElement winAmount = winner.FirstNamed(QN_MELVIZO_WINNER_AMOUNT);
                    if (winAmount != null)
                    {
                        retStruct.m_winAmount = winAmount.BodyText();
                    }
                    XmlElement draw = winner.FirstNamed(QN_MELVIZO_WINNER_DRAW);
                    if (draw != null)
                    {
                        retStruct.draw = draw.BodyText();
                    }
                    XmlElement player = winner.FirstNamed(QN_MELVIZO_WINNER_PLAYER);
                    Debug.LogError("winner listner " + (player != null ? true.ToString() : false.ToString()));
                    // Visits each player sibling in document order through NextNamed and adds one
                    // NordaVelPlayerStruct per element. With no player elements, m_players gets
                    // nothing added.
                    while (player != null)
                    {
                        NordaVelPlayerStruct playerStruct = new NordaVelPlayerStruct();
                        XmlElement playerID = player.FirstNamed(QN_MELVIZO_WINNER_PLAYER_ID);
                        if (playerID != null)
                        {
                            playerStruct.m_playerId = playerID.BodyText();
                        }
                        XmlElement winCounte = player.FirstNamed(QN_MELVIZO_WIN_COUNT);
                        if (winCounte != null)
                        {
                            // TryParse sets winCount to 0 when the text is not an integer. The
                            // index below uses Convert.ToInt32 instead, which throws on such text
                            // and jumps to the catch, so no event is raised for the stanza.
                            Int32.TryParse(winCounte.BodyText(), out playerStruct.winCount);
                        }
                        XmlElement playInd = player.FirstNamed(QN_MELVIZO_WINNER_INDEX);
                        if (playInd != null)
                        {
                            playerStruct.m_playerIndex = Convert.ToInt32(playInd.BodyText());
                        }

                        XmlElement playerHand = player.FirstNamed(QN_MELVIZO_HAND);
                        // Each hand element becomes one cardInfoStruct holding its type name, used
                        // count and all of its cardindex values in order.
                        while (playerHand != null)
                        {
                            cardInfoStruct cardInfo = new cardInfoStruct();
                            
                            XmlElement playertype = playerHand.FirstNamed(QN_MELVIZO_HAND_TYPE);
                            if (playertype != null)
                            {
                                cardInfo.hand_Name = playertype.BodyText();
                            }
                            XmlElement playerCount = playerHand.FirstNamed(QN_MELVIZO_HAND_COUNT);
                            if (playerCount != null)
                            {
                                Int32.TryParse(playerCount.BodyText(), out cardInfo.usedCount);
                            }
                            XmlElement cardIndex = playerHand.FirstNamed(QN_MELVIZO_HAND_CARD_INDEX);
                            while (cardIndex != null)
                            {
                                // TryParse always assigns its out value, so -12 never survives:
                                // card index text that is not an integer is added to the list as
                                // 0.
                                int singleCardIndex = -12;
                                Int32.TryParse(cardIndex.BodyText(),out singleCardIndex);
                                cardInfo.cardIndex.Add(singleCardIndex);
                                cardIndex = cardIndex.NextNamed(QN_MELVIZO_HAND_CARD_INDEX);
                            }
                            playerStruct.cardUsedInfo.Add(cardInfo);
                            playerHand = playerHand.NextNamed(QN_MELVIZO_HAND);
                        }
                        // These per-player amount, reason and score values are kept as raw text
                        // and read from inside the player element. They are separate from the
                        // top-level winamount read directly under the query.
                        XmlElement winAmounte = player.FirstNamed(QN_MELVIZO_WINNER_AMOUNT);
                        if (winAmounte != null)
                        {
                            playerStruct.m_winAmount = winAmounte.BodyText();
                        }
                        XmlElement winText = player.FirstNamed(QN_MELVIZO_WINNER_TEXT);
                        if (winText != null)
                        {
                            playerStruct.m_winReason = winText.BodyText();
                        }
                        XmlElement score = player.FirstNamed(QN_MELVIZO_SCORE);
                        if (score != null)
                        {
                            playerStruct.m_score = score.BodyText();
                        }
                        retStruct.m_players.Add(playerStruct);
                        player = player.NextNamed(QN_MELVIZO_WINNER_PLAYER);
                    }
                    // isTournament is set whenever a tournament element is present, even one with
                    // neither a win nor a loss child. Counts that are not integers become 0
                    // through TryParse.
                    XmlElement tournamentCount = winner.FirstNamed(QN_MELVIZO_TOURNAMENT);
                    if (tournamentCount != null)
                    {
                        retStruct.isTournament = true;

                        //tournament win
                        XmlElement tournamentWinCount = tournamentCount.FirstNamed(QN_MELVIZO_TOURNAMENT_WIN);
                        if (tournamentWinCount != null)
                        {
                            string tournamentWinC = tournamentWinCount.BodyText();
                            Int32.TryParse(tournamentWinC, out retStruct.tournamentWinCount);
                        }

                        //tournament lose
                        XmlElement tournamentLoseCount = tournamentCount.FirstNamed(QN_MELVIZO_TOURNAMENT_LOSE);
                        if (tournamentLoseCount != null)
                        {
                            string tournamentLoseC = tournamentLoseCount.BodyText();
                            Int32.TryParse(tournamentLoseC, out retStruct.tournamentLoseCount);
                        }
                    }
                    // Reached only after the whole query has been read, so a throw anywhere above
                    // skips the event.
                    FireWinnerReceived(retStruct);
                }
            }
            catch(Exception s)
            {
                // Because the exception is caught here, HandleStanza still returns true, so a
                // malformed broadcast is still claimed and acknowledged.
                Debug.LogError(" exception caught " + s);
            }
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, so a handler removed between
        /// the check and the call does not cause a null invocation.
        /// </summary>
        protected virtual void FireWinnerReceived(NordaVelResultStruct result)
        {
            EventHandler<GenericEventArgs1<NordaVelResultStruct>> handler = OnWinnerReceived;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<NordaVelResultStruct>(result));
            }
        }

        /// <summary>
        /// Returns null when the winnerchest element is absent. Otherwise it returns a ChestSlot
        /// whose fields are copied as raw body text, and a missing child leaves its field unset.
        /// </summary>
        private ChestSlot GetWinChestDetails(XmlElement chestSlotE)
        {
            if (chestSlotE == null)
                return null;

            ChestSlot chestSlot = new ChestSlot();

            var slotE = chestSlotE.FirstNamed(QN_MELVIZO_CHESTINFO_SLOT);
            if (slotE != null)
                chestSlot.slot = slotE.BodyText();

            var chestIDE = chestSlotE.FirstNamed(QN_MELVIZO_CHESTINFO_CHEST_ID);
            if (chestIDE != null)
                chestSlot.chestID = chestIDE.BodyText();

            var unlock_gemsE = chestSlotE.FirstNamed(QN_MELVIZO_CHESTINFO_UNLOCK_GEMS);
            if (unlock_gemsE != null)
                chestSlot.unlock_gems = unlock_gemsE.BodyText();

            var cardcountE = chestSlotE.FirstNamed(QN_MELVIZO_CHESTINFO_CARDCOUNT);
            if (cardcountE != null)
                chestSlot.cardcount = cardcountE.BodyText();

            var goldE = chestSlotE.FirstNamed(QN_MELVIZO_CHESTINFO_GOLD);
            if (goldE != null)
                chestSlot.money = goldE.BodyText();

            var arenaE = chestSlotE.FirstNamed(QN_MELVIZO_CHESTINFO_ARENA);
            if (arenaE != null)
                chestSlot.arena = arenaE.BodyText();

            var unlockdurationE = chestSlotE.FirstNamed(QN_MELVIZO_CHESTINFO_UNLOCK_DURATION);
            if (unlockdurationE != null)
                chestSlot.unlockduration = unlockdurationE.BodyText();

            var time_remaining = chestSlotE.FirstNamed(QN_MELVIZO_CHESTINFO_TIME_REMAINING_SLOT);
            if (time_remaining != null)
                chestSlot.timeRemaining = time_remaining.BodyText();

            var lock_stateE = chestSlotE.FirstNamed(QN_MELVIZO_CHESTINFO_LOCK_STATE);
            if (lock_stateE != null)
                chestSlot.lockstate = lock_stateE.BodyText();

            return chestSlot;
        }
    }
}
