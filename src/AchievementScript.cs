/*
 * Builds a scrollable list of achievement rows from the achievement data MainApp returns, one
 * AchievementContent per entry, and keeps each row's claim controls in step with the achievement's
 * status. When enabled, AchievementScript subscribes to MainApp's claim success and error events,
 * empties both of its lists and builds the rows from scratch. When disabled, it unsubscribes,
 * destroys the rows and closes the surrounding pop-up through SubScreenPopUps. A row's claim
 * button sends its stored id to MainApp, and the row changes to claimed only when the success
 * event comes back and AchievementScript finds the row with that id.
 */
using System;
using System.Collections.Generic;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementContent: MonoBehaviour
{
	public UnityEngine.UI.Text HeadingText;
	public UnityEngine.UI.Text DescriptionText;
	public string achieveID;
	public GameObject incompleteFillBar;
	public UnityEngine.UI.Text rewardText;
	public GameObject Claimed;
	public GameObject Claim;

	void OnEnable()
	{

	}

	/// <summary>
	/// Hides both claim states so that only the state updateAchievement picks is shown.
	/// </summary>
	void SetData()
	{
		Claimed.SetActive(false);
		Claim.SetActive(false);
	}

	/// <summary>
	/// The status strings are matched case-sensitively: "unlocked" shows Claim with the reward,
	/// "claimed" shows Claimed without it, and "locked" shows the fill bar. Any other status leaves
	/// both buttons hidden and the reward text's visibility unchanged.
	/// </summary>
	public void updateAchievement(AcheivementDetailInfoStruct achieve)
	{
		SetData();
		HeadingText.text = achieve.Name;
		DescriptionText.text = achieve.desc;
		achieveID = achieve.id;
		// For example, a record with 50 gems displays "Reward : 50".
		rewardText.text = "Reward : "+achieve.gems;

		if(achieve.status.Equals("unlocked"))
		{
			Claim.SetActive(true);
			rewardText.gameObject.SetActive(true);
		}
		else if(achieve.status.Equals("claimed"))
		{
			Claimed.SetActive(true);
			rewardText.gameObject.SetActive(false);

		}
		else if(achieve.status.Equals("locked"))
		{
			incompleteFillBar.SetActive(true);
			rewardText.gameObject.SetActive(false);
		}
		int stars = Convert.ToInt32(achieve.stars);

	}

	/// <summary>
	/// Sends the id that updateAchievement stored; the row's look changes only when
	/// AchievementScript later receives the success event.
	/// </summary>
	public void OnClaimButtonClicked()
	{
		MainApp.m_mainApp.OnClaimAchievmant(achieveID);
	}

	/// <summary>
	/// Only "claimed" and "claim" change anything, and a name can match at most one of the two
	/// checks; any other name leaves the row untouched.
	/// </summary>
	public void updateButton(string buttonName)
	{
		if(buttonName.Equals("claimed"))
		{
			if(Claim.activeInHierarchy)
				Claim.SetActive(false);

			Claimed.SetActive(true);
			rewardText.gameObject.SetActive(false);
		}
		if(buttonName.Equals("claim"))
		{
			if(Claimed.activeInHierarchy)
				Claimed.SetActive(false);

			Claim.SetActive(true);
			rewardText.gameObject.SetActive(true);
		}
	}
}

public class AchievementScript : MonoBehaviour
{
	public GameObject ScrollPanel;
	public GameObject AchievementContent;
	public List<AcheivementDetailInfoStruct> achieveData;
	public List<AchievementContent> achieveContent;

	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable ties the handlers to the time the panel
		// is visible.
		MainApp.m_mainApp.OnClaimAchieveSuccess += OnClaimAcheiveSuccess;
		MainApp.m_mainApp.OnClaimAchieveError += OnClaimAchieveError;
		// Both lists are reused across enables and emptied here, because OnDisable has already
		// destroyed the previous rows.
		if (achieveData == null)
		{
			achieveData = new List<AcheivementDetailInfoStruct>();
		}
		else
		{
			achieveData.Clear();
		}

		if (achieveContent == null)
		{
			achieveContent = new List<AchievementContent>();
		}
		else
		{
			achieveContent.Clear ();
		}

		SetAchievementPanelPLayer();
	}

	void SetAchievementPanelPLayer()
	{
		foreach (AcheivementDetailInfoStruct x in MainApp.m_mainApp.getAchievementData())
			achieveData.Add(x);
		
		// Panel height is count × (prefab height + 10); for example, 5 entries with a 150-unit
		// prefab give 800.
		ScrollPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(ScrollPanel.GetComponent<RectTransform>().sizeDelta.x,achieveData.Count*(AchievementContent.GetComponent<RectTransform>().sizeDelta.y+10));
		for (int i = 0; i < achieveData.Count; i++)
		{
			GameObject Content = Instantiate(AchievementContent) as GameObject;
			Content.transform.parent = ScrollPanel.transform;
			AchievementContent tmp = Content.GetComponent<AchievementContent>();
			achieveContent.Add(tmp);
			tmp.updateAchievement(achieveData[i]);
			RectTransform trans = Content.GetComponent<RectTransform>();
			trans.localScale = new Vector3(1, 1, 1);
			trans.localPosition = new Vector3(trans.localPosition.x ,trans.localPosition.y, 0);
			// Rows are placed 160 units apart, starting 75 below the top edge of the panel (half
			// its height above its centre). This fixed step does not depend on the prefab height
			// used for the panel size.
			trans.anchoredPosition = new Vector2(0f, ScrollPanel.GetComponent<RectTransform>().rect.height / 2 - 75 - (i*160));
			// Zeroing the horizontal offsets makes the row span the panel's full width on its
			// anchors.
			trans.offsetMax = new Vector2(0.0f, (float)trans.offsetMax.y);
			trans.offsetMin = new Vector2(0.0f, (float)trans.offsetMin.y);
			trans.sizeDelta = new Vector2(ScrollPanel.GetComponent<RectTransform>().rect.width, trans.rect.height);
			Content.SetActive(true);
		}
	}

	void OnDisable()
	{
		MainApp.m_mainApp.OnClaimAchieveSuccess -= OnClaimAcheiveSuccess;
		MainApp.m_mainApp.OnClaimAchieveError -= OnClaimAchieveError;
		foreach (Transform content in ScrollPanel.transform)
		{
			Destroy(content.gameObject);
		}

		// Disabling this panel for any reason also closes the whole pop-up overlay.
		OnCrossButtonClicked();
	}

	public void OnCrossButtonClicked()
	{
		SubScreenPopUps.Instance.OnCrossClicked();
	}

	/// <summary>
	/// Every row whose achieveID matches the claimed id switches to the claimed state.
	/// </summary>
	private void OnClaimAcheiveSuccess(object sender, GenericEventArgs2<string, long> e)
	{
		string aid_ = e.data1_;
		long s_ = e.data2_;

		foreach (AchievementContent content in achieveContent)
		{

			if (content.achieveID.Equals(aid_))
			{
				content.updateButton("claimed");
			}
		}

	}

	private void OnClaimAchieveError(object sender, GenericEventArgs1<string> e)
	{
		string str = e.data_;
	}

}
