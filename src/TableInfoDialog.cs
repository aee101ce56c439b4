/*
 * Shows a table information dialog with slide-in and slide-out animations and labels filled from
 * the current table's level data. OnEnable starts the slide-in each time the object is shown, and
 * close runs the slide-out and deactivates the object. Start fills the labels once from the view
 * controller's boot value, adding win and buy-in figures when the table is a tournament.
 */
using NordaVel.Game;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using UnityEngine;
using System.Collections;

public class TableInfoDialog : MonoBehaviour 
{
    public GameObject bootAmount;
    public GameObject maxChaal;
    public GameObject numOfBlinds;
    public GameObject potLimit;
    public GameObject infoDialog;
    public GameObject closeButton;
	//tourny related
	public GameObject WinAmt;
	public GameObject BuyInVal;
    void OnEnable()
    {
        // Started by name so close can stop it with StopCoroutine using the same name.
        StartCoroutine("animateIN");
    }

    void Start()
    {
        // Start runs once per component lifetime, so labels are filled only on the first showing,
        // not on later re-enables.
        showTableInfoView();
    }
    
    private IEnumerator animateIN()
    {
        closeButton.GetComponent<TweenScale>().ResetToBeginning();
        closeButton.GetComponent<TweenScale>().PlayForward();
        // The dialog slides in only after this 0.1 second delay behind the close button's scale
        // tween.
        yield return new WaitForSeconds(0.1f);

        TweenPosition tp = infoDialog.AddComponent<TweenPosition>();
        // Starts 1000 units left of the resting position and slides back to it over 0.3 seconds.
        tp.from = new Vector3(infoDialog.transform.localPosition.x - 1000, infoDialog.transform.localPosition.y, infoDialog.transform.localPosition.z); ;
        tp.to = infoDialog.transform.localPosition;
  
        infoDialog.GetComponent<UIPanel>().alpha = 1;
        infoDialog.transform.localPosition = tp.from;
        tp.duration = 0.3f;
        tp.animationCurve = AnimationCurve.EaseInOut(0.0f, 0, 1, 1f);
        tp.PlayForward();

        yield return new WaitForSeconds(tp.duration);
        // Removing the tween marks the animation as finished; close refuses to run while one is
        // attached.
        Destroy(tp);
    }

    public void close()
    {
        // Ignores the close request while either slide is still running, since both leave a
        // TweenPosition on the dialog until they end.
        if (infoDialog.GetComponent<TweenPosition>() != null)
        {
            return;
        }
        StopCoroutine("animateIN");
        StartCoroutine(animateOUT());
    }

    private IEnumerator animateOUT()
    {
        TweenPosition tp = infoDialog.AddComponent<TweenPosition>();
        tp.to = new Vector3(infoDialog.transform.localPosition.x + 1000, infoDialog.transform.localPosition.y, infoDialog.transform.localPosition.z); ;
        tp.from = infoDialog.transform.localPosition;
        tp.duration = 0.3f;
        tp.animationCurve = AnimationCurve.EaseInOut(0.0f, 0, 1, 1f);
        tp.PlayForward();
        
        yield return new WaitForSeconds(tp.duration);
        // Puts the dialog back at its resting spot so the next slide-in starts from the right
        // place.
        infoDialog.transform.localPosition = tp.from;
        Destroy(tp);
        infoDialog.GetComponent<UIPanel>().alpha = 0;
        closeButton.transform.localScale = Vector3.zero;
        this.gameObject.SetActive(false);
    }

    public void showTableInfoView()
    {
        NordaVelViewController mMelvizoViewController = NordaVelViewController.getInstance();
        NordaVelLevelStruct levelStruct = MainApp.m_mainApp.getAppDelegate().getNordaVelLevelInfoFromBootAmount(mMelvizoViewController.m_bootValue);
        if (levelStruct != null)
        {
            
            if (mMelvizoViewController.isTournament())			//tournament specific
            {
                var level = MainApp.m_mainApp.TournamentInfoData.tournamentLevels;
                TournamentLevel levelData = null;
                // No break, so when several levels match TableLevel the last one wins.
                foreach (var item in level)
                {
                    if (item.mLevel == NordaVelViewController.getInstance().TableLevel)
                    {
                        levelData = item;
                    }
                }
                if (levelData != null)
                {
                    WinAmt.SetActive(true);
                    WinAmt.transform.Find("WinAmtVal").GetComponent<UILabel>().text = NumberFormatter.FormatNumber(levelData.mWinAmt.ToString());

                    BuyInVal.SetActive(true);
                    var t = BuyInVal.transform.Find("BuyInVal");
                    // Buy-in is shown net of rake: a buy-in of 1000 with rake 100 displays 900.
                    t.GetComponent<UILabel>().text = NumberFormatter.FormatNumber(levelData.mBuyIn - levelData.mRake); 
                }
            }




            bootAmount.GetComponent<UILabel>().text = NumberFormatter.FormatNumber(levelStruct.m_bootVal);
            // No-limit tables show NO LIMIT in all three limit labels instead of the level's
            // values.
            if (!mMelvizoViewController.m_noLimitTable)
            {
                maxChaal.GetComponent<UILabel>().text = NumberFormatter.FormatNumber(levelStruct.m_maxBet);
                numOfBlinds.GetComponent<UILabel>().text = levelStruct.m_numBlinds;
                potLimit.GetComponent<UILabel>().text = NumberFormatter.FormatNumber(levelStruct.m_potlimit);
            }
            else
            {
                maxChaal.GetComponent<UILabel>().text = "NO LIMIT";
                numOfBlinds.GetComponent<UILabel>().text = "NO LIMIT";
                potLimit.GetComponent<UILabel>().text = "NO LIMIT";
            }
        }

    }

}
