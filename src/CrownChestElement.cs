/*
 * Drives the crown chest slot. While a cooldown runs it shows a countdown; after that it shows the
 * number of won games against a maximum and lets the player open the chest once the count is
 * reached. New data arrives through setCrownChest, crown-count changes through the app's crown
 * update event and an open reply through OpenChestReceieved, and each ends in UpdateUI. The
 * DisplayTimer added in Awake calls TimeUP when the countdown finishes.
 */
using UnityEngine;
using NordaVel.Structs;
using System;
using UnityEngine.UI;
using NordaVel.Helpers;
using NordaVel.Game;
using System.Collections.Generic;
using NordaVel.NetworkInterface;
using Analytics;
using NordaVel.ThirdPartyHandler;

public class CrownChestElement : MonoBehaviour
{
    public GameObject openText;
    public Image m_fillAmount;
    public GameObject m_crownBarBase;
    public GameObject openCrown;
    public GameObject m_dullImage;
    public Text m_timerText;
    public Text m_CrownWonText;
    public Text chestName;
    private string chestNameStr;
    private DisplayTimer m_timerObj;
    private string m_slotId;
    private long m_timeRemaining;
    int m_wonChest;
    int m_totalChest;
    private long m_timeDataReceived;
    /// <summary>
    /// Has a handler only while the object is enabled, so setCrownChest redraws at once on an
    /// active object, and a disabled one redraws from OnEnable instead.
    /// </summary>
    private event EventHandler eventUpdateUI;

    void Awake()
    {
        m_timerObj = gameObject.AddComponent(typeof(DisplayTimer)) as DisplayTimer;
        m_timerObj.timerLabel = m_timerText;
        m_timerObj.enabled = false;
    }
    private void OnEnable()
    {
        UpdateUI();
        eventUpdateUI += UpdateOnMainThread;
        MainApplication.mApp.OnHandleCrownChestUpdate += UpdateCrownData;
    }

    void OnDisable()
    {
        eventUpdateUI -= UpdateOnMainThread;
        if( MainApplication.mApp != null)
        {
            MainApplication.mApp.OnHandleCrownChestUpdate -= UpdateCrownData;
        }
    }

    public void onUnlockChestClick()
    {
        bool isWon = false;
        // Opening needs the won count to reach the maximum; either way the attempt is logged with
        // whether it was allowed.
        if (m_wonChest >= m_totalChest)
        {
            isWon = true;
            OnClickCrownChest();
        }
        else
        {
            MainApplication.mApp.showToast(chestNameStr + " is not Available. Play more games.");
        }
        AnalyticsLogWriter.Instance.LogOpenCrownChest(isWon);
    }

    private void OnClickCrownChest()
    {
        SubScreenPopUps.Instance.OpenChestAnim(EChestType.eChestTypeCrown);

        OpenChest(m_slotId, (int)ESlotType.eSlotTypeCrown);
    }

    public void setCrownChest(CrownChestData crownChestData, Dictionary<string, string> chestMapData)
    {
        // A remaining time that is negative, empty or "0" means no cooldown; any other value must
        // parse as a long.
        if (crownChestData.timeRemaining.Contains("-") || string.IsNullOrEmpty(crownChestData.timeRemaining) || crownChestData.timeRemaining.Equals("0"))
        {
            m_timeRemaining = 0;
        }
        else
        {
            m_timeRemaining = long.Parse(crownChestData.timeRemaining);
        }
        m_slotId = crownChestData.slot;

        string tmpName = string.Empty;
        chestMapData.TryGetValue(crownChestData.chestID, out tmpName);

         chestNameStr = tmpName;

        // int.Parse throws on a non-numeric current or max value.
        m_wonChest = int.Parse(crownChestData.current);

        m_totalChest = int.Parse(crownChestData.max);
        m_timeDataReceived = crownChestData.timeStampReceived;
        if (eventUpdateUI != null)
        {
            eventUpdateUI(this, EventArgs.Empty);
        }
    }

    public void UpdateOnMainThread(object sender, EventArgs e)
    {
        UpdateUI();
    }

    public void UpdateCrownData(object sender, EventArgs e)
    {
        // TryParse leaves m_wonChest at 0 when the shared value does not parse.
        int.TryParse(MainApp.m_mainApp.m_chestInfo.m_crownChestData.current, out m_wonChest);
        UpdateUI();
    }

    private void deactivateAll()
    {
        openCrown.GetComponent<Animator>().enabled = false;
        m_dullImage.SetActive(false);
        openText.SetActive(false);
        openCrown.SetActive(false);
        m_crownBarBase.SetActive(false);
       
        
    }

    public void UpdateUI()
    {
        chestName.text = chestNameStr;
        if (m_timeRemaining <= 0)
        {
            setTimesUp();
            return;
        }
        else
        {
            deactivateAll();
            m_dullImage.SetActive(true);
            long currentTime = TimeParser.getCurrentTimeInSec();
            // Counts from the moment the data arrived: 3600 s left, received at 1000 and now 1600
            // gives 3000 s on the timer.
            long m_timerDisplay = m_timeRemaining + m_timeDataReceived - currentTime;

            m_timerObj.StartTimer(m_timerDisplay, new Action(TimeUP));
        }

    }

    public void OpenChestReceieved(OpenChestTaskData data)
    {
        // The shared count is reset as well, so later crown updates start from zero, and the new
        // cooldown is timed from now.
        MainApp.m_mainApp.m_chestInfo.m_crownChestData.current = "0";
        m_wonChest = int.Parse(MainApp.m_mainApp.m_chestInfo.m_crownChestData.current);
        m_timeRemaining = data.newDurationTime;
        m_timeDataReceived = TimeParser.getCurrentTimeInSec();
        UpdateUI();
    }

    public void UndoOpenChest()
    {

    }

    private void OpenChest(string slotID, int slotType)
    {
        MainApp.m_mainApp.openChest(slotID, slotType.ToString());
    }

    public void TimeUP()
    {
        setTimesUp();
        // The pending crown chest notification is cleared once the cooldown has ended.
        LocalNotificationManager.Instance.ClearNotifications(ENotificationID.eNotifIDCrownChest);
    }

    private void setTimesUp()
    {
		string barvalue = string.Format ("{0} / {1}", m_wonChest,m_totalChest);
        m_CrownWonText.text = barvalue;
        deactivateAll();
        // A full count shows the open prompt and its animation; otherwise the bar is filled, e.g.
        // 3 of 10 gives 0.3.
        if (m_wonChest >= m_totalChest)
        {
            openText.SetActive(true);
            openCrown.GetComponent<Animator>().enabled = true;
        }
        else
        {
            if (m_totalChest <= 0)
                m_fillAmount.fillAmount = 0;
            else
                m_fillAmount.fillAmount = (m_wonChest * 1.0f / m_totalChest * 1.0f);
            m_crownBarBase.SetActive(true);
        }
        openCrown.SetActive(true);
        // Stopped so the countdown label no longer runs once the chest is in its progress phase.
        m_timerObj.StopTimer();
    }

    public void updateCrownChestAvaialable(int finalValue_)
    {

    }
}
