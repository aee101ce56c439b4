/*
 * Holds switches for in-game ads and three string-to-string maps of ad key values, all exposed as
 * auto-properties.
 */
using System.Collections.Generic;
using NordaVel.Helpers;

// Holds the game feature data
namespace NordaVel.Structs
{
    public class GameFeatureData
    {
        public GameFeatureData()
        {
            this.setDefaultAll();
        }

        public bool inGameDFPADEnable
        {
            get;
            set;
        }

        public bool inGameExitAdds
        {
            get;
            set;
        }

        /// <summary>
        /// Resets only inGameDFPADEnable to false and leaves the other properties as they are.
        /// After construction inGameExitAdds is false and the three maps are null until assigned.
        /// </summary>
        public void setDefaultAll()
        {
            this.inGameDFPADEnable = false;
        }

        public Dictionary<string, string> dfpKeyValueParMapExitAdds
        {
            get;
            set;
        }

        public Dictionary<string, string> dfpKeyValueParMapMenuAfterResultAdds
        {
            get;
            set;
        }

        public Dictionary<string, string> dfpKeyValueParMapResultAdds
        {
            get;
            set;
        }
    }
}
