/*
 * Fills the profile statistics from the current user each time the screen is enabled, and closes
 * the sub-screen when it is disabled.
 */
using UnityEngine;
using NordaVel.Data;

using NordaVel.NetworkInterface;

public class ProfileScreenScript : MonoBehaviour
{
    public UnityEngine.UI.Text cardsUnlock;
    public UnityEngine.UI.Text winRatio;
    public UnityEngine.UI.Text winStreak;
    public UnityEngine.UI.Text totalWinnings;
    public UnityEngine.UI.Text trailPercentage;
    public UnityEngine.UI.Text challengeWin;
    public UnityEngine.UI.Text challengeLost;


    void OnEnable()
    {
        SetValues();
    }
    public void OnCrossButtonClicked()
    {
        SubScreenPopUps.Instance.OnCrossClicked();
    }
    void SetValues()
    {
        CurrentUser currentuser = MainApp.m_mainApp.CurrentUser;
        cardsUnlock.text = currentuser.CardUnlocked.ToString();
        if(currentuser.TotalGame > 0)
        {
            // The percentage is truncated to an integer, so 7 wins of 9 games gives 77.7, shown as
            // 77%. With no games played, the text keeps its previous value.
            winRatio.text = (((int)((((float)currentuser.WinGame) / currentuser.TotalGame) * 100)).ToString()) + "%";

        }
        winStreak.text = currentuser.WinStreak.ToString();
        totalWinnings.text = currentuser.TotalWinnings.ToString();
        trailPercentage.text = currentuser.TrailPercentage.ToString();
        challengeWin.text = currentuser.ChallengeWin.ToString();
        challengeLost.text = currentuser.ChallengeLoss.ToString();

    }
    public void OnDisable()
    {
        OnCrossButtonClicked();
    }

}
