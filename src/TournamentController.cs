/*
 * Coordinates the tournament panel. It picks the active tournament from MainApp's tournament list
 * and decides whether to show the parent list screen or the enter screen for that tournament.
 * While enabled it listens for join-success and chest-open events. A successful join marks the
 * matching tournament in progress and opens its enter screen. Opening the chest whose slot matches
 * the active tournament's chest id resets that tournament's counts and closes the panel. Other
 * screens reach this controller through the static Instance set in Start, and they use setTime to
 * format remaining time.
 */
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using System;
using System.Text;
using UnityEngine;

public class TournamentController : MonoBehaviour
{
    public TournamentParentScreen parentScreen;
    public TournamentEnterScreen tournamentEnterScreenScript;
    /// <summary>
    /// Assigned in Start and cleared in OnDestroy, so it is null before the first Start and after
    /// destruction.
    /// </summary>
    public static TournamentController Instance { get; private set; }
    public EChestType m_chesType;

    /// <summary>
    /// Reused by every setTime call. ToString returns a new string, so callers can keep the result.
    /// </summary>
    StringBuilder timeStr = new StringBuilder();
    // Use this for initialization
    void Start()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Returns the first tournament in list order whose state is IN_PROGRESS or TO_BE_CLAIM.
    /// Returns null when the list is null or no tournament matches.
    /// </summary>
    public TournamentStruct getActiveTournament()
    {
        TournamentStruct info = null;

        if (MainApp.m_mainApp.tournamentInfo == null)
        {
            return null;
        }

        foreach (TournamentStruct tournament in MainApp.m_mainApp.tournamentInfo)
        {
            if (tournament.tournamentState == TournamentStateEnum.IN_PROGRESS || tournament.tournamentState == TournamentStateEnum.TO_BE_CLAIM)
            {
                info = tournament;
                break;
            }
        }

        return info;
    }

    /// <summary>
    /// The event's slot id is compared with the active tournament's chestId parsed as an int. If
    /// parsing fails, chestID stays 0, so a chest in slot 0 would then match.
    /// </summary>
    public void openChestInfo(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<OpenChestTaskData> e)
    {
        TournamentStruct returnInfo = getActiveTournament();

        if (returnInfo == null)
        {
            return;
        }

        int chestID = 0;
        int.TryParse(returnInfo.chestId, out chestID);

        if (e.data_.slotId == chestID)
        {
            returnInfo.setWinCount(0);
            returnInfo.setLoseCount(0);
            returnInfo.setState();

            // Deactivates only when the panel is visible, since DeactivatePanel also triggers
            // admin message handling.
            if (this.gameObject.activeInHierarchy)
            {
                DeactivatePanel();
            }
        }
    }

    private void OnEnable()
    {
        // Switches the main menu's current screen to MAIN_MENU before the event handlers are
        // attached.
        MainApplication.mApp.switchCurrentScreenOnMainMenu(ScreenEnum.MAIN_MENU);
        MainApplication.mApp.OnHandleJoinTournamentSuccess += OnJoinTournamentSuccess;
        MainApp.m_mainApp.OnOpenChestSuccess += openChestInfo;
    }

    private void OnDisable()
    {
        // The null checks cover the app objects already being gone when this component is
        // disabled.
        if (MainApplication.mApp != null)
        {
            MainApplication.mApp.OnHandleJoinTournamentSuccess -= OnJoinTournamentSuccess;
        }

        if (MainApp.m_mainApp != null)
        {
            MainApp.m_mainApp.OnOpenChestSuccess -= openChestInfo;
        }
    }

    /// <summary>
    /// isForeOpen forces the parent list screen even when an active tournament exists. Otherwise an
    /// active tournament goes straight to its enter screen.
    /// </summary>
    public void OpenTournamentScreen(bool isForeOpen = false)
    {
        this.gameObject.SetActive(true);
        if (isForeOpen)
        {
            tournamentEnterScreenScript.gameObject.SetActive(false);
            parentScreen.gameObject.SetActive(true);
        }
        else
        {

            TournamentStruct activeTournament = getActiveTournament();
            if (activeTournament != null)
            {
                OpenEnterTournamentScreen(activeTournament);
            }
            else
            {
                tournamentEnterScreenScript.gameObject.SetActive(false);
                parentScreen.gameObject.SetActive(true);
            }
        }
    }

    public void disableTournamentScreen()
    {
        tournamentEnterScreenScript.gameObject.SetActive(false);
        parentScreen.gameObject.SetActive(false);
    }

    /// <summary>
    /// A null argument falls back to the active tournament. If there is still none, nothing is
    /// shown and the panel's active state is left unchanged.
    /// </summary>
    public void OpenEnterTournamentScreen(TournamentStruct tournamentInfoToOpen_)
    {
        if (tournamentInfoToOpen_ == null)
        {
            tournamentInfoToOpen_ = getActiveTournament();
        }

        if (tournamentInfoToOpen_ == null)
        {
            return;
        }

        this.gameObject.SetActive(true);
        parentScreen.gameObject.SetActive(false);

        tournamentEnterScreenScript.Initialize(tournamentInfoToOpen_);
        tournamentEnterScreenScript.gameObject.SetActive(true);
    }

    public void OnBackClicked()
    {

        // Logs the close first, then hides the enter screen explicitly so it is not left active
        // for the next OpenTournamentScreen.
        Analytics.MonoSingleton<NordaVel.ThirdPartyHandler.AnalyticsLogWriter>.Instance.LogOnCloseBtnClicked();
        if (tournamentEnterScreenScript.gameObject.activeInHierarchy)
        {
            tournamentEnterScreenScript.gameObject.SetActive(false);
        }
        DeactivatePanel();
    }

    public void DeactivatePanel()
    {
        this.gameObject.SetActive(false);
        MainApplication.mApp.HandleAdminMessageIfAny();
    }

    /// <summary>
    /// The joined tournament id arrives as the event's second value, and the first value is unused.
    /// Only the first tournament with a matching id is updated and opened.
    /// </summary>
    public void OnJoinTournamentSuccess(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs2<string, string> e)
    {
        string tournamentId = e.data2_;
        foreach (TournamentStruct info in MainApp.m_mainApp.tournamentInfo)
        {
            if (tournamentId.Equals(info.tournamentId))
            {
                info.setTournamentState(TournamentStateEnum.IN_PROGRESS);
                OpenEnterTournamentScreen(info);
                break;
            }
        }
    }

    /// <summary>
    /// Appends at most two nonzero units to startStr, largest first. count starts at 1 and each
    /// appended unit adds one, so a count of 3 means two units have been written and the method
    /// stops. Example: 1 day 5 hours 30 min gives "Ends in: 1d 5H". 0 days 2 hours 7 min 9 sec
    /// gives "Ends in:  2H 7Min". A zero span returns only startStr.
    /// </summary>
    public string setTime(TimeSpan startTimeSpan_, string startStr = "")
    {
        int count = 1;
        // Clearing the shared builder keeps text from the previous call out of this result.
        timeStr.Length = 0;
        timeStr.Append(startStr);

        if (startTimeSpan_.Days > 0)
        {
            timeStr.Append(startTimeSpan_.Days + "d");
            count++;
        }

        if (startTimeSpan_.Hours > 0)
        {
            timeStr.Append(" " + startTimeSpan_.Hours + "H");
            count++;
        }

        if (count >= 3)
        {
            return timeStr.ToString();
        }

        if (startTimeSpan_.Minutes > 0)
        {
            timeStr.Append(" " + startTimeSpan_.Minutes + "Min");
            count++;
        }

        if (count >= 3)
        {
            return timeStr.ToString();
        }

        if (startTimeSpan_.Seconds > 0)
        {
            timeStr.Append(" " + startTimeSpan_.Seconds + "Sec");
            count++;
        }

        return timeStr.ToString();
    }
}
