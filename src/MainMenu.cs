/*
 * Runs the main menu as one horizontal strip of five panels, moved by a tweened scrollbar: gems
 * shop, store, centre menu, card deck and spell deck, from left to right. Each tab toggle calls
 * resetMenuTween with that panel's scroll position. When the tween ends,
 * OnHorizontalScrollFinished maps the target back to a ScreenStates value and a toggle. While
 * enabled, the component subscribes to app events for money, user, chest and server-button
 * updates. New-content badges come from PlayerPrefs flags. A server-supplied info-button image is
 * cached on disk and reused while its URL is unchanged.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using NordaVel.Data;
using NordaVel.NetworkInterface;
using NordaVel.Helpers;
using NordaVel.ThirdPartyHandler;
using NordaVel.Utils;
using Analytics;
using NordaVel.Structs;
using System.Linq;
using System.Text;

public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Scrollbar targets for each panel, matching the panel order set in resetPanels.
	/// OnHorizontalScrollFinished compares these exactly against scrollRectTween.to, which works
	/// only because the same constants are assigned to it.
	/// </summary>
	public static readonly float mainMenuScrollPos = 0.5f;
	public static readonly float characterShopPos = 0.25f;
	public static readonly float characterDeckScrollPos = 0.75f;
	public static readonly float spellDeckScrollPos = 1.0f;
	/// <summary>
	/// Left uninitialized, so it is 0f, the same value that resetMenuTween and activateBtnIcon use
	/// for the gems panel.
	/// </summary>
	public static readonly float gemsShopScrollPos;
	public RectTransform MenuPanel;
	public RectTransform DeckPanel;
	public RectTransform deckScroll;
	public RectTransform StorePanel;
	public RectTransform parentPanel;
	public RectTransform arenaPanel;
	public RectTransform spellPanel;
	public RectTransform gemsPanel;
	public Toggle menuBtnToggle;
	public Toggle deckBtnToggle;
	public Toggle storeBtnToggle;
	public Toggle gemsStoreBtnToggle;
	public Toggle SpellBtnToggle;
	public TweenPosition CenterPanelTweenPos;
	public TweenScrollBar scrollRectTween;
	public ScrollRect scrollRect;
	public GameObject viewPort;
	/// <summary>
	/// Width of one panel, cached by resetPanels from parentPanel.
	/// </summary>
	private float panelWidth;
	public GameObject infoButton;
	bool infoButtonState;

	//#text for ui
	public Text ShopCountText;
	public Text DeckCountText;
	public GameObject deckBtnIcon;
	public GameObject spellBtnIcon;
	public GameObject storeBtnIcon;
	public GameObject gemsBtnIcon;
	public Text ChipsText;
	public Text GemsText;
	public Text NameText;
	long chipsCount;
	long gemsCount;
	int levelCount;
	string usrName;
	const string m_ServerCtrlBtnImageName = "ServerControlBtn";

	/// <summary>
	/// Screen the strip last settled on, compared in OnHorizontalScrollFinished to detect a change.
	/// </summary>
	public ScreenStates CurrentScreen;
	/// <summary>
	/// Set at the end of Start's setup. SetInfoToUI and applyInfoBtnTexture do nothing until then.
	/// </summary>
	bool isStartCalled;
	Sprite infoBtnSprite;
	void Awake ()
	{

		// The strip opens centred on the main menu, so the starting state is the centre screen.
		CurrentScreen = ScreenStates.MAIN_CENTER_SCREEN;
	}
	void OnEnable ()
	{
		// Code that needs guarantee to be run on all platform should go here

		if (MainApp.m_mainApp == null) {
			// The event subscriptions below need the app, so without it the component stays
			// unsubscribed.
			return;
		}

		if (MainApp.m_mainApp.m_chestInfo != null) {
			UpdateChestInfoData (MainApp.m_mainApp.m_chestInfo);
		}
		//#when resume the game after push notification also check for Chest badge
		CheckForShowingAlertBadgeOnMainMenu ();
		// These subscriptions are paired with the removals in OnDisable, so disabling and enabling
		// again never leaves a handler attached twice.
		if (MainApp.m_mainApp != null) {
			MainApp.m_mainApp.getAppDelegate ().OnPlayerMoneyUpdateNotification += ShowPlayerMoneyUpdateNotification;
			MainApp.m_mainApp.CurrentUser.PropertyChanged += updateCurrentUser;
			MainApp.m_mainApp.OnGameStuffSuccess += updateInfoButton;
			MainApp.m_mainApp.OnChestInfoSuccess += updateChestInfo;
			MainApp.m_mainApp.OnOpenChestSuccess += openChestInfo;

		}
		if (MainApplication.mApp != null) {
			MainApplication.mApp.UpdateDeckIcon += updateDeckIcon_;
			MainApplication.mApp.UpdateSpellIcon += updateSpellIcon_;
			MainApplication.mApp.UpdateInAppIcon += updateStoreIcon_;
			MainApplication.mApp.UpdateGemsIcon += updateGemsIcon_;
		}
		if (MainApp.m_mainApp.m_gameStuffData != null) {
			UpdateServerControlledButton (MainApp.m_mainApp.m_gameStuffData);
		}
	}
	public void showGameUpdatePanel ()
	{
	}
	//#new added for tutorial
	public void checkPanelToOpen ()
	{
		// OpenMenu chooses the panel to open: 0 gems, 1 or 2 store, 3 chests, 4 centre menu, 5 or
		// 6 deck. Any other value opens nothing.
		if (AppSettings.Instance.OpenMenu == 0) {
			OnGemsBtnToggleChanged (true);
		} else if (AppSettings.Instance.OpenMenu == 1) {
			OnStoreBtnToggleChanged (true);
		} else if (AppSettings.Instance.OpenMenu == 2) {
			OnStoreBtnToggleChanged (true);
		} else if (AppSettings.Instance.OpenMenu == 3) {
			OnChestsBtnToggleChanged (true);
		} else if (AppSettings.Instance.OpenMenu == 4) {
			OnMenuBtnToggleChanged (true);
		} else if (AppSettings.Instance.OpenMenu == 5) {
			OnDeckBtnToggleChanged (true);
		} else if (AppSettings.Instance.OpenMenu == 6) {
			OnDeckBtnToggleChanged (true);
		} 
	}
	void OnDisable ()
	{
		MainApp.m_mainApp.getAppDelegate ().OnPlayerMoneyUpdateNotification -= ShowPlayerMoneyUpdateNotification;
		MainApp.m_mainApp.CurrentUser.PropertyChanged -= updateCurrentUser;
		MainApp.m_mainApp.OnGameStuffSuccess -= updateInfoButton;
		MainApp.m_mainApp.OnChestInfoSuccess -= updateChestInfo;
		MainApp.m_mainApp.OnOpenChestSuccess -= openChestInfo;

		if (MainApplication.mApp != null) {
			MainApplication.mApp.UpdateDeckIcon -= updateDeckIcon_;
			MainApplication.mApp.UpdateSpellIcon -= updateSpellIcon_;
			MainApplication.mApp.UpdateInAppIcon -= updateStoreIcon_;
			MainApplication.mApp.UpdateGemsIcon -= updateGemsIcon_;
		}
	}
	void Start ()
	{
		updateButton ("GotNewChar", deckBtnIcon);
		updateButton ("GotNewSpell", spellBtnIcon);
		resetPanels ();

		isStartCalled = true;
		// Counts stored by events that arrived before Start could not be shown because
		// isStartCalled was false, so they are pushed to the UI here.
		updateCurrentUser (null, null);
		// Pointing the tween at the centre keeps activateBtnIcon from suppressing the store and
		// gems badges as if those panels were already open.
		scrollRectTween.to = MainMenu.mainMenuScrollPos;//for showing green icon onStoreTabButton on Start
		// A sprite downloaded before Start was held back, so it is applied now.
		applyInfoBtnTexture ();
		if (MainApplication.mApp.currentScreen != ScreenEnum.TOURNAMENT) {
			MainApplication.mApp.HandleAdminMessageIfAny ();
		}
		//#code addded for log
		AnalyticsLogWriter.Instance.LogMainMenuStart (EEvent.main_menu_start);
		//#code addded for log
		MainApplication.mApp.CheckForShowingAlertBadgeOnMainMenu ();
	}
	public void onArenaClick ()
	{
		arenaPanel.gameObject.SetActive (true);
	}

	private void SetInfoToUI ()
	{
		if (isStartCalled) {
			ShopCountText.text = "**";
			DeckCountText.text = "**";
			ChipsText.text = NumberFormatter.FormatNumberWithoutCurrency (chipsCount);
			GemsText.text = NumberFormatter.FormatNumberWithoutCurrency (gemsCount);
			// For example, level 7 gives "<name> ( Lvl 7 )".
			NameText.text = usrName + " ( Lvl " + levelCount + " )";
		}
	}










	private void resetPanels ()
	{
		// With width w, the panels sit at -2w gems, -w store, 0 menu, +w deck and +2w spell. The
		// parent is made 5w wide, and a scrollbar value of 0.5 centres the menu.
		panelWidth = parentPanel.rect.width;
		float panelHeight = parentPanel.rect.height; 
		DeckPanel.anchoredPosition = new Vector2 (panelWidth, 0.0f);
		StorePanel.anchoredPosition = new Vector2 (-panelWidth, 0.0f);
		gemsPanel.anchoredPosition = new Vector2 (-2.0f * panelWidth, 0.0f);
		spellPanel.anchoredPosition = new Vector2 (2.0f * panelWidth, 0.0f);
		MenuPanel.sizeDelta = new Vector2 (panelWidth, panelHeight);
		DeckPanel.sizeDelta = new Vector2 (panelWidth, panelHeight);
		StorePanel.sizeDelta = new Vector2 (panelWidth, panelHeight);
		gemsPanel.sizeDelta = new Vector2 (panelWidth, panelHeight);
		spellPanel.sizeDelta = new Vector2 (panelWidth, panelHeight);
		// Reparenting under the viewport makes the strip the scroll content before the scroll view
		// is shown.
		CenterPanelTweenPos.gameObject.transform.SetParent (viewPort.transform);
		scrollRect.gameObject.SetActive (true);
		parentPanel.sizeDelta = new Vector2 (5.0f * panelWidth, parentPanel.sizeDelta.y);
		scrollRect.horizontalScrollbar.value = 0.5f;
	}

	IEnumerator test ()
	{
		yield return new WaitForSeconds (2.0f); 
		StorePanel.anchorMax = new Vector2 (0.5f, 0.5f);
		StorePanel.anchorMin = new Vector2 (0.5f, 0.5f);
		CenterPanelTweenPos.gameObject.transform.SetParent (viewPort.transform);
		scrollRect.gameObject.SetActive (true);
		DeckPanel.anchoredPosition = new Vector2 (-panelWidth, 0.0f);
		StorePanel.anchoredPosition = new Vector2 ((-2.0f * panelWidth), 0.0f);
	}

	public void OnMenuBtnToggleChanged (bool isBtEnable)
	{
		if (isBtEnable) {
			// Closing the menu toggle only narrows its button. Scrolling happens only when a
			// toggle turns on.
			resetMenuTween (mainMenuScrollPos);
		}
		resetFlixibleWidthOfToggleBtn (menuBtnToggle.gameObject, isBtEnable);
	}

	//#new added for tutorial
	public void openCharacterDeatil (int charId)
	{
		deckScroll.GetComponent<CardDeckPanel> ().openCharDetailOnDeeplink (charId);
	}
	void updateDeckIcon_ (object sender, System.EventArgs e)
	{

		updateButton ("GotNewChar", deckBtnIcon);
	}
	//#update message icon s spell
	void updateSpellIcon_ (object sender, System.EventArgs e)
	{
		
		updateButton ("GotNewSpell", spellBtnIcon);
	}
	void updateStoreIcon_ (object sender, System.EventArgs e)
	{
		activateBtnIcon (storeBtnIcon, MainMenu.characterShopPos);
	}
	void updateGemsIcon_ (object sender, System.EventArgs e)
	{
		activateBtnIcon (gemsBtnIcon, 0f);

	}
	/// <summary>
	/// Shows a badge only if the strip is not aimed at that panel. For example, the store badge
	/// with target 0.25 stays hidden while the store is open.
	/// </summary>
	void activateBtnIcon (GameObject Btn, float twenvalue)
	{
		if (twenvalue != scrollRectTween.to) {
			Btn.SetActive (true);
		}
	}
	void updateButton (string str, GameObject btn)
	{
		// The badge shows only when the stored string is exactly "true", so a missing key hides
		// it.
		if (string.Equals (PlayerPrefs.GetString (str), "true")) {
			btn.SetActive (true);
		} else {

			btn.SetActive (false);

		}
	}

	public void OnDeckBtnToggleChanged (bool isBtEnable)
	{
		// A deck toggle turning off means the deck screen is being left, so the close is logged
		// first.
		if (AnalyticsLogWriter.Instance != null && !isBtEnable) {
			AnalyticsLogWriter.Instance.LogCloseCardDeckScreen ();
		}
		if (isBtEnable) {
			// Opening the deck marks new characters as seen, so the badge is cleared before
			// scrolling.
			PlayerPrefs.SetString ("GotNewChar", "false");
			updateButton ("GotNewChar", deckBtnIcon);
			resetMenuTween (MainMenu.characterDeckScrollPos); 
			if (AnalyticsLogWriter.Instance != null) {
				AnalyticsLogWriter.Instance.LogCardDeckScreenOpen ();
			}
		}
		resetFlixibleWidthOfToggleBtn (deckBtnToggle.gameObject, isBtEnable);
	}

	public void OnStoreBtnToggleChanged (bool isEnable)
	{
		openShop (isEnable);
	}
	public void OnChestsBtnToggleChanged (bool isEnable)
	{
		openShop (isEnable);
		// Reuses the store panel and then moves its content to a set offset. The toggle is forced
		// on so the tab bar matches.
		InAppUIScript.Instance.SetPanelPos (475f);
		storeBtnToggle.isOn = true;
	}

	public void onInfoButtonClick ()
	{
		DeepLink.Instance.PerformDeepLinkOnUrl (MainApp.m_mainApp.m_gameStuffData.actionBtnUrl);
	}
	public void openOfferPanel (bool isEnable)
	{
		openShop (isEnable);
		InAppUIScript.Instance.SetPanelPos (425f);
		storeBtnToggle.isOn = true;
	}

	/// <summary>
	/// The gems toggle is forced on whatever the argument was.
	/// </summary>
	public void OnGemsBtnToggleChanged (bool isEnable)
	{
		OnOpenGemsPanleToggleChanged (isEnable);
		gemsStoreBtnToggle.isOn = true;
	}
	public void enableAllPanel ()
	{
		if (!StorePanel.gameObject.activeSelf) {
			StorePanel.gameObject.SetActive (true);
		}
		if (!DeckPanel.gameObject.activeSelf) {
			DeckPanel.gameObject.SetActive (true);
		}
		if (!MenuPanel.gameObject.activeSelf) {
			MenuPanel.gameObject.SetActive (true);
		}
	}
	public void onTweenFinished ()
	{
		// Acts only when the tween has fully finished (factor 1). For targets 0, 0.5 and 1.0 it
		// hides the two listed panels. Any other target leaves all panels active.
		if (scrollRectTween.tweenFactor != 1.0f)
			return;
		if (scrollRectTween.to == 0.0f) {
			MenuPanel.gameObject.SetActive (false);
			DeckPanel.gameObject.SetActive (false);
		} else if (scrollRectTween.to == 0.5f) {
			StorePanel.gameObject.SetActive (false);
			DeckPanel.gameObject.SetActive (false);
		} else if (scrollRectTween.to == 1.0f) {
			StorePanel.gameObject.SetActive (false);
			MenuPanel.gameObject.SetActive (false);
		}


	}
	void resetFlixibleWidthOfToggleBtn (GameObject obj_, bool isBtnEnable_)
	{
		// The selected tab gets a flexible width of 0.3 and the others 0.2, so the active button
		// grows relative to its neighbours.
		float chageVal = isBtnEnable_ ? 0.3f : 0.2f;
		obj_.GetComponent<LayoutElement> ().flexibleWidth = chageVal;
	}
	void openShop (bool isBtnEnable)
	{
		resetFlixibleWidthOfToggleBtn (storeBtnToggle.gameObject, isBtnEnable);
		if (isBtnEnable) {
			storeBtnIcon.SetActive (false);
			StorePanel.gameObject.SetActive (true);
			resetMenuTween (MainMenu.characterShopPos);
		}
	}
	public void OnOpenGemsPanleToggleChanged (bool isBtnEnable)
	{
		resetFlixibleWidthOfToggleBtn (gemsStoreBtnToggle.gameObject, isBtnEnable);
		if (isBtnEnable) {
			gemsBtnIcon.SetActive (false);
			gemsPanel.gameObject.SetActive (true);
			resetMenuTween (0f);
		}
	}
	public void OnOpenSpellPanleToggleChanged (bool isBtnEnable)
	{
		resetFlixibleWidthOfToggleBtn (SpellBtnToggle.gameObject, isBtnEnable);
		if (isBtnEnable) {
			PlayerPrefs.SetString ("GotNewSpell", "false");
			updateButton (PlayerPrefs.GetString ("GotNewSpell"), spellBtnIcon);
			spellPanel.gameObject.SetActive (true);
			resetMenuTween (MainMenu.spellDeckScrollPos);
		}
	}
	//#code added for animations
	private void resetMenuTween (float finalPos)
	{
		// Every panel is enabled before scrolling so the panels passed on the way are visible.
		enableAllPanel ();
		// The tween starts from the current scrollbar value, so it continues from where a swipe
		// left off. Resetting tweenFactor to 0 lets PlayForward replay from the start.
		scrollRectTween.from = scrollRect.horizontalScrollbar.value;
		scrollRectTween.to = finalPos;
		scrollRectTween.tweenFactor = 0.0f;
		scrollRectTween.PlayForward ();

	}
	public void OnLevelButtonClciked ()
	{

	}
	public void joinRoyaleTable ()
	{
		// Keeps the game controller alive through the scene switch that follows the join.
		DontDestroyOnLoad (GameObject.FindGameObjectWithTag (Const.TAG_GAME_CONTROLLER));
		joinPublicTable (string.Empty);
		MainApplication.mApp.switchToRoyaleScene ();



	}
	public void joinPublicTable (string tableId)
	{
		MainApp.m_mainApp.joinTable (tableId, false);
		MainApplication.mApp.showLoadingPanel ("Joining Table..");
	}

	public void OnHorizontalScrollFinished ()
	{
		// The previous screen is captured before the target is mapped, so a change can be detected
		// afterwards.
		ScreenStates pastScreenBeforeSwipe = CurrentScreen;
		if (scrollRectTween.to == characterShopPos) {
			CurrentScreen = ScreenStates.CARD_SHOP;
			storeBtnToggle.isOn = true;
		} else if (scrollRectTween.to == characterDeckScrollPos) {
			CurrentScreen = ScreenStates.DECK_SCREEN;
			deckBtnToggle.isOn = true;
		} else if (scrollRectTween.to == mainMenuScrollPos) {
			CurrentScreen = ScreenStates.MAIN_CENTER_SCREEN;
			menuBtnToggle.isOn = true;
		} else if (scrollRectTween.to == spellDeckScrollPos) {
			CurrentScreen = ScreenStates.SPELL_DECK_SCREEN;
			SpellBtnToggle.isOn = true;
		} else if (scrollRectTween.to == gemsShopScrollPos) {
			CurrentScreen = ScreenStates.GEMS_SHOP_SCREEN;
			gemsStoreBtnToggle.isOn = true;
		}

		if (pastScreenBeforeSwipe != CurrentScreen) {
			switch (pastScreenBeforeSwipe) {
			case ScreenStates.DECK_SCREEN:
				break;
			case ScreenStates.CARD_SHOP:
				break;
			}
		}
	}
	public void updateCurrentUser (object sender, System.EventArgs e)
	{
		// Copies the user's money, level, gems and name into fields, then refreshes the header and
		// the centre panel.
		if (MainApp.m_mainApp != null && MainApp.m_mainApp.CurrentUser != null) {
			CurrentUser usr = MainApp.m_mainApp.CurrentUser;
			chipsCount = usr.Money;
			levelCount = usr.Level;
			gemsCount = usr.Gems;
			usrName = usr.FriendName;
			SetInfoToUI ();
			MenuPanel.GetComponent<MainMenuCenterScript> ().updateUserInfo ();
		}
	}
	void updateInfoButton (object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<GameStuffData> e)
	{
		UpdateServerControlledButton (e.data_);	
	}

	private void UpdateServerControlledButton (GameStuffData data)
	{
		// Without data, or with buttonState false, the info button is left as it is.
		if (data == null) {
			//silently return
			return;
		}
		if (!data.buttonState) {
			//silently return i.e do not show button
			return;
		}
		string imageUrl = data.imageUrl;
		if (imageUrl != null) {
			loadandApplytexture (imageUrl);
		}
	}

	private void loadandApplytexture (string imageUrl)
	{
		string customImagePath = Application.persistentDataPath + "/" + m_ServerCtrlBtnImageName + ".png";
		// The cached PNG is reused only when the URL saved beside it matches. Otherwise the image
		// is downloaded again and written over the cache.
		if (File.Exists (customImagePath) && IsFileHashSame (imageUrl)) {
			string filePath = "file://" + customImagePath;
			StartCoroutine (downloadAndApplySprite (filePath));	
		} else {
			StartCoroutine (downloadAndApplySprite (imageUrl, customImagePath));
		}
	}

	public bool IsFileHashSame (string url)
	{
		// Returns true only when the saved URL file exists and its bytes equal the URL's bytes.
		bool ret = false;
		string urlFilePath = Application.persistentDataPath + "/" + m_ServerCtrlBtnImageName + ".txt";
		if (File.Exists (urlFilePath)) {
			byte[] bytes = FileHelper.ReadAllBytes (urlFilePath);
			byte[] urlBytes = Encoding.Default.GetBytes (url);
			if (!bytes.SequenceEqual (urlBytes)) {
				ret = true;
			}
		} else {
			ret = true;
		}
		return !ret;
	}

	public IEnumerator downloadAndApplySprite (string url, string filePath = null)
	{
		// The 1x1 texture is only a container, and LoadImageIntoTexture resizes it to the image.
		Texture2D texture = new Texture2D (1, 1);
		WWW www = new WWW (url);
		yield return www;
		// On error no sprite is created and no cache is written. The request is disposed on both
		// paths.
		if (www.error != null) {
			//#nothing to do
		} else {
			if (filePath != null) {
				//new image is there write it to disk so that can be used in next session.
				byte[] bytes = www.bytes;
				File.WriteAllBytes (filePath, bytes);
				SaveHash (url);
			}

			www.LoadImageIntoTexture (texture);
			// A sprite covering the whole texture, pivoted at its centre.
			infoBtnSprite = Sprite.Create (texture, new Rect (0f, 0f, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
			applyInfoBtnTexture ();
		}
		www.Dispose ();

	}

	private void applyInfoBtnTexture ()
	{
		// Start calls this too, so a sprite that arrives before Start is applied once the UI is
		// ready.
		if (isStartCalled && infoBtnSprite != null && infoButton != null) {
			infoButton.transform.GetComponent<Image> ().sprite = infoBtnSprite;
			infoButton.SetActive (true);
		}
	}

	public void SaveHash (string url)
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes (url);
		// The URL itself is stored next to the PNG, and IsFileHashSame compares against it on the
		// next load.
		FileHelper.WriteAllBytes (Application.persistentDataPath + "/" + m_ServerCtrlBtnImageName + ".txt", bytes);
	}




	public void updateChestInfo (object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<ChestInfoTaskData> e)
	{
		UpdateChestInfoData (e.data_);
	}

	private void UpdateChestInfoData (ChestInfoTaskData data)
	{
		MenuPanel.GetComponent<MainMenuCenterScript> ().updateChestBoxvalue (data);
	}

	private void openChestInfo (object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<OpenChestTaskData> e)
	{
		OpenChestInfoData (e.data_);
	}

	private void OpenChestInfoData (OpenChestTaskData data)
	{
		MenuPanel.GetComponent<MainMenuCenterScript> ().updateOpenChest (data);
	}

	public bool disableWebView ()
	{
		WebViewManager m_webView = MainApplication.mApp.getWebView ();
		// Returns true only if an active web view was found and closed.
		if (m_webView != null && m_webView.gameObject.activeInHierarchy) {
			m_webView.closeView ();
			return true;
		}

		return false;
	}

	public void HandleBackPressedMenuScreen ()
	{
		MainMenuCenterScript mainMenu = MenuPanel.GetComponent<MainMenuCenterScript> ();
		// The centre panel gets the first chance to handle back. If it does not, an open arena
		// panel is closed, and otherwise the exit dialog is shown.
		if (!mainMenu.HandleBackPressed ()) {
			if (arenaPanel.gameObject.activeInHierarchy) {
				arenaPanel.gameObject.SetActive (false);
			} else {
				MainApplication.mApp.showExitDialog (null);
			}
		}

	}

	public void ShowPlayerMoneyUpdateNotification (object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string> e)
	{
		MainApplication.mApp.showDialog ("Message", e.data_, DialogType.GENERAL, null, null, null, null);
	}

	public void OnGameUpdateInfoBtnClick ()
	{

	}

	public void CheckForShowingAlertBadgeOnMainMenu ()
	{
		// Aiming the tween at the centre lets the store and gems badges below show.
		scrollRectTween.to = MainMenu.mainMenuScrollPos;

		string gemsStr = MainApp.m_mainApp.inAppProductStruct.gemsStr;
		string chestStr = MainApp.m_mainApp.inAppProductStruct.chestStr;
		string charStr = MainApp.m_mainApp.inAppProductStruct.charStr;
		string promoStr = MainApp.m_mainApp.inAppProductStruct.promoStr;
		// A badge is raised only for a non-empty product string that differs from the one last
		// stored. Storing it means each new value raises the badge once.
		if (!string.IsNullOrEmpty (gemsStr) && !string.Equals (gemsStr, PlayerPrefs.GetString ("GotNewGems"))) {
			PlayerPrefs.SetString ("GotNewGems", gemsStr);
			activateBtnIcon (gemsBtnIcon, 0f);
		}
		if (!string.IsNullOrEmpty (chestStr) && !string.Equals (chestStr, PlayerPrefs.GetString ("GotNewInappChest"))) {
			PlayerPrefs.SetString ("GotNewInappChest", chestStr);
			activateBtnIcon (storeBtnIcon, MainMenu.characterShopPos);
		}
		if (!string.IsNullOrEmpty (charStr) && !string.Equals (charStr, PlayerPrefs.GetString ("GotNewInappChar"))) {
			PlayerPrefs.SetString ("GotNewInappChar", charStr);
			activateBtnIcon (storeBtnIcon, MainMenu.characterShopPos);
		}
		if (!string.IsNullOrEmpty (promoStr) && !string.Equals (promoStr, PlayerPrefs.GetString ("GotNewInappPromo"))) {
			PlayerPrefs.SetString ("GotNewInappPromo", promoStr); 
			activateBtnIcon (storeBtnIcon, MainMenu.characterShopPos);
		}
	}
}
