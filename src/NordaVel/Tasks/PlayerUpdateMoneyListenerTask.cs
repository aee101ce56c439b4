/*
 * Listens for server-pushed XMPP IQ stanzas whose query child is in the update-money namespace,
 * acknowledges each one with an IQ result, and turns "set" requests into a PlayerInfoData snapshot
 * raised through OnPlayerUpdateMoneyReceived. HandleStanza queues the stanza so that ProcessStart
 * can later pop it and send the acknowledgement. It also parses the stanza immediately, so
 * subscribers are notified from the stanza-delivery call rather than from the task's run loop.
 * ParseResponse reads each field from children of the query element and leaves most PlayerInfoData
 * members untouched when their tag is absent; numeric text that does not parse becomes 0.
 * Tournament levels are the only repeated element and are walked as a list of siblings.
 */
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.XMLLite;
using libjingleCSharp.Interfaces.XMLLite;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using System;
using NordaVel.Structs;
using UnityEngine;

namespace NordaVel.Tasks
{

	public class PlayerUpdateMoneyListenerTask : XmppTask {

		#region XML Constant Values
		/// <summary>
		/// Every tag below is qualified with this one namespace, so the server's child elements
		/// must carry it as well or FirstNamed will not match them. The single "level" name serves
		/// for the player level, for each tournament level entry, and for the number inside that
		/// entry.
		/// </summary>
		protected static readonly string NS_MELVIZO_PLAYER_UPDATEMONEY = "cryl:iq:updatemoney";
		
        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_QUERY = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "query");
        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_MONEY = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "money");
        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_GEMS = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "diamonds");
        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_TROPHIES = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "trophies");
        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_MESSAGE = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "message");

        protected static readonly QName QN_MELVIZO_PLAYER_LEVEL = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "level");
        protected static readonly QName QN_MELVIZO_PLAYER_ARENA = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "arena");
        protected static readonly QName QN_MELVIZO_PLAYER_ARENA_BOOT = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "arenaboot");
        protected static readonly QName QN_MELVIZO_PLAYER_MAX_LEVEL = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "maxlevel");
		protected static readonly QName QN_MELVIZO_PLAYER_ENABLE_TOURNAMENT = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "enabletournament");
		protected static readonly QName QN_MELVIZO_PLAYER_TOURNAMENT_INFO = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "tournamentinfo");
		protected static readonly QName QN_MELVIZO_PLAYER_TOURNAMENT_LEVELS = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "tournamentlevels");
		protected static readonly QName QN_MELVIZO_PLAYER_TOURNAMENT_RANK = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "tournamentrank");
		protected static readonly QName QN_MELVIZO_PLAYER_TOURNAMENT_LEVEL_BUYIN = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "buyin");
		protected static readonly QName QN_MELVIZO_PLAYER_TOURNAMENT_LEVEL_RAKE = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "rake");
		protected static readonly QName QN_MELVIZO_PLAYER_TOURNAMENT_LEVEL_WINAMT = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "winamount");
		protected static readonly QName QN_MELVIZO_PLAYER_TOURNAMENT_LEVEL_DISABLE = new QName (true, NS_MELVIZO_PLAYER_UPDATEMONEY, "disable");

        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_VARIATION = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "variation");
        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_VARIATION_SHOW = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "show");
        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_VARIATION_ENABLE = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "enable");
        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_VARIATION_DISABLE_MSG = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "disablemsg");

        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_CURRENT_LEVEL_INFO = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "clevelinfo");
        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_CURRENT_LEVEL_LEVEL = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "clevel");
        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_CURRENT_LEVEL_MONEY = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "cmoney");

        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_NEXT_LEVEL_INFO = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "nlevelinfo");
        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_NEXT_LEVEL_LEVEL = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "nlevel");
        protected static readonly QName QN_MELVIZO_PLAYER_UPDATEMONEY_NEXT_LEVEL_MONEY = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "nmoney");

        protected static readonly QName QN_MELVIZO_PLAYER_VIP_TABLE_ENABLED = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "vipactive");

        protected static readonly QName QN_MELVIZO_CHARACTERDETAIL_TOTAL_AMRIT = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "total_amrit");

		protected static readonly QName QN_MELVIZO_PLAYER_PLAYSTATS = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "playstats");
		protected static readonly QName QN_MELVIZO_PLAYER_CARD_UNLOCK = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "cardunlock");
		protected static readonly QName QN_MELVIZO_PLAYER_TOTAL_GAME = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "totalgame");
		protected static readonly QName QN_MELVIZO_PLAYER_WIN_GAME = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "wingame");
		protected static readonly QName QN_MELVIZO_PLAYER_WIN_STREAK = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "winstreak");
		protected static readonly QName QN_MELVIZO_PLAYER_TOTAL_WINNINGS = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "totalwinnings");
		protected static readonly QName QN_MELVIZO_PLAYER_TRAIL_PERCENTAGE = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "trailcount");

		protected static readonly QName QN_MELVIZO_PLAYER_CHALLENGESTATS = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "challengestats");
		protected static readonly QName QN_MELVIZO_PLAYER_CHALLENGE_WIN = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "challengewin");
		protected static readonly QName QN_MELVIZO_PLAYER_CHALLENGE_LOSS = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "challengeloss");

		protected static readonly QName QN_MELVIZO_PLAYER_CROWN_WON = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "crownswon");
		protected static readonly QName QN_MELVIZO_PLAYER_TOURNAMENT_ENABLE = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "tournament_enable");
		protected static readonly QName QN_MELVIZO_PLAYER_TOURNAMENT_REASON = new QName(true, NS_MELVIZO_PLAYER_UPDATEMONEY, "tournament_reason");
		#endregion XML Constant Values



		/// <summary>
		/// Registers under the parent task at HL_TYPE handler level; the task only does work once a
		/// matching stanza has been queued.
		/// </summary>
		public PlayerUpdateMoneyListenerTask(Task parent) : base(parent ,HandlerLevel.HL_TYPE)
		{
		}

		/// <summary>
		/// Raised once for each accepted "set" IQ that has a query child, from inside HandleStanza;
		/// handlers receive a freshly built PlayerInfoData each time.
		/// </summary>
		public event EventHandler<GenericEventArgs1<PlayerInfoData>> OnPlayerUpdateMoneyReceived;


		#region implemented abstract members of Task

		/// <summary>
		/// Handles one queued stanza per pass. STATE_BLOCKED parks the task until QueueStanza adds
		/// more, and STATE_START makes it run again to pick up the next stanza. Parsing has already
		/// happened in HandleStanza, so this step only sends the acknowledgement.
		/// </summary>
		protected override TaskState ProcessStart ()
		{
			var stanza = NextStanza ();
			if (stanza == null) {
				return TaskState.STATE_BLOCKED;
			}
			SendResponseToServer (stanza);
			return TaskState.STATE_START;
		}

		/// <summary>
		/// Replies with an IQ result that MakeIqResult builds from the incoming stanza. This is
		/// sent for every queued stanza, whatever its type attribute.
		/// </summary>
		protected void SendResponseToServer(XmlElement stanza)
		{
			XmlElement response = MakeIqResult (stanza);
			SendStanza (response);
		}

		/// <summary>
		/// Claims only IQ stanzas that have an update-money query child; returning false lets other
		/// handlers see everything else. A claimed stanza is both queued and parsed here, so event
		/// handlers run on the call that delivered the stanza and not in ProcessStart.
		/// </summary>
		public override bool HandleStanza (XmlElement stanza)
		{
			if (stanza != null) {
				XmlElement query = stanza.FirstNamed (QN_MELVIZO_PLAYER_UPDATEMONEY_QUERY);
				if (!stanza.Name().Equals (XmppConstants.QN_IQ) || query == null) {
					return false;
				}
				// Queueing comes before parsing so the stanza is held for its acknowledgement even
				// when ParseResponse ignores it. Types other than "set" still get an IQ result but
				// raise no event.
				QueueStanza (stanza);

				ParseResponse(stanza);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns the body text of the first child with the given name, or an empty string when
		/// there is none, so callers cannot tell a missing tag from an empty one.
		/// </summary>
		private string getValueFromPacket (QName tagName, XmlElement parent)
		{
			var item = parent.FirstNamed (tagName);
			if (item != null) {
				return item.BodyText ();
			}
			return string.Empty;
		}

		/// <summary>
		/// int.TryParse writes 0 to its out value on failure. "42" gives 42, while "", "abc", "4.5"
		/// or "3000000000" (beyond int range) all give 0.
		/// </summary>
		private static int toIntOrZero (string text)
		{
			int value;
			int.TryParse (text, out value);
			return value;
		}

		protected void ParseResponse(XmlElement stanza)
		{
			// Logged at error level for every IQ that reaches parsing, including ones then skipped
			// because they are not "set".
			Debug.LogError ("****************** update money received");
			// Only "set" pushes produce an event, although other types were already queued and so
			// are still acknowledged.
			if (stanza.Attr (XmppConstants.QN_TYPE).Equals (XmppConstants.STR_SET)) {
				var query = stanza.FirstNamed (QN_MELVIZO_PLAYER_UPDATEMONEY_QUERY);
				if (query != null) {
					PlayerInfoData infoData = new PlayerInfoData ();
					// Parsed only when the text is non-empty. A missing or empty total_amrit keeps
					// the initial value of totalAmritAllowed, while non-numeric text overwrites it
					// with 0 because TryParse zeroes its out argument.
					string totalAmritAllowed = getValueFromPacket (QN_MELVIZO_CHARACTERDETAIL_TOTAL_AMRIT, query);
					if(!string.IsNullOrEmpty(totalAmritAllowed))
						int.TryParse (totalAmritAllowed, out infoData.totalAmritAllowed);
					
					// Play statistics are copied as raw strings without parsing. A missing
					// playstats block, or a missing child inside it, leaves the matching field
					// untouched; the "trailcount" tag fills trailPercentage.
					var playerStats = query.FirstNamed(QN_MELVIZO_PLAYER_PLAYSTATS);
					if(playerStats!= null){
						var cardUnlocked = playerStats.FirstNamed(QN_MELVIZO_PLAYER_CARD_UNLOCK);
						if(cardUnlocked != null){
							infoData.cardUnlocked = cardUnlocked.BodyText();
						}
						var totalGame = playerStats.FirstNamed(QN_MELVIZO_PLAYER_TOTAL_GAME);
						if(totalGame != null){
							infoData.totalGame = totalGame.BodyText();
						}
						var winGame = playerStats.FirstNamed(QN_MELVIZO_PLAYER_WIN_GAME);
						if(winGame != null){
							infoData.winGame = winGame.BodyText();
						}
						// Logs whatever winGame holds, which is its initial value when the tag was
						// absent.
						Debug.LogError("win game "+infoData.winGame);
						var winStreak = playerStats.FirstNamed(QN_MELVIZO_PLAYER_WIN_STREAK);
						if(winStreak != null){
							infoData.winStreak = winStreak.BodyText();
						}
						var totalWinnings = playerStats.FirstNamed(QN_MELVIZO_PLAYER_TOTAL_WINNINGS);
						if(totalWinnings != null){
							infoData.totalWinnings = totalWinnings.BodyText();
						}
						var trailPercentage = playerStats.FirstNamed(QN_MELVIZO_PLAYER_TRAIL_PERCENTAGE);
						if(trailPercentage != null){
							infoData.trailPercentage = trailPercentage.BodyText();
						}
					}
					// Follows the same pattern as playstats: the challenge counts stay as text.
					var challengeStats = query.FirstNamed(QN_MELVIZO_PLAYER_CHALLENGESTATS);
					if(challengeStats != null){
						var challengeWin = challengeStats.FirstNamed(QN_MELVIZO_PLAYER_CHALLENGE_WIN);
						if(challengeWin != null){
							infoData.challengeWin = challengeWin.BodyText();
						}
						var challengeLoss = challengeStats.FirstNamed(QN_MELVIZO_PLAYER_CHALLENGE_LOSS);
						if(challengeLoss != null){
							infoData.challengeLoss = challengeLoss.BodyText();
						}
					}
					var crownWon = query.FirstNamed(QN_MELVIZO_PLAYER_CROWN_WON);
					if(crownWon != null){
						// A crownswon tag with non-numeric text sets crownWon to 0; only an absent
						// tag leaves the field alone.
						int.TryParse(crownWon.BodyText(), out infoData.crownWon);
					}
					var tournamentEnable = query.FirstNamed(QN_MELVIZO_PLAYER_TOURNAMENT_ENABLE);
					if(tournamentEnable != null){
						// bool.TryParse accepts "true" or "false" in any letter case, with
						// surrounding whitespace. Anything else, such as "1" or "yes", gives
						// false.
						bool.TryParse(tournamentEnable.BodyText(), out infoData.isTournamentEnabled);
					}
					var tournamentDisableReason = query.FirstNamed(QN_MELVIZO_PLAYER_TOURNAMENT_REASON);
					if(tournamentDisableReason != null){
						infoData.tournamentDisableReason = tournamentDisableReason.BodyText();
					}
					// Money, diamonds and trophies are stored as text; the diamonds tag fills the
					// gems field.
					var moneyNode = query.FirstNamed (QN_MELVIZO_PLAYER_UPDATEMONEY_MONEY);
					if (moneyNode != null) {
						infoData.money = moneyNode.BodyText ();
					}
					var gemsNode = query.FirstNamed (QN_MELVIZO_PLAYER_UPDATEMONEY_GEMS);
					if (gemsNode != null) {
						infoData.gems = gemsNode.BodyText ();
					}
					var trophiesNode = query.FirstNamed (QN_MELVIZO_PLAYER_UPDATEMONEY_TROPHIES);
					if (trophiesNode != null) {
						infoData.trophies = trophiesNode.BodyText ();
					}
					var messageNode = query.FirstNamed (QN_MELVIZO_PLAYER_UPDATEMONEY_MESSAGE);
					if (messageNode != null) {
						infoData.message = messageNode.BodyText ();
					}
					var levelNode = query.FirstNamed (QN_MELVIZO_PLAYER_LEVEL);
					if (levelNode != null) {
						infoData.level = levelNode.BodyText ();
					}
					var arenaNode = query.FirstNamed (QN_MELVIZO_PLAYER_ARENA);
					if (arenaNode != null) {
						infoData.arena = arenaNode.BodyText ();
					}
					var arenaBootNode = query.FirstNamed (QN_MELVIZO_PLAYER_ARENA_BOOT);
					if (arenaBootNode != null) {
						infoData.arenaBoot = arenaBootNode.BodyText ();
					}
					var maxLevelNode = query.FirstNamed (QN_MELVIZO_PLAYER_MAX_LEVEL);
					if (maxLevelNode != null) {
						infoData.maxLevel = maxLevelNode.BodyText ();
					}
					// Only the presence of enabletournament matters and its body is ignored. An
					// absent tag sets the flag to false rather than leaving it unchanged.
					var enableTournamentNode = query.FirstNamed (QN_MELVIZO_PLAYER_ENABLE_TOURNAMENT);
					infoData.enableTournament = enableTournamentNode != null;

					var tournamentInfoNode = query.FirstNamed (QN_MELVIZO_PLAYER_TOURNAMENT_INFO);
					if (tournamentInfoNode != null) {
						infoData.tournamentInfo = tournamentInfoNode.BodyText ();
					}
					var tournamentrankNode = query.FirstNamed (QN_MELVIZO_PLAYER_TOURNAMENT_RANK);
					// A missing rank becomes 0, as does an empty or non-numeric body or a value
					// outside the int range.
					infoData.tournamentRank = tournamentrankNode == null ? 0 : toIntOrZero(tournamentrankNode.BodyText ());

					// Each tournament entry is a "level" element inside tournamentlevels. It holds
					// its own nested "level" with the number, plus buyin, rake, winamount and an
					// optional disable marker.
					var tournamentLevelsNode = query.FirstNamed (QN_MELVIZO_PLAYER_TOURNAMENT_LEVELS);
					if (tournamentLevelsNode != null) {
						var tournamentLevel = tournamentLevelsNode.FirstNamed (QN_MELVIZO_PLAYER_LEVEL);
						if (tournamentLevel != null) {
							// Appends one TournamentLevel per entry in document order, so the list
							// order follows the server's order; for example, three entries yield
							// three items.
							while (tournamentLevel != null) {
								TournamentLevel level = new TournamentLevel ();
								var tournamentLevelNode = tournamentLevel.FirstNamed (QN_MELVIZO_PLAYER_LEVEL);
								if (tournamentLevelNode != null) {
									// Like the rank, these read as 0 on an empty or non-numeric
									// body. Fields whose tag is missing keep whatever
									// TournamentLevel starts with.
									level.mLevel = toIntOrZero (tournamentLevelNode.BodyText ());
								}

								var tournamentBuyinNode = tournamentLevel.FirstNamed (QN_MELVIZO_PLAYER_TOURNAMENT_LEVEL_BUYIN);
								if (tournamentBuyinNode != null) {
									level.mBuyIn = toIntOrZero (tournamentBuyinNode.BodyText ());
								}

								var tournamentRakeNode = tournamentLevel.FirstNamed (QN_MELVIZO_PLAYER_TOURNAMENT_LEVEL_RAKE);
								if (tournamentRakeNode != null) {
									level.mRake = toIntOrZero(tournamentRakeNode.BodyText ());
								}

								var tournamentWinAmtNode = tournamentLevel.FirstNamed (QN_MELVIZO_PLAYER_TOURNAMENT_LEVEL_WINAMT);
								if (tournamentWinAmtNode != null) {
									level.mWinAmt = toIntOrZero(tournamentWinAmtNode.BodyText ());
								}

								var tournamentDisableNode = tournamentLevel.FirstNamed (QN_MELVIZO_PLAYER_TOURNAMENT_LEVEL_DISABLE);
								// As with enabletournament, the disable tag counts by its presence
								// alone.
								level.disable = tournamentDisableNode != null;

								infoData.tournamentLevels.Add (level);
								// NextNamed moves to the next sibling with the same name and
								// returns null after the last one, which ends the loop.
								tournamentLevel = tournamentLevel.NextNamed (QN_MELVIZO_PLAYER_LEVEL);
							}
						}
					}

                    // Variation settings are read as a cascade: enable is consulted only when show
                    // is true, and disablemsg only when the variation then counts as disabled.
                    var variationNode = query.FirstNamed(QN_MELVIZO_PLAYER_UPDATEMONEY_VARIATION);
                    if (variationNode != null )
                    {
                        var showVariationNode = variationNode.FirstNamed(QN_MELVIZO_PLAYER_UPDATEMONEY_VARIATION_SHOW);
                        if (showVariationNode != null)
                        {
                           // The comparison lowercases but does not trim, so "TRUE" counts as true
                           // while " true" or "1" count as false. This is stricter than the
                           // bool.TryParse used for tournament_enable.
                           infoData.ShowVariationButton = showVariationNode.BodyText().ToLower().Equals("true") ? true : false;
                           if (infoData.ShowVariationButton)
                           {
                              var isVariationEnabled = variationNode.FirstNamed(QN_MELVIZO_PLAYER_UPDATEMONEY_VARIATION_ENABLE);
                                  if (isVariationEnabled != null)
                                  {
                                     infoData.IsVariationEnabled = isVariationEnabled.BodyText().ToLower().Equals("true") ? true : false;
                           }

                                // This check also runs when the enable tag is missing, in which
                                // case IsVariationEnabled still holds its initial value from
                                // PlayerInfoData.
                                if (!infoData.IsVariationEnabled)
                                {
                                   var variationDisabledMessage = variationNode.FirstNamed(QN_MELVIZO_PLAYER_UPDATEMONEY_VARIATION_DISABLE_MSG);
                                   if (variationDisabledMessage != null)
                                   {
                                       infoData.VariationDisabledMessage = variationDisabledMessage.BodyText();    
                                   }
                                }
                           }
                        }
                    }

                    // When clevelinfo is present, both currentLevelMoney and currentLevel are
                    // assigned, each set to 0 for a missing or unparseable child; when it is
                    // absent, neither field is touched. Money is parsed as long, so a value like
                    // "5000000000" survives here, although toIntOrZero would turn it into 0.
                    var currentLevelInfoNode = query.FirstNamed(QN_MELVIZO_PLAYER_UPDATEMONEY_CURRENT_LEVEL_INFO);
                    if (currentLevelInfoNode != null )
                    {
                        var currentLevelMoneyNode = currentLevelInfoNode.FirstNamed(QN_MELVIZO_PLAYER_UPDATEMONEY_CURRENT_LEVEL_MONEY);
                        long currentLevelMoney = 0;
                        if (currentLevelMoneyNode != null)
                        {
                            long.TryParse(currentLevelMoneyNode.BodyText(), out currentLevelMoney);
                        }
                        infoData.currentLevelMoney = currentLevelMoney;

                        var currentLevelNode = currentLevelInfoNode.FirstNamed(QN_MELVIZO_PLAYER_UPDATEMONEY_CURRENT_LEVEL_LEVEL);
                        int currentLevel = 0;
                        if (currentLevelNode != null)
                        {
                            int.TryParse(currentLevelNode.BodyText(), out currentLevel);
                        }
                        infoData.currentLevel = currentLevel;
                    }

                    // Mirrors the current-level block for nlevelinfo: nextLevelMoney is parsed as
                    // long and nextLevel as int, each 0 when missing or unparseable.
                    var nextLevelNode = query.FirstNamed(QN_MELVIZO_PLAYER_UPDATEMONEY_NEXT_LEVEL_INFO);
                    if (nextLevelNode != null)
                    { 
                        var nextLevelMoneyNode = nextLevelNode.FirstNamed(QN_MELVIZO_PLAYER_UPDATEMONEY_NEXT_LEVEL_MONEY);
                        long nextLevelMoney = 0;
                        if (nextLevelMoneyNode != null)
                        {
                            long.TryParse(nextLevelMoneyNode.BodyText(), out nextLevelMoney);
                        }
                        infoData.nextLevelMoney = nextLevelMoney;

                        var nextLevelNode1 = nextLevelNode.FirstNamed(QN_MELVIZO_PLAYER_UPDATEMONEY_NEXT_LEVEL_LEVEL);
                        int nextLevel = 0;
                        if (nextLevelNode1 != null)
                        {
                            int.TryParse(nextLevelNode1.BodyText(), out nextLevel);
                        }
                        infoData.nextLevel = nextLevel;
                    }

                    // Raised only after every block above has been read, so handlers see the whole
                    // snapshot at once.
                    FirePlayerUpdateMoneyReceived(infoData);
				}
			}
		}
		/// <summary>
		/// Copies the event delegate into a local before the null check, so an unsubscribe on
		/// another thread between the check and the call cannot leave a null to invoke. The method
		/// is virtual so a subclass can intercept or replace delivery.
		/// </summary>
		protected virtual void FirePlayerUpdateMoneyReceived(PlayerInfoData infoData){
			EventHandler<GenericEventArgs1<PlayerInfoData>> handler = OnPlayerUpdateMoneyReceived;
			if (handler != null) {
				handler(this, new GenericEventArgs1<PlayerInfoData>(infoData));
			}
		}

        #endregion
    }
}
