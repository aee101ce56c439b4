/*
 * Keeps the client's copy of the chest slots (one free chest, one crown chest, and game-win chests
 * keyed by slot index) in step with server events. UpdateWinnerReceived stores a newly won chest,
 * UpdateChestUnlocking starts its timer, and OpenChestReceieved either restarts the free or crown
 * timer or drops the opened win chest. SetLocalNotifications reads the timers these calls leave
 * behind, so it should run after an event's updates are applied.
 */
using libjingleCSharp.Source.XMPP;
using NordaVel.Helpers;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NordaVel.Structs
{
	/// <summary>
	/// This structure is used for storing ChestInformation at one place
	/// </summary>
	public class ChestInfoTaskData
	{
		public Jid tableId;
		public FreeChestData m_freeChestData;
		public CrownChestData m_crownChestData;
		//key:slotIndex value: Details
		public Dictionary<int, ChestSlot> m_gameWinChestData;
		public Dictionary<string, string> chestMapData;

		public ChestInfoTaskData ()
		{
			this.m_freeChestData = new FreeChestData ();
			this.m_crownChestData = new CrownChestData ();
			this.m_gameWinChestData = new Dictionary<int, ChestSlot> ();
			this.chestMapData = new Dictionary<string, string> ();
			this.m_freeChestData.timeRemaining = "0";
		}

		/// <summary>
		/// Updates the winner received.
		/// </summary>
		/// <param name="result">Result.</param>
		public void UpdateWinnerReceived (NordaVelResultStruct result)
		{
			//If Chest is already present at this slot , remove it 
			//logicalSlotIndex : physical slot
			ChestSlot _slot = null;

			if (result != null && result.m_winChestDetails != null && !string.IsNullOrEmpty (result.m_winChestDetails.slot)) {

				// The slot text must be an integer string; anything else makes int.Parse throw
				// before the dictionary is touched.
				int logicalSlotIndex = int.Parse (result.m_winChestDetails.slot);

				// Dictionary.Add throws on an existing key, so an older chest at this slot is
				// removed first, which makes the add a replace.
				if (m_gameWinChestData.TryGetValue (logicalSlotIndex, out _slot)) {
					this.m_gameWinChestData.Remove (logicalSlotIndex);
				}

				this.m_gameWinChestData.Add (logicalSlotIndex, result.m_winChestDetails);
				result.m_winChestDetails.isAnimationRequired = true;

				//If no chest is unlocking, remind the player to unlock one
				bool _isPlaySound = false;
				// The scan includes the chest just added; one unlocking chest anywhere is enough
				// to skip the reminder.
				foreach (KeyValuePair<int, ChestSlot> entry in this.m_gameWinChestData) {
					ChestSlot chestInfo = entry.Value;
					if (chestInfo.GetChestState () == EChestState.eChestStateUnlocking) {
						_isPlaySound = true;
						break;
					}
				}

				if (!_isPlaySound) {
					int totalSeconds = 60 * 60; //1 hour
					Analytics.MonoSingleton<LocalNotificationManager>.Instance.SetLocalNotification (totalSeconds, "Oops! You forgot to unlock a chest!", "Crown Chest", ENotificationID.eNotifIDWinChestForget);
				}

			}
		}

		/// <summary>
		/// When Player click on "unlock" button , the state is set to "unlocking"
		/// </summary>
		/// <param name="strSlotID">String slot I.</param>
		public void UpdateChestUnlocking (string strSlotID)
		{
			int indexToUnlockChest = int.Parse (strSlotID);
			ChestSlot _chest = null;
			// A slot with no stored chest is ignored; otherwise UnlockChest sets the state to
			// unlocking and copies unlockduration into timeRemaining, which restamps
			// timeStampReceived.
			if (this.m_gameWinChestData.TryGetValue (indexToUnlockChest, out _chest)) {
				this.m_gameWinChestData [indexToUnlockChest].UnlockChest ();
			}
		}

		public void OpenChestReceieved (OpenChestTaskData openChest)
		{
			// Free and crown chests stay in place and only restart their countdown from
			// newDurationTime; a winner chest is removed from its slot; any other slot type
			// changes nothing.
			if (openChest.slotType == ESlotType.eSlotTypeFree) {
				this.m_freeChestData.OpenChestReceieved (openChest);
			} else if (openChest.slotType == ESlotType.eSlotTypeCrown) {
				this.m_crownChestData.OpenChestReceieved (openChest);
			} else if (openChest.slotType == ESlotType.eSlotTypeWinner) {
				ChestSlot _chest = null;
				//Remove game win chest data
				if (this.m_gameWinChestData.TryGetValue (openChest.slotId, out _chest)) {
					this.m_gameWinChestData.Remove (openChest.slotId);
				}
			}
		}


		public void SetLocalNotifications ()
		{
			//Setting local notification as per graph 
			if (this.m_freeChestData.timeRemaining != null) {
				// timeRemaining must hold integer text; long.Parse throws on anything else, and
				// then none of the later notifications are set.
				long totalRemainingSeconds = long.Parse (this.m_freeChestData.timeRemaining);
				// Mathf.Max keeps the delay at one second or more, so a timer of "0" still
				// schedules a reminder one second out.
				Analytics.MonoSingleton<LocalNotificationManager>.Instance.SetLocalNotification ((int)Mathf.Max (1, totalRemainingSeconds), "Free treasure chest is waiting for you!", "Free Chest", ENotificationID.eNotifIDFreeChest);
			}

			if (this.m_crownChestData.timeRemaining != null) {
				long totalRemainingSeconds = long.Parse (this.m_crownChestData.timeRemaining);
				Analytics.MonoSingleton<LocalNotificationManager>.Instance.SetLocalNotification ((int)Mathf.Max (1, totalRemainingSeconds), "Crown chest available to win", "Crown Chest", ENotificationID.eNotifIDCrownChest);
			}

			// Only unlocking win chests get a reminder; each one schedules with the same
			// notification id.
			foreach (KeyValuePair<int, ChestSlot> entry in this.m_gameWinChestData) {
				ChestSlot _cslot = entry.Value;
				if (_cslot.GetChestState () == EChestState.eChestStateUnlocking) {
					long totalRemainingSeconds = long.Parse (_cslot.timeRemaining);
					Analytics.MonoSingleton<LocalNotificationManager>.Instance.SetLocalNotification ((int)Mathf.Max (1, totalRemainingSeconds), "Chest is unlocked!", "Win Chest", ENotificationID.eNotifIDWinChestAvailable);
				}
			}
		}
	}
}
