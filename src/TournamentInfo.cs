/*
 * Drives one row of the tournament list. Initialize copies a tournament record and its first and
 * last prize entries into fields, and SetValueToUI turns them into texts, chest sprites, one
 * action button and a normal or grey-scale material. SetValueToUI does nothing until Start has run
 * and a record is set, so Initialize may be called before the row starts; Start or OnEnable draws
 * it later. FixedUpdate keeps a countdown current and, when a start or end time passes, has the
 * record recompute its state and redraws. Server updates reach the row through
 * TournamentUpdateReceived, which reloads the record by id.
 */
using UnityEngine;
using System;
using NordaVel.Structs;
using UnityEngine.UI;
using NordaVel.Utils;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using libjingleCSharp.Source.talk_base;
using NordaVel.ThirdPartyHandler;
using Analytics;
public class TournamentInfo : MonoBehaviour
{
	/// <summary>
	/// Current tournament record; SetValueToUI, FixedUpdate and TournamentUpdateReceived skip their
	/// work while it is null.
	/// </summary>
	TournamentStruct m_info;

	string tournamentName;
	/// <summary>
	/// Card counts of the first and last prize entries; they stay 0 until a prize list with at
	/// least two entries is seen.
	/// </summary>
	int maxCardCount = 0;
	int minCardCount = 0;
	
	long join_fee;

	EChestType minChestType;
	EChestType maxChestType;

	public Text tournamentNameText;
	public Text maxCardCountText;
	public Text minCardCountText;
	public Text joinFeeText;
	public Text startTime;
	public Text endTimeText;
	public Text notificationText;
	public UnityEngine.UI.Image maxChestImage;
	public UnityEngine.UI.Image minChestImage;
	public GameObject joinBtn;
	public GameObject enterBtn;
	public GameObject lockBtn;
	/// <summary>
	/// Set once Start runs. SetValueToUI returns early until then, so the OnEnable that comes
	/// before Start on first activation draws nothing.
	/// </summary>
	public bool IsStartCalled{get;private set;}
	string tournamentId;
	TournamentStateEnum m_state;
	/// <summary>
	/// Supplied by Initialize's caller; when true an OPEN tournament is drawn grey and its join
	/// click is ignored.
	/// </summary>
	bool isGreyScaled = false;
	public PrizeInfoScript maxPrizeInfo;
	public PrizeInfoScript minPrizeInfo;
	public TweenPosition notificationTween;
	// Use this for initialization
	void Start ()
	{
		IsStartCalled = true;
		maxPrizeInfo.gameObject.SetActive(false);
		minPrizeInfo.gameObject.SetActive(false);
		SetValueToUI();
	}

	void SetValueToUI()
	{
		if(IsStartCalled && m_info != null)
		{
			m_state = m_info.tournamentState;
			notificationTween.gameObject.SetActive(false);
			minPrizeInfo.gameObject.SetActive(false);
			maxPrizeInfo.gameObject.SetActive(false);
			tournamentNameText.text = tournamentName;
			maxCardCountText.text = maxCardCount.ToString();
			minCardCountText.text = minCardCount.ToString();
			joinFeeText.text = join_fee.ToString();
			maxChestImage.overrideSprite = Util.getchestBoxImg (maxChestType,string.Empty);
			minChestImage.overrideSprite = Util.getchestBoxImg (minChestType,string.Empty);
			// A player whose arena name is exactly "1" gets the lock button and everyone else gets
			// join. This comes before the state switch so IN_PROGRESS and TO_BE_CLAIM can replace
			// it with the enter button.
			if(!string.Equals(MainApp.m_mainApp.CurrentUser.ArenaName, "1"))
			{
				setToJoinState();
			}
			else
			{
				setToLockState();
			}
			// Material per state: CLOSED turns grey, OPEN follows isGreyScaled and IN_PROGRESS
			// restores the default. TO_BE_CLAIM and any other state keep whatever material the row
			// already had.
			switch(m_state)
			{
				case TournamentStateEnum.CLOSED:
				SetToGrayScaleState();
					break;
				case TournamentStateEnum.OPEN:
				if(isGreyScaled)
				{
					SetToGrayScaleState();
				}
				else
				{
					SetToDefaultState();
				}
					break;
				case TournamentStateEnum.IN_PROGRESS:
				SetToDefaultState();
				setToEnterState();
					break;
				case TournamentStateEnum.TO_BE_CLAIM:
				setToEnterState();
					break;
				default:
					break;
			}
			// Applied last so it overrides the switch: with tournaments disabled and no active
			// tournament, the row is greyed whatever its state, though its button stays as chosen
			// above.
			if(!MainApp.m_mainApp.tournamentInfo.isTournamentEnable && 
				TournamentController.Instance.getActiveTournament () == null)
			{
				SetToGrayScaleState();
			}
		}
	}
	void setToEnterState()
	{
		deactivateAllBtn();
		enterBtn.SetActive(true);
	}

	void setToJoinState()
	{
		deactivateAllBtn();
		joinBtn.SetActive(true);
	}
	void setToLockState()
	{
		deactivateAllBtn();
		lockBtn.SetActive(true);
	}

	/// <summary>
	/// Each setTo*State method calls this first, so exactly one of join, enter and lock is visible.
	/// </summary>
	void deactivateAllBtn()
	{
		joinBtn.SetActive(false);
		enterBtn.SetActive(false);	
		lockBtn.SetActive(false);
	}
	
	/// <summary>
	/// Copies the record into fields and redraws. If Start has not run yet the redraw is skipped,
	/// and Start repeats it.
	/// </summary>
	public void Initialize(TournamentStruct info,bool isGrayScale)
	{
		m_info = info;
		tournamentName = info.tournamentName;
		join_fee = info.join_fee;
		tournamentId = info.tournamentId;
		m_state = info.tournamentState;
		//Assuming that there would just be 2 type of chest, max and min in priize list
		if(info.prizeList != null && info.prizeList.Count >= 2)
		{
			// The first prize entry counts as the minimum and the last as the maximum; with fewer
			// than two entries both keep their previous values.
			PrizeStruct minChestPrizeInfo = info.prizeList[0];
			minCardCount = minChestPrizeInfo.cardCount;
			minChestType = minChestPrizeInfo.chestType;
			// Normal cards are what remains after epic and rare: a cardCount of 10 with 1 epic and
			// 3 rare gives 6.
			minPrizeInfo.Initialize(minChestPrizeInfo.epicCount, minChestPrizeInfo.rareCount, 
				minChestPrizeInfo.cardCount - (minChestPrizeInfo.epicCount + minChestPrizeInfo.rareCount));
			
			PrizeStruct maxChestPrizeInfo = info.prizeList[info.prizeList.Count - 1];
			maxCardCount = maxChestPrizeInfo.cardCount;
			maxChestType = maxChestPrizeInfo.chestType;
			maxPrizeInfo.Initialize(maxChestPrizeInfo.epicCount, maxChestPrizeInfo.rareCount, 
				maxChestPrizeInfo.cardCount - (maxChestPrizeInfo.epicCount + maxChestPrizeInfo.rareCount));
		}
		
		isGreyScaled = isGrayScale;
		SetValueToUI ();
	}

	/// <summary>
	/// The event payload is a tournament id. For this row's id, the record is looked up again in
	/// the app's list (the last match wins) and re-initialized with the current grey-scale flag.
	/// </summary>
	public void TournamentUpdateReceived(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string> e)
	{
		if(m_info != null && m_info.tournamentId.Equals(e.data_))
		{
			foreach(TournamentStruct info in MainApp.m_mainApp.tournamentInfo)
			{
				if(info.tournamentId.Equals(m_info.tournamentId))
				{
					m_info = info;
				}
			}

			if(m_info != null)
			{
				Initialize(m_info,isGreyScaled);
			}
		}
	}
	public void OnJoinTournamentClicked()
	{
		// The click is logged before the state check, so ignored clicks are recorded too.
		MonoSingleton<AnalyticsLogWriter>.Instance.LogOnJoinBtnClicked(join_fee.ToString());
		// A join is only requested for an OPEN tournament that is not greyed; the waiting UI is
		// shown after the request is sent.
		if(m_state != TournamentStateEnum.OPEN || isGreyScaled)
		{
			return;
		}
		MainApp.m_mainApp.JoinTournamentTable(tournamentId);
		MainApplication.mApp.showWaitingForServerUI("Waiting For Server");
	}
	public void OnEnterTournamentClicked()
	{
		MonoSingleton<AnalyticsLogWriter>.Instance.LogOnEnterBtnClicked();
		TournamentController.Instance.OpenEnterTournamentScreen(m_info);
	}
	public void SetToDefaultState()
	{
		SetImageMaterial(null);
	}

	public void SetToGrayScaleState()
	{
		SetImageMaterial(MainApplication.mApp.grayScaleMaterial);
	}

	/// <summary>
	/// Null restores the default UI material. GetComponentsInChildren also returns components on
	/// this object and by default skips inactive children, so images under hidden objects keep
	/// their old material.
	/// </summary>
	private void SetImageMaterial(Material mat_)
	{
		UnityEngine.UI.Image[] imageList = GetComponentsInChildren<UnityEngine.UI.Image>();
		foreach(UnityEngine.UI.Image images in imageList)
		{
			images.material = mat_;
		}
		RawImage[] rawImageList = GetComponentsInChildren<RawImage>();
		foreach(RawImage images in rawImageList)
		{
			images.material = mat_;
		}
		UnityEngine.UI.Image img = GetComponent<UnityEngine.UI.Image>();
		if(img != null)
		{
			img.material = mat_;
		}
		RawImage raw_img = GetComponent<RawImage>();
		if(raw_img != null)
		{
			raw_img.material = mat_;
		}
	}

	void OnDisable()
	{	
	}
	/// <summary>
	/// Redraws on every activation; on the first one this has no effect because Start has not run
	/// yet.
	/// </summary>
	void OnEnable()
	{
		SetValueToUI ();
	}
	public void OnTopPrizeClicked()
	{
		maxPrizeInfo.gameObject.SetActive(!maxPrizeInfo.gameObject.activeSelf);
	}
	public void OnMinPrizeClicked()
	{
		minPrizeInfo.gameObject.SetActive(!minPrizeInfo.gameObject.activeSelf);
	}

	/// <summary>
	/// Runs each physics step and compares the record's start and end times with the local clock.
	/// </summary>
	void FixedUpdate()
	{
		if(m_info == null)
			return;

		TimeSpan startTimeSpan = m_info.StartTimerEx -DateTime.Now;
		TimeSpan endTimeSpan = m_info.EndTimerEx - DateTime.Now;

		// A future start shows "Starts in:". Otherwise a record still WAITING_FOR_SERVER before
		// its end time recomputes its state, and the row is redrawn.
		if(startTimeSpan.TotalSeconds > 0)
		{
			startTime.gameObject.SetActive(true);
			startTime.text = TournamentController.Instance.setTime(startTimeSpan,"Starts in: ");
		}
		else
		{
			if(m_info.tournamentState == TournamentStateEnum.WAITING_FOR_SERVER)
			{
				if(endTimeSpan.TotalSeconds > 0)
				{
					m_info.setState();
					SetValueToUI ();
				}
			}
			
			startTime.gameObject.SetActive(false);
		}
		
		// OPEN and IN_PROGRESS rows reuse the same label for "Ends in:", which overwrites a start
		// countdown written above in the same step. End times 300 or more days away show no
		// countdown. Once the end passes, the record recomputes its state and the row is redrawn.
		if(m_info.tournamentState == TournamentStateEnum.IN_PROGRESS || m_info.tournamentState == TournamentStateEnum.OPEN)
		{
			if(endTimeSpan.TotalDays < 300)
			{
				if(endTimeSpan.TotalSeconds > 0)
				{
					startTime.gameObject.SetActive(true);
					startTime.text = TournamentController.Instance.setTime(endTimeSpan,"Ends in: ");
				}
				else
				{
					if(m_info.tournamentState != TournamentStateEnum.TO_BE_CLAIM && m_info.tournamentState != TournamentStateEnum.WAITING_FOR_SERVER)
					{
						startTime.gameObject.SetActive(false);
						m_info.setState();
						SetValueToUI ();
					}
				}
			}
		}
	}

	/// <summary>
	/// The app-wide disable reason is used when tournaments are disabled and that reason is not
	/// empty; otherwise this tournament's own reason is shown. An empty message shows nothing.
	/// </summary>
	public void OnGreyScaleClicked()
	{
		if(MainApp.m_mainApp != null && MainApp.m_mainApp.tournamentInfo != null)
		{
			if(!MainApp.m_mainApp.tournamentInfo.isTournamentEnable && !string.IsNullOrEmpty(MainApp.m_mainApp.tournamentInfo.tournamentDisableReason))
			{
				notificationText.text = MainApp.m_mainApp.tournamentInfo.tournamentDisableReason;
			}
			else
			{
				notificationText.text = m_info.tournamentDisableReason;
			}

			if(string.IsNullOrEmpty(notificationText.text))
				return;

			// Resetting the factor to 0 makes each click replay the slide from y -200 to y -100
			// instead of resuming a finished tween.
			notificationTween.tweenFactor = 0;
			notificationTween.from = new Vector3(0,-200,0);
			notificationTween.to = new Vector3(0,-100,0);
			notificationTween.PlayForward();
			notificationTween.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Hides the notification again; SetValueToUI also hides it on every redraw.
	/// </summary>
	public void OnNotificationTweenFinished()
	{
		notificationTween.gameObject.SetActive(false);
	}
}
