/*
 * Tracks the crown chest's progress counter and its countdown, with the numbers kept as text and
 * parsed on use.
 */
using NordaVel.Helpers;
namespace NordaVel.Structs
{
	
	public class CrownChestData
	{
		public string slot;
		public string chestID;
		public string current; 
		public string max;
		public string _timeRemaining;
		public string unlockduration;	
		public long timeStampReceived; 

		public CrownChestData ()
		{
			this.current = "0";
			this.max = "10";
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
				// A non-null value restamps timeStampReceived, so a countdown and the moment it
				// was set stay paired; setting null keeps the old stamp.
				if (this._timeRemaining!=null) {
					this.timeStampReceived = TimeParser.getCurrentTimeInSec ();
				}
			}
		}

		/// <summary>
		/// Inrease upto maximum of crown chest
		/// </summary>
		public void InreaseChestCount()
		{
			int _current = int.Parse (this.current);
			int _max = int.Parse (this.max);
			// Counting stops at max: with current "9" and max "10", one call gives "10", and
			// further calls leave it there.
			if (_current < _max) {
				_current = _current + 1;
				this.current  = _current.ToString();
			}
		}

		public void OpenChestReceieved(OpenChestTaskData openChest)
		{
			this.unlockduration = openChest.newDurationTime.ToString ();
			// Assigning through the property restamps timeStampReceived for the new duration.
			this.timeRemaining = this.unlockduration;
		}
	}
}
