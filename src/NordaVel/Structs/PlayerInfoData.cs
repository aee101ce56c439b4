/*
 * Holds a player's profile, progress, level and tournament settings. It mixes numeric values kept
 * as text with typed level, money and rank fields, a list of tournament levels and a map of public
 * levels keyed by int.
 */
namespace NordaVel.Structs
{
    using System.Collections.Generic;
	public class PlayerInfoData
    {
		public string cardUnlocked;
		public string totalGame;
		public string winGame;
		public string winStreak;
		public string totalWinnings;
		public string trailPercentage;
		public string challengeWin;
		public string challengeLoss;
        public int crownWon;
        public int totalAmritAllowed;
		public string money;
		public string gems;
		public string trophies;
		public string message;
		public string level;
		public string arena;
		public string arenaBoot;
		public string maxLevel;
		public int currentLevel;
		public long currentLevelMoney;
		public int nextLevel;
		public long nextLevelMoney;
		public bool ShowVariationButton {get;set;}
		public bool IsVariationEnabled {get;set;}
        public bool enableTournament;
		public string tournamentInfo;
        public int tournamentRank;
		public int defaultLevelFromServer;
		public bool ShowMaxBuyInCheck;
		public bool ShowLevelVariationSelect;
		public string VariationDisabledMessage{get;set;}
        public List<TournamentLevel> tournamentLevels;
        public Dictionary<int, PublicLevel> publicLevels;
		
		public bool isTournamentEnabled;
		public string	tournamentDisableReason;
        public PlayerInfoData()
        {
            // crownWon and tournamentRank start at -1, distinct from any real zero.
            // tournamentLevels starts empty while publicLevels stays null until assigned, and both
            // variation flags start false.
            crownWon = -1;
            enableTournament = false;
            tournamentRank = -1;
            tournamentLevels = new List<TournamentLevel>();
			IsVariationEnabled = false;
			ShowVariationButton = false;
			totalAmritAllowed = 21;
        }
    }
}
