/*
 * Runs the match-making screen for public and private games. matchMakingState selects the path:
 * PUBLIC_TABLE makes Update cycle random opponent avatars, and PRIVATE_TABLE shows the invite UI
 * and holds tableId_. Back and cancel presses branch on that state to leave the table, cancel the
 * join or show an exit dialog. It listens to app events while enabled, and after any scene load it
 * hides itself two seconds later.
 */
using UnityEngine;
using System.Collections;
using NordaVel.Structs;
using NordaVel.NetworkInterface;
using NordaVel.Utils;
using System;
using UnityEngine.UI;
using NordaVel.Game;
using NordaVel.Data;
using NordaVel.Helpers;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.ThirdPartyHandler;

public class MatchMakingScreen : MonoBehaviour {

    public Sprite[] avatarSprites;
    public bool isStartCalled =false;
    public GameObject privateTableUIParent;
    public GameObject WhatsAppBtn,FbBtn;
    public GameObject waitingObj;
    public Image myPlayerImage;
    public Image opponentPlayerImage;
    public Text myNameText;
    public Text opponentNameText;
    public Text headingText;
    private Sprite myPlayerSprite;
    private Sprite opponentPlayerSprite;
    public MatchMakingState matchMakingState;
    public InviteFriendNewUI fbInviteScreen;
    public GameObject inviteScreenObj;
    /// <summary>
    /// Set by MainMenuCenterScript when private-table creation succeeds and cleared when that
    /// screen is closed; invite links and leave requests use it.
    /// </summary>
    public string tableId_;
    private ImageHelper imageHelp;
    /// <summary>
    /// Seconds since the opponent avatar last changed.
    /// </summary>
    private float timeToChangeChar;
	
	public void joinPublicTable(){
        headingText.text = "Searching for opponent......";
        privateTableUIParent.SetActive(false);
        matchMakingState = MatchMakingState.PUBLIC_TABLE;
	}

	public void startChallenge(string playerId){
        headingText.text = "Starting your Challenge...";
        privateTableUIParent.SetActive(false);
        matchMakingState = MatchMakingState.PRIVATE_TABLE;
		if (!string.IsNullOrEmpty (playerId)) {
			// Only the Jabber id lookup is tried here; if it finds no friend, the opponent slot
			// keeps its current look.
			var friend=MainApp.m_mainApp.FriendStore.GetFriendByJabberId(playerId);
			if (friend!=null) {
				setOpponentImage (friend.AvatarImage);
                opponentNameText.text = friend.FriendName;
			}
		}
	}

    public void joinPrivateTable()
    {
        headingText.text = "Invite friends";
       
        privateTableUIParent.SetActive(true);
        matchMakingState = MatchMakingState.PRIVATE_TABLE;
        // An empty TableData is sent; the resulting table id comes back through the app's
        // private-table success event.
        TableData mytableData_ = new TableData();
        
        WhatsAppBtn.SetActive(true);
        MainApp.m_mainApp.CreateNordaVelPrivateTable(mytableData_);
    }

  
    
	public void OnBackPressed(){
        // An open invite screen takes the back press by itself: only that screen closes.
        if ((fbInviteScreen != null) && (fbInviteScreen.gameObject.activeInHierarchy))
        {
            disableFbChallangeFriends();
        }
        else
        {
            // A private table with no id yet falls through to the PUBLIC_TABLE test and does
            // nothing there, so only the waiting animation is hidden.
            if (!string.IsNullOrEmpty(tableId_) && matchMakingState==MatchMakingState.PRIVATE_TABLE)
            {
                AnalyticsLogWriter.Instance.LogCancelChallenge();
                MainApp.m_mainApp.leaveTable(tableId_);
                this.ClearOppImage();
                    

            }
            else if (matchMakingState == MatchMakingState.PUBLIC_TABLE)
            {
                // When the game already holds a table id, leaving goes through the exit dialog
                // instead of a plain join cancel.
                if ((MelvizoDemoGame.getInstance() != null) && (!string.IsNullOrEmpty(MelvizoDemoGame.getInstance().tableId)))
                {
                    MainApplication.mApp.showExitDialog(MelvizoDemoGame.getInstance().tableId);
                }
                else
                {
                    MainApp.m_mainApp.CancelJoinTable();
                }

            }

            disableWaitingAnimation();
        }
    }


    public void ClearOppImage()
    {
        // The sprite is swapped only when an opponent image was set; the name is always cleared.
        if (opponentPlayerSprite != null)
        {
            this.opponentPlayerSprite = ImageHelper.GetResourceImage("White");
            this.setOpponentImage();
        }
        this.opponentNameText.text = string.Empty;
    }
    public void OnOpponentFound()
    {
    }

    private void disableFbChallangeFriends()
    {
        inviteScreenObj.SetActive(false);
    }

    private void disableWaitingAnimation(){
		if (waitingObj != null && waitingObj.activeSelf) {
			waitingObj.SetActive(false);
		}
	}


	public void onFbClicked(){
        Analytics.MonoSingleton<AnalyticsLogWriter>.Instance.LogFbChallenge();
        inviteScreenObj.SetActive(true);
    }
   
	public void onWatsappClicked(){

        AnalyticsLogWriter.Instance.LogWhatsappChallenge();

		string name_ = MainApp.m_mainApp.CurrentUser.FriendName;
		
		string str = string.Format("{0} Would like to challenge you in TeenPatti Battle ",name_);
        // The table id is encrypted and carried as the join parameter of the shared link.
        var encrytedTableId = Util.Encrypt(tableId_);
        string msgBody="https://deeplink.cardgame.example/cardroyale/cardroyale.php?join_game="+encrytedTableId;


        // A false result is treated as the messaging app missing, and the user is told to install
        // it.
        if (!DeepLink.Instance.inviteThroughWhatsapp(str, msgBody))
        {
            MainApplication.mApp.showDialog("App Not Installed", "Please Install Whatsapp to use this feature", DialogType.GENERAL);
        }
    }

    public void OnCreatePrivateTableSuccess(object sender, GenericEventArgs1<TableData> e)
    {
        
    }

    public void OnCancelButtonClick()
    {
        if (matchMakingState == MatchMakingState.PRIVATE_TABLE)
        {
            MainApplication.mApp.showExitDialog(tableId_);
            
        }
        else {
            MainApp.m_mainApp.CancelJoinTable();
        }
    }

    public void onOpponentSelected(Sprite sprite_,string name_)
    {
        opponentPlayerSprite = sprite_;
        setOpponentImage();
        opponentNameText.text = name_;
        // An opponent is chosen, so the invite screen and share button are no longer needed.
        inviteScreenObj.SetActive(false);
        WhatsAppBtn.SetActive(false);
    }
	void Start () {
        isStartCalled = true;
	}

    void Initialize()
    {
        this.setMyInfo();
     
    }

    void setMyInfo()
    {
        myNameText.text = MainApp.m_mainApp.CurrentUser.FriendName;
        setMyImage();
    }
    void Update()
    {
        if (matchMakingState == MatchMakingState.PUBLIC_TABLE)
        {
            // For example, at 60 frames per second (about 0.0167 s each), the 31st frame passes
            // 0.5 s and swaps the avatar. Resetting to 0 drops the small overshoot.
            timeToChangeChar += Time.deltaTime;
            if (timeToChangeChar > 0.5f)
            {
                timeToChangeChar = 0;
                changeOpponentImage();
            }
        }
        
    }

    void changeOpponentImage()
    {
        if (opponentPlayerImage != null)
        {
            
           // Random.Range with ints excludes its upper bound, so the index stays within
           // avatarSprites; the array must be non-empty while PUBLIC_TABLE.
           int randNum = UnityEngine.Random.Range(0, avatarSprites.Length);
            opponentPlayerImage.sprite = avatarSprites[randNum];
            opponentPlayerImage.overrideSprite = avatarSprites[randNum];
        }
        
    }

    void OnEnable() {
        if (MainApp.m_mainApp != null) {
            MainApp.m_mainApp.OnGetVcardSuccess += updateOppImgInMMScreen;           
            MainApp.m_mainApp.getPrivateInviteSuccess += ActivateLoadingObject;
            if (MainApp.m_mainApp.CurrentUser != null)
            {
                // Name and avatar refresh whenever the current user's properties change.
                MainApp.m_mainApp.CurrentUser.PropertyChanged += updateCurrentUser;
            }
        }
        Initialize();
	}

	void OnDisable() {
        // Clears the opponent before unsubscribing, so a reopened screen starts blank.
        ClearOppImage();
		if (MainApp.m_mainApp != null) {
            MainApp.m_mainApp.OnGetVcardSuccess -= updateOppImgInMMScreen;
            MainApp.m_mainApp.getPrivateInviteSuccess -= ActivateLoadingObject;
			if (MainApp.m_mainApp.CurrentUser != null) {
				MainApp.m_mainApp.CurrentUser.PropertyChanged -= updateCurrentUser;
			}
		}
	}



	public void updateCurrentUser(object sender, System.EventArgs e)
    {
        this.setMyInfo();
    }

    public void updateOppImgInMMScreen(object sender, GenericEventArgs2<string,byte[]> e)
    {
    }

	public void setMyImage(){
		byte[] imagebyte=null;
		if(MainApp.m_mainApp.CurrentUser.AvatarImage!=null){
			imagebyte=MainApp.m_mainApp.CurrentUser.AvatarImage;
		}
		myPlayerSprite=MainApplication.mApp.getSpriteFromByteArray(imagebyte);
		// The image is only replaced when a sprite was built; otherwise the previous one stays.
		if (myPlayerSprite != null) {
			myPlayerImage.sprite =myPlayerSprite;
			myPlayerImage.overrideSprite = myPlayerSprite;

		}
	}
    
    
	public void setOpponentImage(byte[] image_){
		opponentPlayerSprite=MainApplication.mApp.getSpriteFromByteArray(image_);
        this.setOpponentImage();
	}

    public void setOpponentImage()
    {
        if (opponentPlayerSprite != null)
        {
            opponentPlayerImage.sprite = opponentPlayerSprite;
            opponentPlayerImage.overrideSprite = opponentPlayerSprite;

        }
    }

    IEnumerator deactiveThisPanel()
    {
        // Hides this screen and the invite screen together after a 2-second delay.
        yield return new WaitForSeconds(2);
        this.gameObject.SetActive(false);
        this.inviteScreenObj.SetActive(false);
    }

    public void DeactivatePanel()
    {
        // Runs only when either screen is active.
        if (this.gameObject.activeSelf || inviteScreenObj.gameObject.activeSelf )
        {
            this.StopCoroutine(deactiveThisPanel());
            this.StartCoroutine(deactiveThisPanel());
        }
    }

    void OnLevelWasLoaded(int level_)
    {
        // After any scene load, including the switch made by changeScene, this persisted screen
        // hides itself after the delay.
        this.StopCoroutine(deactiveThisPanel());
        this.StartCoroutine(deactiveThisPanel());
    }

    public void setHeading(string heading_)
    {
        headingText.text = heading_;
    }

    public void ActivateLoadingObject(object sender, System.EventArgs e)
    {
        waitingObj.SetActive(true);
    }
}
