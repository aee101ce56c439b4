/*
 * Drives the main menu's centre panel: it fills in the player's name, avatar, arena art and
 * badges, and routes button taps to popups, analytics and match-making. Start fetches the shared
 * MatchMakingScreen, and most handlers then show, hide or fill that screen. OnEnable and OnDisable
 * subscribe and unsubscribe the same set of app events. Table creation, table updates and
 * leave-table results arrive through those events and toggle the screen. The guest sign-in prompt
 * is shown once per session through a timed coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NordaVel.NetworkInterface;
using NordaVel.Utils;
using UnityEngine.UI;
using NordaVel.Structs;
using NordaVel.Data;
using NordaVel.Helpers;
using NordaVel.ThirdPartyHandler;
public class MainMenuCenterScript : MonoBehaviour {
	public GameObject BottomPanel;
    public GameObject chestBox;
	public Text NameText;
    public GameObject googleLoginButton,googleLoginPopup;
	public Text NotificationCount;
	public Text TvCount;
	public Text arenaName,arenaBoot;
	public Image profilImage;
	public Image arenaImage;
	public GameObject MszImg;
    public MatchMakingScreen matchMakingScript;
    public GameObject tournamentActiveButton;
	/// <summary>
	/// Arena currently shown; setArenaImage skips reloading when asked for this same id unless
	/// forced.
	/// </summary>
	private int arenaId=-1;

	void Awake (){
		
	}
	void Start () {
      
        // The reference is reset and then fetched again from the app, so the screen used is always
        // the app's shared one rather than an Inspector value.
        this.matchMakingScript = null;
		updateMessageButton ();	
        matchMakingScript =MainApplication.mApp.getMatchMakingScreen();
        setScreen();
    }
   
    public void setScreen()
    {
        // Only TOURNAMENT acts here: it reopens the tournament screen when the menu is entered
        // with that screen current. The other cases do nothing.
        switch (MainApplication.mApp.currentScreen)
        {
            case ScreenEnum.MAIN_MENU:             
                break;
            case ScreenEnum.SHOP:                
                break;
            case ScreenEnum.TOURNAMENT:
                MainApplication.mApp.matchMakingcontroller.tournamentScript.OpenTournamentScreen(false);
                break;
            case ScreenEnum.INAPP:             
                break;
            default:
                break;
        }
    
    }
	void OnEnable() {
		// Every subscription made here is undone in OnDisable, so re-enabling the menu does not
		// stack handlers.
		if (LoginhandleManager.Instance != null) {
			LoginhandleManager.Instance.OnAvatarImageUpdate += replacePlayerImage;
		}

		if (MainApplication.mApp != null) {
			MainApp.m_mainApp.OnArenaImageDownload += resetArenaimage;
            MainApplication.mApp.OnHandleCreatePrivateTableSuccess += handleCreatePrivateTable;
            MainApplication.mApp.OnHandleTableUpdateReceived += handleTableUpdateReceived;
            MainApplication.mApp.OnLeaveTableSuccess += handleLeaveTableSuccess;
            MainApplication.mApp.TournamentBadgeEnable += activateTournamentIButton;
        }
        // These run on every enable, so the sign-in button state is re-checked each time the menu
        // comes back.
        activateGoogleLogginPopup();
        activateIButton();
    }

	void OnDisable() {
        if (LoginhandleManager.Instance != null) {
            LoginhandleManager.Instance.OnAvatarImageUpdate -= replacePlayerImage;
        }

        if (MainApplication.mApp != null) {
            MainApp.m_mainApp.OnArenaImageDownload -= resetArenaimage;
            MainApplication.mApp.OnHandleCreatePrivateTableSuccess -= handleCreatePrivateTable;
            MainApplication.mApp.OnHandleTableUpdateReceived -= handleTableUpdateReceived;
            MainApplication.mApp.OnLeaveTableSuccess -= handleLeaveTableSuccess;
            MainApplication.mApp.TournamentBadgeEnable -= activateTournamentIButton;
        }
	}

    public void onChallangeClicked()
    {

        var user = MainApp.m_mainApp.CurrentUser;
        AnalyticsLogWriter.Instance.LogStartChallenge(user.Money);

        // A challenge is a private table: true sends the controller down the joinPrivateTable
        // path.
        MainApplication.mApp.matchMakingcontroller.enableMatchMaking(true);
    }

    public void handleLeaveTableSuccess(object sender, System.EventArgs e)
    {
        disableMatchMakingScreen();
    }

    public void handleTableUpdateReceived(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs3<string, NordaVel.Structs.SeatInfoStruct, bool> e)
    {
        // The third value in the table update is the flag that closes the match-making screen; any
        // other update is ignored here.
        if (e.data3_)
        {
            disableMatchMakingScreen();
        }
    }

    private void disableMatchMakingScreen()
    {
        // Clearing the table id matters: MatchMakingScreen.OnBackPressed only leaves a private
        // table while tableId_ is non-empty.
        this.matchMakingScript.tableId_ = string.Empty;
        // This if has no braces, so it guards only the next SetActive call; the screen itself is
        // hidden either way.
        if(this.matchMakingScript.inviteScreenObj.activeInHierarchy)

        this.matchMakingScript.inviteScreenObj.SetActive(false);
        this.matchMakingScript.gameObject.SetActive(false);
       
    }

    /// <summary>
    /// Needs matchMakingScript to be set by Start or changeScene first. Setting PRIVATE_TABLE also
    /// stops the screen's random opponent-avatar cycling, which runs only in PUBLIC_TABLE.
    /// </summary>
    public void handleCreatePrivateTable(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<TableData> e)
    {

       
        this.matchMakingScript.gameObject.SetActive(true);
        this.matchMakingScript.tableId_ = e.data_.tableId_;
        this.matchMakingScript.matchMakingState = MatchMakingState.PRIVATE_TABLE;

        if (!string.IsNullOrEmpty(e.data_.playerId))
        {
            // The player id is tried as a plain friend id, then as a Jabber id, then as a Facebook
            // id, and the first match wins. If none matches, the opponent slot is left as it was.
            var friend = MainApp.m_mainApp.FriendStore.GetFriend(e.data_.playerId); 
            if (friend == null)
            {
                friend = MainApp.m_mainApp.FriendStore.GetFriendByJabberId(new libjingleCSharp.Source.XMPP.Jid(e.data_.playerId));
            }

            if (friend == null)
            {
                friend = MainApp.m_mainApp.FriendStore.GetFriendByFbId(e.data_.playerId);
            }

            if (friend != null)
            {
                ImageHelper imageHelper_ = new ImageHelper();
                var sprite = imageHelper_.getSpriteFromByteArray(friend.AvatarImage);
                this.matchMakingScript.onOpponentSelected(sprite, friend.FriendName);
            }
        }
    }

    public void activateTournamentIButton(object sender, System.EventArgs e)
    {
        activateIButton();
    }
    private void activateIButton()
    {
    }
    public void onBattleBtnClicked()
    {
        
        var user = MainApp.m_mainApp.CurrentUser;
        AnalyticsLogWriter.Instance.LogStartBattle(user.Money, user.ArenaName);
        // Battle is a public join with an empty table id; MatchMakingController.joinPublicTable
        // only sets up the screen's UI state.
        joinRoyaleTable();
    }

	public void WatchVedio(){
		
		MainApplication.mApp.sendWatchVedio ();
	}

    public void joinRoyaleTable()
    {
        joinPublicTable(string.Empty);
    }
	public void changeScene (string playerId){
        if (matchMakingScript == null)
        {
            this.matchMakingScript =MainApplication.mApp.getMatchMakingScreen();
        }
        // The tagged game controller and, below, the match-making screen's parent are marked to
        // persist across loads, so both survive the switch to the royale scene.
        DontDestroyOnLoad (GameObject.FindGameObjectWithTag (Const.TAG_GAME_CONTROLLER));
		
        MainApplication.mApp.switchToRoyaleScene();

        DontDestroyOnLoad (this.matchMakingScript.transform.parent.gameObject);
		this.matchMakingScript.gameObject.SetActive (true);
		this.matchMakingScript.setHeading ("Starting your Challenge...");
		this.matchMakingScript.startChallenge (playerId);
	}

    public void enableMatchmaking(bool isPrivate_)
    {
        MainApplication.mApp.matchMakingcontroller.enableMatchMaking(isPrivate_);
        

    }

    public void disableMatchMaking()
    {
        
        this.matchMakingScript.gameObject.SetActive(false);
    }

    public void joinPublicTable(string tableId)
    {
        // The join itself is sent to the app here; the screen's own joinPublicTable only changes
        // the UI.
        MainApp.m_mainApp.joinTable(tableId, false);
    }

    public void OnBattleReportButtonClicked()
    {
        SubScreenPopUps.Instance.OnBattleReportClicked();
		AnalyticsLogWriter.Instance.LogBattleReportClicked ();
    }

    public void OnAchievementButtonClicked()
    {
        SubScreenPopUps.Instance.OnAchievementClicked();
    }
    public void OnLeaderBoardButtonClicked()    {
        SubScreenPopUps.Instance.OnLeaderboardClicked();
    }

    public void OnProfileButtonClicked()    {
        SubScreenPopUps.Instance.OnProfileClicked();
    }

    public void OnMessageButtonClicked()    {

        SubScreenPopUps.Instance.OnMessageClicked();
		AnalyticsLogWriter.Instance.LogGameMsgClicked ();
	}

    public void OnSettingButtonClicked()
    {
        SubScreenPopUps.Instance.OnSettingClicked();

    }

	public void OnCrownBoxButtonClicked(){
		
	}

	public void OnDialyBoxButtonClicked(){
		
	}

	void replacePlayerImage(object sender, System.EventArgs e){
		
		if(MainApp.m_mainApp.CurrentUser!=null){
			profilImage.sprite =getAvtarSprite(MainApp.m_mainApp.CurrentUser);
		}
	}
	public void updateUserInfo(){
        var user = MainApp.m_mainApp.CurrentUser;
        if (user != null) {
			NotificationCount.text = string.Empty;
            // The TV count is a fixed display value, not read from the user.
            TvCount.text = "05";
			NameText.text = user.FriendName;
			profilImage.sprite =getAvtarSprite(user);
			arenaName.text="Arena "+user.ArenaName;
            arenaBoot.text = user.ArenaBoot;
			int arenaId_ = -1;
			// int.TryParse always writes its out value and sets it to 0 on failure, so the -1
			// start is overwritten. ArenaName "3" gives arena 3; a non-numeric name gives arena 0.
			int.TryParse(user.ArenaName, out arenaId_);
			setArenaImage(arenaId_);
		}
	}
    private void resetArenaimage(object sender,libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<int> e)
    {
        // A finished download for the arena already on screen must force a reload, because
        // setArenaImage would otherwise skip an unchanged id.
        if (this.arenaId == e.data_)
        {
            this.setArenaImage(this.arenaId, true);
        }
    }

    private void setArenaImage(int arenaId_,bool isForceUpdate_ = false)
    {
        if (this.arenaId != arenaId_ || isForceUpdate_)
        {
            // The id is stored before loading, so if both textures are missing, later calls with
            // the same id will not retry unless forced.
            this.arenaId = arenaId_;
            var arenaTex_ = Util.getArenaTexture(arenaId);

            if (arenaTex_ == null)
            {
                // Falls back to the bundled texture for arena 1 when none is available for this
                // id.
                arenaTex_ = Resources.Load("Arena/1") as Texture2D;
            }

            if (arenaTex_ != null)
            {
                Sprite arenaSprite_ = Sprite.Create(arenaTex_, new Rect(0, 0, arenaTex_.width, arenaTex_.height), new Vector2(0.5f, 0.5f));
                if (arenaSprite_ != null)
                {
                    this.arenaImage.sprite = arenaSprite_;
                    this.arenaImage.overrideSprite = arenaSprite_;
                }
            }
        }
    }



    private Sprite getAvtarSprite(CurrentUser currentUser){
		byte[] imagebyte=null;
		if(currentUser.AvatarImage!=null &&currentUser.AvatarImage.Length>0){
			imagebyte=currentUser.AvatarImage;
		}else{
			imagebyte=Friend.DEFAULT_IMAGE_MALE;
		}
		// The 4x4 size is a placeholder; LoadImage replaces it with the decoded image's real size.
		var texture= new Texture2D(4, 4,TextureFormat.ARGB32,false);
		texture.LoadImage(imagebyte);
		Sprite sprite= new Sprite();
		// The zero Vector2 puts the pivot at the bottom-left corner.
		sprite = Sprite.Create(texture , new Rect(0, 0, texture.width, texture.height), new Vector2());
		return sprite;
	}

    public void updateChestBoxvalue(ChestInfoTaskData data)
    {
        foreach(var kv in data.chestMapData)
        {
           
        }
        
        // The coroutine runs on this component, so it stops if this menu object is disabled.
        StartCoroutine(chestBox.GetComponent<ChestBoxes>().setChest(data));
    }
    public void updateOpenChest(OpenChestTaskData data)
    {
        this.chestBox.GetComponent<ChestBoxes>().OpenChestReceievedPanel(data);
    }
	public bool HandleBackPressed()
    {
        // Returns true when the back press was consumed, which happens only while the match-making
        // screen is active.
        if(HandleBackPressedMatchMaking())
        {
            return true;
        }
		return false;
	}

    private bool HandleBackPressedMatchMaking()
    {
        if ((this.matchMakingScript == null) || (!this.matchMakingScript.gameObject.activeInHierarchy))
        {
            return false;
        }
        this.matchMakingScript.OnBackPressed();
        return true;
    }

    private void updateMessageButton(){
		// Only turns the badge on; resetGameMszBtn is what turns it off.
		if (MainApp.m_mainApp.lastMszId > AppSettings.Instance.seenMsgId){
				MszImg.SetActive(true);
		}
    }
    public void resetGameMszBtn()
    {
        MszImg.SetActive(false);
    }

    private void activateGoogleLogginPopup(){
        // A non-empty guest id marks a guest session, which gets the sign-in button.
        if (!string.IsNullOrEmpty(AppSettings.Instance.GuestId))
        {
            googleLoginButton.SetActive(true);
            // if user is not logged in and if its a guest user
            if (MainApplication.mApp.isUserLoggedIn == false)
            {
                StartCoroutine(animatePopup());
            }
        }
	}

    IEnumerator animatePopup()
    {
        // The popup appears 2 seconds after enable, stays for 5 seconds, and then fades from 1 to
        // 0.
        yield return new WaitForSeconds(2f);
        googleLoginPopup.SetActive(true);

        yield return new WaitForSeconds(5f);
        TweenCanavasAlpha alpha = googleLoginPopup.GetComponent<TweenCanavasAlpha>();
        alpha.from = 1;
        alpha.to = 0;
        alpha.enabled = true;
        alpha.PlayForward();
        // Setting the flag stops later enables from playing the popup again.
        MainApplication.mApp.isUserLoggedIn = true;
    }

    public void OnGoogleLoginBtnClick(){
        // The waiting UI goes up before the platform sign-in starts, so it covers the wait for the
        // server.
        MainApplication.mApp.showWaitingForServerUI("Waiting For Server");
		LoginhandleManager.Instance.loginWithPlatformSupport(true);
	}

    public void deactivateOnTweenfinish()
    {
        // Hides the popup once its fade-out has finished.
        googleLoginPopup.SetActive(false);
    }


    public void OnTournamentClicked()
    {
        activateIButton();
        MainApplication.mApp.matchMakingcontroller.tournamentScript.OpenTournamentScreen( false);
    }
}
