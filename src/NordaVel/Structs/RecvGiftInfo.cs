/*
 * Records a received gift as sender id, recipient id and gift index. All three are set once in the
 * constructor and exposed only through getters, so an instance never changes.
 */
using System;

namespace NordaVel.Structs
{
    public class RecvGiftInfo
    {
        private String fromId_;
        private String toId_;
        private int giftIndex_;

        public RecvGiftInfo(String fromId, String toId, int giftIndex)
		{
			this.fromId_ = fromId;
			this.toId_ = toId;
			this.giftIndex_ = giftIndex;
		}

		public String getFromId()
		{
			return this.fromId_;
		}

		public String getToId()
		{
			return this.toId_;
		}

		public int getGiftIndex()
		{
			return this.giftIndex_;
		}
    }

}
