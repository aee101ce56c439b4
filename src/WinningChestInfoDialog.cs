/*
 * Chest details popup with three layouts: start unlocking, open now for gems while a timer runs,
 * and still unlocking. OnEnable hides all three panels. The caller then picks one fill method,
 * which fills the shared labels, stores the slot, chest type, state and gem cost, and activates
 * its panel. The buttons send unlock or open requests for the stored slot, log analytics with the
 * stored values and close the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using NordaVel.Structs;
using NordaVel.NetworkInterface;
using NordaVel.Utils;
using NordaVel.Helpers;
using NordaVel.ThirdPartyHandler;
using Analytics;


public class WinningChestInfoDialog : MonoBehaviour{

	public Text chestName;
	public Text gemsOpen;
	public Text gemsUnlock;
	public Text coin;
	public Text cards;
	public Text unlockTime;
	public  Text timeRemainingText;
	public Image chestBoxImg;
	public GameObject startUnlock;
	public GameObject openNow;
	public GameObject stillUnlocking;
	private ESlotType identifire;
	private EChestType chestType;
	private string m_slotID; 

	private DisplayGemsTimer m_timerObj;
	private int requiredGems;
	private string timeRemaining;
	private int noOfgemsToUnlock;
	private EChestState unlockSate;

	void Awake()
	{
		// Adds the countdown component at runtime, gives it this dialog's labels and leaves it
		// disabled; fillDataOpenNow starts it and OnDisable stops it.
		m_timerObj = gameObject.AddComponent(typeof(DisplayGemsTimer)) as DisplayGemsTimer;
		m_timerObj.timerLabel = timeRemainingText;
		m_timerObj.m_gemsLabel = gemsOpen;
		m_timerObj.enabled = false;
	}

	void OnEnable(){
		startUnlock.SetActive (false);
		openNow.SetActive (false);
		stillUnlocking.SetActive (false);
		}

	void OnDisable(){
		m_timerObj.StopTimer ();
		}
	
	public void fillDataStartUnlocking(string time_,string card_,string coin_,string slotId,ESlotType slotType, EChestType chestType_,string displayName, int gems, EChestState chestState)
	{
		unlockSate = chestState;
		chestName.text = displayName;
		identifire = slotType;
		m_slotID = slotId;
		startUnlock.SetActive (true);
		timeRemaining = time_;
		noOfgemsToUnlock = gems;		
		// The raw time string is kept for analytics; only the displayed copy is converted to hours
		// and minutes.
		unlockTime.text = Util.ConvertSecondsToHHMM( time_);
		coin.text = NumberFormatter.FormatNumberWithoutCurrency(coin_);
		cards.text = card_;
		chestType = chestType_;
		chestBoxImg.sprite = Util.getchestBoxImg (chestType,string.Empty);
	}

	public void fillDataOpenNow(int gems_,double time_,long chestUnlockDuration,string card_,string coin_,string slotId,ESlotType slotType, EChestType chestType_,string displayName, EChestState chestState)
	{
		unlockSate = chestState;
		chestName.text = displayName;
		identifire = slotType;
		m_slotID = slotId;
		openNow.SetActive (true);
		noOfgemsToUnlock = gems_;
		timeRemaining = time_.ToString();
		// The remaining time is cast to long, which drops any fraction (125.9 becomes 125); the
		// full unlock duration, the gem cost and TimeUP also go to the timer.
		m_timerObj.StartTimer ((long)time_,gems_,chestUnlockDuration,TimeUP);
		coin.text = NumberFormatter.FormatNumberWithoutCurrency(coin_);
		cards.text = card_;
		chestType = chestType_;
		chestBoxImg.sprite = Util.getchestBoxImg (chestType,string.Empty);
		requiredGems = gems_;
	}

	public void fillDataStillUnlocking(int gems_,string card_,string coin_,string slotId,ESlotType slotType, EChestType chestType_,string displayName, EChestState chestState, long time_)
	{
		unlockSate = chestState;
		chestName.text = displayName;
		identifire = slotType;
		m_slotID = slotId;
		stillUnlocking.SetActive (true);
		// This layout shows the gem cost as fixed text instead of a running timer.
		gemsUnlock.text = gems_.ToString();
		timeRemaining = time_.ToString();
		coin.text = NumberFormatter.FormatNumberWithoutCurrency(coin_);
		cards.text = card_;
		chestType = chestType_;
		chestBoxImg.sprite = Util.getchestBoxImg (chestType,string.Empty);
		requiredGems = gems_;
	}
	
	public void onUnlockChestClick(){
		// Logs before requesting the unlock, using the values stored by the last fill call.
		Analytics.MonoSingleton<AnalyticsLogWriter>.Instance.LogStartChestUnlock(chestType,MainApp.m_mainApp.CurrentUser.ArenaName,noOfgemsToUnlock,timeRemaining);
		MainApp.m_mainApp.UnlockChest (m_slotID);
		closePanel ();
	}

	public void onOpenNowClick(){
		// The analytics event depends on the chest state: locked and unlocking chests log
		// different events, and any other state logs nothing.
		if(unlockSate == EChestState.eChestStateLocked)
			Analytics.MonoSingleton<AnalyticsLogWriter>.Instance.LogOpenOtherChestWithDiamond(chestType,MainApp.m_mainApp.CurrentUser.ArenaName,noOfgemsToUnlock, timeRemaining);
		else if(unlockSate == EChestState.eChestStateUnlocking)
			Analytics.MonoSingleton<AnalyticsLogWriter>.Instance.LogOpenChestWithDiamond(chestType,MainApp.m_mainApp.CurrentUser.ArenaName,noOfgemsToUnlock, timeRemaining);


		const int m_type = 2;
		MainApp.m_mainApp.openChest (m_slotID,m_type.ToString());
		closePanel();

	}
	/// <summary>
	/// Closing goes through SubScreenPopUps instead of deactivating this object directly.
	/// </summary>
	public void closePanel(){
		SubScreenPopUps.Instance.OnCrossClicked();
		}

	public void TimeUP()
	{

	}
}
