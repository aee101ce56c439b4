/*
 * Holds one tournament's schedule, join fee, win/loss/game counters, prize table and rules, and
 * turns them into a TournamentStateEnum through setState. Each data setter raises
 * OnTournamentUpdated with tournamentId, so listeners refresh after every update, while
 * setTournamentState raises it only on an actual change. setState reads the counters and times, so
 * it should run after they are set.
 */
using System.Collections.Generic;
using System;

using NordaVel.Helpers;
using NordaVel.Utils;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.Structs
{
	public class TournamentStruct:List<TournamentStruct>
	{
		public string chestId;
		public string tournamentDisableReason;
		public string tournamentName;
		public string tournamentId;
		public bool isTournamentEnable{ get; set;}
		/// <summary>
		/// Raised with tournamentId as its argument; with no subscribers, FireTournamentUpdateEvent
		/// does nothing.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnTournamentUpdated;
		public TournamentStateEnum tournamentState { get; private set; }
		public DateTime StartTimerEx { get; private set; }
		public DateTime EndTimerEx { get; private set; }
		public long join_fee { get; private set; }
		public int winCount{ get; private set; }
		public int looseCount{ get; private set; }
		public int totalGame{ get; private set; }
		public List<PrizeStruct> prizeList{ get; private set; }
		public List<RuleStruct> ruleList{ get; private set; }
		public TournamentStruct ()
		{
			this.prizeList = new List<PrizeStruct> ();
			this.ruleList = new List<RuleStruct> ();
			this.tournamentName = string.Empty;
			// Start defaults to construction time and end to two years later; setTime adds onto
			// this start, not onto DateTime.Now.
			this.StartTimerEx = DateTime.Now;
			this.EndTimerEx = DateTime.Now;
			this.EndTimerEx = this.EndTimerEx.AddYears (2);
			this.tournamentDisableReason = string.Empty; 
		}

		private void FireTournamentUpdateEvent ()
		{
			if (this.OnTournamentUpdated != null) {
				this.OnTournamentUpdated (this, new GenericEventArgs1<string> (tournamentId));
			}
		}

		public void setWinCount (int value_)
		{
			// Negative values are ignored and raise no event, so a -1 placeholder leaves the
			// stored count as it was; the same holds for the loss and total-game setters.
			if (value_ < 0) {
				return;
			}
			this.winCount = value_;
			this.FireTournamentUpdateEvent ();
		}
	    public void setLoseCount (int value_)
		{
			if (value_ < 0) {
				return;
			}
			this.looseCount = value_;
			this.FireTournamentUpdateEvent ();
		}
		public void setTotalGameCount (int value_)
		{
			if (value_ < 0) {
				return;
			}
			this.totalGame = value_;
			this.FireTournamentUpdateEvent ();
		}
		public void setDummyData ()
		{
		}

		//Prize data string receieved is srting spereated by ';'
		public void parsePrizeData (string dataStr, string chestStr)
		{
			UnityEngine.Debug.Log ("[tournament] parsePrizeData ");
			// A null or empty string returns early and keeps the previous prize list.
			if (string.IsNullOrEmpty (dataStr)) {
				return;
			}
			EChestType chestType = Util.GetChestType (chestStr);
			
			this.prizeList.Clear ();
			UnityEngine.Debug.Log ("[tournament] parsePrizeData dataStr "+ dataStr);
			// Each ';' group becomes one PrizeStruct whose comma fields are read by position: wins
			// required, card count, rare count, epic count, gems. Extra fields are ignored, and
			// missing or non-numeric ones stay 0. For example, "3,10,2,1,50;5,20" yields
			// {3,10,2,1,50} and {5,20,0,0,0}, and a trailing ';' adds an all-zero prize.
			string[] dataArray = dataStr.Split (new char[]{ ';' });
			foreach (string prizeData in dataArray) {
				UnityEngine.Debug.Log ("[tournament] prize is " + prizeData);
				PrizeStruct prizestruct = new PrizeStruct ();
				// Every prize shares the single chest type parsed from chestStr.
				prizestruct.chestType = chestType;
				int k = 0;
				foreach (string data_ in prizeData.Split(new char[]{ ',' })) {
					switch (k) {
					case 0:
						int.TryParse (data_, out prizestruct.winRequired);
						break;
					case 1:
						UnityEngine.Debug.Log ("[tournament] cardCount data_ " + data_);
						int.TryParse (data_, out prizestruct.cardCount);
						break;
					case 2:
						int.TryParse (data_, out prizestruct.rareCount);
						break;
					case 3:
						int.TryParse (data_, out prizestruct.epicCount);
						break;
					case 4:
						long.TryParse (data_, out prizestruct.gemsCount);
						break;
					default:
						break;
					}
					k++;
				}
				this.prizeList.Add (prizestruct);
			}
			this.FireTournamentUpdateEvent ();
		}

		public void  parseRoolList(string id_, string url_, string header_, string desc)
		{
			RuleStruct ruleStruct = new RuleStruct (id_, url_, header_, desc);
			// Rules are only appended, never cleared or deduplicated, and no update event is
			// raised.
			this.ruleList.Add(ruleStruct);
			UnityEngine.Debug.LogError ("parseRoolList   :  " + this.ruleList.Count);
		}

		public void setTournamentState (TournamentStateEnum state)
		{
			// Setting the same state again raises no event.
			if (tournamentState != state) {
				tournamentState = state;
				FireTournamentUpdateEvent ();
			}
		}

		public void setTime (long value_)
		{
			if (value_ < 0) {
				return;
			}
			// Cumulative: two calls of setTime(60) put the start 120 seconds after the
			// StartTimerEx they began from.
			this.StartTimerEx = this.StartTimerEx.AddSeconds (value_);
			this.FireTournamentUpdateEvent ();
			MainApplication.mApp.FireTournamentBadgeEnable ();
		}

		public void setEndTime (long value_)
		{
			UnityEngine.Debug.Log ("[tournament] setEndTime " + value_);
			// Unlike setTime, the end is measured from DateTime.Now and any value is accepted, so
			// repeated calls replace rather than accumulate.
			this.EndTimerEx = DateTime.Now;
			this.EndTimerEx = this.EndTimerEx.AddSeconds (value_);
			UnityEngine.Debug.Log ("[tournament] setEndTime after addition " + EndTimerEx);
			this.FireTournamentUpdateEvent ();
		}

		public void SetJoinFee (long value_)
		{
			this.join_fee = value_;
			this.FireTournamentUpdateEvent ();
		}

		/// <summary>
		/// Sets the state.
		/// </summary>
		public void setState ()
		{
			// Counter checks come first and override the clock. totalGame defaults to 0, so until
			// it is set above winCount, every call ends here in TO_BE_CLAIM.
			if (this.winCount >= this.totalGame || this.looseCount == 3) {
				this.setTournamentState (TournamentStateEnum.TO_BE_CLAIM);
				return;
			}

			TimeSpan start = this.StartTimerEx - DateTime.Now;
			TimeSpan end = EndTimerEx - DateTime.Now;
			//InProgress of completed
			if (tournamentState == TournamentStateEnum.IN_PROGRESS) {
				// An IN_PROGRESS tournament moves on only once its end time has passed; otherwise
				// setState leaves it unchanged.
				if (end.TotalSeconds <= 0) {
					setTournamentState (TournamentStateEnum.TO_BE_CLAIM);
				}
			} else if (start.TotalSeconds <= 0 && end.TotalSeconds > 0) {
				//If tournament has been started and not expired yet
				this.setTournamentState (TournamentStateEnum.OPEN);
			} else {
				// The reason is written before setTournamentState so update listeners read the new
				// text. Example: a start ten minutes ahead gives start > 0, the "yet to be
				// started" text, then CLOSED.
				if(end.TotalSeconds <= 0){
					this.tournamentDisableReason = "Tournament is over now.";
				}else if (start.TotalSeconds > 0) {
					this.tournamentDisableReason = "Tournament is yet to be started.";
				}else {
					this.tournamentDisableReason = "You can join one tournament at a time.";
				}
				this.setTournamentState(TournamentStateEnum.CLOSED);
			}
		}
		
	}
}
