/*
 * Collects one gift send: table, gift index and cost fixed at construction, plus a growing list of
 * recipient ids.
 */
using System.Collections.Generic;

namespace NordaVel.Structs
{
	public class SendGiftInfo
	{
		
		private string tableId_;
		private List<string> toIds_;
		private string giftIndex_;
		private string giftCost_;
		
		public SendGiftInfo (string tableId, string giftIndex, string giftCost)
		{
			this.toIds_ = new List<string> ();
			this.tableId_ = tableId;
			this.giftIndex_ = giftIndex;
			this.giftCost_ = giftCost;
		}

		public string getTableId ()
		{
			return this.tableId_;
		}
		public void addToId (string toId)
		{			
			// Duplicates are kept, so an id added twice appears twice.
			this.toIds_.Add (toId);		
		}
		public List<string> getToIds ()
		{			
			// Returns the internal list itself, so additions or removals made through it change
			// this object.
			return this.toIds_;		
		}
		public string getGiftIndex ()
		{		
			return this.giftIndex_;	
		}
		public string getGiftCost ()
		{		
			return this.giftCost_;	
		}
		
	}

}
