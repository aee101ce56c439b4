/*
 * Shows one free-chest slot: a countdown until the chest can be opened, then an open state.
 * setFreeChest stores the remaining seconds, the time the data was received and the chest name. It
 * then refreshes the view through an event that has a handler only while the component is enabled,
 * and OnEnable also refreshes directly. UpdateUI either marks the chest ready or starts a
 * DisplayTimer added in Awake, whose expiry callback switches to the open state. A click opens the
 * chest only once that timer reads zero or less.
 */
using System.Collections.Generic;
using Managers;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using UnityEngine;
using UnityEngine.UI;

public class FreeChestElement : MonoBehaviour
{
	public GameObject m_dullImage;

	public GameObject openChest;

	public Text m_unlockTimeText;
	public Text m_openText;
	public Text chestName;

	private DisplayTimer m_timerObj;
	private string m_slotId;
	private string chestNameStr;
	private long m_timeRemaining;
	private long m_timeDataReceived;

	void Awake()
	{
		// The timer is created at runtime, writes into the unlock label and stays disabled until
		// UpdateUI starts it.
		m_timerObj = gameObject.AddComponent(typeof(DisplayTimer)) as DisplayTimer;
		m_timerObj.timerLabel = m_unlockTimeText;
		m_timerObj.enabled = false;
	}

	private System.EventHandler eventUpdateUI;
	
	void OnEnable()
	{
		UpdateUI();
		eventUpdateUI += new System.EventHandler(UpdateOnMainThread);
	}

	void OnDisable()
	{
		// Removing a newly built delegate works because delegates compare equal by target and
		// method.
		eventUpdateUI -= new System.EventHandler(UpdateOnMainThread);
	}

	public void onUnlockChestClick()
	{
		var isFreeChestAvailable = false;
		if (m_timerObj.getTimerValue() <= 0)
		{
			isFreeChestAvailable = true;
			OnClickFreeChest();
		}
		else
		{
			MainApplication.mApp.showToast(chestNameStr + " is not Available.");
		}
		Analytics.MonoSingleton<NordaVel.ThirdPartyHandler.AnalyticsLogWriter>.Instance.LogOpenFreeChest(isFreeChestAvailable);
	}

	void OnClickFreeChest()
	{
		OpenChest(m_slotId, 0);
	}

	public void setFreeChest(FreeChestData freechestdata, Dictionary<string, string> chestMapData)
	{
		// An empty value or one containing a minus sign counts as zero, which means the chest is
		// ready now.
		if (string.IsNullOrEmpty(freechestdata.timeRemaining) || freechestdata.timeRemaining.Contains("-"))
		{
			m_timeRemaining = 0;
		}
		else
		{
			m_timeRemaining = long.Parse(freechestdata.timeRemaining);
		}
		m_slotId = freechestdata.slot;
		var chestName = string.Empty;
		// An unknown chest ID leaves the name null.
		chestMapData.TryGetValue(freechestdata.chestID, out chestName);
		chestNameStr = chestName;
		m_timeDataReceived = freechestdata.timeStampReceived;
		if (eventUpdateUI != null)
		{
			eventUpdateUI.Invoke(this, System.EventArgs.Empty);
		}
	}

	public void UpdateOnMainThread(object sender, System.EventArgs e)
	{
		UpdateUI();
	}

	public void UpdateUI()
	{
		chestName.text = chestNameStr;
		if (m_timeRemaining == 0)
		{
			setTimesUp();
		}
		else
		{
			m_dullImage.SetActive(true);
			m_openText.text = string.Empty;
			openChest.SetActive(false);
			var currentTimeInSec = TimeParser.getCurrentTimeInSec();
			// Remaining time is measured from when the data arrived: 600 remaining, received at
			// 1000 and now 1150 gives 450 seconds. A result of zero or less fires TimeUP
			// immediately through StartTimer.
			var timer = m_timeRemaining + m_timeDataReceived - currentTimeInSec;
			m_timerObj.StartTimer(timer, TimeUP);
		}
	}

	public void OpenChestReceieved(OpenChestTaskData data)
	{
		m_timeRemaining = data.newDurationTime;
		// The new duration counts from now.
		m_timeDataReceived = TimeParser.getCurrentTimeInSec();
		UpdateUI();
	}

	public void UndoOpenChest()
	{
	}

	void OpenChest(string slotID, int slotType)
	{
		SubScreenPopUps.Instance.OpenChestAnim(EChestType.eChestTypeWooden);
		MainApp.m_mainApp.openChest(slotID, slotType.ToString());
	}

	public void TimeUP()
	{
		setTimesUp();
	}

	void setTimesUp()
	{
		m_dullImage.SetActive(false);
		openChest.SetActive(true);
		m_openText.text = "OPEN";
		Analytics.MonoSingleton<LocalNotificationManager>.Instance.ClearNotifications(ENotificationID.eNotifIDFreeChest);
	}
}
