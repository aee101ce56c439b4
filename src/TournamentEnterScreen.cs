/*
 * Shows one tournament's progress: its name, an animated win count, one cross per loss, the prize
 * matching the current win count with its chest image, a progress slider, and either a battle or a
 * claim button. Initialize stores the tournament and subscribes to its update event. Each update
 * re-reads the active tournament from TournamentController and redraws, or sends the controller
 * back to the list screen when no active tournament remains. The previously shown tournament and
 * prize are kept so the tweens animate from the last shown values. FixedUpdate runs the end
 * countdown. Claiming opens the tournament chest, and the matching chest event marks the
 * tournament OPEN.
 */
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using NordaVel.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TournamentEnterScreen : MonoBehaviour
{
    /// <summary>
    /// Drawing is skipped until Start has run, because Start fetches the slider tween that
    /// setValueToSlider needs. Start then draws once itself.
    /// </summary>
    public bool isStartCalled = false;
    TournamentStruct m_info;
    TournamentStruct prev_info;
    PrizeStruct prev_Price;
    public Text winText, epicCardText, rareCardText, commonCardText, progressText;
    public Text tournamentNameText;
    public Text endTimeText;
    public Image chestImage;
    public GameObject[] crossArray;
    public Slider progressSlider;
    public GameObject battleButton, claimBtn;
    TweenSlider progressSliderTween;
    public PrizeInfoScript prizeInfo;

    // Use this for initialization
    void Start()
    {
        endTimeText.gameObject.SetActive(false);
        isStartCalled = true;
        progressSliderTween = progressSlider.GetComponent<TweenSlider>();
        setValueToUI();
    }

    public void Initialize(TournamentStruct info_)
    {
        // If this runs before Start, it only stores the tournament: setValueToUI returns early and
        // Start draws it later.
        m_info = info_;

        Analytics.MonoSingleton<NordaVel.ThirdPartyHandler.AnalyticsLogWriter>.Instance.LogOnTournamentChalangeOpen(MainApp.m_mainApp.CurrentUser.ArenaName,m_info.tournamentName);
        m_info.OnTournamentUpdated += TournamentUpdateReceived;
        setValueToUI();
    }

    public void TournamentUpdateReceived(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string> e)
    {
        if (m_info != null && m_info.tournamentId.Equals(e.data_))
        {
            // The reference is replaced with the active tournament. Null means no tournament is in
            // progress or waiting for a claim.
            m_info = TournamentController.Instance.getActiveTournament();
            if (m_info != null)
            {
                setValueToUI();
            }
            else
            {
                TournamentController.Instance.OpenTournamentScreen(true);
            }
        }
    }

    private void OnDestroy()
    {
        if (m_info != null)
        {
            m_info.OnTournamentUpdated -= TournamentUpdateReceived;
        }
    }

    /// <summary>
    /// The Text must carry a TweenValue component. Resetting tweenFactor to 0 restarts the
    /// animation from the new from value each time.
    /// </summary>
    void setTextTween(Text text, int from, int to)
    {
        TweenValue tv1 = text.transform.GetComponent<TweenValue>();
        tv1.from = from;
        tv1.to = to;
        tv1.tweenFactor = 0;
        tv1.PlayForward();
    }

    void setValueToUI()
    {
        if (!isStartCalled)
        {
            return;
        }

        // The prize info popup is closed on every redraw.
        prizeInfo.gameObject.SetActive(false);
        tournamentNameText.text = m_info.tournamentName;

        ///update texts
        if (prev_info != null)
        {
            setTextTween(winText, prev_info.winCount, m_info.winCount);
        }
        else
        {
            setTextTween(winText, 0, m_info.winCount);
        }

        foreach (GameObject go in crossArray)
        {
            go.SetActive(false);
        }

        // After all crosses are hidden, the lose count decides how many crosses from the start of
        // crossArray are shown.
        for (int i = 0; i < m_info.looseCount; i++)
        {
            if (crossArray[i] != null)
            {
                crossArray[i].SetActive(true);
            }
        }


        PrizeStruct currentPrize = null;

        // Picks the prize whose winRequired equals the current win count exactly. With no exact
        // match, the card count is not retweened and the wooden chest image is shown.
        foreach (PrizeStruct prize in m_info.prizeList)
        {
            if (prize.winRequired == m_info.winCount)
            {
                currentPrize = prize;
                break;
            }
        }

        if (currentPrize != null)
        {
            if (prev_Price != null)
            {
                setTextTween(commonCardText, prev_Price.cardCount, currentPrize.cardCount);
            }
            else
            {
                setTextTween(commonCardText, 0, currentPrize.cardCount);
            }
            prizeInfo.Initialize(currentPrize.epicCount, currentPrize.rareCount, currentPrize.cardCount);

            chestImage.overrideSprite = Util.getchestBoxImg(currentPrize.chestType);
            // The chest type is also stored on the controller's m_chesType.
            TournamentController.Instance.m_chesType = currentPrize.chestType;
        }
        else
        {
            chestImage.overrideSprite = Util.getchestBoxImg(NordaVel.Structs.EChestType.eChestTypeWooden);
        }

        progressText.text = "Win Progress :" + m_info.winCount + " / " + m_info.totalGame;
        if (m_info.tournamentState == TournamentStateEnum.TO_BE_CLAIM)
        {
            // A claimable tournament outside build index 0 asks the app to switch to the main
            // scene. The claim button itself appears from Update once scene 0 is active.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex != 0)
            {
                MainApplication.mApp.checkIfSwitchToMainScene(true);
            }
            
        }
        if (m_info.tournamentState != TournamentStateEnum.TO_BE_CLAIM)
        {
            activateBattleBtn();
        }
        else
        {
            battleButton.SetActive(false);
        }


        setValueToSlider();
        // Saved after drawing so the next redraw animates from these values.
        prev_info = m_info;
        prev_Price = currentPrize;
    }

    private void Update()
    {
        // Checked every frame until the claim button is visible, and the visible button ends the
        // repeated activation.
        if ( m_info != null && !claimBtn.activeInHierarchy)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 0 && m_info.tournamentState == TournamentStateEnum.TO_BE_CLAIM)
            {
                activateClaimBtn();
            }
        }
    }

    void activateClaimBtn()
    {
        claimBtn.SetActive(true);
        battleButton.SetActive(false);
    }

    void activateBattleBtn()
    {
        claimBtn.SetActive(false);
        battleButton.SetActive(true);
    }

    /// <summary>
    /// The slider's max is set to totalGame, the slider snaps to the previous win count, and it
    /// then tweens to the current count. Example: previous 2 wins, now 3, totalGame 7 gives a max
    /// of 7 with the slider moving from 2 to 3.
    /// </summary>
    void setValueToSlider()
    {
        progressSlider.maxValue = m_info.totalGame;
        float from_ = 0;
        if (prev_info != null)
        {
            from_ = prev_info.winCount;
        }

        progressSlider.value = from_;

        progressSliderTween.from = from_;
        progressSliderTween.to = m_info.winCount;
        progressSliderTween.tweenFactor = 0;
        progressSliderTween.PlayForward();
    }

    private void OnEnable()
    {
        setValueToUI();
        // Subscribed only while enabled; OnDisable removes it.
        MainApp.m_mainApp.OnOpenChestSuccess += openChestInfo;
    }

    public void OnBattleClicked()
    {
        Analytics.MonoSingleton<NordaVel.ThirdPartyHandler.AnalyticsLogWriter>.Instance.LogBattleButton(MainApp.m_mainApp.CurrentUser.ArenaName,m_info.tournamentName);

        MainApp.m_mainApp.joinTable(null, true);
    }

    public void OnClaimClicked()
    {
        Analytics.MonoSingleton<NordaVel.ThirdPartyHandler.AnalyticsLogWriter>.Instance.LogTapClaimButton(MainApp.m_mainApp.CurrentUser.ArenaName, m_info.tournamentName);
        MainApplication.mApp.showWaitingForServerUI("Waiting For Server");
        // Sends the chest id and the tournament slot type name. The reply arrives through
        // OnOpenChestSuccess and is handled in openChestInfo.
        MainApp.m_mainApp.openChest(m_info.chestId, ESlotType.eSlotTypeTournament.ToString());
    }

    private void OnDisable()
    {
        MainApp.m_mainApp.OnOpenChestSuccess -= openChestInfo;
    }

    public void openChestInfo(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<OpenChestTaskData> e)
    {
        if (m_info == null)
        {
            return;
        }

        int chestID = 0;
        // A chestId that does not parse stays 0, so it then matches slot 0.
        int.TryParse(m_info.chestId, out chestID);

        if (e.data_.slotId == chestID)
        {
            // The update handler is detached first, so this screen stops receiving updates for
            // this tournament before it is marked OPEN.
            m_info.OnTournamentUpdated -= TournamentUpdateReceived;
            m_info.setTournamentState(TournamentStateEnum.OPEN);
        }
    }

    private void FixedUpdate()
    {
        if (m_info == null)
        {
            return;
        }

        // Uses local DateTime.Now, so EndTimerEx is compared as a local time.
        TimeSpan timeSpan = m_info.EndTimerEx - System.DateTime.Now;

        // End times 300 days or more away hide the label. A span of zero or below hides it and
        // shows the claim button. Otherwise the label shows setTime's text, for example 3h 20m 5s
        // left gives "Ends in:  3H 20Min".
        if (timeSpan.TotalDays < 300)
        {
            if (timeSpan.TotalSeconds <= 0)
            {
                endTimeText.gameObject.SetActive(false);
                activateClaimBtn();
            }
            else
            {
                endTimeText.gameObject.SetActive(true);
                endTimeText.text = TournamentController.Instance.setTime(timeSpan, "Ends in: ");
            }
        }
        else
        {

            endTimeText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Flips the prize popup from its own active flag; any redraw closes it again.
    /// </summary>
    public void OnCardInfoClicked()
    {
        prizeInfo.gameObject.SetActive(!prizeInfo.gameObject.activeSelf);
    }
}
