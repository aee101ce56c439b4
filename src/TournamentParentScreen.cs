/*
 * Builds the scrollable tournament list from the app's tournament collection, reusing existing row
 * objects before making new ones from the prefab. Only tournaments whose end time is still ahead
 * get a row. Rows are stacked downward with a fixed gap, then the content height is set to fit
 * them. OnDisable hides every row and OnEnable rebuilds, so rows not needed on the next build stay
 * hidden.
 */
using UnityEngine;
using System;
using NordaVel.NetworkInterface;
using UnityEngine.UI;
using Analytics;
using NordaVel.ThirdPartyHandler;
public class TournamentParentScreen : MonoBehaviour {

	public GameObject TournamentPrefab;
	public GameObject rulesObj;
	public ScrollRect scrollRect;
	public NordaVel.Structs.TournamentStruct InProgressTournamentInfo;

	public Text noTournamentAvaialble;

	public bool IsStartCalled{get;private set;}

	void Start()
	{
		IsStartCalled = true;
		Initialize ();
	}

	public void OnInfoClicked()
	{
		MonoSingleton<AnalyticsLogWriter>.Instance.LogOnInfoBtnClicked();
		rulesObj.SetActive(true);
		// Each tournament's rules overwrite the previous ones, so the panel ends up showing the
		// last tournament's rule list.
		foreach(NordaVel.Structs.TournamentStruct item in NordaVel.NetworkInterface.MainApp.m_mainApp.tournamentInfo)
		{
			rulesObj.GetComponent<TournamentRule>().setdata(item.ruleList);
		}
	}

	public void Initialize()
	{
		// Logged before the Start guard, so it runs on every call, including the one from OnEnable
		// that comes before Start.
		MonoSingleton<AnalyticsLogWriter>.Instance.LogTournamentPopupOpen(MainApp.m_mainApp.CurrentUser.ArenaName);
		if(!IsStartCalled)
		{
			return;
		}
		if(MainApp.m_mainApp.tournamentInfo == null || MainApp.m_mainApp.tournamentInfo.Count == 0)
		{
			noTournamentAvaialble.gameObject.SetActive(true);
			return;
		}
		else
		{
			noTournamentAvaialble.gameObject.SetActive(false);
		}
		float height = 0;
		float top = 20;
		RectTransform content = scrollRect.content;
		int count = 0;
		InProgressTournamentInfo = TournamentController.Instance.getActiveTournament();
		foreach(NordaVel.Structs.TournamentStruct item in MainApp.m_mainApp.tournamentInfo)
		{
			GameObject obj = null;
			// Children are indexed by count, which only advances for shown tournaments, so an
			// expired tournament does not take a reused child's place.
			if(content.childCount > count)
			{
				Transform go  = content.GetChild(count);
				obj = go.gameObject;
			}
			else
			{
				obj = Instantiate(TournamentPrefab) as GameObject;
			}

			TimeSpan timespan = item.EndTimerEx - DateTime.Now;

			if(timespan.TotalSeconds > 0)
			{
				obj.SetActive(true);
				TournamentInfo data = obj.GetComponent<TournamentInfo>();
				// Every row is greyed while any tournament is active.
				data.Initialize(item,InProgressTournamentInfo != null);
				obj.transform.SetParent(content.transform);
				obj.transform.localScale = Vector3.one;
				RectTransform objRect = obj.GetComponent<RectTransform>();
				objRect.anchoredPosition = new Vector2(0,height);
				// Rows go downward: with 150-unit rows and the 20-unit gap they sit at 0, -170 and
				// -340, which leaves height at -510 and sizes the content to 510.
				height = height - objRect.rect.height - top;
				count++;
			}
		}
		content.sizeDelta = new Vector2(content.sizeDelta.x,Mathf.Abs (height));
		scrollRect.verticalNormalizedPosition = 1;
	}

	public void ClearAllContent()
	{
		RectTransform content = scrollRect.content;
		foreach(Transform child in content.transform)
		{
			GameObject.Destroy(child.gameObject);
		}
	}

	public void DeactivateAllObj()
	{
		RectTransform content = null;
		if(scrollRect != null)
		{
			content = scrollRect.content;
		}
		if(content == null)
			return;
		foreach(Transform child in content.transform)
		{
			child.gameObject.SetActive(false);
		}
	}

	public void OnDisable()
	{
		DeactivateAllObj ();
	}

	public void OnEnable()
	{
		Initialize ();
	}
}
