/*
 * Tracks the free chest's slot and countdown; the slot defaults to "5" and both timers to "0".
 */
using NordaVel.Helpers;

namespace NordaVel.Structs
{
	
	public class FreeChestData
	{
		public string slot; 
		public string chestID;
		private string _timeRemaining;
		public string unlockduration;
		public long timeStampReceived; 

		public FreeChestData ()
		{
			this.slot = "5";
			this.timeRemaining = "0";
			this.unlockduration = "0";
		}

		public string timeRemaining
		{
			get
			{
				return this._timeRemaining;
			}
			set
			{
				this._timeRemaining = value;
				// A non-null value restamps timeStampReceived; null keeps the old stamp.
				if (this._timeRemaining != null) {
					this.timeStampReceived = TimeParser.getCurrentTimeInSec ();
				}
			}
		}

		public void OpenChestReceieved(OpenChestTaskData openChest)
		{
			this.unlockduration = openChest.newDurationTime.ToString ();
			// Restarts the countdown at newDurationTime through the property, which restamps it.
			this.timeRemaining = this.unlockduration;
		}
	}
}
