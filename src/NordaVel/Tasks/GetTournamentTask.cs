/*
 * Requests tournament details from a server over XMPP and delivers the reply as a TournamentStruct
 * through an event. A caller runs getTournamentInfo while the task is still in its initial state
 * to build the iq. ProcessStart then sends it, and the task waits in the response state.
 * HandleStanza accepts only the reply iq whose id matches the one generated for the request. It
 * queues that reply so ProcessResponse can finish the task, and parses it at once. ParseResponse
 * raises the error event for a non-result reply; otherwise it reads each tournament element
 * through parseData and raises the success event with the collected details.
 */
using System;
using UnityEngine;
using System.Text;

using libjingleCSharp;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;

namespace NordaVel.Tasks
{
    public class GetTournamentTask : XmppTask
    {
        #region Constructors
        /// <summary>
        /// Sets a 30 second timeout on the task as soon as it is constructed, before any request is
        /// built.
        /// </summary>
        public GetTournamentTask(Task parent)
            : base(parent, HandlerLevel.HL_SINGLE)
        {
            set_timeout_seconds(30);
        }
        #endregion

        #region Event Definition
        /// <summary>
        /// Raised from ParseResponse with one TournamentStruct that gathers every parsed
        /// tournament. It fires synchronously during stanza handling, before the task reaches the
        /// done state.
        /// </summary>
        public event EventHandler<GenericEventArgs1<NordaVel.Structs.TournamentStruct>> OnGetTournamentSuccess;
        /// <summary>
        /// Carries the text of the query/error child of a failed reply, or a fixed fallback message
        /// when that child is absent.
        /// </summary>
        public event EventHandler<GenericEventArgs1<string>> OnGetTournamentError;
        #endregion
        #region Protocol Specific Members
        

        /// <summary>
        /// Every element name below is qualified by this namespace, so children of the reply must
        /// carry it for FirstNamed and NextNamed to find them.
        /// </summary>
        protected static readonly string NS_MELVIZO_PLAYER_SPAWN = "cryl:iq:tournamentinfo";
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_QUERY = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "query");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_ERROR = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "error");

        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_TYPE       = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "tournament");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_NAME       = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "name");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_START_TIME = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "start_time");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_END_TIME   = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "end_time");
        /// <summary>
        /// Only the presence of this element is checked; its text is never read.
        /// </summary>
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_STATE      = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "inprogress");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_ID         = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "id");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_JOIN_FEE   = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "join_fee");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_MATCH_WIN_COUNT = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "win");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_MATCH_LOOSE_COUNT = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "lose");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_TOTAL_MATCHS   = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "total_game");

        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_PRIZE      = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "prize");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_PRIZE_NAME = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "prize_name");
        
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_CHEST_TYPE    = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "chest");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_CHEST_ID      = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "chestid");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_CHEST_DATA    = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "chest_data");

        protected static readonly QName QN_MELVIZO_GET_RULE  = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "rule");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_RULE_ID  = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "ruleid");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_HEADER   = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "header");
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_IMAGE_URL = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "imgurl");
        
        
        /// <summary>
        /// Read inside each rule element as that rule's description.
        /// </summary>
        protected static readonly QName QN_MELVIZO_GET_TOURNAMENT_CHEST_DISCRIPTION  = new QName(true, NS_MELVIZO_PLAYER_SPAWN, "desc");
        #endregion
        #region Attributes
        /// <summary>
        /// Static counter shared by every instance, so each request built in the process gets a
        /// distinct id suffix.
        /// </summary>
        protected static int next_id = 0;
        /// <summary>
        /// Id of the pending request; HandleStanza only accepts replies carrying it.
        /// </summary>
        private string id_;
        /// <summary>
        /// Request built by getTournamentInfo and sent later by ProcessStart.
        /// </summary>
        private XmlElement stanza_ = null;
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds the request but does not send it. The iq has type set and carries an empty query
        /// in the tournament namespace. It returns BADSTATE, leaving id_ and stanza_ unchanged,
        /// when the task has already left its initial state or no server is given.
        /// </summary>
        public XmppReturnStatus getTournamentInfo(Jid server)
        {
            if ((GetState() != TaskState.STATE_INIT) || server == null)
            {
                return XmppReturnStatus.XMPP_RETURN_BADSTATE;
            }
            id_ = NextId();
            XmlElement iq = MakeIq(XmppConstants.STR_SET, server, id_);
            XmlElement query = new XmlElement(QN_MELVIZO_GET_TOURNAMENT_QUERY, true);
            iq.AddElement(query);

            stanza_ = iq;
            return XmppReturnStatus.XMPP_RETURN_OK;
        }
        #endregion

        #region Overrides
        
        /// <summary>
        /// Runs the base teardown, then drops all subscribers so no handler is invoked or kept
        /// referenced afterwards.
        /// </summary>
        public override void Destructor()
        {
            base.Destructor();
            OnGetTournamentSuccess = null;
            OnGetTournamentError = null;
        }
        protected override TaskState OnTimeout()
        {
            return base.OnTimeout();
        }
        /// <summary>
        /// Post-increment makes the first id GetTournamentTask0, the next GetTournamentTask1, and
        /// so on.
        /// </summary>
        protected string NextId()
        {
            StringBuilder buf = new StringBuilder("GetTournamentTask");
            buf.Append(next_id++);
            return buf.ToString();
        }
        /// <summary>
        /// Sends the stanza prepared by getTournamentInfo. A failed send ends the task in the error
        /// state; otherwise it moves on to wait for the reply.
        /// </summary>
        protected override TaskState ProcessStart()
        {
            if (SendStanza(stanza_) != XmppReturnStatus.XMPP_RETURN_OK)
            {
                return TaskState.STATE_ERROR;
            }
            return TaskState.STATE_RESPONSE;
        }
        /// <summary>
        /// Parsing already happened in HandleStanza, so this only consumes the queued reply and
        /// finishes. With nothing queued it stays blocked until a reply arrives.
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
            // JID_EMPTY lets the reply come from any sender, as long as it is a response iq
            // carrying id_.
            Jid jid = XmppConstants.JID_EMPTY;
            // Stanzas that don't match are left alone, and false is returned.
            if (!MatchResponseIqFromArbitrary(stanza, jid, id_))
                return false;

            // Queueing lets ProcessResponse complete the task; the events then fire synchronously
            // from this call.
            QueueStanza(stanza);
            ParseResponse(stanza);
            return true;
        }
        #endregion

        protected void ParseResponse(XmlElement stanza)
        {
            // Any type other than result is reported through the error event, and no tournament
            // data is parsed.
            if(!stanza.Attr(XmppConstants.QN_TYPE).Equals(XmppConstants.STR_RESULT))
            {
                string failReason;

                XmlElement queryErrorParent = stanza.FirstNamed(QN_MELVIZO_GET_TOURNAMENT_QUERY);
                // The error text is looked up as a child of query in this namespace, not as a
                // standard XMPP error element.
                XmlElement error = queryErrorParent != null ? queryErrorParent.FirstNamed(QN_MELVIZO_GET_TOURNAMENT_ERROR) : null;
                if (error != null)
                    failReason = error.BodyText();
                else
                    failReason = "Error occured while getting tournament details";
                FireGetTournamentError(failReason);
                return;
            }
           
            XmlElement queryParent = stanza.FirstNamed(QN_MELVIZO_GET_TOURNAMENT_QUERY);
            // A result without a query element raises neither event.
            if (queryParent != null)
            {
                // One struct collects all tournaments. With no tournament children, the new struct
                // is sent with nothing added to it.
                TournamentStruct tournamentDetails = new TournamentStruct();
                XmlElement tournament = queryParent.FirstNamed(QN_MELVIZO_GET_TOURNAMENT_TYPE);
                // Walks the sibling tournament elements in document order and parses each one into
                // its own struct before adding it.
                while(tournament != null)
                {
                    TournamentStruct playerInfo;
                    parseData(tournament, out playerInfo);
                    tournamentDetails.Add(playerInfo);
                    tournament = tournament.NextNamed(QN_MELVIZO_GET_TOURNAMENT_TYPE);
                }

                FireGetTournamentSuccess(tournamentDetails);
            }
        }

        /// <summary>
        /// Fills one struct from a single tournament element. Text fields default to empty strings
        /// through getValueFromPacket. Numeric fields fall back to zero because TryParse sets its
        /// output to 0 on failure: a start_time of "abc", or none at all, gives setTime(0).
        /// </summary>
        private void parseData(XmlElement parent_, out TournamentStruct tourneyData_)
        {
            tourneyData_ = new TournamentStruct();

            string tournamentName   = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_NAME,  parent_);
            string tournamentStartTime = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_START_TIME, parent_);
            string tournamentEndTime =   getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_END_TIME,   parent_);
            string tournamentFee    = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_JOIN_FEE, parent_);
            string tournamentWinCount   = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_MATCH_WIN_COUNT,  parent_);
            string tournamentLooseCount = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_MATCH_LOOSE_COUNT, parent_);
            string tournamentGameCount  = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_TOTAL_MATCHS, parent_);
            string tournamentId = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_ID, parent_);

            tourneyData_.tournamentName = tournamentName;
            tourneyData_.tournamentId = tournamentId;

            long timeValue = 0;
            long.TryParse(tournamentStartTime, out timeValue);
            tourneyData_.setTime(timeValue);

            timeValue = 0;
            // Unlike the start time, setEndTime is only called when end_time exists. The text read
            // from that same element earlier is replaced here.
            XmlElement tourEndTime = parent_.FirstNamed(QN_MELVIZO_GET_TOURNAMENT_END_TIME);
            if (tourEndTime != null)
            {
                tournamentEndTime = tourEndTime.BodyText();
                long.TryParse(tournamentEndTime, out timeValue);
                tourneyData_.setEndTime(timeValue);
            }

            long joinFee = 0;
            long.TryParse(tournamentFee, out joinFee);
            tourneyData_.SetJoinFee(joinFee);

            // Presence alone marks the tournament in progress; when the element is absent,
            // setTournamentState is not called.
            XmlElement state = parent_.FirstNamed(QN_MELVIZO_GET_TOURNAMENT_STATE);
            if(state != null)
            {
                tourneyData_.setTournamentState(TournamentStateEnum.IN_PROGRESS);
            }
            
            string tournamentChestData = string.Empty;
            string tournamentChestType = string.Empty;
            string tournamentPrizeName = string.Empty;

            // Prize children are read only from inside prize. Without it, the chest data, chest
            // type and prize name stay empty and chestId is not assigned.
            XmlElement tournamentPrice     = parent_.FirstNamed(QN_MELVIZO_GET_TOURNAMENT_PRIZE);
            if (tournamentPrice != null)
            {
                tournamentPrizeName = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_PRIZE_NAME, tournamentPrice);
                tournamentChestType = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_CHEST_TYPE, tournamentPrice);
                tournamentChestData = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_CHEST_DATA, tournamentPrice);
                tourneyData_.chestId = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_CHEST_ID, tournamentPrice);
            }

            XmlElement ruleList = parent_.FirstNamed(QN_MELVIZO_GET_RULE);

            // An exception inside a rule stops the remaining rules, but it is logged, and parsing
            // of counts, prize and state still goes on.
            try
            {
                // Each rule sibling yields an id, header, image url and description, with empty
                // strings for missing children.
                while (ruleList != null)
                {
                    string ruleId = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_RULE_ID, ruleList);
                    string ruleHeader = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_HEADER, ruleList);
                    string ruleImageUrl = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_IMAGE_URL, ruleList);
                    string ruleDesc = getValueFromPacket(QN_MELVIZO_GET_TOURNAMENT_CHEST_DISCRIPTION, ruleList);
                    tourneyData_.parseRoolList(ruleId, ruleImageUrl, ruleHeader, ruleDesc);
                    ruleList = ruleList.NextNamed(QN_MELVIZO_GET_RULE);
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("exception >>>>>>>>>>>>>>>>>>>>>>>ruletournament    " + e);
            }

            UnityEngine.Debug.Log(" [rules] tourneyData_ rules list count " + tourneyData_.ruleList.Count);

            int winCount   = 0;
            int looseCount = 0;
            int totalGameCount = 0;


            // A win text of "12" parses to 12; empty or non-numeric text becomes 0.
            int.TryParse(tournamentWinCount, out winCount);
            int.TryParse(tournamentLooseCount, out looseCount);
            int.TryParse(tournamentGameCount, out totalGameCount);

            tourneyData_.setWinCount(winCount);
            tourneyData_.setLoseCount(looseCount);
            tourneyData_.setTotalGameCount(totalGameCount);

            // Chest data and chest type are handed over only after the counts are set; both are
            // empty strings when no prize element was present.
            tourneyData_.parsePrizeData(tournamentChestData, tournamentChestType);
            
            // Called last, after every other setter has run on the struct.
            tourneyData_.setState();
        }

        /// <summary>
        /// Returns the body text of the first matching child, or an empty string when it is absent,
        /// so callers never receive null for a missing element.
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
        #region Event Fire
        protected virtual void FireGetTournamentSuccess(NordaVel.Structs.TournamentStruct playerInfo_)
        {
            // Copying the delegate to a local avoids a race where the last subscriber leaves
            // between the null check and the call.
            EventHandler<GenericEventArgs1<NordaVel.Structs.TournamentStruct>> oldEvent = OnGetTournamentSuccess;
            if (oldEvent != null)
            {
                oldEvent(this, new GenericEventArgs1<NordaVel.Structs.TournamentStruct>(playerInfo_));
            }
        }
        protected virtual void FireGetTournamentError(string errorStr_)
        {
            // Same local copy as on the success path.
            EventHandler<GenericEventArgs1<string>> oldEvent = OnGetTournamentError;
            if (oldEvent != null)
            {
                oldEvent(this, new GenericEventArgs1<string>(errorStr_));
            }
        }
        #endregion
    }
}
