/*
 * Holds server game messages plus a banner image URL and a banner action URL. Each GetGameMsg
 * starts with zero or empty values and turns its msgType text into a GameMgsType.
 */
using System.Collections.Generic;

namespace NordaVel.Structs
{
    public class GetGameMessageStruct
    {
        public List<GetGameMsg> getGameMsz;
        public string bannerImageUrl;
        public string bannerActionUrl;
        public GetGameMessageStruct()
        {
            this.getGameMsz = new List<GetGameMsg>();

        }
    }

    public class GetGameMsg
    {
        public int id;
        public string header;
        public string msgType;
        public string message;
        public string actionBtntext;
        public string actionBtnUrl;
        public string imageUrl;
        public double noOfDay;

        public GetGameMsg()
        {
            this.id = 0;
            this.header = string.Empty;
            this.msgType = string.Empty;
            this.message = string.Empty;
            this.actionBtntext = string.Empty;
            this.actionBtnUrl = string.Empty;
            this.imageUrl = string.Empty;
            this.noOfDay = 0;
        }

        /// <summary>
        /// Matching is exact and case-sensitive: only "small", "big" and "other" are recognized.
        /// Any other text, including "Big" or null, falls back to SMALL_MSG.
        /// </summary>
        public GameMgsType GetMsgType()
        {
            if (msgType == "small")
            {
                return GameMgsType.SMALL_MSG;
            }
            if (msgType == "big")
            {
                return GameMgsType.BIG_MSG;
            }
            if (msgType == "other")
            {
                return GameMgsType.OTHER_MSG;
            }
            return GameMgsType.SMALL_MSG;
        }
    }
}
