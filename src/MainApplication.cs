/*
 * Acts as the app-wide hub of a Unity card game. Its Start creates a MainApp component when none
 * is registered, loads the notification/dialog canvas and the matchmaking canvas and keeps both
 * across scene loads, finds or creates the in-app billing object, subscribes to MainApp's network
 * and purchase events, and starts login. Most MainApp events are re-raised as this class's own
 * events with this object as sender, so UI scripts subscribe here instead. It moves between build
 * index 0 (main menu) and 1 (the royale scene), and can preload the royale scene and activate it
 * once the game table is shown. Other scripts reach it through the static mApp, and the
 * menu-forwarding methods need SetMainPanelObjectRef and setGameObjectReference to have supplied
 * panel references first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.IO;
using UnityEngine;
using NordaVel.NetworkInterface;
using libjingleCSharp.Source.XMPP;
using System.ComponentModel;
using NordaVel.Data;
using NordaVel.UiScripts.GameScreens;
using NordaVel.Utils;
using Managers;
using NordaVel.Game;
using NordaVel.Helpers;
using NordaVel.UiScripts;
using Analytics;
using NordaVel.ThirdPartyHandler;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


/// <summary>
/// One persistent hub that the rest of the game reaches through the static mApp. Many public
/// methods here only forward to centerPanel, mainMenu or mainPanelObj, which stay null until
/// SetMainPanelObjectRef runs.
/// </summary>
public class MainApplication : MonoBehaviour {

	#region PROPERTIES

	/// <summary>
	/// The MainMenu object.
	/// </summary>
	public MainMenu mainMenu {get; private set;}
	/// <summary>
	/// Set only by SetMainPanelObjectRef, from the MenuPanel of mainMenu. Until then playGame,
	/// joinGame, openLeaderBoard and the other center-panel calls dereference null.
	/// </summary>
	public MainMenuCenterScript centerPanel { get; private set; }
	/// <summary>
	/// Found under the NotificationCanvas prefab in Start. showDialog relies on it, so dialogs can
	/// only be queued after that prefab has loaded.
	/// </summary>
	public DialogManager dialogManager { get; private set; }
	/// <summary>
	/// Only recorded here. Start sets it to MAIN_MENU.
	/// </summary>
	public ScreenEnum currentScreen { get; private set; }

	/// <summary>
	/// Static access point for the live instance. It is assigned near the end of Start, assigned
	/// again in OnEnable once Start has run, and cleared in OnDestroy. Several handlers below call
	/// through mApp rather than this, so they depend on it being set.
	/// </summary>
	public static MainApplication mApp;
    public LoadAssets assetLoader;
	/// <summary>
	/// Copied from GameInitializer by setGameObjectReference. It is read for loading text, bar fill
	/// and reload decisions, and endDataLoading uses it without a null check.
	/// </summary>
	public GameObject dataLoadingPanelObj;
	public DeckTutorialController deckTutController;
	public DeckCharUpgradeTutorialController deckCharUpgradeTutController;
	public GameObject mainPanelObj;
	public GameObject loadingPanelObj;
	public GameObject inAppObj;
	private GameObject loginPanelObj;
	public Material grayScaleMaterial;
	public string filePath;
	private bool isdDownloading;
	private bool isDownloadCompleted;
	private bool isDownloadCanceled;
	private bool isDownloadError;
	public int tempGuestId;
	/// <summary>
	/// Holds the background load of the "royale" scene that loadRoyaleScene starts with activation
	/// held back. OnShowGameTable or StartGame releases it by setting allowSceneActivation to true.
	/// </summary>
	public UnityEngine.AsyncOperation royaleSceneLoadAsync;
	/// <summary>
	/// Stops switchToRoyaleScene from starting a second async load while one is pending. It is
	/// cleared only when the load coroutine resumes.
	/// </summary>
	private bool isRoyaleSceneLoading;
	public Texture2D AvatarImage;
	public int timeOutDurationForPackets;
	/// <summary>
	/// A single cached yield instruction reused by every pass of the polling loop in
	/// waitForCharacterToDownload, so the loop does not allocate one per frame.
	/// </summary>
	WaitForFixedUpdate waitForAllCharacter = new WaitForFixedUpdate();
	MainApp Mp;
	NotificationManager notificationManager;
	WebViewManager webViewManager;
	public MatchMakingController matchMakingcontroller;
	NordaVel.Helpers.ToastManagerScript m_ToastManager;
	WaitingForServerUI waitingServerUIScript;
	/// <summary>
	/// Unity calls OnEnable before Start. This flag lets OnEnable skip the first enable and only
	/// re-point mApp on later enables.
	/// </summary>
	private bool isStartCalled;
	public Sprite defaultImageSprite;
	/// <summary>
	/// Set to false at the end of Start, after startLogin has been requested.
	/// </summary>
	public bool isUserLoggedIn;

	#endregion PROPERTIES

	#region EVENTS
	/// <summary>
	/// Occurs when [on handle purchase character success].
	/// </summary>
	public event EventHandler<GenericEventArgs1<ConsumeCharacterProductStruct>> OnHandlePurchaseCharacterSuccess;

	/// <summary>
	/// Occurs when [on handle purchase character error].
	/// </summary>
	public event EventHandler<GenericEventArgs1<PurchaseCharacterErrorStruct>> OnHandlePurchaseCharacterError;

	/// <summary>
	/// Occurs when [on handle purchase chest success].
	/// </summary>
	public event EventHandler<GenericEventArgs1<ConsumeChestProductStruct>> OnHandlePurchaseChestSuccess;

	/// <summary>
	/// Occurs when [on handle purchase chest error].
	/// </summary>
	public event EventHandler<GenericEventArgs2<String,bool>> OnHandlePurchaseChestError;

	/// <summary>
	/// Occurs when [on handle purchase coin success].
	/// </summary>
	public event EventHandler<GenericEventArgs1<PurchaseCoinFromGemsStruct>> OnHandlePurchaseCoinSuccess;

	/// <summary>
	/// Occurs when [on handle purchase coin error].
	/// </summary>
	public event EventHandler<GenericEventArgs2<String,bool>> OnHandlePurchaseCoinError;


	/// <summary>
	/// Occurs when on handle PrivateTable Success
	/// </summary>
	public event EventHandler<GenericEventArgs1<TableData>> OnHandleCreatePrivateTableSuccess;

	/// <summary>
	/// Occurs when a table seat update is received
	/// </summary>
	public event EventHandler<GenericEventArgs3<String, SeatInfoStruct,bool>> OnHandleTableUpdateReceived;

	/// <summary>
	/// Occurs when [on handle Join tournament success].
	/// </summary>
	public event EventHandler<GenericEventArgs2<String,string>> OnHandleJoinTournamentSuccess;

	/// <summary>
	/// Occurs when [on handle Join tournament error].
	/// </summary>
	public event EventHandler<GenericEventArgs1<String>> OnHandleJoinTournamentError;

	/// <summary>
	/// Occurs when [on handle Product received].
	/// </summary>
	public event EventHandler OnProductsReceived;

	/// <summary>
	/// Occurs When user leaves a private table
	/// </summary>
	public event EventHandler OnLeaveTableSuccess;

	/// <summary>
	/// Occurs When server sends crow points update
	/// </summary>
	public event EventHandler OnHandleCrownChestUpdate;

	/// <summary>
	/// Raised by FireInventoryReceived, which other code calls. No MainApp event feeds it in
	/// subscribeEvents.
	/// </summary>
	public event EventHandler OnQueryInvertorySucceded;

	/// <summary>
	/// Raised by DeepLinkProcessFire two seconds after showMainPanel activates the main panel in
	/// scene 0.
	/// </summary>
	public event EventHandler ProcessDeepLinkAction;

	/// <summary>
	/// These four icon events are raised by the parameterless UpdateIcon methods.
	/// CheckForShowingAlertBadgeOnMainMenu raises the gems and shop ones when a new offer string
	/// arrives.
	/// </summary>
	public event EventHandler UpdateSpellIcon;
	public event EventHandler UpdateDeckIcon;
	public event EventHandler UpdateInAppIcon;
	public event EventHandler UpdateGemsIcon;

	/// <summary>
	/// Raised by FireTournamentBadgeEnable.
	/// </summary>
	public event EventHandler TournamentBadgeEnable;
		#endregion EVENTS

    /// <summary>
    /// Admin messages that arrive before the main scene has finished loading wait here in arrival
    /// order until HandleAdminMessageIfAny drains them.
    /// </summary>
    public Queue<AdminMessageStruct> adminMsgQueue;

	#region INIT
	/// <summary>
	/// Runs before Start. It creates the admin queue so HandleOnAdminMsgReceived can enqueue, caps
	/// the frame rate at 30, and builds defaultImageSprite over the whole texture at
	/// Const.defaultImagePath with a centred pivot. That texture must exist in Resources, or
	/// reading texture.width throws.
	/// </summary>
	void Awake()
	{
        adminMsgQueue = new Queue<AdminMessageStruct>();
        Application.targetFrameRate = 30;
        Texture2D texture = Resources.Load<Texture2D>(Const.defaultImagePath);
        defaultImageSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

		timeOutDurationForPackets = 30;
	}

	/// <summary>
	/// Gets the match making screen.
	/// </summary>
	/// <returns>The match making screen.</returns>
	public MatchMakingScreen getMatchMakingScreen()
	{
		// Throws if matchMakingcontroller is still null, so it is only usable after Start has
		// created the matchmaking canvas.
		return matchMakingcontroller.matchMakingScript;
	}

	/// <summary>
	/// Pulls the data loading panel, both tutorial controllers and the loading panel from
	/// GameInitializer.Instance. When that instance is null, the existing references are left
	/// unchanged.
	/// </summary>
	public void setGameObjectReference(){
		if (GameInitializer.Instance != null) {
			this.dataLoadingPanelObj = GameInitializer.Instance.dataLoadingPanelObj;
			this.deckTutController = GameInitializer.Instance.deckTutController;
			this.deckCharUpgradeTutController = GameInitializer.Instance.deckCharUpgradeTutController;
			this.loadingPanelObj = GameInitializer.Instance.loadingPanelObj;
		}
	}

	public void switchCurrentScreenOnMainMenu(ScreenEnum newScreen)
	{
		currentScreen = newScreen;
	}
	/// <summary>
	/// Gets the web view.
	/// </summary>
	/// <returns>The web view.</returns>
	public WebViewManager getWebView(){
		if (webViewManager != null) {
			return webViewManager;
		}
		return webViewManager;
	}

    public void UpdateIconDeck()
    {
        // The event is copied to a local before the null check, so the test and the call use the
        // same delegate even if a handler unsubscribes in between. The other raise methods here
        // follow the same pattern.
        EventHandler handler = UpdateDeckIcon;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }
    public void UpdateIconSpell()
    {
        EventHandler handler = UpdateSpellIcon;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }
    public void UpdateIconGems()
    {
        EventHandler handler = UpdateGemsIcon;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }
    public void UpdateIconShop()
    {
        EventHandler handler = UpdateInAppIcon;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

	public void FireTournamentBadgeEnable()
	{
		EventHandler handler = TournamentBadgeEnable;
		if (handler != null) {
			handler (this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Builds storage paths under persistentDataPath into static AppData fields. Start calls it
	/// first, so these paths are set before the rest of startup runs.
	/// </summary>
	public void InitializeVariables() {
		AppData.AVATAR_DIRECTORY = Application.persistentDataPath + "//AvatarDirectory";
		AppData.THEMES_DIRECTORY = Application.persistentDataPath+"//Themes//";
		AppData.MESSAGE_DIRECTORY = Application.persistentDataPath + "//Message//";
		AppData.TOURNAMENT_RULE = Application.persistentDataPath+"//Rule//";
		AppData.ARENA_DIRECTORY = Application.persistentDataPath+"//Arena//";
		AppData.GIFTS_IMAGE = Application.persistentDataPath + "/all_gifts.png";
	}
	/// <summary>
	/// Order matters here. MainApp must exist before subscribeEvents, which returns without
	/// subscribing when MainApp.m_mainApp is null, and before startLogin, which dereferences it.
	/// </summary>
	void Start()
	{
		InitializeVariables();
		switchCurrentScreenOnMainMenu(ScreenEnum.MAIN_MENU);

		if (MainApp.m_mainApp == null)
		{
			// Only added when no MainApp is registered. Its Start is called directly here instead
			// of waiting for Unity to call it before the component's first Update.
			Mp = gameObject.AddComponent<MainApp>();
			Mp.Start();
		}

        filePath = Application.persistentDataPath + "/gameData.txt";
		grayScaleMaterial = Resources.Load<Material>("UiGreyScale");

		if (notificationManager == null)
		{
			// The canvas is kept across scene loads with DontDestroyOnLoad, so the notification,
			// web view, dialog, toast and waiting UI survive scene changes. If the prefab is
			// missing, all of these stay null.
			GameObject g = Resources.Load ("NotificationCanvas") as GameObject;
			if (g!=null) {
				g = Instantiate<GameObject> (g);
                g.SetActive(true);
				notificationManager = g.GetComponentInChildren<NotificationManager>();
				// Passing true also finds a WebViewManager on an inactive child.
				webViewManager =  g.GetComponentInChildren<WebViewManager>(true);
				dialogManager = g.GetComponentInChildren<DialogManager>();
				m_ToastManager = g.GetComponentInChildren<NordaVel.Helpers.ToastManagerScript>();
				waitingServerUIScript = g.GetComponentInChildren<WaitingForServerUI>();	
				DontDestroyOnLoad (g);
			}
		}

		// Reuses a billing object already tagged in the scene. Otherwise it instantiates the
		// InAPPBilling prefab, and inAppObj stays null if that prefab is missing.
		GameObject inappObjLocal = GameObject.FindGameObjectWithTag(NordaVel.Utils.Const.TAG_INAPP_PREFAB);
		if (inappObjLocal == null)
		{
			inappObjLocal = Resources.Load("InAPPBilling") as GameObject;
			if (inappObjLocal!=null) {
				inappObjLocal = Instantiate<GameObject> (inappObjLocal);
				inappObjLocal.SetActive (true);
			}
		}
		inAppObj = inappObjLocal;


		if (matchMakingcontroller == null)
		{
			// Created once and kept across scenes. getMatchMakingScreen reads its controller.
			GameObject matchMaking = Resources.Load("MatchMakingCanvas") as GameObject;
			matchMaking = Instantiate<GameObject> (matchMaking);
			matchMakingcontroller = matchMaking.GetComponent<MatchMakingController>();
			DontDestroyOnLoad (matchMaking);
		}

		// Keeps the device screen from dimming or locking while the app runs.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		subscribeEvents();
		mApp = this;
		isStartCalled = true;

        MelvizoEventLogger.Instance.Init(EEventFrameworks.eEventFrameworkFlurry);
        AnalyticsLogWriter.Instance.LogAppLaunchEvent();
        // First-launch analytics fire when either stored id is empty, so a user with a guest id
        // but no Google account id is also counted here.
        if (string.IsNullOrEmpty(AppSettings.Instance.GuestId) || string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId))
        {
            AnalyticsLogWriter.Instance.LogFirstLaunchEvent();
        }
        // startLogin returns without action when MainApp reports the user is not logged out.
        startLogin();
		isUserLoggedIn = false;
	}

	/// <summary>
	/// Stores the main panel choice in PlayerPrefs, then either shows a no-network dialog or
	/// retries login. It then destroys any running MelvizoDemoGame instance and reloads scene 0.
	/// </summary>
	void setToMainScene(bool showNoConnectionDialog){
		
		PlayerPrefs.SetInt(Const.LOAD_PANEL, Const.PANEL_MAIN);

		// Either network check failing counts as offline.
		if (!DeviceNetworkInformation.IsNetworkAvailable || !Util.IsNetworkAvailable()){			
			mApp.showDialog("No Network Connection", "Internet Is Not Available.", DialogType.NO_INTERNET, null, null, null, null);
		} else{
			startLogin();
		}
		
		if(NordaVel.Game.MelvizoDemoGame.getInstance() != null){
			NordaVel.Game.MelvizoDemoGame.getInstance().destroy();
		}
			
		Application.LoadLevel(0);

	}

	/// <summary>
	/// There are three cases. A forced call always reloads the main scene. In any other scene, it
	/// reloads only when MainApp is missing or asks for a switch. In scene 0, it reloads when the
	/// data loading panel is missing or shouldReloadScene is false; otherwise it stays and only
	/// retries login.
	/// </summary>
	public void checkIfSwitchToMainScene(bool isForceUpdate_ = false, bool showNoConnectionDialog = true){		
		if (isForceUpdate_) {
			setToMainScene (showNoConnectionDialog);
		} else if (SceneManager.GetActiveScene ().buildIndex != 0) {
			if (MainApp.m_mainApp == null || MainApp.m_mainApp.shouldSwtichToMainScene ()) {
				setToMainScene (showNoConnectionDialog);
			}
		} else {
			if (dataLoadingPanelObj == null || dataLoadingPanelObj.GetComponent<DATALoadingPanel>() == null || !dataLoadingPanelObj.GetComponent<DATALoadingPanel>().shouldReloadScene()) {
				setToMainScene (showNoConnectionDialog);
			}
			else
			{
				PlayerPrefs.SetInt(Const.LOAD_PANEL, Const.PANEL_MAIN);

				// showNoConnectionDialog matters only on this path. For example, with false, no
				// network and a logged-out user, the first test fails, isLoggedOut is true, and
				// the inner check still shows the no-network dialog.
				if (!DeviceNetworkInformation.IsNetworkAvailable && showNoConnectionDialog){
					mApp.showDialog("No Network Connection", "Internet Is Not Available.", DialogType.NO_INTERNET, null, null, null, null);
				} else if(MainApp.m_mainApp.isLoggedOut()){
					if (!DeviceNetworkInformation.IsNetworkAvailable){
						mApp.showDialog("No Network Connection", "Internet Is Not Available.", DialogType.NO_INTERNET, null, null, null, null);
					} else{
						startLogin();
					}
				}
			}
		}
	}

	/// <summary>
	/// Text is changed only while the loading panel is active in the hierarchy, so messages sent
	/// while it is hidden are dropped.
	/// </summary>
	public void changeLoadingText(string text_){
		if (dataLoadingPanelObj != null)
		{
			if (dataLoadingPanelObj.activeInHierarchy)
			{
				dataLoadingPanelObj.GetComponent<DATALoadingPanel>().changeLoadingText(text_);
			}
		}
	}
		
	public void onStart()
	{
        
	}

	/// <summary>
	/// Works only under the Android Unity player. It calls askForPermission on the current activity
	/// through JNI, so that Java method must exist on the activity.
	/// </summary>
	public void checkForLocPermission() { 
		if (!IsLocationPermissionGranted()) {
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject a = up.GetStatic<AndroidJavaObject>("currentActivity");
			a.Call("askForPermission", "android.permission.ACCESS_COARSE_LOCATION");
		}
	}

	/// <summary>
	/// Asks the current Android activity's isPermissionGranted method about coarse location and
	/// returns its answer.
	/// </summary>
	public static bool IsLocationPermissionGranted() {
		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject a = up.GetStatic<AndroidJavaObject>("currentActivity");
		bool permissionGranted = a.Call<bool>("isPermissionGranted", "android.permission.ACCESS_COARSE_LOCATION");
		return permissionGranted;
	}

	public void InitStore()
	{
		try
		{
			GameObject inAppObj = this.inAppObj;
			if (inAppObj == null)
			{
				return;
			}

			if (inAppObj != null)
			{
				// MapAndInitializeStore runs on the OpenIABTest component of the billing object
				// stored in Start.
				inAppObj.GetComponent<OpenIABTest>().MapAndInitializeStore();
			}
		}
		catch (Exception e)
		{

		}
	}

	public void PurchaseProduct(String skuName)
	{
		try
		{
			// A null or empty sku does nothing. Unlike InitStore, this looks up the billing object
			// by tag on every call instead of using inAppObj.
			if (!String.IsNullOrEmpty(skuName))
			{
				GameObject gObj = GameObject.FindWithTag(Const.TAG_INAPP_PREFAB);

				if (gObj == null)
				{
					return;
				}

				if (gObj.GetComponent<OpenIABTest>() != null)
				{
					gObj.GetComponent<OpenIABTest>().PurchaseProduct(skuName);
				}
			}
		}
		catch (Exception e)
		{

		}
	}


	public void HandleException(String exception_)
	{

	}

	#endregion INIT

    /// <summary>
    /// Each frame first drives MainApp's own Update, then handles Escape, which is the Android back
    /// button. Each branch returns after one action, so a single press does at most one thing. An
    /// open dialog wins first, then scene-specific panels in the order checked.
    /// </summary>
    void Update()
    {

		try {

			// If MainApp.m_mainApp is null this throws every frame, and the catch passes the
			// exception text to HandleException.
			MainApp.m_mainApp.Update ();

			if (Input.GetKeyDown (KeyCode.Escape)) {
				//Dialog is shown, handle click according to that.
				if (dialogManager != null && dialogManager.isDialogShown ()) {
					dialogManager.OnBackPressed ();
					return;
				}
				//check if it main screen, then do continue
				if (SceneManager.GetActiveScene ().buildIndex == 0) {
					//We are on View leaderboard webview, close it
					if (mainMenu != null && mainMenu.disableWebView ()) {
						return;
					}
					// While either deck tutorial is visible, back presses are ignored rather than
					// passed to the menu.
					if (deckTutController != null && deckTutController.gameObject.activeInHierarchy) {
						return;
					}
					if (deckCharUpgradeTutController != null && deckCharUpgradeTutController.gameObject.activeInHierarchy) {
						return;
					}
					if (SubScreenPopUps.Instance != null && SubScreenPopUps.Instance.IsAnyPopUpActive ()) {
						SubScreenPopUps.Instance.DisablePopUps ();
						return;
					}
					//No dialog is shown.
					//Is tournament panel open, close it...
					if (TournamentController.Instance != null && TournamentController.Instance.gameObject.activeInHierarchy) {
						TournamentController.Instance.DeactivatePanel ();
						return;
					}
					//check if Main menu is activated and what current screen user is looking at.
					if (mainMenu != null) {
						mainMenu.HandleBackPressedMenuScreen ();
					}

				} else {
					//Tournament secreen is activated, deactivate it.
					if (TournamentController.Instance != null && TournamentController.Instance.gameObject.activeInHierarchy) {
						// Outside scene 0, closing the tournament panel also forces a return to
						// scene 0 without the no-network dialog, then reopens the tournament
						// screen with false.
						TournamentController.Instance.DeactivatePanel ();

						checkIfSwitchToMainScene (true, false);
						TournamentController.Instance.OpenTournamentScreen (false);
						return;
					}
					//Game
					if (GamePlayUI.Instance != null && GamePlayUI.Instance.isCardInfoPanelActivated ()) {
						GamePlayUI.Instance.OnCardPanelCloseBtnClick ();
					} else {
						showExitDialog ();
					}
				}

			}
		} catch (Exception e) {
			HandleException (e.ToString());
		}
    }
    void OnLevelWasLoaded()
    {
    }
    #region MENU

    /// <summary>
    /// Shows the promos.
    /// </summary>
    public void showPromos()
    {
        // Needs mainPanelObj with a MainMenuPanel component, which SetMainPanelObjectRef supplies.
        mainPanelObj.GetComponent<MainMenuPanel>().showPromos();
    }


	/// <summary>
	/// Starts the login.
	/// </summary>
	public void startLogin()
	{
		AnalyticsLogWriter.Instance.LogCheckFunctionAvailBeforeLoginEvent();
		// Login starts only when MainApp reports the user is logged out, so repeated calls while
		// connected do nothing beyond the analytics event.
		if (!MainApp.m_mainApp.isLoggedOut())
		{
			return;
		}
		AnalyticsLogWriter.Instance.LogFunctionAvailBeforeLoginEvent();
		// When both a guest id and a Google account id are stored, the guest id is cleared first,
		// so the platform login below does not proceed with the guest identity.
		if (!string.IsNullOrEmpty(AppSettings.Instance.GuestId) &&  !string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId))
		{
			//reset guestId
			AppSettings.Instance.GuestId = string.Empty;
		}
		LoginhandleManager.Instance.loginWithPlatformSupport (false);
	}

	/// <summary>
	/// Checks the login.
	/// </summary>
	public void checkLogin()
	{
		// Checks run in a fixed order. A stored Facebook token wins, then a guest id, then the
		// fallback login panel. With a guest id, the login panel shows only when MainApp is
		// neither logged in nor logging in; otherwise the loading message appears.
		String token = AppSettings.Instance.FacebookAccessToken;
		String guestId = AppSettings.Instance.GuestId; 
		if(!string.IsNullOrEmpty(token))
		{	
			FacebookHandler.Instance.checkForFacebookLogin();
		}
		else if(!string.IsNullOrEmpty(guestId))
		{
			if(!MainApp.m_mainApp.IsLoggedIn() && !MainApp.m_mainApp.IsLoggingIn())
			{
				showLoginPanel();
			}
			else
			{
				showLoadingPanel("Joining Table..");
			}
		}
		else
		{		
			showLoginPanel();
		}
	}


	public bool havingValidGuestID()
	{
		// Only checks that a guest id is stored and non-empty; nothing here validates it with the
		// server.
		string guestId = AppSettings.Instance.GuestId;
		bool case1 = !string.IsNullOrEmpty(guestId) ; 
		return case1 ;
	}	
	/// <summary>
	/// Associates the fb.
	/// </summary>
	/// <param name="isLogOut">If set to <c>true</c> is log out.</param>
	public void AssociateFb(bool isLogOut = false)
	{
		// Delegates to MainApp, passing isLogOut straight through.
		MainApp.m_mainApp.FbSyncWithServer(isLogOut);
		return;
	}

    #region CallBacks

	private void HandleTableSeatInfoUpdate(object sender, GenericEventArgs3<string,SeatInfoStruct, bool> e)
		{
			// The forwarding handlers in this region re-raise MainApp events with this as sender,
			// so UI scripts only need to subscribe to MainApplication.
			EventHandler<GenericEventArgs3<string,SeatInfoStruct, bool>> handler = OnHandleTableUpdateReceived;
				if (handler != null) {
					handler (this, e);
				}
		}

		private void HandleLeaveTableSuccessReceived(object sender, EventArgs e)
		{
			if (OnLeaveTableSuccess!=null) {
				OnLeaveTableSuccess (this, EventArgs.Empty);
			}
		}

		private void HandleJoinTournamentSuccess(object sender, GenericEventArgs2<String,string> e)
		{
			if (OnHandleJoinTournamentSuccess!=null) {
				OnHandleJoinTournamentSuccess (this, e);
			}
		}


		private void HandleJoinTournamentError(object sender, GenericEventArgs1<String> e)
		{
			if (OnHandleJoinTournamentError!=null) {
				OnHandleJoinTournamentError (this, e);
			}
		}

		private void HandleProductReceived(object sender, EventArgs e)
		{
			if (OnProductsReceived!=null) {
				OnProductsReceived (this, EventArgs.Empty);
			}
		}

	private void HandleOnCreatePrivateTableSuccess(object sender, GenericEventArgs1<TableData> e)
	{
		EventHandler<GenericEventArgs1<TableData>> handler = OnHandleCreatePrivateTableSuccess;
		if (handler != null)
		{
			handler(this, e);
		}
	}

		private void HandleOnAdminMsgReceived(object sender, GenericEventArgs1<AdminMessageStruct> e)
        {
            AdminMessageStruct info = e.data_;

            // "update" messages are shown at once, whatever the scene. Other messages show at once
            // only in scene 0 with the loading bar full (fill at least 1); otherwise they are
            // queued. For example, a "general" message at fill 0.6 waits in adminMsgQueue. The &&
            // stops dataLoadingPanelObj from being read outside scene 0.
            if (info.msgType.Equals("update") || (SceneManager.GetActiveScene().buildIndex == 0 && dataLoadingPanelObj.GetComponent<DATALoadingPanel>().getCurrentImageFill() >= 1))
            {
                showAdminMessage(info);
            }else {
                adminMsgQueue.Enqueue(info);
            }

        }

        public void HandleAdminMessageIfAny() {
            while (adminMsgQueue.Count > 0)
            {
                // Each message is shown before it is removed, and the loop runs until the queue is
                // empty.
                AdminMessageStruct info = adminMsgQueue.Peek();
                showAdminMessage(info);
                adminMsgQueue.Dequeue();
            }
        }

        private void showAdminMessage(AdminMessageStruct info) {
            // Types are matched exactly: "general", "rateus", "update" and "betaupdate". Any other
            // or empty type is dropped without a dialog. A missing header falls back to "Message",
            // or to "Update Available" for updates.
            if (!String.IsNullOrEmpty(info.msgType))
            {
                if (info.msgType.Equals("general"))
                {
                    String data = "Message";
                    if (!String.IsNullOrEmpty(info.Header))
                    {
                        data = info.Header;
                    }
                    showDialog(data, info.Message, DialogType.GENERAL, info.url, null, null, null);
                }
                else if (info.msgType.Equals("rateus"))
                {
                    String data = "Message";
                    if (!String.IsNullOrEmpty(info.Header))
                    {
                        data = info.Header;
                    }
                    // A rate-us message is skipped once AppSettings records that the rate-us
                    // dialog was shown.
                    if (!AppSettings.Instance.isRateUsShown)
                    {
                        showDialog(data, info.Message, DialogType.RATE_US, info.url, null, null, null);
                    }
                }
                else if (info.msgType.Equals("update"))
                {
                    String data = "Update Available";
                    if (!String.IsNullOrEmpty(info.Header))
                    {
                        data = info.Header;
                    }
                    showDialog(data, info.Message, DialogType.FORCE_UPDATE, info.url, null, null, null);
                }
                else if (info.msgType.Equals("betaupdate")) {
                    if (mainMenu != null) {
                        // Beta updates show a panel on the main menu instead of a dialog, and are
                        // skipped while mainMenu is unset.
                        mainMenu.showGameUpdatePanel();
                    }
                }
            }
        
        }

	#endregion CallBacks

	public void showMainPanel()
	{
        // Hides the panels and the data loading panel first. In scene 0 it then activates
        // GameInitializer's main panel and schedules deep-link processing; in any other scene it
        // goes through checkIfSwitchToMainScene, which may reload scene 0.
        hideAllPanels();
        endDataLoading();
		if (Application.loadedLevel == 0) 
        {
            GameInitializer.Instance.mainPanel.SetActive(true);
			FireProcessDeepLinkAction ();
		} 
        else
        {
			checkIfSwitchToMainScene(false);
		}
	}

	private void FireProcessDeepLinkAction()
	{
		// Started by name, so the string must match the coroutine method below.
		StartCoroutine ("StartHandler");
	}

	IEnumerator StartHandler()
	{
		yield return new WaitForSeconds (2f);
		DeepLinkProcessFire ();
	}

	private void DeepLinkProcessFire()
	{
		EventHandler handler = ProcessDeepLinkAction;
		if (handler != null) {
			handler (this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Shows the guest panel.
	/// </summary>
	public void showGuestPanel()
	{
	}

    public void showLoginPanel()
    {
        if (mainPanelObj != null)
        {
            if (mainPanelObj.activeSelf)
            {
                // Only hides an active main panel. No login panel is shown here.
                mainPanelObj.GetComponent<MainMenuPanel>().hideAllPanels();
                mainPanelObj.SetActive(false);
            }
        }
    }

	
	void saveImage(){
		// Overwrites player_avatar.png in persistentDataPath. AvatarImage must be set and be a
		// readable texture for EncodeToPNG.
		Byte[] fileArray = AvatarImage.EncodeToPNG();
		File.WriteAllBytes(Application.persistentDataPath + "/player_avatar.png", fileArray);        
	}

	void hideSettingsPanel()
	{
	}
	#endregion MENU

	/// <summary>
	/// Plays the game.
	/// </summary>
	public void playGame()
	{
		centerPanel.joinRoyaleTable ();
	}

	public void joinGame(string TableId){
		centerPanel.joinPublicTable (TableId);
	}

	public void chalangeFriend()
	{
		centerPanel.onChallangeClicked ();
	}

	public void openMenu()	//character
	{
		mainMenu.GetComponent<MainMenu>().checkPanelToOpen ();
	}

	public void openCharDeatil(int charId){
		mainMenu.GetComponent<MainMenu>().openCharacterDeatil (charId);
	}

	public void openLeaderBoard(){	
		centerPanel.OnLeaderBoardButtonClicked();
	}

	public void openAchivement(){
		centerPanel.OnAchievementButtonClicked();
	}

	public void openGameMessage(){
		centerPanel.OnMessageButtonClicked ();
	}

	public void openBattleReport()
	{
		centerPanel.OnBattleReportButtonClicked ();
	}

	public void joinTournamnet()
	{
		centerPanel.OnTournamentClicked ();
	}

	public void openOffer()
	{
		mainPanelObj.GetComponent<MainMenuPanel>().OnTapjoyConnect ();
	}

	public void FBLoginDeepLink()
	{
		if (!MainApp.m_mainApp.isFbLoggedIn()) {
			FacebookHandler.Instance.DoLogin();
		}
	}

	public void showStore()
	{
		InitStore();
	}

	/// <summary>
	/// Instantiates the panel.
	/// </summary>
	/// <returns>The panel.</returns>
	/// <param name="resource">Resource.</param>
	private GameObject instantiatePanel(String resource)
	{
		// Loads a prefab from Resources and parents it under the object tagged ParentPanel. It
		// resets local position to zero, scale to one and sizeDelta to 1x1, and returns null when
		// either the prefab or that parent is missing.
		UnityEngine.Object panel = Resources.Load(resource) as GameObject;
		if (panel != null && GameObject.FindGameObjectWithTag("ParentPanel") != null)
		{
			GameObject obj = Instantiate(panel) as GameObject;
			obj.transform.SetParent(GameObject.FindGameObjectWithTag("ParentPanel").transform);
            obj.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
			obj.GetComponent<RectTransform>().sizeDelta= new Vector2(1,1);
			obj.transform.localScale = new Vector3(1, 1, 1);
			return obj;
		}
		return null;
	}

	/// <summary>
	/// Hides all panels.
	/// </summary>
	public void hideAllPanels()
	{
		// Hides the main panel's sub-panels before deactivating it, then hides the login panel.
		// Inactive panels are left alone.
		if (mainPanelObj != null)
		{
			if (mainPanelObj.activeSelf)
			{
				mainPanelObj.GetComponent<MainMenuPanel>().hideAllPanels();
				mainPanelObj.SetActive(false);
			}
		}
		if (loginPanelObj != null)
		{
			if (loginPanelObj.activeSelf)
			{
				loginPanelObj.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Shows the loading panel.
	/// </summary>
	/// <param name="message">Message.</param>
	public void showLoadingPanel(string message="Joining Table..")
	{
		// Only acts in scene 1, where GameManager shows the network loading message. Calls from
		// other scenes are ignored.
		if (Application.loadedLevel == 1)
		{
			GameManager.Instance.showNetworkLoading(message);
		}
	}

	/// <summary>
	/// Starts the data loading.
	/// </summary>
	public void startDataLoading()
	{
	}

	/// <summary>
	/// Ends the data loading.
	/// </summary>
	public void endDataLoading()
	{
		// Requires dataLoadingPanelObj to have been set through setGameObjectReference.
		dataLoadingPanelObj.SetActive(false);
	}

	public void upDateTutDataLoad(float loadingPercentage) {
		// Each call starts its own coroutine, so several calls apply their values independently,
		// each three seconds after it was made.
		StartCoroutine (upDateTutDataLoading (loadingPercentage));
	}

	IEnumerator upDateTutDataLoading(float loadingPercentage)
	{
		yield return new WaitForSeconds (3f);
		updateDataLoading (loadingPercentage);
	}

	/// <summary>
	/// Updates the data loading.
	/// </summary>
	/// <param name="loadingPercentage">Loading percentage.</param>
	public void updateDataLoading(float loadingPercentage)
	{
		// Converts a percentage to the 0 to 1 bar fill, so 10 becomes 0.1 and 100 becomes 1.0. The
		// value is not clamped. The admin-message check above treats a fill of 1 or more as
		// loaded.
		float loadingBarFillAmount = loadingPercentage/100;
		if (dataLoadingPanelObj != null)
		{
			dataLoadingPanelObj.GetComponent<DATALoadingPanel>().FillBarTween(loadingBarFillAmount);
		}
	}

	public void showWaitingForServerUI(string msg = "Waiting For Server")
	{
		// waitingServerUIScript comes from the notification canvas loaded in Start.
		waitingServerUIScript.showWaitingUI (msg);
	}

	public void hideWaitingForServerUI(){
		waitingServerUIScript.hideWaitingUI ();
	}

	public void showExitDialog(string tableId_ = null){
		// There are three variants. During the tutorial, the exit dialog warns that the tutorial
		// restarts. With no table id it is a plain EXIT dialog; with a table id it is
		// PRIVATE_EXIT.
		if (NordaVelViewController.getInstance () != null && NordaVelViewController.getInstance().game_ != null && NordaVelViewController.getInstance().game_.getGameState() == NordaVelState.GAMESTATE_TUTORIAL) {
			mApp.showDialog("Exit Game", "Are you sure you want to exit? Tutorial will restart when you start game again.", DialogType.EXIT, null, null, null, null);
		} else if (string.IsNullOrEmpty (tableId_)) {
			mApp.showDialog("Exit Game", "Are you sure you want to quit?", DialogType.EXIT, null, null, null, null);
		} else {
			mApp.showDialog("Exit Game", "Are you sure you want to quit?", DialogType.PRIVATE_EXIT, null, null, null, null);
		}
	}

	public void showDialog(string heading_, string desc_, DialogType dialogType_, string URL_ = null, string palyerId_ = null, string inappId = null, List<DialogButtonType> buttonToAdd_ = null){
		DialogInfoStruct newDialogInfo = new DialogInfoStruct ();
		newDialogInfo.heading = heading_;
		newDialogInfo.desc = desc_;
		newDialogInfo.dialogType_ = dialogType_;
		newDialogInfo.URL = URL_;
		newDialogInfo.playerId = palyerId_;
		newDialogInfo.inappId = inappId;
		// The button list is copied element by element into a new list, so later changes to the
		// caller's list do not alter the queued dialog. When no list is given, buttonToAdd keeps
		// its default.
		if (buttonToAdd_ != null) {
			newDialogInfo.buttonToAdd = new List<DialogButtonType> ();
			foreach (DialogButtonType buttonType_ in buttonToAdd_) {
				newDialogInfo.buttonToAdd.Add (buttonType_);
			}
		}
		dialogManager.addDialogToUI(newDialogInfo);
	}

	public void showNotification(string notificationString, bool autoHide = true, NotificationType notifiType_ = NotificationType.GENERAL){

		// Needs notificationManager from the notification canvas loaded in Start.
		notificationManager.showNotification(notificationString, autoHide, notifiType_);
	}

	public void hideNotification(NotificationType notifyType_){
		notificationManager.ForcedRemoveNotification(notifyType_);
	}

	/// <summary>
	/// Hides the loading panel.
	/// </summary>
	public void hideLoadingPanel()
	{
		// Mirrors showLoadingPanel. In scene 1 it asks GameManager to hide network loading;
		// elsewhere it deactivates loadingPanelObj when set.
		if (Application.loadedLevel != 1)
		{
			if (loadingPanelObj != null)
			{
				loadingPanelObj.SetActive(false);
			}
		} else {
			GameManager.Instance.disabelNetworkLoading();
		}
	}

	/// <summary>
	/// Shows the panel.
	/// </summary>
	/// <param name="panel">Panel.</param>
	private void showPanel(GameObject panel)
	{
		mainPanelObj.GetComponent<MainMenuPanel>().showPanel(panel);
	}

	public void showMsgDialog(string msg) {
	}

	public void hideMsgDialog() {
	}

	public void showRejoinTableDialog() {
	}

	public void hideRejoinTableDialog() {
	}

	public void StartGame() {
		// The tagged game controller is kept across the coming load before the preloaded royale
		// scene is allowed to activate. royaleSceneLoadAsync must be non-null, meaning
		// switchToRoyaleScene has started a load.
		DontDestroyOnLoad (GameObject.FindGameObjectWithTag (Const.TAG_GAME_CONTROLLER));
		royaleSceneLoadAsync.allowSceneActivation = true;
	}

	void OnDestroy()
	{
		mApp = null;
	}

	void OnEnable()
	{
		// Skipped on the enable that precedes Start. Later enables restore mApp and show
		// "Reconnecting" when offline, which only takes effect in scene 1.
		if (isStartCalled) {
			mApp = this;
			if (!Util.IsNetworkAvailable()) {
				showLoadingPanel ("Reconnecting");
			}
		}
	}

	void OnDisable()
	{
		// Removes the MainApp subscriptions when the component is disabled or destroyed.
		unsubscribeEvents();
	}

	void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
	{
	}

	#region EVENTHANDELING
	//Events
	public void subscribeEvents()
	{
		// Without a MainApp nothing is subscribed, and nothing here retries later.
		if (MainApp.m_mainApp == null)
			return;

		MainApp.m_mainApp.getAppDelegate().OnShowGameTable += OnShowGameTable;
		MainApp.m_mainApp.OnJoinPublicTableSuccess += OnJoinPublicTableSuccess;
		MainApp.m_mainApp.OnJoinPublicTableError += OnJoinPublicTableError;
		MainApp.m_mainApp.OnJabberStateChange += OnJabberStateChange;
		MainApp.m_mainApp.OnRejoinTableSuccess += OnRejoinTableSuccess;
		MainApp.m_mainApp.OnRejoinTableError += OnRejoinTableError;
		MainApp.m_mainApp.OnActiveTableRetrieveSuccess += OnActiveTableRetrieveSuccess;
		MainApp.m_mainApp.OnActiveTableRetrieveError += OnActiveTableRetrieveError;
		MainApp.m_mainApp.OnInMaintainanceMode += OnInMaintainanceMode;

		MainApp.m_mainApp.OnLeaderBoardError += OnLeaderBoardError;
		MainApp.m_mainApp.OnLeaderBoardSuccess += OnLeaderBoardSuccess;
		MainApp.m_mainApp.PropertyChanged += OnCurrentUserPropertyChanged;
		MainApp.m_mainApp.OnHandlePurchaseCharacterError  += OnPurchaseCharacterError;
		MainApp.m_mainApp.OnHandlePurchaseCharacterSuccess  += OnPurchaseCharacterSuccess;
		MainApp.m_mainApp.OnHandlePurchaseChestSuccess  += OnPurchaseChestSuccess;
		MainApp.m_mainApp.OnHandlePurchaseChestError  += OnPurchaseChestError;
		MainApp.m_mainApp.OnHandlePurchaseCoinError += OnPurchaseCoinError;
		MainApp.m_mainApp.OnHandlePurchaseCoinSuccess += OnPurchaseCoinSuccess;
		MainApp.m_mainApp.OnHandleCrownChestUpdate += HandleCrownChestUpdate;

		MainApp.m_mainApp.OnAdminMsgReceived += HandleOnAdminMsgReceived;

		MainApp.m_mainApp.OnCreatePrivateTableSuccess += HandleOnCreatePrivateTableSuccess;
		MainApp.m_mainApp.OnHandleTableSeatUpdateReceived += HandleTableSeatInfoUpdate;
		MainApp.m_mainApp.OnProductsReceived += HandleProductReceived; 
		MainApp.m_mainApp.OnHandleLeaveTableSuccess += HandleLeaveTableSuccessReceived;
		MainApp.m_mainApp.OnJoinTournamentTableError += HandleJoinTournamentError;
		MainApp.m_mainApp.OnJoinTournamentTableSuccess += HandleJoinTournamentSuccess;
	}

	/// <summary>
	/// Unsubscribes the events.
	/// </summary>
	void unsubscribeEvents()
	{
		if (MainApp.m_mainApp == null)
			return;

		MainApp.m_mainApp.OnJabberStateChange -= OnJabberStateChange;
		MainApp.m_mainApp.OnRejoinTableSuccess -= OnRejoinTableSuccess;
		MainApp.m_mainApp.OnRejoinTableError -= OnRejoinTableError;
		MainApp.m_mainApp.OnActiveTableRetrieveSuccess -= OnActiveTableRetrieveSuccess;
		MainApp.m_mainApp.OnActiveTableRetrieveError -= OnActiveTableRetrieveError;
		MainApp.m_mainApp.OnInMaintainanceMode -= OnInMaintainanceMode;

		MainApp.m_mainApp.getAppDelegate().OnShowGameTable -= OnShowGameTable;
		MainApp.m_mainApp.OnJoinPublicTableSuccess -= OnJoinPublicTableSuccess;
		MainApp.m_mainApp.OnJoinPublicTableError -= OnJoinPublicTableError;
		MainApp.m_mainApp.OnLeaderBoardError -= OnLeaderBoardError;
		MainApp.m_mainApp.OnLeaderBoardSuccess -= OnLeaderBoardSuccess;
		MainApp.m_mainApp.OnHandlePurchaseCharacterError  -= OnPurchaseCharacterError;
		MainApp.m_mainApp.OnHandlePurchaseCharacterSuccess  -= OnPurchaseCharacterSuccess;
		MainApp.m_mainApp.OnHandlePurchaseChestSuccess  -= OnPurchaseChestSuccess;
		MainApp.m_mainApp.OnHandlePurchaseChestError  -= OnPurchaseChestError;
		MainApp.m_mainApp.OnAdminMsgReceived -= HandleOnAdminMsgReceived;
		MainApp.m_mainApp.OnHandleCrownChestUpdate -= HandleCrownChestUpdate;

		MainApp.m_mainApp.OnCreatePrivateTableSuccess -= HandleOnCreatePrivateTableSuccess;
		MainApp.m_mainApp.OnHandleTableSeatUpdateReceived -= HandleTableSeatInfoUpdate;
		MainApp.m_mainApp.OnHandleLeaveTableSuccess -= HandleLeaveTableSuccessReceived;
	}

	void OnLeaderBoardError(object sender, EventArgs e)
	{
	}

	void OnLeaderBoardSuccess(object sender, EventArgs e)
	{
	}

	void OnCurrentUserPropertyChanged(object sender, EventArgs e)
	{
	}

	void OnInMaintainanceMode(object sender, EventArgs e)
	{
	}

	/// <summary>
	/// Hides the message dialog and keeps the game controller alive. Outside scene 1, it activates
	/// a pending preload and clears the reference, or loads scene 1 synchronously when there is
	/// none. Inside scene 1, it reloads scene 1.
	/// </summary>
	void OnShowGameTable(object sender, EventArgs e)
	{
		HideDialog();
		DontDestroyOnLoad (GameObject.FindGameObjectWithTag (Const.TAG_GAME_CONTROLLER));
		if (Application.loadedLevel != 1)
		{			
			if (royaleSceneLoadAsync != null)
			{
				royaleSceneLoadAsync.allowSceneActivation = true;
				royaleSceneLoadAsync = null;
			}
			else {
				Application.LoadLevel(1);//royale scene
			}
		}
		else {
			Application.LoadLevel(1);//royale scene
		}
	}

	public void disableRoyalSceneSync()
	{
		// Only drops the reference. A load already in flight is not cancelled.
		royaleSceneLoadAsync = null;
	}

	void OnLevelWasLoaded(int level)
	{
	}

	public void switchToRoyaleScene()
	{
		// Starts a preload only when none is in progress and scene 1 is not already loaded.
		if (!isRoyaleSceneLoading)
		{
			if (Application.loadedLevel != 1)
			{
				StartCoroutine(loadRoyaleScene());
			}
		}
	}

	//Routine to load Royale Scene so that web call update is there:
	IEnumerator loadRoyaleScene()
	{
		isRoyaleSceneLoading = true;
		//Load the scene in background
		royaleSceneLoadAsync = Application.LoadLevelAsync("royale");
		// With activation disabled, Unity holds the load at 0.9 progress and never reports it
		// done, so the yield below resumes only after allowSceneActivation is set to true.
		// isRoyaleSceneLoading stays true until then.
		royaleSceneLoadAsync.allowSceneActivation = false;

		yield return royaleSceneLoadAsync;
		isRoyaleSceneLoading = false;
	}

	void OnJoinPublicTableSuccess(object sender, EventArgs e)
	{
	}

	void OnJoinPublicTableError(object sender, GenericEventArgs3<String,bool,bool> e)
	{
		hideLoadingPanel();

		// Hides the loading panel and the matchmaking screen before the error is shown.
		if (mApp.getMatchMakingScreen() != null) {
			mApp.getMatchMakingScreen().gameObject.SetActive (false);
		}
		String errorMsg = e.data1_;
		bool buyGems = e.data2_;
		bool watchVideo = e.data3_;
		// data1_ is the error text, data2_ asks for a buy-gems button and data3_ for a watch-video
		// button. For example, buyGems true and watchVideo false gives a VIDEO_GEMS dialog with
		// only BUY_GEMS. With both false, the text appears as an auto-hiding general notification.
		if (buyGems || watchVideo) {
			List<DialogButtonType> videoGemsList = new List<DialogButtonType> ();

			if (buyGems) {
				videoGemsList.Add (DialogButtonType.BUY_GEMS);
			}

			if (watchVideo) {
				videoGemsList.Add (DialogButtonType.WATCH_VIDEO);
			}

			mApp.showDialog("Out of trophies", "Please  watch video to play more",
				DialogType.VIDEO_GEMS, null, null, null, videoGemsList);
		} else {
			showNotification(errorMsg, true, NotificationType.GENERAL);
		}
	}

	public void sendWatchVedio(){
		// Sends the fixed platform string and AppData.VERSION to MainApp.
		MainApp.m_mainApp.SendWatchVedio("cardroyaleandroid", AppData.VERSION);
	}

	void OnJabberStateChange(object sender, GenericEventArgs1<XmppState> e)
	{
		// Maps the XMPP connection state to loading UI. NONE and CLOSED hide the panel first and
		// then show "Connecting". OPEN moves on to fetching active tables. Any other state leaves
		// the UI unchanged.
		switch (e.data_)
		{
		case XmppState.STATE_NONE:
		case XmppState.STATE_CLOSED:
			hideLoadingPanel();
			changeLoadingText("Connecting");
			showLoadingPanel("Connecting");
			break;
		case XmppState.STATE_START:
			changeLoadingText("Connecting");
			showLoadingPanel("Connecting");
			break;
		case XmppState.STATE_OPENING:
			changeLoadingText("Connected");
			break;
		case XmppState.STATE_OPEN:
			changeLoadingText("Logged in");
			showLoadingPanel("Fetching active battle");
			GetActiveTables();
			break;
		}
	}

	/// <summary>
	/// Raises the purchse character success event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="e">E.</param>
	void OnPurchaseCharacterSuccess(object sender, GenericEventArgs1<ConsumeCharacterProductStruct> e)
	{
		EventHandler<GenericEventArgs1<ConsumeCharacterProductStruct>> handler = OnHandlePurchaseCharacterSuccess;
		if (handler != null)
		{
			// A new event-args object wrapping the same data_ is raised, with this as sender.
			handler(this, new GenericEventArgs1<ConsumeCharacterProductStruct>( e.data_ ));
		}
	}

	/// <summary>
	/// Raises the purchse character error event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="e">E.</param>
	void OnPurchaseCharacterError(object sender, GenericEventArgs1<PurchaseCharacterErrorStruct> e)
	{
		EventHandler<GenericEventArgs1<PurchaseCharacterErrorStruct>> handler = OnHandlePurchaseCharacterError;
		if (handler != null)
		{
			handler(this, new GenericEventArgs1<PurchaseCharacterErrorStruct>( e.data_ ));
		}
	}

	void OnPurchaseCoinSuccess(object sender, GenericEventArgs1<PurchaseCoinFromGemsStruct> e){
		// Only logs the purchase id together with the user's current gems and money.
		AnalyticsLogWriter.Instance.LogCoinsEarnedSuccess(e.data_.id_,
			                                                 MainApp.m_mainApp.CurrentUser.Gems,
			                                                 MainApp.m_mainApp.CurrentUser.Money);
	}

    public void FireInventoryReceived()
    {
        EventHandler handler = OnQueryInvertorySucceded;
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

	private void HandleCrownChestUpdate(object sender, System.EventArgs e)
	{
		EventHandler handler = OnHandleCrownChestUpdate;
		if (handler != null)
		{
			handler(this, e);
		}
	}

	void OnPurchaseCoinError(object sender, GenericEventArgs1<PurchaseCoinFromGemsStruct> e){
		AnalyticsLogWriter.Instance.LogCoinsEarnedFail(e.data_.id_,
			                                             MainApp.m_mainApp.CurrentUser.Gems,
			                                             MainApp.m_mainApp.CurrentUser.Money);
		// The buygems flag picks the dialog: a GEMS_BUY dialog offering gems, or a generic ERROR
		// dialog. The error and flag are then re-raised to subscribers.
		if (e.data_.buygems) {
			mApp.showDialog("Buy Gems", e.data_.error, DialogType.GEMS_BUY, null, null, null, null);
		} else {			
			mApp.showDialog("ERROR", e.data_.error, DialogType.GENERAL, null, null, null, null);
		}

		EventHandler<GenericEventArgs2<string, bool>> handler = OnHandlePurchaseCoinError;
		if (handler != null)
		{
			handler(this, new GenericEventArgs2<String,bool>( e.data_.error, e.data_.buygems));
		}
	}

	/// <summary>
	/// Raises the purchse chest success event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="e">E.</param>
	void OnPurchaseChestSuccess(object sender, GenericEventArgs1<ConsumeChestProductStruct> e)
	{
		EventHandler<GenericEventArgs1<ConsumeChestProductStruct>> handler = OnHandlePurchaseChestSuccess;
		if (handler != null)
		{
			handler(this, new GenericEventArgs1<ConsumeChestProductStruct>( e.data_ ));
		}
	}

	/// <summary>
	/// Raises the purchse chest error event.
	/// </summary>
	/// <param name="sender">Sender.</param>
	/// <param name="e">E.</param>
	void OnPurchaseChestError(object sender, GenericEventArgs2<String,bool> e)
	{
		EventHandler<GenericEventArgs2<String,bool>> handler = OnHandlePurchaseChestError;
		if (handler != null)
		{
			handler(this, new GenericEventArgs2<String,bool>( e.data1_, e.data2_));
		}
	}

	void OnActiveTableRetrieveSuccess(object sender, GenericEventArgs1<Jid> e)
	{
		hideLoadingPanel();
		Jid tableID = e.data_;
		// A non-null Jid means the player has a game in progress. Any earlier wait is stopped by
		// name before a new one starts, so only one wait for that table runs at a time.
		if (tableID != null)
		{
			mApp.changeLoadingText("Retrieving previous game");
			base.StopCoroutine("waitForCharacterToDownload");
			StartCoroutine("waitForCharacterToDownload", tableID);
		}
		else {
			// With no active table, progress moves to 10%, MainApp is marked as having received
			// the answer, and any scene other than 0 returns to the main scene.
			base.StopCoroutine("waitForCharacterToDownload");
			updateDataLoading(10f);
			MainApp.m_mainApp.isActiveTableReceived = true;
			if (SceneManager.GetActiveScene().buildIndex != 0)
			{
				SceneManager.LoadScene(0);
			}
		}
	}

	IEnumerator waitForCharacterToDownload(Jid tableId)
	{
		// Polls every fixed update until CharacterUIManager exists and reports all prefabs loaded.
		// It then waits one more second and asks MainApp to rejoin the table.
		while (CharacterUIManager.Instance == null || !CharacterUIManager.Instance.IsAllPrefabLoaded()) {
			yield return waitForAllCharacter;
		}

        yield return new WaitForSeconds(1);
        if (tableId != null)
        {
            MainApp.m_mainApp.RejoinTable(tableId, true);
        }
	}

	void OnActiveTableRetrieveError(object sender, GenericEventArgs1<string> e)
	{
		hideLoadingPanel();
	}

	void OnRejoinTableSuccess(object sender, GenericEventArgs2<Jid,bool> e)
	{
		hideLoadingPanel();
		// Only starts preloading the royale scene. Activation happens later, in OnShowGameTable or
		// StartGame.
		switchToRoyaleScene();
	}

	void OnRejoinTableError(object sender, GenericEventArgs1<string> e)
	{
		hideLoadingPanel();
		// On failure the main panel is shown, which may reload scene 0 when called from another
		// scene.
		showMainPanel() ;
	}
	#endregion EVENTHANDELING
	protected void GetActiveTables()
	{
		// Only shows the loading message; no request is sent from here.
		showLoadingPanel("Searching previous tables");
	}

	public void OnClickJoinPublicTable()
	{
		// Passes an empty table id to joinPublicTable.
		joinPublicTable(string.Empty); 
	}

	/// <summary>
	/// Joins the public table.
	/// </summary>
	public void joinPublicTable(string tableId)
	{
		// The request goes out first, and then the loading message is shown, which only takes
		// effect in scene 1.
		MainApp.m_mainApp.joinTable(tableId, false);
		showLoadingPanel("Joining table");			
	}

	/// <summary>
	/// Determines whether this instance is offline.
	/// </summary>
	/// <returns><c>true</c> if this instance is offline; otherwise, <c>false</c>.</returns>
	protected bool IsOffline()
	{
		return !MainApp.m_mainApp.IsLoggedIn();
	}

	void OnApplicationQuit()
	{
	}

	private void ShowDialog(string message)
	{
		showMsgDialog(message);
	}

	private void HideDialog()
	{
		hideMsgDialog();
	}

	private void ShowRejoinTableDialog(Jid tableId)
	{
		showRejoinTableDialog();
	}

	public Sprite getSpriteFromByteArray(byte[] imageArray_){
		// The 100x100 size is a starting size that LoadImage replaces with the decoded image size.
		// The sprite covers the whole texture with a centred pivot.
		Texture2D tex = new Texture2D(100, 100);
		tex.LoadImage(imageArray_);
		Sprite spriteToReturn = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		return spriteToReturn;
	}

	public void disableTouchOnAllCanvas(){
		// FindObjectsOfType returns only active objects, so raycasters on inactive canvases are
		// not disabled here. enableTouchOnAllCanvas likewise only re-enables those it finds when
		// it runs.
		GraphicRaycaster[] canvasEnabledOrNot = FindObjectsOfType<GraphicRaycaster>();

		foreach (var gr in canvasEnabledOrNot)
		{
			gr.enabled = false;
		}

		if (mainMenu != null) {
			mainMenu.scrollRect.enabled = false;
		}
	}

	public void enableTouchOnAllCanvas(){
		GraphicRaycaster[] canvasEnabledOrNot = FindObjectsOfType<GraphicRaycaster>();

		foreach (var gr in canvasEnabledOrNot)
		{
			gr.enabled = true;
		}
		if (mainMenu != null) {
			mainMenu.scrollRect.enabled = true;
		}
	}

	#region CommonFotNotificationHandling
	public void SetPushToken(string token)
	{
		// The token is stored before MainApp.SetPushToken, which takes no argument, so this order
		// must be kept.
		AppSettings.Instance.PushToken = token; 
		MainApp.m_mainApp.SetPushToken();
	}

	public void showTopNotification(string message)
	{
	}
	#endregion

	public void SetMainPanelObjectRef(GameObject mainPanel)
	{
		// Must receive the main panel carrying MainMenu. It sets the three references that the
		// menu-forwarding methods above rely on.
		mainPanelObj = mainPanel;
		mainMenu = mainPanel.GetComponent<MainMenu> ();
		centerPanel = mainMenu.GetComponent<MainMenu> ().MenuPanel.GetComponent<MainMenuCenterScript> ();
	}

	public void showToast(string msg){
		m_ToastManager.Show (msg);
	}

	public void resetGameMsgBtn(){	
		mainMenu.MenuPanel.GetComponent<MainMenuCenterScript>().resetGameMszBtn ();
	}

	public void processDeepLink() {
		// The query is read with a null argument and stored in AppSettings. Only a non-empty link
		// shows the main panel and performs the link.
		AppSettings.Instance.DeepLink = DeepLink.Instance.getDeepLinkQueryData (null);
		if (!string.IsNullOrEmpty (AppSettings.Instance.DeepLink)) {
			showMainPanel ();
			DeepLink.Instance.PerformDeepLinkOnUrl (AppSettings.Instance.DeepLink);
		}
	}

	public string GetCardHandText(HandType m_combName)
	{
		// Turns a hand type into its display label. Nothing gives an empty string, and any value
		// not listed throws ArgumentOutOfRangeException.
		switch (m_combName)
		{
		case HandType.Nothing:
			return string.Empty;
		case HandType.HighCard:
			return "High Card";
		case HandType.Pair:
			return "Pair";
		case HandType.Color:
			return "Color";
		case HandType.Sequence:
			return "Sequence";
		case HandType.PureSequence:
			return "Pure Sequence";
		case HandType.Trail:
			return "Trail";
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	public void CheckForShowingAlertBadgeOnMainMenu(){
		if (mainPanelObj != null) {
			// Runs only while the main panel is visible. Each of the four offer strings, when
			// non-empty and different from its PlayerPrefs copy, is stored and raises an icon
			// event. For example, with chest "A" stored, a new "B" is saved and fires
			// UpdateInAppIcon once; a second call with "B" fires nothing. Gems raise
			// UpdateGemsIcon, while chest, character and promo changes can each raise the shop
			// event in the same call.
			if (mainPanelObj.activeInHierarchy) {

				string newGemsOfferStr = MainApp.m_mainApp.inAppProductStruct.gemsStr;
				string newChestOfferStr = MainApp.m_mainApp.inAppProductStruct.chestStr;
				string newCharacterOfferStr = MainApp.m_mainApp.inAppProductStruct.charStr;
				string promoIDStr = MainApp.m_mainApp.inAppProductStruct.promoStr;

				if (!string.IsNullOrEmpty (newGemsOfferStr) && !string.Equals (newGemsOfferStr, PlayerPrefs.GetString ("GotNewGems"))) {
					PlayerPrefs.SetString ("GotNewGems", newGemsOfferStr);
					mApp.UpdateIconGems ();
				}
				if (!string.IsNullOrEmpty (newChestOfferStr) && !string.Equals (newChestOfferStr, PlayerPrefs.GetString ("GotNewInappChest"))) {
					PlayerPrefs.SetString ("GotNewInappChest", newChestOfferStr);
					mApp.UpdateIconShop ();
				}
				if (!string.IsNullOrEmpty (newCharacterOfferStr) && !string.Equals (newCharacterOfferStr, PlayerPrefs.GetString ("GotNewInappChar"))) {
					PlayerPrefs.SetString ("GotNewInappChar", newCharacterOfferStr);
					mApp.UpdateIconShop ();
				}
				if (!string.IsNullOrEmpty (promoIDStr) && !string.Equals (promoIDStr, PlayerPrefs.GetString ("GotNewInappPromo"))) {
					PlayerPrefs.SetString ("GotNewInappPromo", promoIDStr);
					mApp.UpdateIconShop ();
				}
			}
		}
	}
}
