/*
 * Drives one winner chest slot through the states empty, locked, unlocking and open, showing one
 * child object per state, and UpdateUI redraws it from chestState. Clicking a locked slot opens
 * the start-unlock dialog and subscribes to the app's unlock success event; a success for this
 * slot moves it to unlocking with the full duration, and the gems timer calls TimeUP to mark it
 * open. Clicking an open slot sends an open request, and ChestBoxes then calls OpenChestReceieved
 * to empty it. The ChestBoxes found by tag supplies the unlock popup and the check for other
 * unlocking slots.
 */
using UnityEngine;
using NordaVel.Structs;
using System;
using UnityEngine.UI;
using NordaVel.Helpers;
using Analytics;
using NordaVel.Utils;
using NordaVel.NetworkInterface;
using System.Collections.Generic;
using NordaVel.Game;
using NordaVel.ThirdPartyHandler;

public class chestElement : MonoBehaviour
{
    public Text gemsText;
    public Text timeRemainingText;
    public GameObject lockedChestImg;
    public GameObject openChestImg;
    public GameObject unlockingChestImg;
    public GameObject SlotText;
    /// <summary>
    /// Added in Awake and reused; it counts down the unlock time and updates the gems label.
    /// </summary>
    private DisplayGemsTimer m_timerObj;
    public Text unlocktime;
    private string slotId;
    public ChestBoxAnimator chestBoxAnim;
    /// <summary>
    /// Display name from the chest map, or null when the chest id is not in it.
    /// </summary>
    public string name;
    public EChestType chestType { get; private set; }
    private EChestState chestState;
    public long timeRemaining
    {
        get
        {
            return _timeRemaining;
        }
        set
        {
            _timeRemaining = value;
        }
    }
    private long _timeRemaining;
    /// <summary>
    /// Clock time at which timeRemaining was last correct; UpdateUI measures elapsed time from it.
    /// </summary>
    private long m_timeDataReceived;
    ChestBoxes chestbox;
    private int noOfgemsToUnlock;
    private string cardCount, coins;
    private long unlockDuration;

   
    private void Awake()
    {
        m_timerObj = gameObject.AddComponent(typeof(DisplayGemsTimer)) as DisplayGemsTimer;
        m_timerObj.timerLabel = timeRemainingText;
        m_timerObj.m_gemsLabel = gemsText;
        m_timerObj.enabled = false;
    }

    private void OnEnable()
    {
        // Needs an object tagged "chestbox" that carries ChestBoxes, or this throws.
        chestbox = GameObject.FindGameObjectWithTag("chestbox").GetComponent<ChestBoxes>();
        eventUpdateUI += UpdateOnMainThread;
    }
	
	void OnDisable()
	{
		eventUpdateUI -= UpdateOnMainThread;
		if(MainApp.m_mainApp != null)
		{
			// Delegate removal matches by target and method, so this fresh delegate removes the
			// one added in OnClickWinnerChest.
			MainApp.m_mainApp.OnUnlockingChestSuccess -= new System.EventHandler<libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string>>(OnUnlockSuccessHandler);
		}
	}

    public void Start()
    {
        UpdateUI();
    }

    public EChestState getchestState()
    {
        return chestState;
    }

    public void setWinChests(ChestSlot chest, Dictionary<string, string> chestMapData)
    {
        string logString = String.Format("setWinChests {0} {1} {2} {3} {4}", chest.lockstate, chest.slot, chest.timeRemaining, chest.GetChestType(), chest.unlockduration);
        if (string.IsNullOrEmpty(chest.timeRemaining) || chest.timeRemaining.Contains("-"))
        {
            // An empty or negative remaining time falls back to 10000 s.
            timeRemaining = 10000;
        }
        else
        {
            timeRemaining = long.Parse(chest.timeRemaining);
        }

        string tmpName = string.Empty;
        chestMapData.TryGetValue(chest.chestID, out tmpName);

        name = tmpName;

        chestState = chest.GetChestState();
        transform.GetComponent<ChestBoxAnimator>().setChestState(chestState);
        chestType = chest.GetChestType();

        // long.Parse and int.Parse throw on a non-numeric duration or gem count.
        unlockDuration = long.Parse(chest.unlockduration);
        noOfgemsToUnlock = int.Parse(chest.unlock_gems);
        cardCount = chest.cardcount;
        coins = chest.money;
        slotId = chest.slot;
        m_timeDataReceived = chest.timeStampReceived;
        // Has a handler only while the object is enabled; otherwise the new data appears at the
        // next UpdateUI call.
        if (eventUpdateUI != null)
        {
            eventUpdateUI(this, EventArgs.Empty);
        }
    }

    public void onUnlockChestClick()
    {
        // Any click closes the unlock popup and sets CharacterUIManager's unlock state to false.
        if (chestbox.chestUnlockPopup.activeSelf)
        {
            CharacterUIManager.Instance.setChestUnlockState(false);
            chestbox.chestUnlockPopup.SetActive(false);
        }
        if (chestState == EChestState.eChestStateOpen)
        {
            OpenChest(slotId, (int)ESlotType.eSlotTypeWinner);
        }
        else
        {
            // Only one chest may unlock at a time: if slot 1 is unlocking, clicking locked slot 2
            // shows the still-unlocking dialog, while clicking slot 1 goes on.
            if (!chestbox.isAnyChestUnlocking() || chestState == EChestState.eChestStateUnlocking)
            {
                OnClickWinnerChest();
            }
            else
            {
                SubScreenPopUps.Instance.showWinningChestDialogInfo();
                SubScreenPopUps.Instance.winningChestInfoDialog.fillDataStillUnlocking(noOfgemsToUnlock, cardCount, coins, slotId, ESlotType.eSlotTypeWinner, chestType, name, chestState, unlockDuration);
            }
        }
    }

    public void OnClickWinnerChest()
    {
        // Empty slots match neither branch, so clicking them does nothing.
        if (chestState == EChestState.eChestStateLocked)
        {
            SubScreenPopUps.Instance.showWinningChestDialogInfo();
            SubScreenPopUps.Instance.winningChestInfoDialog.fillDataStartUnlocking(unlockDuration.ToString(), cardCount, coins, slotId, ESlotType.eSlotTypeWinner, chestType, name, noOfgemsToUnlock, chestState);

			// The handler is attached here once to OnUnlockingChestSuccess and removed from
			// the same event.
			MainApp.m_mainApp.OnUnlockingChestSuccess -= new System.EventHandler<libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string>>(OnUnlockSuccessHandler);
			MainApp.m_mainApp.OnUnlockingChestSuccess += new System.EventHandler<libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string>>(OnUnlockSuccessHandler);
        }
        else if (chestState == EChestState.eChestStateUnlocking)
        {
            SubScreenPopUps.Instance.showWinningChestDialogInfo();
            SubScreenPopUps.Instance.winningChestInfoDialog.fillDataOpenNow(noOfgemsToUnlock, m_timerObj.getTime(), unlockDuration, cardCount, coins, slotId, ESlotType.eSlotTypeWinner, chestType, name, chestState);
        }
    }

    void OnUnlockSuccessHandler(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string> e)
    {
        // Every subscribed slot receives each success event, so only the slot whose id matches
        // reacts and unsubscribes.
        if (slotId != e.data_)
            return;
        MainApp.m_mainApp.OnUnlockingChestSuccess -= 
            new System.EventHandler<libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string>>(OnUnlockSuccessHandler);
        chestState = EChestState.eChestStateUnlocking;
        ChestBoxAnimator chestAnimator = chestBoxAnim;
        if (chestAnimator == null)
            return;
        chestAnimator.setChestState(chestState);
        // Unlocking starts from the full duration, timed from now.
        timeRemaining = unlockDuration;
        m_timeDataReceived = TimeParser.getCurrentTimeInSec();
        UpdateUI();
    }

    private event EventHandler eventUpdateUI;
    public void UpdateOnMainThread(object sender, EventArgs e)
    {
        UpdateUI();
    }

    public void UpdateUI()
    {
        deactivateAllChestChild();
        // deactivateAllChestChild disabled the button, and only non-empty slots get it back.
        if (chestState != EChestState.eChestStateEmpty)
        {
            transform.GetComponent<Button>().enabled = true;
        }

        if (chestState == EChestState.eChestStateOpen)
        {
            // Open slots show the open sprite and return before any timer starts.
            openChestImg.transform.Find("ChestBoxImg").GetComponent<Image>().sprite = Util.getchestBoxImg(chestType, "open");
            openChestImg.SetActive(true);
            return;
        }
        else if (chestState == EChestState.eChestStateUnlocking)
        {
            long currentTime = TimeParser.getCurrentTimeInSec();
            // Takes off the time gone since the data arrived; e.g. 600 s left, received at 1000,
            // now 1100 gives 500 s. The result is written back and the stamp moves to now, so
            // each redraw takes off only the time since the last one.
            timeRemaining = timeRemaining + m_timeDataReceived - currentTime;
            m_timeDataReceived = currentTime;
            unlockingChestImg.SetActive(true);
            unlockingChestImg.transform.Find("ChestBoxImg").GetComponent<Image>().sprite = Util.getchestBoxImg(chestType, string.Empty);
			// The timer is stopped on every redraw, so it restarts here from the recomputed
			// remaining time.
			m_timerObj.StartTimer(timeRemaining, noOfgemsToUnlock, unlockDuration, new Action(TimeUP));
        }
        else if (chestState == EChestState.eChestStateLocked)
        {
            unlocktime.text = Util.ConvertSecondsToHHMM(unlockDuration);
            lockedChestImg.transform.Find("ChestBoxImg").GetComponent<Image>().sprite = Util.getchestBoxImg(chestType, string.Empty);
            lockedChestImg.SetActive(true);
            return;
        }
        else
        {
            SlotText.SetActive(true);
            return;
        }

    }

    private void deactivateAllChestChild()
    {
        transform.GetComponent<Button>().enabled = false;
        if (lockedChestImg != null && lockedChestImg.activeSelf)
        {
            lockedChestImg.SetActive(false); ;
        }
        if (unlockingChestImg != null && unlockingChestImg.activeSelf)
        {
            unlockingChestImg.SetActive(false); ;
        }
        if (openChestImg != null && openChestImg.activeSelf)
        {
            openChestImg.SetActive(false);
        }
        if (unlocktime.text != null)
        {
            unlocktime.text = string.Empty;
        }
        if( SlotText != null && SlotText.activeSelf)
        {
            SlotText.SetActive(false);
        }

        // Stopping here means any redraw halts the countdown, including a redraw into a state that
        // has no timer.
        m_timerObj.StopTimer();
    }

    public void resetChestState()
    {
        deactivateAllChestChild();
    }

    public void OpenChestReceieved()
    {
        // Set to empty once the reward arrives, which hides the chest and leaves only the slot
        // text.
        chestState = EChestState.eChestStateEmpty;
        transform.GetComponent<ChestBoxAnimator>().setChestState(chestState);
        UpdateUI();
    }

    public void UndoOpenChest()
    {

    }

    private void OpenChest(string slotID, int slotType)
    {
        AnalyticsLogWriter.Instance.LogOpenWinChest(chestType);
        // The state is not changed here; the slot empties only when OpenChestReceieved is called.
        MainApp.m_mainApp.openChest(slotId, slotType.ToString());
        transform.GetComponent<ChestBoxAnimator>().setChestState(chestState);
    }

    public void TimeUP()
    {
        // When the countdown ends the slot is marked open locally, the pending win-chest
        // notification is cleared and the slot is redrawn.
        chestState = EChestState.eChestStateOpen;
        transform.GetComponent<ChestBoxAnimator>().setChestState(chestState);
        LocalNotificationManager.Instance.ClearNotifications(ENotificationID.eNotifIDWinChestAvailable);
        UpdateUI();
    }
}
