/*
 * Shows a scrollable list of friends to invite: players from the Facebook-connected leaderboard,
 * followed by Facebook friends who don't play. OnEnable subscribes to app and Facebook events and,
 * when logged in, requests the leaderboard; OnLeaderBoardSuccess clears state and Initialized
 * builds a pool of rows from the prefab, which InitializeCurrentTable fills from
 * currentFriendList, a copy of allFriends with online friends first. While scrolling, scrollUp and
 * scrollDown recycle rows that pass upperLimit or lowerLimit, with lowerIndex tracking the friend
 * a row takes next. FixedUpdate downloads pictures one at a time, and presence, vcard and picture
 * results are matched to rows by ID. Typing in the input filters currentFriendList.
 */
using Analytics;
using System.Linq;
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using libjingleCSharp.Source.engine;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Data;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using UnityEngine;
using libjingleCSharp.Source.XMPP;
using UnityEngine.UI;

public class InviteFriendNewUI : MonoBehaviour {
    /// <summary>
    /// Minimum number of rows the pool creates; Start sets it to 14 again.
    /// </summary>
    private int MAX_ITEMS_TO_DISPLAY_ON_SCREEN = 14;
    /// <summary>
    /// Used only for the content height computed in Initialized; InitializeCurrentTable later
    /// resizes the content without this margin.
    /// </summary>
    public int PANEL_MARGIN_FROM_ITEM = 20;
    /// <summary>
    /// Index in currentFriendList of the friend the next recycled row takes when scrolling up;
    /// after InitializeCurrentTable it equals the number of filled rows, and scrollDown reads
    /// lowerIndex minus the pool size.
    /// </summary>
    private int lowerIndex;
    /// <summary>
    /// Position in allFriends of the next friend FixedUpdate checks for a picture; reset on enable
    /// and by DestroyAll.
    /// </summary>
    private int currentPicCount;
    public int distanceFromTop;
    public InputField input;

    /// <summary>
    /// The full list handed to Initialized; DestroyAll clears this same list object.
    /// </summary>
    private List<Friend> allFriends;
    /// <summary>
    /// The filtered and sorted view that the rows actually show.
    /// </summary>
    private List<Friend> currentFriendList;
    /// <summary>
    /// Friends that checkArray marked for removal from currentFriendList; emptied after each search
    /// change.
    /// </summary>
    private List<Friend> removeList;
    /// <summary>
    /// Pooled row transforms in creation order; every lookup by friend ID or JID walks this list.
    /// </summary>
    private List<RectTransform> buttonList;

    public GameObject listParent;
    public GameObject prefab;
    public GameObject inviteFrndsParent;
    public GameObject prafab;
    public GameObject LoginPannel;
    public ScrollRect scrollRect;
    public Image scrollbarImage;
    public Image ThumbImage;
    /// <summary>
    /// Vertical distance between rows in anchored units.
    /// </summary>
    public int itemHeight;
    /// <summary>
    /// Length of the search text at the last change; a longer text narrows currentFriendList, a
    /// shorter one re-scans allFriends.
    /// </summary>
    public int prevTextLength;
    /// <summary>
    /// World-space y thresholds set once in Initialized; rows that cross them are recycled by
    /// scrollUp and scrollDown.
    /// </summary>
    private float upperLimit;
    private float lowerLimit;
    /// <summary>
    /// Static, so shared by every instance; the tween methods read its anchored y, and DestroyAll
    /// sets it to null.
    /// </summary>
    public static InviteFrienItemUI lastClicked;
    /// <summary>
    /// Keeps FixedUpdate to one picture download at a time; downloadFbPic clears it when done.
    /// </summary>
    private bool isPicDownlaoding = false;
	public Sprite defaultImage;
    /// <summary>
    /// Set when the row pool is built; Initialized builds rows only while this is false, and
    /// DestroyAll and OnDisable reset it.
    /// </summary>
    public bool isInitialized = false;
    public bool isStartCalled = false;
	public Text NoPlayerFoundText;

	/// <summary>
	/// Horizontal insets applied to each row that gets a friend during Initialized.
	/// </summary>
	public int offsetMin_x;
	public int offsetMax_x;

	/// <summary>
	/// Set at the end of every Initialized run, whether or not rows were built.
	/// </summary>
	public bool isIntializedFinished = false;

	void Start() {
        MAX_ITEMS_TO_DISPLAY_ON_SCREEN = 14;
        isStartCalled = true;        
    }

	/// <summary>
	/// Each subscription here is removed again in OnDisable; keep the two lists matched so handlers
	/// don't run while the panel is off.
	/// </summary>
	void OnEnable() {
       
        currentPicCount = 0;
        isPicDownlaoding = false;
        // A fresh empty list lets FixedUpdate run before the leaderboard arrives.
        allFriends = new List<Friend>();
		MainApp.m_mainApp.OnLeaderBoardSuccess += OnLeaderBoardSuccess;
		MainApp.m_mainApp.OnFbLoginResult += ResetFBBtn;
		MainApp.m_mainApp.OnGetVcardSuccess += OnGetVcardScccess;
		MainApp.m_mainApp.OnFriendPresence += HandleFrndPresence;
		FacebookHandler.Instance.OnNonplayingPlayerInfoReceieved += OnNonplayingPlayerInfoReceieved;
		// Without a Facebook login only the login panel shows; with one, the leaderboard is
		// requested and rows are built once OnLeaderBoardSuccess fires.
		if(!MainApp.m_mainApp.isFbLoggedIn())
		{
            LoginPannel.SetActive(true);
		}
       
			  if(MainApp.m_mainApp.isFbLoggedIn())
		{
			MainApp.m_mainApp.getLeaderBoard(false);
		}
        ResetUIOnEnable();
        
	}

	/// <summary>
	/// Destroys the row objects, but buttonList keeps its references until Initialized clears it;
	/// Unity reports destroyed objects as null, which HandleFrndPresence checks for.
	/// </summary>
	void OnDisable() {
        
		System.GC.Collect();	
        //unload purpose
        Resources.UnloadUnusedAssets();
		MainApp.m_mainApp.OnLeaderBoardSuccess -= OnLeaderBoardSuccess;
		MainApp.m_mainApp.OnGetVcardSuccess -= OnGetVcardScccess;
		MainApp.m_mainApp.OnFriendPresence -= HandleFrndPresence;
		FacebookHandler.Instance.OnNonplayingPlayerInfoReceieved -= OnNonplayingPlayerInfoReceieved;
		MainApp.m_mainApp.OnFbLoginResult -= ResetFBBtn;
		foreach (Transform t in listParent.transform)
		{
            GameObject.Destroy(t.gameObject);
        }
		isInitialized = false;
		allFriends.Clear();
		LoginPannel.SetActive(false);
	}

	/// <summary>
	/// Changes the login panel only when its state differs from the login state, e.g. hides it once
	/// a login succeeds.
	/// </summary>
	public void ResetFBBtn(object sender, EventArgs e) {
		if (!MainApp.m_mainApp.isFbLoggedIn() && !LoginPannel.activeInHierarchy) {
            LoginPannel.SetActive(true);
		} else if (MainApp.m_mainApp.isFbLoggedIn() && LoginPannel.activeInHierarchy) {
            LoginPannel.SetActive(false);
		}           
    }

    /// <summary>
    /// Finds the first row whose friendID equals the Facebook ID in the presence data; statuses
    /// other than "online" and "offline" leave the row unchanged.
    /// </summary>
    public void HandleFrndPresence(object sender, GenericEventArgs<FriendInfo> finfo) {
        if (buttonList == null) {
            return;
        }

        foreach (RectTransform t in buttonList) {
            if (t == null) {
                continue;
            }
            InviteFrienItemUI item = t.GetComponent<InviteFrienItemUI>();

            if (item.friendID.Equals(finfo.data_.fbId_)) {
                if (finfo.data_.Status.Equals("online")) {
                    item.setOnline(true);
                } else if (finfo.data_.Status.Equals("offline")) {
                    item.setOnline(false);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Puts the vcard image bytes on the first row whose JID string matches; any exception stops
    /// the search without effect.
    /// </summary>
    public void OnGetVcardScccess(object sender, GenericEventArgs<string, byte[]> e) {
        try {
            if (buttonList == null) {
                return;
            }
            foreach (RectTransform t in buttonList) {
                InviteFrienItemUI item = t.GetComponent<InviteFrienItemUI>();
                if (item.m_friendJID.Equals(e.data1_)) {
                    item.setUserImage(e.data2_);
                    break;
                }
            }
        } catch (System.Exception ex) {
        }
    }

    /// <summary>
    /// Copies allFriends before calling DestroyAll, because DestroyAll clears that same list; the
    /// merged list, players first and then the received non-players, is rebuilt by Initialized
    /// since DestroyAll reset isInitialized.
    /// </summary>
    void OnNonplayingPlayerInfoReceieved(object sender, GenericEventArgs<List<Friend>> e) {
        List<Friend> player = e.data_;
        List<Friend> complete = new List<Friend>();
        foreach (Friend f in allFriends) {
            complete.Add(f);
        }
        DestroyAll();
        foreach (Friend d in player) {
            complete.Add(d);
        }
        StartCoroutine(Initialized(complete));
    }

	/// <summary>
	/// DestroyAll runs first so isInitialized is false and Initialized rebuilds the rows for the
	/// new data.
	/// </summary>
	public void OnLeaderBoardSuccess(object sender, GenericEventArgs<List<Friend>> e) {
        DestroyAll();
		if (!Facebook.Unity.FB.IsInitialized) {
			Facebook.Unity.FB.Init(null, null, null);
        }
		StartCoroutine(addElemetsToLeaderBoard(sender, e));
	}

	/// <summary>
	/// Builds the list from the Facebook-connected entries, skipping the current user (compared by
	/// bare JID) and any JID that FriendStore doesn't know.
	/// </summary>
	IEnumerator addElemetsToLeaderBoard(object sender, GenericEventArgs<List<Friend>> e) {
		List<Friend> fbFriends = new List<Friend>();
		foreach (LeaderboardItemInfo info in MainApp.m_mainApp.getFBConnFrndList()) {
			bool isSame = MainApp.m_mainApp.CurrentUser.FriendJid.BareEquals(new Jid(info.JidStr));
			if (!isSame) {
				Friend m_Friend = MainApp.m_mainApp.FriendStore.GetFriendByJabberId(info.JidStr);
				if (m_Friend != null) {
					fbFriends.Add(m_Friend);
				}
            }
        }
		// The Facebook friends who don't play, asked for at the Facebook login, follow the players.
		if (FacebookHandler.Instance.invitableFriends != null) {
			fbFriends.AddRange(FacebookHandler.Instance.invitableFriends);
		}
        // Initialized runs as its own coroutine; this one then only waits for the end of the
        // frame.
        StartCoroutine(Initialized(fbFriends));
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Returns 50 male test friends; for i = 3 the name is "TestName-3", Money "30" and Level "3".
	/// </summary>
	public List<Friend> GetDummyFriendList() {
		List<Friend> dummy = new List<Friend>();
		for (int i = 0; i < 50; i++) {
			Friend f = new Friend();
			f.SetGender(Gender.Male);
			f.FriendName = "TestName-" + i;
			f.Money = (10 * i).ToString();
			f.Level = (i).ToString();
			dummy.Add(f);
		}
		return dummy;
	}

	/// <summary>
	/// Shows the waiting UI and starts the login; the result comes back through OnFbLoginResult to
	/// ResetFBBtn.
	/// </summary>
	public void OnFBLoginBtnClick() {
        MainApplication.mApp.showWaitingForServerUI("Waiting For Server");
		FacebookHandler.Instance.DoLogin();
        LoginPannel.SetActive(false);
	}

    /// <summary>
    /// Always replaces allFriends with the given list, but builds the row pool only while
    /// isInitialized is false.
    /// </summary>
    IEnumerator Initialized(List<Friend> list) {
        while (list == null)
        {
            yield return new WaitForEndOfFrame();
        }
        removeList = new List<Friend>();
        currentFriendList = new List<Friend>();
        allFriends = list;
        if (!isInitialized) {
            isInitialized = true;
            if (buttonList == null) {
                buttonList = new List<RectTransform>();
            } else {
                buttonList.Clear();
            }

            // Pool size is the larger of the friend count and the minimum: 5 friends give 14 rows
            // with 9 inactive, 30 friends give 30 rows.
            int tempNumber = 0;
            if (allFriends.Count > MAX_ITEMS_TO_DISPLAY_ON_SCREEN) {
                tempNumber = allFriends.Count;
            } else {
                tempNumber = MAX_ITEMS_TO_DISPLAY_ON_SCREEN;
            }
            for (int i = 0; i < tempNumber; i++) {
                GameObject go = (GameObject)Instantiate(prefab);
                go.name = i.ToString();
                InviteFrienItemUI item = go.GetComponent<InviteFrienItemUI>();
                
                go.transform.SetParent(listParent.transform);
                RectTransform trans = go.GetComponent<RectTransform>();

				if (i < allFriends.Count) {
					item.setName(allFriends[i].FriendName);
					trans.localScale = new Vector3(1f, 1f, 1f);
					trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.y, 0);
					trans.offsetMax = new Vector2(offsetMax_x, trans.offsetMax.y);
					trans.offsetMin = new Vector2(offsetMin_x, trans.offsetMin.y);
					go.SetActive(true);
				} else {
					go.SetActive(false);
				}
                buttonList.Add(trans);
            }
            int j = 0;
            // Lays out active children top-down, child j at distanceFromTop - j * itemHeight;
            // inactive children, including rows DestroyAll left deactivated, are skipped.
            foreach (Transform t in listParent.transform) {
                if (t.gameObject.activeSelf) {
                    t.GetComponent<RectTransform>().anchoredPosition = new Vector2(t.GetComponent<RectTransform>().anchoredPosition.x, distanceFromTop - j * (itemHeight));
                    j++;
                }
            }
            // Measured from world positions before the shift below, each two rows beyond the first
            // and last row; the pool is never empty here because at least the minimum number of
            // rows is made.
            upperLimit = buttonList[0].transform.position.y + (itemHeight * 2);
            lowerLimit = buttonList[buttonList.Count - 1].transform.position.y + (itemHeight * 2);

            // Moves every row, inactive ones too, up by distanceFromTop, so active row j ends at
            // -j * itemHeight.
            foreach (RectTransform t in buttonList) {
                t.anchoredPosition = new Vector2(t.anchoredPosition.x, t.anchoredPosition.y - distanceFromTop);
            }
			// E.g. 30 friends with itemHeight 80 and margin 20 give a content height of 3000.
			scrollRect.content.sizeDelta = new Vector2(listParent.GetComponent<RectTransform>().sizeDelta.x, allFriends.Count * (itemHeight + PANEL_MARGIN_FROM_ITEM));
            InitializeTable();
        }

		isIntializedFinished = true;
    }

    /// <summary>
    /// Handles one friend per call: game friends are skipped, and for others a download starts and
    /// the next step waits until isPicDownlaoding is cleared.
    /// </summary>
    void FixedUpdate() {
        if (!isPicDownlaoding && currentPicCount < allFriends.Count) {
            if (allFriends[currentPicCount].IsGameFriend == false) {
                isPicDownlaoding = true;
                StartCoroutine(downloadFbPic(allFriends[currentPicCount].ImageUrl, allFriends[currentPicCount], 100));
                currentPicCount++;
            } else {
                currentPicCount++;
            }
        }
    }
    

    /// <summary>
    /// Quote characters become spaces and are trimmed, so a quoted ID such as "\"123\"" becomes
    /// "123" before rows are matched by friendID.
    /// </summary>
    void updateCurrentPic(string id, byte[] images) {
        id = id.Replace('"', ' ').Trim();
        foreach (RectTransform t in buttonList) {
            InviteFrienItemUI item = t.GetComponent<InviteFrienItemUI>();
            if (item.friendID.Equals(id)) {
                item.setUserImage(images);
                break;
            }
        }
    }

    /// <summary>
    /// Scrolls the content back to the top, places row i at -i * itemHeight in pool order, then
    /// refills the rows.
    /// </summary>
    public void reOrderList() {
        listParent.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(listParent.gameObject.GetComponent<RectTransform>().anchoredPosition.x, 0);
        for (int i = 0; i < buttonList.Count; i++) {
            buttonList[i].anchoredPosition = new Vector2(buttonList[i].anchoredPosition.x, itemHeight * i * -1);
        }
        InitializeCurrentTable();
    }

    /// <summary>
    /// Resets currentFriendList to all friends, fills the rows and hides the message dialog; does
    /// nothing before rows are built.
    /// </summary>
    public void InitializeTable() {
        if (isInitialized) {
            currentFriendList.Clear();
            removeList.Clear();
            currentFriendList.Clear();
            foreach (Friend f in allFriends) {
                currentFriendList.Add(f);
            }
            InitializeCurrentTable();
            MainApplication.mApp.hideMsgDialog();
        }
    }
    /// <summary>
    /// List (i.e. currentFriendList) which is used to Display Names of Friends and Player List 
    /// </summary>
    void InitializeCurrentTable() {

        // OrderByDescending on a bool puts online friends first, and since LINQ ordering is stable
        // each group keeps its earlier order.
        if (currentFriendList != null && currentFriendList.Count > 0) {
            var tempList = currentFriendList.OrderByDescending(f =>{

                bool val = false;
                val = f.IsOnline;
                        return val;
            });
            currentFriendList = tempList.ToList();

        }

        // Fills rows from friend 0 onward; rows past the end of the list are deactivated.
        lowerIndex = 0;
        foreach (RectTransform t in buttonList) {
            if (lowerIndex < currentFriendList.Count) {
                t.gameObject.SetActive(true);
                // The default sprite is stored on the Friend itself, so later scrolling shows it
                // through FriendImage.
                if (currentFriendList[lowerIndex].FriendImage == null) {
                    currentFriendList[lowerIndex].FriendImage = defaultImage;
                }
				InviteFrienItemUI item = t.gameObject.GetComponent<InviteFrienItemUI>();
                item.friendID = currentFriendList[lowerIndex].FriendId;
                // Game friends show online state, JID and level; other friends hide the online
                // indicator.
                if (currentFriendList[lowerIndex].IsGameFriend) {
                    item.setIsGameFriend(true);
                    item.setName(TextFormatter(currentFriendList[lowerIndex].FriendName));
                    item.friendID = currentFriendList[lowerIndex].FriendId;
                    item.facebookID = currentFriendList[lowerIndex].FacebookId;
                    item.setOnline(currentFriendList[lowerIndex].IsOnline);
                    item.m_friendJID = currentFriendList[lowerIndex].FriendJid.ToString();
                    item.setLevel(currentFriendList[lowerIndex].Level);
                    item.setUserImage(currentFriendList[lowerIndex].AvatarImage);
                } else {
                    
                    item.friendID = currentFriendList[lowerIndex].FriendId;
                    item.disableOnlineOffline();
                    item.setIsGameFriend(false);
                    item.setName(TextFormatter(currentFriendList[lowerIndex].FriendName));
                    item.setUserImage(currentFriendList[lowerIndex].AvatarImage);
                }
                lowerIndex++;
            }else {
                t.gameObject.SetActive(false);
            }
        }
        // E.g. 12 shown friends with itemHeight 80 give a content height of 960.
        scrollRect.content.sizeDelta = new Vector2(listParent.GetComponent<RectTransform>().sizeDelta.x, currentFriendList.Count * itemHeight);
    }

    /// <summary>
    /// Rows below lastClicked (smaller anchored y) whose tween is at rest slide down one itemHeight
    /// to make room; lastClicked must be set.
    /// </summary>
    public void onCommonFriendClicked() {
        float prevIndex = lastClicked.GetComponent<RectTransform>().anchoredPosition.y;
        foreach (RectTransform t in buttonList) {
            if (t.anchoredPosition.y < prevIndex) {
                TweenPosition tweenpos = t.GetComponent<TweenPosition>();
                if (tweenpos != null && tweenpos.tweenFactor == 0) {
                    tweenpos.from = t.transform.localPosition;
                    tweenpos.to = new Vector3(tweenpos.from.x, tweenpos.from.y - itemHeight, tweenpos.from.z);
                    tweenpos.PlayForward();
                }
            }
        }
    }

    /// <summary>
    /// Plays back the rows below lastClicked whose tween has moved.
    /// </summary>
    public void onCommonFriendClickedPlayReverse() {
        float prevIndex = lastClicked.GetComponent<RectTransform>().anchoredPosition.y;
        foreach (RectTransform t in buttonList) {
            if (t.anchoredPosition.y < prevIndex) {
                TweenPosition tweenpos = t.GetComponent<TweenPosition>();
                if (tweenpos != null && tweenpos.tweenFactor != 0) {
                    tweenpos.PlayReverse();
                }
            }
        }
    }

    /// <summary>
    /// Sets the tween factor to 0 first so the rows below lastClicked go back to their start at
    /// once.
    /// </summary>
    public void onCommonFriendClickedPlayImmediateReverse() {
        float prevIndex = lastClicked.GetComponent<RectTransform>().anchoredPosition.y;
        foreach (RectTransform t in buttonList) {
            if (t.anchoredPosition.y < prevIndex) {
                TweenPosition tweenpos = t.GetComponent<TweenPosition>();
                if (tweenpos != null) {
                    tweenpos.tweenFactor = 0;
                    tweenpos.PlayReverse();
                }
            }
        }
    }
    /// <summary>
    /// Slides down by one itemHeight the resting rows whose y is at least prevIndex and below
    /// lastClicked's y.
    /// </summary>
    public void increseInbetweenItemHeight(float prevIndex) {
        foreach (RectTransform t in buttonList) {
            if (t.anchoredPosition.y >= prevIndex) {
                if (t.anchoredPosition.y < lastClicked.GetComponent<RectTransform>().anchoredPosition.y) {
                    if (t != null) {
                        TweenPosition tweenpos = t.GetComponent<TweenPosition>();
                        if (tweenpos != null && tweenpos.tweenFactor == 0) {
                            tweenpos.from = t.transform.localPosition;
                            tweenpos.to = new Vector3(tweenpos.from.x, tweenpos.from.y - itemHeight, tweenpos.from.z);
                            tweenpos.PlayForward();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reverses the fully played tweens of rows whose y is below prevIndex and at least
    /// lastClicked's y.
    /// </summary>
    public void decreseInbetweenItemHeight(float prevIndex) {
        foreach (RectTransform t in buttonList) {
            if (t.anchoredPosition.y < prevIndex) {
                if (t.anchoredPosition.y >= lastClicked.GetComponent<RectTransform>().anchoredPosition.y) {
                    if (t != null) {
                        TweenPosition tweenpos = t.GetComponent<TweenPosition>();
                        if (tweenpos != null && tweenpos.tweenFactor == 1) {
                            tweenpos.PlayReverse();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fades in the scrollbar only when vertical speed exceeds 0.2; positive velocity recycles
    /// upward, anything else, zero included, goes to scrollDown, and exceptions are ignored.
    /// </summary>
    public void onMove() {
        if (scrollRect.velocity.y > .2f || scrollRect.velocity.y < -.2f) {
            if (scrollbarImage != null) {
                scrollbarImage.CrossFadeAlpha(1, 0.5f, true);
            }
            if (ThumbImage != null) {
                ThumbImage.CrossFadeAlpha(1, 0.5f, true);
            }
        }
        try {
            if (scrollRect.velocity.y > 0) {
                scrollUp();
            } else {
                scrollDown();
            }
        } catch (System.Exception e) {

        }
    }

    /// <summary>
    /// Returns the tween to its start and stops it.
    /// </summary>
    public void resetTweenPosition(TweenPosition tweenpos) {
        tweenpos.tweenFactor = 0;
        tweenpos.enabled = false;
    }

    /// <summary>
    /// Runs only while friends remain past lowerIndex; each row above upperLimit jumps down by the
    /// pool height, e.g. 14 rows of 80 move 1120, and takes the friend at lowerIndex.
    /// </summary>
    public void scrollUp() {
        if (lowerIndex < currentFriendList.Count) {
            foreach (RectTransform t in buttonList) {
                if (t.transform.position.y > upperLimit) {
                    t.anchoredPosition = new Vector2(t.anchoredPosition.x, t.anchoredPosition.y - (itemHeight * buttonList.Count));
                    t.gameObject.SetActive(true);
                    InviteFrienItemUI item = t.gameObject.GetComponent<InviteFrienItemUI>();
                    item.setName(TextFormatter(currentFriendList[lowerIndex].FriendName));
                    item.friendID = currentFriendList[lowerIndex].FriendId; ;
                    if(currentFriendList[lowerIndex].IsGameFriend) {
                        item.setOnline(currentFriendList[lowerIndex].IsOnline);
                        item.setIsGameFriend(true);
                        item.m_friendJID = currentFriendList[lowerIndex].FriendJid.ToString();
                        item.setLevel(currentFriendList[lowerIndex].Level);
                    } else {
                        item.disableOnlineOffline();
                        item.setIsGameFriend(false);
                    }
                    // The picture comes from FriendImage, so a row shows what was stored on the
                    // Friend.
                    item.FriendPic.sprite = currentFriendList[lowerIndex].FriendImage;
                    lowerIndex++;
                }
            }
        }
    }

    /// <summary>
    /// Runs only when lowerIndex exceeds the pool size; walking from the last row, each row below
    /// lowerLimit jumps up by the pool height and takes the friend at lowerIndex minus the pool
    /// size after lowerIndex is decremented, e.g. pool 14 and lowerIndex 20 show friend 5.
    /// </summary>
    public void scrollDown() {
        if (lowerIndex <= currentFriendList.Count && (lowerIndex - buttonList.Count) > 0) {
            for (int i = buttonList.Count - 1; i >= 0; i--) {
                if (buttonList[i].transform.position.y < lowerLimit) {
                    lowerIndex--;
                    buttonList[i].anchoredPosition = new Vector2(buttonList[i].anchoredPosition.x, buttonList[i].anchoredPosition.y + (itemHeight * buttonList.Count));
                    buttonList[i].gameObject.SetActive(true);
                    buttonList[i].gameObject.GetComponent<InviteFrienItemUI>().setName(TextFormatter(currentFriendList[lowerIndex - buttonList.Count].FriendName));
                    InviteFrienItemUI item = buttonList[i].gameObject.GetComponent<InviteFrienItemUI>();
                    if (currentFriendList[lowerIndex - buttonList.Count].IsGameFriend) {
                        item.setOnline(currentFriendList[lowerIndex - buttonList.Count].IsOnline);
                        item.setIsGameFriend(true);
                        item.friendID = currentFriendList[lowerIndex - buttonList.Count].FriendId; ;
                        item.m_friendJID = currentFriendList[lowerIndex - buttonList.Count].FriendJid.ToString();
                        item.setLevel(currentFriendList[lowerIndex - buttonList.Count].Level);
                    } else {
                        item.friendID = currentFriendList[lowerIndex - buttonList.Count].FriendId;
                        item.disableOnlineOffline();
                        item.setIsGameFriend(false);
                    }                   
                    item.FriendPic.sprite = currentFriendList[lowerIndex - buttonList.Count].FriendImage;

                }
            }
        }
    }

	/// <summary>
	/// Growing text only narrows the current list; shorter text re-scans all friends so names
	/// hidden earlier can return; empty text restores every friend.
	/// </summary>
	public void OnInputChange() {			
		if (!string.IsNullOrEmpty (input.text)) {
			if (prevTextLength < input.text.Length) {
				checkArray (currentFriendList);
			} else {
				checkArray (allFriends);
			}

			prevTextLength = input.text.Length;
			// Removal runs after checkArray so the list being scanned isn't changed during the
			// scan.
			foreach (Friend m_Friend in removeList) {
				if (currentFriendList.Contains (m_Friend)) {
					currentFriendList.Remove (m_Friend);
				}
			}
			removeList.Clear ();
		} else {
			NoPlayerFoundText.gameObject.SetActive (false);

			currentFriendList.Clear ();
			foreach (Friend m_Friend in allFriends) {
				currentFriendList.Add (m_Friend);
			}
		}
		reOrderList ();

		// Shows the message when the filter leaves no friend.
		if (currentFriendList.Count == 0) {
			NoPlayerFoundText.gameObject.SetActive (true);
			NoPlayerFoundText.text = " No matches found with " + input.text;
		} else {
			NoPlayerFoundText.gameObject.SetActive (false);
		}

	}

	/// <summary>
	/// Uses case-sensitive string.Contains: with "An", "Anna" is kept or added and "Bob" queued for
	/// removal; friends with an empty name are neither added nor removed.
	/// </summary>
	void checkArray(List<Friend> toCheckList) {
		foreach (Friend m_Friend in toCheckList) {
			if (!string.IsNullOrEmpty (m_Friend.FriendName)) {
				if (!m_Friend.FriendName.Contains (input.text)) {
					removeList.Add (m_Friend);
				} else {
					if (!currentFriendList.Contains (m_Friend)) {
						currentFriendList.Add (m_Friend);
					}
				}
			}
		}
	}

    /// <summary>
    /// Scrolls the list content back to the top.
    /// </summary>
    void ResetUIOnEnable() {
        if (listParent != null) {
            listParent.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(listParent.gameObject.GetComponent<RectTransform>().anchoredPosition.x, 0);
        }
    }

    /// <summary>
    /// After half a second, resets the shown list to all friends and reorders the rows.
    /// </summary>
    IEnumerator reorderListOnStart() {
        yield return new WaitForSeconds(0.5f);
        currentFriendList.Clear();
        foreach (Friend f in allFriends) {
            currentFriendList.Add(f);
        }
        reOrderList();
    }

    /// <summary>
    /// Turns on the ScrollRect on this same object.
    /// </summary>
    public void EnableScrolling() {
        gameObject.GetComponent<ScrollRect>().enabled = true;
    }

    /// <summary>
    /// Turns off the ScrollRect on this same object.
    /// </summary>
    public void DisableScrolling() {
        gameObject.GetComponent<ScrollRect>().enabled = false;
    }
   
    /// <summary>
    /// On success the bytes go to the row matched by FriendId; the flag is cleared either way so
    /// FixedUpdate moves on to the next friend.
    /// </summary>
    public IEnumerator downloadFbPic(string url, Friend m_Friend, int size) {
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null) {
            updateCurrentPic(m_Friend.FriendId, www.bytes);
            www.Dispose();
        }
        isPicDownlaoding = false;
    }
    /// <summary>
    /// Clears the lists and counters and deactivates rows, but keeps them in buttonList and under
    /// listParent; with isInitialized false the next Initialized builds a new pool.
    /// </summary>
    public void DestroyAll() {
        
		try{
		
        if (allFriends != null) {
            allFriends.Clear();
        }
        if (currentFriendList != null) {
            currentFriendList.Clear();
        }
        if (removeList != null) {
            removeList.Clear();
        }
        currentPicCount = 0;
        isPicDownlaoding = false;
        lastClicked = null;
        isInitialized = false; 
        if (buttonList != null) {
            foreach (RectTransform t in buttonList) {
                if (t.gameObject.activeInHierarchy) {
                    
                    t.gameObject.SetActive(false);
                }
            }
        }
		}catch(Exception e){
		}

    }

	/// <summary>
	/// Looks the friend up in FriendStore and updates the first row whose friendID matches; does
	/// nothing before rows are built or for an empty ID.
	/// </summary>
	public void setOnlineStatus(string id) {
		if (isInitialized && !string.IsNullOrEmpty (id)) {
			FriendStore store = MainApp.m_mainApp.FriendStore;
			Friend m_Friend = store.GetFriend (id);
			foreach (RectTransform t in buttonList) {
				InviteFrienItemUI item = t.GetComponent<InviteFrienItemUI> ();
				if (item.friendID.Equals (m_Friend.FriendId)) {
					item.setOnline (m_Friend.IsOnline);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Null or empty gives a single space, up to 17 characters stay as they are, longer names keep
	/// 18 characters plus "...", so a 25-character name becomes 21 characters.
	/// </summary>
	string TextFormatter(string text) {
		if(string.IsNullOrEmpty(text)) {
			return " ";
		}
		if(text.Length  < 18) {
			return text;
		}
		return text.Substring(0,18) + "...";
	}

}
