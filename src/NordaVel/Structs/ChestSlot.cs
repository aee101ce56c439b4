using System;
using NordaVel.Helpers;
using NordaVel.Utils;


namespace NordaVel.Structs
{
	/// <summary>
	/// Winner Chest Slot
	/// </summary>
	public class ChestSlot
	{

		/// <summary>
		/// Server fields are kept as strings; lockstate drives GetChestState.
		/// </summary>
		public string slot;
		public string chestID;
		public string displayName;
		public string unlock_gems;
		public string cardcount;
		public string money;
		public string arena;
		public string unlockduration;

		public string _timeRemaining;
		public string lockstate;
		public long timeStampReceived; 
		public bool isAnimationRequired;

		public ChestSlot ()
		{
			this.timeRemaining = "0";
			this.unlockduration = "0";
		}

		public string timeRemaining
		{
			get
			{
				return this._timeRemaining;
			}
			// A non-null assignment restamps timeStampReceived so remaining time can be counted
			// down from that moment.
			set
			{
				this._timeRemaining = value;
				if (this._timeRemaining!=null) {
					this.timeStampReceived = TimeParser.getCurrentTimeInSec ();
				}
			}
		}

		/// <summary>
		/// Gets the state of the chest.
		/// </summary>
		/// <returns>The chest state.</returns>
		public EChestState GetChestState()
		{
			// Exact, case-sensitive matches; any other lockstate, null included, reads as empty.
			if (this.lockstate == "locked") {
				return EChestState.eChestStateLocked;
			}else if (this.lockstate == "unlocking") {
				return EChestState.eChestStateUnlocking;
			}else if (this.lockstate == "opened") {
				return EChestState.eChestStateOpen;
			}

			return EChestState.eChestStateEmpty;
		}

		/// <summary>
		/// Sets the state of the chest.
		/// </summary>
		/// <param name="state">State.</param>
		public void SetChestState(EChestState state)
		{
			switch (state) {
			case EChestState.eChestStateEmpty:
				// Empty is stored as "none", which GetChestState maps back to empty through its
				// fallback.
				this.lockstate = "none";
				break;
			case EChestState.eChestStateUnlocking:
				this.lockstate = "unlocking";
				break;
			case EChestState.eChestStateOpen:
				this.lockstate = "opened";
				break;
			case EChestState.eChestStateLocked:
				this.lockstate = "locked";
				break;
			default:
				throw new ArgumentOutOfRangeException ();
			}
		}

		/// <summary>
		/// Gets the type of the chest.
		/// </summary>
		/// <returns>The chest type.</returns>
		public EChestType GetChestType()
		{
			return Util.GetChestType (this.chestID);
		}

		/// <summary>
		/// Unlocks the chest. Sets the state UnLocking
		/// </summary>
		public void UnlockChest ()
		{
			// State changes first, then the countdown restarts at the full unlock duration, which
			// also restamps the receive time.
			SetChestState (EChestState.eChestStateUnlocking);
			this.timeRemaining = unlockduration;
		}
	}
}
