/*
 * Carries a dealer's state at one table, mostly as string fields, with a field-by-field copy and a
 * helper that adds to the tip total kept as text.
 */
using System;

namespace NordaVel.Structs
{
    public class GameDealerInfo
    {
        public string m_tableId;
        public string m_message;
        public string m_playerid;
        public string m_playerName;
        public string m_dealerName;
        public string m_imageUrl;
        public string m_buyVal;
        public string m_tips;
        public long m_dealingSince;
        public string m_tipValue;
        public string m_error;
        public string m_dealerCost;
        public int m_minTip;

        /// <summary>
        /// Every field is a string, int or long, so the copy shares no mutable state with this
        /// instance.
        /// </summary>
        public GameDealerInfo copy()
        {
            GameDealerInfo dInfo = new GameDealerInfo();
            dInfo.m_tableId = this.m_tableId;
            dInfo.m_message = this.m_message;
            dInfo.m_playerid = this.m_playerid;
            dInfo.m_playerName = this.m_playerName;
            dInfo.m_dealerName = this.m_dealerName;
            dInfo.m_imageUrl = this.m_imageUrl;
            dInfo.m_buyVal = this.m_buyVal;
            dInfo.m_tips = this.m_tips;
            dInfo.m_minTip = this.m_minTip;
            dInfo.m_dealingSince = this.m_dealingSince;
            dInfo.m_tipValue = this.m_tipValue;
            dInfo.m_error = this.m_error;
            dInfo.m_dealerCost = this.m_dealerCost;
            return dInfo;
        }

        public void AddTip(int tipValue)
        {
            // The tip total is parsed, added to and written back as text: "150" plus 25 gives
            // "175". A null total counts as zero, and non-numeric text makes Convert.ToInt64 throw
            // FormatException.
            m_tips = (Convert.ToInt64(m_tips) + tipValue).ToString();
        }
    }
}
