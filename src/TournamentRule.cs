/*
 * Drives a rules panel that has a fixed list of row objects. Rows are filled from a rule list by
 * position, each one through its TournamentElement. While the panel is enabled it listens for
 * MainApp's image-download event and asks the row at the reported index to reload its image from
 * disk. Disabling the panel resets the game message button and deactivates the panel.
 */
using NordaVel.Data;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TournamentRule : MonoBehaviour
{

    public List<GameObject> ruleElement;

    void Start()
    {
    }

    /// <summary>
    /// Rows beyond the rule count, and rows given a null rule, keep whatever they showed before.
    /// Rules beyond the row count are ignored.
    /// </summary>
    public void setdata(List<RuleStruct> ruleList)
    {
        for (int i = 0; i < ruleElement.Count; i++)
        {
            if (ruleList.Count > i)
            {
                if (ruleList[i] != null)
                {
                    ruleElement[i].GetComponent<TournamentElement>().SetData(ruleList[i]);
                }
            }
        }
    }

    void OnEnable()
    {
        if (MainApp.m_mainApp != null)
        {
            MainApp.m_mainApp.OnMsgImageDownload += resetImage;
        }
    }

    private void resetImage(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<int> e)
    {
       
            // The event value is used directly as a row index, so it must be within ruleElement's
            // range.
            TournamentElement te = ruleElement[e.data_].GetComponent<TournamentElement>();
        te.setImage();

        
    }

    void OnDisable()
    {
        if (MainApp.m_mainApp != null)
        {
            MainApp.m_mainApp.OnMsgImageDownload -= resetImage;
        }
        // Disabling by any route also resets the game message button through OnCrossButtonClicked.
        OnCrossButtonClicked();
    }

    public void OnCrossButtonClicked()
    {
        if (MainApplication.mApp != null)
        {
            MainApplication.mApp.resetGameMsgBtn();
        }
        this.gameObject.SetActive(false);
    }

}
