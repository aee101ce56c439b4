/*
 * Fills one battle-report row from a saved result: names, trophies, the result label, per-category
 * card counts for both sides, the score and both avatars.
 */
using UnityEngine;
using UnityEngine.UI;
using NordaVel.Structs;
using NordaVel.Helpers;
using NordaVel;
using System;
using NordaVel.Data;
using Facebook.Unity;

using NordaVel.NetworkInterface;

public class BattleReportContent : MonoBehaviour {

    public Text opponentName;

    public Text myTotalTrophy, oppTotalTrophy, wonTrophy, resultText;
	public Transform[] myCardSetCount;
	public Transform[] oppCardSetCount;
    public Image MyVcard, oppVcard;
	public Text scoreText;
    public GameObject replayButton;

 

    public void OnReplayButtonClicked()
    {

    }

    public void OnShareButtonClicked()
    {

    }

	public void setData(ResultSaveStruct toShowdata){

        scoreText.text = string.Empty;
        // Names longer than 12 characters are cut to their first 11, so a 15-character name shows
        // 11 characters. Names of 12 or fewer show whole, and a trailing space is added in both
        // cases.
        string strOppName;
        if (toShowdata.oppName.Length > 12)
        {
           strOppName= toShowdata.oppName.Substring(0,11) + " ";
        }
        else
        {
            strOppName = toShowdata.oppName + " ";
        }

        opponentName.text = strOppName;

		myTotalTrophy.text = toShowdata.myTrophy;
		oppTotalTrophy.text = toShowdata.oppTrophy;
		wonTrophy.text = toShowdata.trophyChange;
        resultText.text = toShowdata.resultText;

        // The label is matched without regard to case. Any text other than draw, victory or defeat
        // keeps its current colour.
        if(toShowdata.resultText.ToLower() == "draw") {
            resultText.color = Color.white;
        }
        else if(toShowdata.resultText.ToLower() == "victory") {
            resultText.color = Color.green;
        }
        else if(toShowdata.resultText.ToLower() == "defeat") {
            resultText.color = Color.red;
        }

		//my stat
		foreach(Transform t in myCardSetCount){
			Text tempRankTrophies = t.GetComponent<Text>();
			// Each stat row's own label, with spaces removed and lower-cased, serves as the
			// dictionary key, so a label of Rare Cards reads key rarecards. A missing key leaves
			// value2 at 0, which is shown as 0.
			string key = tempRankTrophies.text.Replace (" ", String.Empty).ToLower ();
			
			int value2;
			toShowdata.myStats.TryGetValue (key, out value2);
			Text v = t.GetChild (0).transform.GetComponent<Text> ();
			v.text = value2 + "";
		}

		//opp stat
		foreach(Transform t in oppCardSetCount){
			Text tempRankTrophies = t.GetComponent<Text>();
			string key = tempRankTrophies.text.Replace (" ", String.Empty).ToLower ();
			
			int value2;
			toShowdata.oppStats.TryGetValue (key, out value2);
			Text v = t.GetChild (0).transform.GetComponent<Text> ();
			v.text = value2 + "";
		}

	   scoreText.text = toShowdata.myScore + "-" + toShowdata.oppScore;
		
		ImageHelper helper = new ImageHelper ();
		// A sprite is assigned only when the helper returns one, so an image that fails to convert
		// keeps the existing picture. The player's own avatar comes from the current user, not
		// from the saved result.
		Sprite opp = helper.getSpriteFromByteArray (toShowdata.oppImage);
		if (opp != null) {
			oppVcard.sprite = opp;
			oppVcard.overrideSprite = opp;
		}

		Sprite my = helper.getSpriteFromByteArray (MainApp.m_mainApp.CurrentUser.AvatarImage);
		if (my != null) {
			MyVcard.sprite = my;
			MyVcard.overrideSprite = my;
		}


	}
}
