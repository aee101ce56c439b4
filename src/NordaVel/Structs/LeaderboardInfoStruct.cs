/*
 * Defines one leaderboard row whose fields are all string auto-properties, and a list of rows that
 * records when it was built.
 */
using System;
using System.Collections.Generic;



namespace NordaVel.Structs
{
    public class LeaderboardItemInfo
    {
		public LeaderboardItemInfo()
		{

		}
		//player name
        public string Name
        {
            get;
            set;
        }
		//(complete jid of player)
		public string JidStr
		{
			get;
			set;
		}
		// hash string for player
        public string Hash
        {
            get;
            set;
        }
		// user gender
        public string Gender
        {
            get;
            set;
        }
        // user level
        public string Level
        {
            get;
            set;
        }
		// user money
        public string Money
        {
            get;
            set;
        }
        // user gem
        public string Gems
        {
            get;
            set;
        }
        // user trophies
        public string Trophies
        {
            get;
            set;
        }
		// user rank
        public string Rank
        {
            get;
            set;
        }
    }

    public class LeaderboardItemInfoList : List<LeaderboardItemInfo>
    {
        public LeaderboardItemInfoList()
        {
            // CreatedAt is taken from DateTime.Now, the local clock time, at construction. Its
            // setter is protected, so only this class or a subclass can change it after that.
            this.CreatedAt = DateTime.Now;
        }

        public DateTime CreatedAt
        {
            get;
            protected set;
        }
    }
}
