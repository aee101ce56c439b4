/*
 * Drives the in-match HUD for a card-and-lane game. It keeps the hand of card slots, the spell
 * slots and the saved-character slots in step with the shared state in
 * GameManager.Instance.m_GameInfo, and it also shows the timers, scores, network overlay, tutorial
 * hooks and end-of-match result screen. Start must run first: it caches the child slot scripts,
 * and every other method walks those cached arrays. Initialize then fills the slots once IsUIReady
 * reports that every child has started. From then on an external caller drives m_update each
 * frame. Card availability comes from CardSequenceList entries whose value is at or below the
 * current game time, and the available-card counter shows how many are due beyond the six visible
 * slots.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Linq;
using NordaVel.Helpers;
using NordaVel.Structs;
using NordaVel.NetworkInterface;
using NordaVel.Utils;
using NordaVel.Extensions;
using NordaVel.Game;
using NordaVel.Data;
using NordaVel.ThirdPartyHandler;
using System.Timers;
using Facebook.Unity;
using Analytics;
public class GamePlayUI : MonoBehaviour {

	/// <summary>
	/// Set in Start, so it stays null until this component has started; other scripts reach the HUD
	/// through it.
	/// </summary>
	public static GamePlayUI Instance{get; private set;}

	public Slider timerSlider;
	public Slider gameTimerSlider;
	public Sprite myPlayerSprite {get; private set;}
	public Sprite opponentPlayerSprite {get; set;}
	public GameObject resultDialog;
	public GameObject networkLoadingObj;
	public GameObject characterToSpawnParent;
	public GameObject notEnoughExiler;
	public GameObject spellUIParent;
	public GameObject addCharacterUIParent;
	public GameObject resultCardInfoParent;
	/// <summary>
	/// Upper bound for timer. StartTime clamps to it, and updateStartTime switches to a different
	/// formula once timer reaches it.
	/// </summary>
	int 				maxTimer =10000;
	/// <summary>
	/// Divisor used in updateStartTime's timer formula. IncreaseExilerRate sets it to 0.5, which
	/// makes timer run at twice the rate and makes a placement cost half as much start-time shift.
	/// </summary>
	float 				exilerRate=1.0f;

	public GameObject   winnerObj;
	public GameObject   LoserObj;
	public GameObject   drawObj;
	public GameObject   homeBtn;
	public GameObject   rematchBtn;
	public GameObject 	chatButton;
	public GameObject 	cardInfoPanel;
	public GameObject 	cardInfoPanelBtn;
	public GameObject 	chatHolderObj;

	public Image 		bottomGlow;
	public Image 		outerGlow;
	public Text 		timerText;
	public Text 		myScoreText;
	public Text 		opponentScoreText;
	public Text 		gameStartingText;
	public Text 		ResultText;
	public Text 		networkLoadingText;
	public Text 		totalGameTimerText;
	public Text 		syncText;
	public Text 		myNameText;
	public Text 		opponentNameText;
	public Text 		notEnoughExilerText;
	public Text 		lastCardRemaingText;
	public Text			debugTimeText;
	public Text 		spellBuyDiamondCost;
	public Text 		myCharAvailableText;
	public Text 		oppCharAvailableText;
	public Text 		saveCharSlotCostText;

	/// <summary>
	/// Integer value derived from startTime and the current interval time. PlayerUIScript tiles
	/// read it through checkPlayerUISpriteColor to recolour their images.
	/// </summary>
	public int timer{get;private set;}
	public bool isStartCalled;
	public GameObject gameOverText;
	public float startTime;
	private float maxGameTimer;
	private PlayerUIScript[] playerUIScriptArray;
	private SpellitemUI[] spellItemArray;
	private AddCharacterItemUI[] addCharacterItemArray;
	private PlayerUIScript playerUiSelected;
	public PlayerUIScript nextCharacterToBeAvailable;
	private string resultText;
	private int cardShownIndex;

	private int avialableCardCount;
	/// <summary>
	/// Number of visible card slots. calculateAvialableCardCount subtracts it so that the counter
	/// shows only the cards waiting beyond the hand.
	/// </summary>
	const int card_slot=6;
	public int cardUnlockedAtStartCount;
	public int cardUsed;
	public bool isStartTimeCalled;
	public ToggleGroup spellToggleGroup;
	public GameStartingInfo gameStartingParentScript;
	public PdmUIScript chatUIScript;
	public Color colorForSelectedCard;
	public int	timeDelayForUnlockingCard;
	public SpellActivatedParent spellActivateParentScript;

	float gameStartingTimer;
	public CharacterSelecterUI selectedCharacterUI; 
	public int characterSelectedId_{get; private set;}
	/// <summary>
	/// Sentinel card index meaning an empty slot. Slots are reset to it, fillCardSlotIfEmpty looks
	/// for it, and getLeastAvailableIndex skips it.
	/// </summary>
	public int defaultCardIndex=-11;

	NordaVel.Helpers.HandEvaluator handEvaluator;
	public TutorialUI tutorialUIScript;
	/// <summary>
	/// Set while the tutorial card-dealing coroutine runs, so showTutorialOpenCards does not start
	/// a second copy.
	/// </summary>
	public bool isUnlockingCardsInProgress=false;

	public Image userImage;
	public Image opponentImage;
	public Image buySpellImage;
	public Image saveCharSlotImage;
	public Sprite buySpellAllowedSprite;
	public Sprite restrictBuySpellSprite;
	public Sprite buySaveCharSlotAllowedSprite;
	public Sprite restrictBuySaveCharSlotSprite;

	public TweenPosition scorePanelTween;
	public TweenPosition spellPanelTween;
	public TweenPosition cardPanelTween;
	public TweenPosition buyDiamondTween;
	public TweenPosition buySaveCharDiamondTween;
	public TweenPosition characterSelectedTween;
	public TweenPosition addCharacterPanelTween;
	public TweenPosition myCardCountTween;
	public TweenPosition oppCardCountTween;
	public GameObject scorePanelFinalPos;
	public GameObject spellPanelFinalPos;
	public GameObject cardPanelFinalPos;
	public GameObject addCharacterFinalPos;
	public GameObject myCardCountFinalPos;
	public GameObject oppCardCountFinalPos;
	public TweenOrthoSize cameraTween1;
	public TweenOrthoSize cameraTween2;
	public CanvasGroup canvasGrp;

	public Text chipsWon;
	public Text finalScore;
	public Image chestImage;
	public Image arenaImg;
	public TimerEx noNetworkTimer;
	/// <summary>
	/// Set by the no-network timer's Elapsed handler. m_update reads it together with
	/// disableNoNetwork before hiding the loading overlay.
	/// </summary>
	bool noNetworkTimeUp;
	bool disableNoNetwork;

	/// <summary>
	/// Set when AnimateStartGameUI is requested before the UI is ready. Initialize clears it and
	/// replays the animation once the children have started.
	/// </summary>
	bool isAnimateUIRequired;
	public GameObject wantoToPlayAgainObj;
	public GameObject wantsToPlayAgainArrow;
	public EllipsoidParticleEmitter buySpellParticleLoop;
	public GameObject winPartical;
	/// <summary>
	/// Seconds accumulated in m_update. Each time it passes 10 the buy-spell particle emission is
	/// toggled and this counter restarts from zero.
	/// </summary>
	private float partileTimeOut;

	public Color grayColor;
	public Color redColor;
	public Color blueColor;

	/// <summary>
	/// Start must run before any other method: it publishes Instance, caches the child slot arrays
	/// that every other method iterates, and creates the hand evaluator and the 2000 ms no-network
	/// timer. The Elapsed handler only sets a flag, and the overlay itself is hidden later from
	/// m_update.
	/// </summary>
	void Start(){
		Instance = this;
		isStartCalled = true;
		playerUIScriptArray = characterToSpawnParent.GetComponentsInChildren<PlayerUIScript>();
		spellItemArray 		= spellUIParent.GetComponentsInChildren<SpellitemUI>();
		addCharacterItemArray= addCharacterUIParent.GetComponentsInChildren<AddCharacterItemUI>();
		spellToggleGroup.SetAllTogglesOff();
		gameStartingTimer =0;
		handEvaluator = new NordaVel.Helpers.HandEvaluator();
		noNetworkTimer = new NordaVel.Extensions.TimerEx();
		noNetworkTimer.Elapsed += new System.Timers.ElapsedEventHandler(NoNetworkTimeUp);
		noNetworkTimer.Interval = 2000;
	}

	public void setMaxGameTimer(long maxGameTimer_){
		maxGameTimer = maxGameTimer_;
	}
		
	/// <summary>
	/// Seeds startTime and timer together. For example, 12500.7 truncates to timer 12500 and is
	/// then clamped to maxTimer, giving 10000, while startTime keeps the unclamped value. The card
	/// tiles are then recoloured for the new timer.
	/// </summary>
	public void StartTime(float startTime_){
		isStartTimeCalled = true;
		startTime = startTime_;
		timer = (int)(startTime_);
		if(timer>maxTimer)
			timer = maxTimer;
		checkPlayerUISpriteColor();
	}
		
	/// <summary>
	/// Returns true only when this component and every cached spawn-card, spell and saved-character
	/// slot has run its own Start. Initialize and AnimateStartGameUI both wait on this.
	/// </summary>
	public bool IsUIReady(){
		if(isStartCalled == false) 
			return false;

		for (int i = 0; i < playerUIScriptArray.Length; i++) {
			if(playerUIScriptArray[i].isStartCalled == false)
				return false;
		}
		for (int i = 0; i < spellItemArray.Length; i++) {
			if(spellItemArray[i].isStartCalled == false)
				return false;
		}
		for (int i = 0; i < addCharacterItemArray.Length; i++) {
			if(addCharacterItemArray[i].isStartCalled == false)
				return false;
		}
		return true;
	}

	public void IncreaseExilerRate() {
		exilerRate = 0.5f;
	}

	/// <summary>
	/// Does nothing unless IsUIReady is true, so a call made too early is simply dropped. Any
	/// exception thrown partway through is caught and discarded, which leaves the UI in whatever
	/// partial state it had reached.
	/// </summary>
	public void Initialize(int cardUnlockedAtStart_,List<int> spellAvailable_, List<int> savedCharacter_,int cardUsed_,string playerMessage_){
		try{
			if(IsUIReady()){
				gameStartingParentScript.setMessage(playerMessage_);
				cardShownIndex					 	= 0;
				cardUsed 					  		= cardUsed_;
				cardUnlockedAtStartCount 			= cardUnlockedAtStart_;
				// Hides the whole spell bar when the game info says spells are off for this match.
				if(!GameManager.Instance.m_GameInfo.IsSpellAvailable())
				{
					spellUIParent.SetActive(false);
				}
				setEnableDisableOfSaveCharslot();

				// Empties every hand slot before calculateAvialableCardCount refills them from
				// CardSequenceList.
				for (int i = 0; i < playerUIScriptArray.Length; i++) {
					playerUIScriptArray[i].setPlayerInfo(defaultCardIndex);
				}

				spellActivateParentScript.clearAll();
				// In the tutorial the count is computed at time 0, so only entries whose value is
				// 0 or less appear. The next-card preview is not reset here, and the chat panel is
				// hidden.
				if(GameManager.Instance.isTutorialActivated()) {
					calculateAvialableCardCount(0);
					chatUIScript.gameObject.SetActive(false);
				} else {
					calculateAvialableCardCount(GameManager.Instance.GetCurrentDT());
					chatUIScript.gameObject.SetActive(true);
					nextCharacterToBeAvailable.setPlayerInfo(defaultCardIndex);
					nextCharacterToBeAvailable.setCardAvailableCount(0);
				}
				setScoreText();
				spellBuyDiamondCost.text = GameManager.Instance.m_GameInfo.GetCurrentSpellPrice().ToString();
				saveCharSlotCostText.text = GameManager.Instance.m_GameInfo.GetCurrentSaveSlotPrice().ToString();
				setPlayerInfo(GameManager.Instance.opponentGameInfo);
				setNextCardUnlockTime();
				// Spell and saved-character slots are emptied before the lists passed in are added
				// back. Adding without clearing would fill further slots while stale entries stay.
				clearSpellUI();

				foreach (int spellInt in spellAvailable_) {
					AddSpell(spellInt);
				}

				clearAddCharacterUI();

				foreach (int characterElementId in savedCharacter_) {
					AddCharacterToSaveList(characterElementId);
				}
				checkBuySpellAvailable();
				checkBuySaveCharSlotAvailable();
				// The saved-character panel is hidden only when there are no saved characters, no
				// slot prices and no unlocked slots, so nothing could ever be shown or bought
				// there.
				if(GameManager.Instance.m_GameInfo.savedCharacterList.Count == 0 && 
					GameManager.Instance.m_GameInfo.SaveCharPriceList.Count == 0 &&
						GameManager.Instance.m_GameInfo.getSaveCharSlotAvailable() == 0) {
					addCharacterPanelTween.gameObject.SetActive(false);
				}
				cardInfoPanelBtn.SetActive(GameManager.Instance.m_GameInfo.IsCardInfoAvialable());
				// Replays the start animation that was requested before the UI became ready. The
				// call uses the default isForceUpdate, so it only makes the canvas visible.
				if(isAnimateUIRequired) {
					isAnimateUIRequired = false;
					AnimateStartGameUI();
				}
				disabelNetworkLaoding();
			}
		}
		catch(Exception){
		}
	}

	/// <summary>
	/// Unlocks the first N save slots and locks the rest, where N is the available count from the
	/// game info. For example, with 2 available, slots 0 and 1 are unlocked and slots 2 and up are
	/// locked.
	/// </summary>
	void setEnableDisableOfSaveCharslot(){
		for (int i = 0; i < addCharacterItemArray.Length; i++) {
			if(GameManager.Instance.m_GameInfo.getSaveCharSlotAvailable() > i)
				addCharacterItemArray[i].enableLock(false);
			else
				addCharacterItemArray[i].enableLock(true);
		}
	}

	/// <summary>
	/// Always refreshes the local user's avatar and name. The opponent's name and image are set
	/// only when the opponent info is present, and the image only when its avatar bytes are not
	/// null.
	/// </summary>
	public void setPlayerInfo(NordaVelPlayer oppo_gameInfo){
		setMyImage(MainApp.m_mainApp.CurrentUser.AvatarImage);
		setMyName();
		if(oppo_gameInfo != null){
			opponentNameText.text =  oppo_gameInfo.contact.FriendName.ToUpper();
			if(oppo_gameInfo.contact.AvatarImage != null)
				setOpponentImage(oppo_gameInfo.contact.AvatarImage);
		}
	}
		

	private void fillCardSlot(int dt_){
	}

	private void clearSpellUI(){
		for (int i = 0; i < spellItemArray.Length; i++) {
			spellItemArray [i].spellUtilized ();
		}
	}

	private void clearAddCharacterUI(){
		for (int i = 0; i < addCharacterItemArray.Length; i++) {
			addCharacterItemArray [i].characterUtilized ();
		}
	}

	private void setMyName(){
		if (!string.IsNullOrEmpty (MainApp.m_mainApp.CurrentUser.FriendName)) {
			myNameText.text = MainApp.m_mainApp.CurrentUser.FriendName.ToUpper();
		}
	}

	/// <summary>
	/// Reads the unlock delay from the running game instance when there is one, otherwise uses
	/// 1000.
	/// </summary>
	public void setNextCardUnlockTime(){
		if(MelvizoDemoGame.getInstance () != null)
			timeDelayForUnlockingCard = MelvizoDemoGame.getInstance ().nextCardUnlockTime;
		else
			timeDelayForUnlockingCard = 1000;
	}
		

	/// <summary>
	/// Copies up to addCharacterItemArray.Length entries of allAddedCharacterList into the
	/// saved-character slots in order, and stops at whichever runs out first.
	/// </summary>
	void setSpellInfo(){
		int i=0;
		for (i =0; i<GameManager.Instance.m_GameInfo.allAddedCharacterList.Count;i++)
		{
			var temp = GameManager.Instance.m_GameInfo.allAddedCharacterList [i];

			if (i >= addCharacterItemArray.Length)
				break;
			addCharacterItemArray[i].setInfo(temp.elementId,temp.playerSprite,temp.characterName);
		}
	}

	void setAddedCharacterInfo(){
	}
	/// <summary>
	/// Places the spell into the first empty spell slot. If no sprite can be found for the spell
	/// type, the loop still breaks, so the spell is not shown at all. When every slot is full,
	/// nothing happens apart from the received sound.
	/// </summary>
	public void AddSpell (int elementId_) {
		AudioManager.getInstance().playSpellReceivedAudio();
		string characterName = string.Empty;
		SpellType spellType = GameManager.Instance.getSpellTypeByElementId(elementId_,out characterName);
		for (int i=0; i<spellItemArray.Length; i++) {
			if(spellItemArray[i].isSlotEmpty == true){
				Sprite spellSprite = getSpriteForSpells(spellType);
				if(spellSprite != null){
					spellItemArray[i].setInfo(spellType, spellSprite, characterName);
					spellItemArray [i].addSpell ();
				}
				break;
			}
		}
	}
		
	/// <summary>
	/// Fills the first empty saved-character slot, whether or not it is locked, with the
	/// character's sprite and name. When all slots are full, the character is not shown.
	/// </summary>
	public void AddCharacterToSaveList(int elementId_) {
		playerInfo temp = GameManager.Instance.getPlayerInfoOfType(elementId_, true);
		for (int i=0; i<addCharacterItemArray.Length; i++) {
			if(addCharacterItemArray[i].isSlotEmpty == true){
				addCharacterItemArray[i].setInfo(elementId_, temp.playerSprite, temp.characterName);
				break;
			}
		}
	}

	public void stopBuySpellAnimation(string message){
		checkBuySpellAvailable();
	}

	/// <summary>
	/// Unlocks only the first locked slot, so each purchase opens exactly one additional save slot.
	/// </summary>
	void unlockSaveCharSlot() {
		foreach (AddCharacterItemUI addCharacterItem_ in addCharacterItemArray) {
			if(addCharacterItem_.isLocked) {
				addCharacterItem_.enableLock(false);
				break;
			}
		}
	}

	public void stopBuySaveCharSlotAnimation(string message){
		setEnableDisableOfSaveCharslot();
		checkBuySaveCharSlotAvailable();
	}

	/// <summary>
	/// Returns the sprite of the first character whose spellType matches. If none matches, it falls
	/// back to the sprite of the last LANE_BOMB character seen in the list, and returns null when
	/// there is no LANE_BOMB character either.
	/// </summary>
	Sprite getSpriteForSpells(SpellType spellType_){
		Sprite dummySprite = null;
		for(int index= 0; index<GameManager.Instance.m_GameInfo.allAvailableCharacterList.Count;index++)
		{
			playerInfo temp =  GameManager.Instance.m_GameInfo.allAvailableCharacterList [index];
			if(temp.spellType == SpellType.LANE_BOMB){
				dummySprite = temp.playerSprite;
			}
			if(temp.spellType == spellType_)
				return temp.playerSprite;
		}
		return dummySprite;
	}

	/// <summary>
	/// Empties only the first filled slot that holds the given spell type, so a duplicate spell
	/// stays in its other slot.
	/// </summary>
	public void SpellUtilized (SpellType type_) {
		for (int i=0; i<spellItemArray.Length; i++) {
			if(spellItemArray[i].spellType == type_)
				if(spellItemArray[i].isSlotEmpty == false){
					spellItemArray[i].spellUtilized();
					break;
				}
		}
	}

	public void AddedCharacterUtilized (int elementId_) {
		for (int i=0; i<addCharacterItemArray.Length; i++) {
			if(addCharacterItemArray[i].elementId == elementId_)
			{
					addCharacterItemArray[i].characterUtilized();
					break;
			}
		}
	}

	/// <summary>
	/// Returns the element id of the first selected saved-character slot, or 0 when none is
	/// selected. returnPlayerTypeSelected relies on that 0.
	/// </summary>
	public int getAddedCharacterIdSpawned(){
		int elementId = 0;
		for (int i=0; i<addCharacterItemArray.Length; i++) {
			if(addCharacterItemArray[i].isCharacterSelected == true)
			{
				elementId = addCharacterItemArray[i].elementId;
				break;
			}
		}
		return elementId;
	}
		

	public SpellitemUI getSpellSelectedUIScript(){
		for (int i=0; i<spellItemArray.Length; i++) {
			if(spellItemArray[i].isSpellSelected)
				return spellItemArray[i];
		}
		return null;
	}

	public Sprite getFirstSpellAvailalbeSprite(){
		// Reads the sprite from slot 0 regardless of whether that slot currently holds a spell.
		return spellItemArray [0].dummySprite.overrideSprite;
	}

	public void activateBuySpellParticle(bool shouldActivateParticle_){
		if(buySpellParticleLoop != null)
			buySpellParticleLoop.gameObject.SetActive (shouldActivateParticle_);
	}

	/// <summary>
	/// Per-frame update, which must be called externally because this class defines no Update.
	/// Outside the tutorial it recomputes card availability and, every ten seconds while the spell
	/// price is above zero but the player cannot afford it, toggles the buy-spell particle
	/// emission. In the tutorial it hands control to the tutorial script and stops any emission.
	/// </summary>
	public void m_update() {
		if(MelvizoDemoGame.getInstance () != null && NordaVelViewController.getInstance() != null) {
			if(isStartCalled == true && !GameManager.Instance.isTutorialActivated()){
				updateTimer();
				partileTimeOut+= Time.deltaTime;
				if(partileTimeOut > 10f && !isBuySpellPossible() && GameManager.Instance.m_GameInfo != null && GameManager.Instance.m_GameInfo.GetCurrentSpellPrice() > 0) {
					partileTimeOut = 0;
					activateBuySpellParticle (true);
					buySpellParticleLoop.emit = !buySpellParticleLoop.emit;
				}
			} else if(isStartCalled && GameManager.Instance.isTutorialActivated())
			{
				tutorialUIScript.m_update();
				if(buySpellParticleLoop.emit)
					buySpellParticleLoop.emit = false;
			}
			
			for (int i=0; i<spellItemArray.Length; i++) {
				spellItemArray [i].m_Update ();
			}
		}
		// Hides the loading overlay only after both the timer has elapsed and
		// disabelNetworkLaoding has been called.
		if(disableNoNetwork && noNetworkTimeUp) 
			networkLoadingObj.SetActive(false);
		// Guarantees the HUD canvas becomes visible on the first frame it is still transparent.
		if(canvasGrp.alpha == 0)
			canvasGrp.alpha = 1;

	}

	/// <summary>
	/// Recounts the cards that are due at the current game time and shows the overflow beyond the
	/// six slots on the next-card preview.
	/// </summary>
	public void updateTimer(){
		calculateAvialableCardCount(GameManager.Instance.GetCurrentDT());
		nextCharacterToBeAvailable.setCardAvailableCount (avialableCardCount);
	}

	public void checkPlayerUISpriteColor() {
		foreach(PlayerUIScript playerUIScript_ in playerUIScriptArray) {
			playerUIScript_.updatePlayerToSpawnImage(timer);
		}
	}

	/// <summary>
	/// Reduces timer by value, measured in timer units. Below the cap, startTime moves forward by
	/// value*exilerRate. At or above the cap, startTime is rebuilt so that timer becomes maxTimer -
	/// value. For example, with rate 1, now 20000 and startTime 15000, timer is 5000; placing with
	/// value 3000 gives startTime 18000 and timer 2000. From a capped timer, value 3000 gives timer
	/// 7000.
	/// </summary>
	private void updateStartTime(float value){
		if(timer < maxTimer){
			startTime += value * exilerRate;	
		} else {
			startTime = GameManager.Instance.getTimeAccordingToInterval() - (maxTimer- value)* exilerRate;
		}
		timer = (int)((GameManager.Instance.getTimeAccordingToInterval() - startTime)/exilerRate);
	}
		
	/// <summary>
	/// Clears every card toggle after a successful placement, then charges its cost against the
	/// timer.
	/// </summary>
	public void payerSuccessfullyPlaced(float valueToSubstract){
		foreach (PlayerUIScript playerUIScript_ in playerUIScriptArray) {
			playerUIScript_.m_Toggle.isOn = false;
		}
		updateStartTime(valueToSubstract);
	}

	private bool isCardAlreadyShown(int cardIndex_){
		foreach (PlayerUIScript playerUIScript_ in playerUIScriptArray) {
			if(cardIndex_ == playerUIScript_.m_CardIndex)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Walks CardSequenceList and counts entries whose value is at most dt_, stopping at the first
	/// entry that is larger, so only a leading run in iteration order counts. Cards not yet on
	/// screen go into empty slots. The seventh due entry becomes the preview. Then six are
	/// subtracted: 9 due cards show 3 with the seventh as preview, while 5 due cards give -1, which
	/// is reset to 0 with an empty preview.
	/// </summary>
	private void calculateAvialableCardCount(int dt_, bool showLogs = false){
		avialableCardCount = 0;
		int nextAvailableCardIndex = defaultCardIndex;
		foreach (var pair in GameManager.Instance.m_GameInfo.CardSequenceList) {
			if(pair.Value <= dt_) {
				if(isCardAlreadyShown (pair.Key) == false){
					fillCardSlotIfEmpty(pair.Key);
				}
				avialableCardCount++;
				if(avialableCardCount == 7)
					nextAvailableCardIndex = pair.Key;
			} else
			{
				break;
			}
		}
		avialableCardCount = avialableCardCount - card_slot;
		if(avialableCardCount > 0)
			nextCharacterToBeAvailable.setPlayerInfo (nextAvailableCardIndex);
		else {
			avialableCardCount = 0;
			nextCharacterToBeAvailable.setPlayerInfo (defaultCardIndex);
		}
		setCharacterAvailable();
	}

	/// <summary>
	/// A launch is allowed when exactly three cards are selected, or when any spell or
	/// saved-character slot is selected.
	/// </summary>
	public bool isSelectedPlayerBeLaunched(){
		
		if (getNumberOfSelectedCards () == 3) {
			return true;
		}

		for (int i=0; i<spellItemArray.Length; i++) {
			if(spellItemArray [i].isSpellSelected == true) {
				return true;
			}
		}

		for (int i=0; i<addCharacterItemArray.Length; i++) {
			if(addCharacterItemArray[i].isCharacterSelected == true) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Clears the selected-character state on every hand tile. In the tutorial it also tells the
	/// hand animation to stop.
	/// </summary>
	public void OnCharacterSelected(){
		foreach (PlayerUIScript playerUIScript_ in playerUIScriptArray) {
			playerUIScript_.setCharacterSelected(false);
		}
		if(GameManager.Instance.isTutorialActivated())
		tutorialUIScript.disableHandAnim(true);
	}

	public int getNumberOfSelectedCards(){
		int count = 0;
		for (int i=0; i<playerUIScriptArray.Length; i++) {
			if(playerUIScriptArray [i].isPlayerSelected == true)
				count++;
		}
		return count;
	}

	public bool isSpellSelected(){
		for (int i=0; i<spellItemArray.Length; i++) {
			if(spellItemArray[i].isSpellSelected == true){
				return true;
			}
		}
		return false;
	}

	public bool isAddedCharacterSelected(){
		for (int i=0; i<addCharacterItemArray.Length; i++) {
			if(addCharacterItemArray[i].isCharacterSelected == true){
				return true;
			}
		}
		return false;
	}

    public List<int> getCardSelected()
    {
        var cardsSelectedArray = new List<int>();
        for (int i = 0; i < playerUIScriptArray.Length; i++)
        {
            if (playerUIScriptArray[i].isPlayerSelected == true)
            {
                cardsSelectedArray.Add(playerUIScriptArray[i].m_CardIndex);
            }
        }
        return cardsSelectedArray;
    }

    /// <summary>
    /// A selected spell takes priority: its element id is looked up through the character list.
    /// Otherwise the result is the selected saved character's id, or 0 when nothing is selected.
    /// </summary>
    public int returnPlayerTypeSelected()
    {

        for (int i = 0; i < spellItemArray.Length; i++)
        {
            if (spellItemArray[i].isSpellSelected == true)
            {
                playerInfo info = getPlayerInfoBySpellType(spellItemArray[i].spellType);
                return info.elementId;
            }
        }

        int elementId = getAddedCharacterIdSpawned();

        return elementId;

    }

	/// <summary>
	/// Returns the first character entry whose spellType equals the argument, or null when none
	/// matches.
	/// </summary>
	public playerInfo getPlayerInfoBySpellType(SpellType spell_)
	{
		for(int index= 0; index<GameManager.Instance.m_GameInfo.allAvailableCharacterList.Count;index++)
		{
			playerInfo temp =  GameManager.Instance.m_GameInfo.allAvailableCharacterList [index];
			if (spell_ == temp.spellType)
			{
				return temp;
			}
		}
		return null;
	}

	void resetCardOnUI(){
		for (int i=0; i<playerUIScriptArray.Length; i++) {
			playerUIScriptArray[i].setPlayerInfo (defaultCardIndex);
		}
	}

	/// <summary>
	/// For every selected tile, removes its card from CardSequenceList and empties the tile. The
	/// availability recount runs once for every slot, so emptied tiles are refilled from the
	/// remaining due cards.
	/// </summary>
	public void setNextCharacterAvailable() {
		for (int i=0; i<playerUIScriptArray.Length; i++) {
			if(playerUIScriptArray [i].isPlayerSelected == true){
				if(GameManager.Instance.m_GameInfo.CardSequenceList.ContainsKey (playerUIScriptArray [i].m_CardIndex))
					GameManager.Instance.m_GameInfo.CardSequenceList.Remove (playerUIScriptArray [i].m_CardIndex);
				playerUIScriptArray [i].setPlayerInfo (defaultCardIndex);

			}
			calculateAvialableCardCount (GameManager.Instance.GetCurrentDT (),true);
		}
	}

	/// <summary>
	/// When the game controller exists, replaces the local CardSequenceList with a copy of the
	/// local player's sequence. The hand is then always emptied and refilled from the current game
	/// time.
	/// </summary>
	public void resetCardOnError() {
		if(NordaVelViewController.getInstance() != null)
		{
		GameManager.Instance.m_GameInfo.CardSequenceList.Clear ();	
		foreach(var pair in NordaVelViewController.getInstance().game_.myPlayer().CardSequenceList){
			GameManager.Instance.m_GameInfo.CardSequenceList.Add (pair.Key,pair.Value);
			}
		}
		resetCardOnUI ();
		calculateAvialableCardCount (GameManager.Instance.GetCurrentDT (),true);
	}

	/// <summary>
	/// Integer division by 3 turns used sequence entries into characters. For example, 10 entries
	/// give TOTAL_CHARACTERS_ALLOWED - 3. The opponent label shows the opponent's placed-card total
	/// instead.
	/// </summary>
	private void setCharacterAvailable(){
		int charAvailable = GameConst.TOTAL_CHARACTERS_ALLOWED - (GameManager.Instance.m_GameInfo.CardSequenceList.Count/ 3);
		myCharAvailableText.text = charAvailable.ToString();
		oppCharAvailableText.text = GameManager.Instance.getTotalOpponentCardPlaced().ToString();
	}

	/// <summary>
	/// Puts the card into the first tile holding the empty sentinel. When there is no empty tile,
	/// nothing changes.
	/// </summary>
	void fillCardSlotIfEmpty(int cardValue_) {
		foreach (PlayerUIScript playerUIScript_ in playerUIScriptArray) {
			if(playerUIScript_.m_CardIndex == defaultCardIndex){
				playerUIScript_.setPlayerInfo (cardValue_);
				cardShownIndex++;
				break;
			}
		}
	}

	public void setScore(int score){
		setScoreText ();
	}
		
	public void activateGameStartingText(){
		gameStartingParentScript.gameObject.SetActive (true);
	}

	public void deactivetaGameStartingText(){
		gameStartingParentScript.gameObject.SetActive (false);
	}

	/// <summary>
	/// Closes any open invite screen first. While the game is started, the countdown grows by the
	/// frame time and is shown as whole seconds left: at 3.4 s the text reads "Game Starting in 7".
	/// After 10 s the text is left as it was. A call made while not started resets the countdown.
	/// </summary>
	public void setGameStartingTimer(bool isGameStarted_){
		if (MainApplication.mApp.centerPanel != null && MainApplication.mApp.centerPanel.matchMakingScript != null && 
			MainApplication.mApp.centerPanel.matchMakingScript.inviteScreenObj != null && MainApplication.mApp.centerPanel.matchMakingScript.inviteScreenObj.activeInHierarchy) {
			MainApplication.mApp.centerPanel.matchMakingScript.inviteScreenObj.SetActive (false);
		}
		
		if (isGameStarted_) {
			gameStartingTimer += Time.deltaTime;
			if (gameStartingTimer <= 10) {
				activateGameStartingText ();
				gameStartingText.text = "Game Starting in " + (10 - (int)gameStartingTimer);
			} else {

			}
		} else {
			gameStartingTimer = 0;
			activateGameStartingText ();
			gameStartingText.text = "Waiting For Opponent...";
		}
	}

	public void setTimeOver(){
		GameManager.Instance.changeState (GameState.RESULT);
		resultDialog.SetActive (true);
	}

	/// <summary>
	/// Hides rematch and chat, then moves the home button to x = 0 while keeping its y and z.
	/// </summary>
	public  void updateRematchBtn() {
		if(rematchBtn != null && rematchBtn.activeSelf)
			rematchBtn.SetActive (false);
		if(chatButton != null)
			chatButton.SetActive(false);
		Vector3 pos = homeBtn.GetComponent<RectTransform>().localPosition;
		homeBtn.GetComponent<RectTransform>().localPosition = new Vector3 (0,pos.y,pos.z);
	}

	void deactivateAll() {
		drawObj.SetActive(false);
		winnerObj.SetActive(false);
		LoserObj.SetActive(false);
	}

	/// <summary>
	/// Switches to the RESULT state and shows one of the draw, win or loss panels: a non-empty draw
	/// string means a draw, otherwise the winner id decides. The score panel is moved up two
	/// parents so that it stays visible after this HUD's parent is deactivated at the end.
	/// </summary>
	public void showResultUI(NordaVelResultStruct info_,int m_total_games_won,int opponent_total_games_won) {
		gameStartingParentScript.gameObject.SetActive(false);
		setTimeOver ();
		chipsWon.text=string.Empty;
		if(!string.IsNullOrEmpty(info_.draw)) {
			deactivateAll();
			drawObj.SetActive(true);
			AudioManager.getInstance().playDrawAudio();
			finalScore.text = m_total_games_won.ToString() + "-" + opponent_total_games_won.ToString();
			bottomGlow.color = grayColor;
			outerGlow.color = grayColor;

		} else if(MainApp.m_mainApp.isCurrentUser(info_.m_winnerPlayerId)) {
			deactivateAll();
			winnerObj.SetActive(true);
			finalScore.text = m_total_games_won.ToString() + "-" + opponent_total_games_won.ToString();
			AudioManager.getInstance().playWinAudio();
			chipsWon.text="+";
			bottomGlow.color = blueColor;
			outerGlow.color = blueColor;
		}
		else {
			deactivateAll();
			LoserObj.SetActive(true);
			finalScore.text = m_total_games_won.ToString() + "-" + opponent_total_games_won.ToString();
			AudioManager.getInstance().playLooseAudio();
			bottomGlow.color = redColor;
			outerGlow.color = redColor;
		}

		if(scorePanelTween != null){
			scorePanelTween.gameObject.transform.SetParent (this.transform.parent.parent);
			scorePanelTween.gameObject.transform.SetAsLastSibling ();
		}

		setResultCardInfo(info_);
		setScoreText ();
			// The amount is appended to the prefix set above, which is "+" only for a win. For
			// example, a win with "25" shows "+25" in green, and a loss with "-10" shows red. A
			// positive amount also positions the label according to whether a chest is shown, and
			// plays the win particles.
			if(info_.m_winAmount != null){
				chipsWon.text=chipsWon.text+info_.m_winAmount;
				if(Convert.ToInt32(info_.m_winAmount) >= 0) 
					chipsWon.color=Color.green;
				else 
					chipsWon.color=Color.red;
				Vector3 pos = chipsWon.transform.parent.GetComponent<RectTransform>().localPosition;
				if(Convert.ToInt32(info_.m_winAmount) > 0) {
					if(info_.m_winChestDetails!=null){
						chestImage.gameObject.SetActive (true);
						chestImage.sprite = Util.getchestBoxImg(info_.m_winChestDetails.GetChestType(), string.Empty);
						chipsWon.transform.parent.GetComponent<RectTransform>().localPosition = new Vector3 (30,pos.y,pos.z);
					}else{
						chestImage.gameObject.SetActive (false);
						chipsWon.transform.parent.GetComponent<RectTransform>().localPosition = new Vector3 (-30,pos.y,pos.z);
					}
					playParticleAnimation(winPartical.transform);
				}
				else {
					chestImage.gameObject.SetActive (false);
					chipsWon.transform.parent.GetComponent<RectTransform>().localPosition = new Vector3 (-30,pos.y,pos.z);
				}
		}
		CurrentUser loggedInUser_ = MainApp.m_mainApp.CurrentUser;
		// ArenaName is converted to an integer to choose the arena picture.
		int value	= Convert.ToInt32(loggedInUser_.ArenaName);
		setArenaImage (value);
		this.transform.parent.gameObject.SetActive (false);
	}

	/// <summary>
	/// Activates the first child of the given transform, which holds the particle effect.
	/// </summary>
	private void playParticleAnimation(Transform particalObj){
		Vector3 oldPosition = particalObj.transform.position;
		particalObj.position = new Vector3 (oldPosition.x,oldPosition.y,oldPosition.z);
		particalObj.GetChild(0).gameObject.SetActive (true);
	}

	private void setArenaImage(int arenaId_){
		ApplyArenaSprite (Util.getArenaTexture (arenaId_));
	}

	/// <summary>
	/// Falls back to the "Arena/1" resource texture when no arena texture is found, and builds a
	/// sprite that covers the whole texture with a centred pivot.
	/// </summary>
	void ApplyArenaSprite(Texture2D tex_)
	{ 
		if (tex_ == null) {
			tex_ = Resources.Load ("Arena/1")as Texture2D;
		}

		Sprite sprite = Sprite.Create (tex_, new Rect (0, 0, tex_.width, tex_.height), new Vector2 (0.5f, 0.5f));

		if (sprite != null)
			arenaImg.sprite = sprite;
	}

   

    public void setResultText(string text_) {
		resultText = text_;
		ResultText.text = text_;
		ResultText.gameObject.SetActive(true);
		setScoreText ();
    }

	/// <summary>
	/// Fills one result row for each card-usage entry of the local player, showing the hand name,
	/// both players' use counts and the matching default character icon. Rows beyond the count, or
	/// every row when the opponent was not found, are hidden. Entries in the default-character
	/// string that cannot be parsed become id 0.
	/// </summary>
	public void setResultCardInfo(NordaVelResultStruct info_)
	{
		//get defalut characters
		string constString = Analytics.MonoSingleton<CharacterUIManager>.Instance.getDefalutCharacterString();
		List<int> iconID = new List<int>();

		string[] elements = constString.Split(',');
		foreach(string element in elements)
		{
			int intElement = 0;
			int.TryParse(element, out intElement);
			iconID.Add(intElement);
		}

		int i = 0;

		NordaVelPlayerStruct foundUser = null;
		NordaVelPlayerStruct foundOpponent = null;
		//get my info
		foreach (NordaVelPlayerStruct player in info_.m_players) {
			if(MainApp.m_mainApp.isCurrentUser (player.m_playerId))
			{
				foundUser = player;
			}
			else
			{
				foundOpponent = player;
			}
		}
		if (foundUser != null && foundUser.cardUsedInfo != null)
		{
			foreach (Transform cardInfo in resultCardInfoParent.transform) {
				// The opponent's cardUsedInfo is read at the same index as the local player's, so
				// both lists are expected to be in the same order.
				if (i < foundUser.cardUsedInfo.Count && foundUser != null && foundOpponent != null) {
					cardInfo.GetComponent<ResultCardPlayedScript> ().hand_Name.text = 
						foundUser.cardUsedInfo [i].hand_Name;
					cardInfo.GetComponent<ResultCardPlayedScript> ().usedCount_my.text = 
						foundUser.cardUsedInfo [i].usedCount.ToString();
					cardInfo.GetComponent<ResultCardPlayedScript> ().usedCount_opp.text = 
						foundOpponent.cardUsedInfo [i].usedCount.ToString();
					foreach (int id in iconID) {
						if ( foundUser.cardUsedInfo [i].hand_Name == 
							Analytics.MonoSingleton<CharacterUIManager>.Instance.GetCombName(id).ToString())
						{
							Sprite sprite = Analytics.MonoSingleton<CharacterUIManager>.Instance.GetCharacterImage(id);
							cardInfo.GetComponent<ResultCardPlayedScript> ().selectedChar.sprite = sprite;
						}
					}
				
				} else {
					cardInfo.gameObject.SetActive (false);
				}
				i++;
			}
		}
	}
		
	public void setScoreText(){
		myScoreText.text = GameManager.Instance.m_GameInfo.FinalScore.ToString ();
		opponentScoreText.text = GameManager.Instance.opponentGameInfo.FinalScore.ToString ();
	}

	public void OnMenuClicked(){
		AnalyticsLogWriter.Instance.LogWinnerMainmenuClicked ();
		if(NordaVelViewController.getInstance () != null)
		{
			NordaVelViewController.getInstance ().onBackToLobbyPressed (null, null);
			MainApplication.mApp.hideNotification (NotificationType.REMATCH);
		}
		else
		{	
			MainApplication.mApp.checkIfSwitchToMainScene(true, true);
		}
	}
	public void onRematchClicked(){
		AnalyticsLogWriter.Instance.LogWinnerRematchClicked ();
		MainApp.m_mainApp.rematchImage = opponentPlayerSprite;
		MelvizoDemoGame.getInstance ().SendPlayAgain ();
		GameManager.Instance.reloadGame();
	}

	/// <summary>
	/// Runs when the 2000 ms interval elapses. It stops the timer so that it fires only once for
	/// each showNetworkLoading call.
	/// </summary>
	private void NoNetworkTimeUp(object sender, ElapsedEventArgs e){
		noNetworkTimeUp = true;
		noNetworkTimer.Stop();
	}

	/// <summary>
	/// Restarts the 2000 ms timer and clears both flags, so the overlay cannot be auto-hidden until
	/// this timer fires and disabelNetworkLaoding is called. The Image's enabled state sets whether
	/// the overlay blocks input, and isNoNetworkActive checks it.
	/// </summary>
	public void showNetworkLoading(string message_,bool isInteractable_= true){
		networkLoadingObj.GetComponent<Image>().enabled = isInteractable_;
		networkLoadingObj.SetActive (true);
		networkLoadingText.text = message_;
		if(noNetworkTimer.IsStarted)
			noNetworkTimer.Stop();
		noNetworkTimer.Start();
		noNetworkTimeUp = false;
		disableNoNetwork = false;
		networkLoadingText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reports a no-network state only when the overlay is active and its blocking Image is
	/// enabled.
	/// </summary>
	public bool isNoNetworkActive(){
		if (isStartCalled == false)
			return false;
		return networkLoadingObj.activeInHierarchy && networkLoadingObj.GetComponent<Image> ().enabled;
	}

	public void disabelNetworkLaoding(){
		disableNoNetwork = true;
		networkLoadingObj.SetActive (false);
		noNetworkTimer.Stop ();
	}

	public void onSliderValueChanged(float msg_){
		GameManager.Instance.changeScaleOfCharacterForTesting (msg_);
	}

	/// <summary>
	/// Buys a spell only when the price is non-zero and affordable, and deducts the gems locally.
	/// In the tutorial no analytics or purchase message is sent. The price list then advances and
	/// the button sprite is refreshed.
	/// </summary>
	public void OnDiamondBuySpellClicked() {
		int spellPrice = GameManager.Instance.m_GameInfo.GetCurrentSpellPrice();
		if(spellPrice == 0 || GameManager.Instance.m_GameInfo.totalGems < spellPrice)
			return;
		GameManager.Instance.m_GameInfo.totalGems -= spellPrice;
		if(GameManager.Instance.isTutorialActivated() == false) {
			AnalyticsLogWriter.Instance.LogPurchaseSpell(spellPrice);
			MainApp.m_mainApp.getAppDelegate ().sendBuySpell(spellPrice);
		}
		GameManager.Instance.m_GameInfo.IncreaseSpellPriceListIndex ();
		spellBuyDiamondCost.text = GameManager.Instance.m_GameInfo.GetCurrentSpellPrice().ToString();
		checkBuySpellAvailable();
	}

	public string getSpellBuyText() {
		return spellBuyDiamondCost.text;
	}

	/// <summary>
	/// The purchase is logged before the affordability check, so a refused tap is logged too. A
	/// successful buy deducts gems, tells the app delegate, advances the price and unlocks one save
	/// slot.
	/// </summary>
	public void OnBuySaveCharSlotClicked() {
		int saveCharSlotPrice = GameManager.Instance.m_GameInfo.GetCurrentSaveSlotPrice();
		AnalyticsLogWriter.Instance.LogPurchaseSaveCharSlot(saveCharSlotPrice);
		if(saveCharSlotPrice == 0 || GameManager.Instance.m_GameInfo.totalGems < saveCharSlotPrice)
			return;
		GameManager.Instance.m_GameInfo.totalGems -= saveCharSlotPrice;
		MainApp.m_mainApp.getAppDelegate ().sendBuySaveCharSlot(saveCharSlotPrice);
		GameManager.Instance.m_GameInfo.IncreaseSaveCharSlotPriceListIndex ();
		saveCharSlotCostText.text = GameManager.Instance.m_GameInfo.GetCurrentSaveSlotPrice().ToString();
		unlockSaveCharSlot();

		checkBuySaveCharSlotAvailable();
	}

	/// <summary>
	/// Shows the error toast unless the result screen or a dialog is up, or a tutorial overlay is
	/// showing. The fade tween restarts from a factor of 0 on every call.
	/// </summary>
	public void activeCharacterLaunchErrorMsg(string msg_,Vector3 pos_){
		if(GameManager.Instance.gameState == GameState.RESULT || MainApplication.mApp.dialogManager.isDialogShown())
			return;
		if(NordaVelViewController.getInstance() != null && NordaVelViewController.getInstance().game_ != null && GameManager.Instance.isTutorialActivated() && tutorialUIScript.isShaduShown())
			return;
		Vector3 oldPos = notEnoughExiler.gameObject.transform.position;
		notEnoughExiler.SetActive (true);
		notEnoughExilerText.text=msg_;
		TweenCanavasAlpha tweenObj = notEnoughExiler.GetComponent<TweenCanavasAlpha> ();
		tweenObj.tweenFactor = 0;
		tweenObj.PlayForward ();
		AudioManager.getInstance ().playCardSelectionError ();
	}

	/// <summary>
	/// Avatar data whose id matches the local user's jid updates the player's image. Any other id
	/// is treated as the opponent's.
	/// </summary>
	public void updateUserImage(PlayerAvatarData data_) {
		if(MainApp.m_mainApp.CurrentUser.FriendJid.Str().Equals(data_.id)) {
			setMyImage(data_.image);
		} else {
			setOpponentImage(data_.image);
		}
	}

	public void setMyImage(byte[] image_){
		byte[] image = image_;
		myPlayerSprite = getSpriteFromByteArray(image);
		userImage.sprite = myPlayerSprite;
		userImage.overrideSprite = myPlayerSprite;
		if (gameStartingParentScript != null) {
			gameStartingParentScript.setMyImage ();
		}
	}

	public void setOpponentImage(byte[] image_){
		opponentPlayerSprite = getSpriteFromByteArray(image_);
		opponentImage.sprite = opponentPlayerSprite;
		opponentImage.overrideSprite = opponentPlayerSprite;
		if (gameStartingParentScript != null) {
			gameStartingParentScript.setOpponentImage ();
		}
	}

	/// <summary>
	/// LoadImage replaces the 100x100 placeholder with the decoded image's size, so the sprite
	/// rectangle uses the real dimensions.
	/// </summary>
	public Sprite getSpriteFromByteArray(byte[] imageArray_){
		Texture2D texture = new Texture2D(100, 100);
		texture.LoadImage(imageArray_);

		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		return sprite;
	}

	public void setSyncText(string syncText_){
		syncText.text = syncText_;
	}

	public void leaveTableClicked() {
		MainApplication.mApp.showExitDialog(null);
	}

	public void spellActivateUI(Sprite spellSprite_, int spawnTime_,int deployTime_,int laneId_,string cardId_,bool isMe_){
		spellActivateParentScript.activateSpell(spellSprite_, spawnTime_,laneId_,deployTime_,cardId_,isMe_);
	}

	public void spellDestroyed(string cardid_){
		spellActivateParentScript.spellDestroyed(cardid_);
	}

	public void updateDeployTimer(float timeRemaining_,string cardId_){
		spellActivateParentScript.updateDeployTimer(timeRemaining_,cardId_);
	}

	/// <summary>
	/// Shows the allowed sprite when the gem total covers the current save-slot price, and the
	/// restricted sprite otherwise.
	/// </summary>
	void checkBuySaveCharSlotAvailable(){
		if(isStartCalled == true && MainApp.m_mainApp != null && MainApp.m_mainApp.CurrentUser != null && GameManager.Instance.m_GameInfo != null){
			if(GameManager.Instance.m_GameInfo.totalGems >= GameManager.Instance.m_GameInfo.GetCurrentSaveSlotPrice()){
				saveCharSlotImage.sprite = buySaveCharSlotAllowedSprite;
			}else{
				saveCharSlotImage.sprite = restrictBuySaveCharSlotSprite;
			}	
		}
	}

	/// <summary>
	/// isBuySpellPossible is true when gems fall short of the spell price, so a shortfall shows
	/// restrictBuySpellSprite.
	/// </summary>
	public void checkBuySpellAvailable(){
		if(isStartCalled == true && MainApp.m_mainApp != null && MainApp.m_mainApp.CurrentUser != null && GameManager.Instance.m_GameInfo != null){
			if(isBuySpellPossible()){
				buySpellImage.sprite = restrictBuySpellSprite;
			}else{
				buySpellImage.sprite = buySpellAllowedSprite;
			}	
		}
	}

	/// <summary>
	/// Returns true when the player has fewer gems than the current spell price, and false when the
	/// game info is missing.
	/// </summary>
	private bool isBuySpellPossible(){
		if(GameManager.Instance == null || GameManager.Instance.m_GameInfo == null)
			return false;
		return GameManager.Instance.m_GameInfo.totalGems < GameManager.Instance.m_GameInfo.GetCurrentSpellPrice();
	}

	public void updateCurrentUserInfo(){
		if(isStartCalled) {
			setMyName();
			checkBuySpellAvailable();
			checkBuySaveCharSlotAvailable();
			}
	}
	/// <summary>
	/// With exactly three cards selected, the hand type chooses the character, and a
	/// special-character match can override it. The cards are sorted descending first. For a pair
	/// whose two lower cards match, the first entry is overwritten: [9,4,4] becomes [4,4,4], while
	/// [9,9,4] stays as it is, so a pair's value always leads. Any other selection count shows an
	/// empty preview in black.
	/// </summary>
	public void setCardSelected(){
		if (getNumberOfSelectedCards () == 3) {
			List<int> cardSelectedArray = new List<int>();
			for (int i=0; i<playerUIScriptArray.Length; i++) {
				if(playerUIScriptArray[i].isPlayerSelected == true)
					cardSelectedArray.Add (playerUIScriptArray[i].m_CardIndex);
			}
			characterSelectedId_ = -1;
			var type = NordaVel.Helpers.HandType.Nothing;
			if(characterSelectedId_ == -1) {
				type = handEvaluator.GetHandType(cardSelectedArray);
				characterSelectedId_ = getCharacterTypeByHandType (type);
			}
			cardSelectedArray = cardSelectedArray.OrderByDescending(c => c).ToList();
			if(type == HandType.Pair && cardSelectedArray[1] == cardSelectedArray[2]) {
				cardSelectedArray[0] = cardSelectedArray[1];
			}
			checkForSpecialCharacter(cardSelectedArray,type);
			Sprite sprite_ = GameManager.Instance.getPlayerSpriteByType (characterSelectedId_);
			selectedCharacterUI.setInfo(sprite_,Color.white); 

			if(GameManager.Instance.isTutorialActivated())
			{
				tutorialUIScript.setHandToDeployCharacter(characterSelectedId_);
			}
		} else {
			selectedCharacterUI.setInfo(null,Color.black);
			if(GameManager.Instance.isTutorialActivated()){
				tutorialUIScript.setHandAnim(getLeastAvailableIndex ());
			}
		}
	}

	/// <summary>
	/// Compares the leading cards of the sorted selection with each pattern of special characters
	/// that share the hand type. A full match sets the character id. A later matching entry in
	/// specialCharacters can still overwrite it, because the break leaves only the inner loop.
	/// </summary>
	void checkForSpecialCharacter(List<int> cardSelectedArray,HandType handTypeToCheck){
		foreach (var specialCharacter in GameManager.Instance.specialCharacters) {
			if(specialCharacter.handType == handTypeToCheck) {
				foreach (int[] cardIndexToCheck in specialCharacter.cardIndexList) {
					bool isMatching = true;
					for (int j = 0; j < cardIndexToCheck.Length; j++) {
						if(cardSelectedArray[j] != cardIndexToCheck[j]) {
							isMatching = false;
						}
					}
					if(isMatching) {
						characterSelectedId_ = specialCharacter.characterId;
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the element id of the first character whose allowed hand type matches, or -1 when
	/// none matches.
	/// </summary>
	int getCharacterTypeByHandType(HandType handType_){
		for(int index= 0; index<GameManager.Instance.m_GameInfo.allAvailableCharacterList.Count;index++)
		{
			playerInfo temp =  GameManager.Instance.m_GameInfo.allAvailableCharacterList [index];
			if (handType_ == temp.handTypeAllowed)
			{
				return temp.elementId;
			}
		}
		return -1;
	}

	public void onChatReceived(libjingleCSharp.Source.
		XMPP.Jid playerJid_,string message_){
		bool charReceivedByMe_ = MainApp.m_mainApp.isCurrentUser (playerJid_.Str ());
		chatUIScript.onChatMessageReceived (charReceivedByMe_, message_);
	}

	public void enableTutorial(bool isEnable_){
		tutorialUIScript.gameObject.SetActive(isEnable_);
	}

	public void showTutorialWelcome(TutorialEventStruct message_){
		tutorialUIScript.showWelcomeNote(message_);
	}

	public void showTutorialAim(TutorialEventStruct message_){
		tutorialUIScript.showAim(message_);
	}

	public void showTutorialOpenCards(TutorialEventStruct message_){
		tutorialUIScript.OpenCards(message_);
		if(isUnlockingCardsInProgress == false)
			StartCoroutine(startUnlockingCardsTutorial());
	}

	/// <summary>
	/// Deals CardSequenceList entries into empty tiles with 0.2 s between them. After the seventh
	/// entry it stops without waiting. Entries for which no tile is empty are skipped silently.
	/// </summary>
	private IEnumerator startUnlockingCardsTutorial(){
		isUnlockingCardsInProgress = true;
		int index=0;
		foreach(var pair_ in GameManager.Instance.m_GameInfo.CardSequenceList){
			int cardValue_ = pair_.Key;
			fillCardSlotIfEmpty (cardValue_);
			index++;
			if(index > 6) 
				break;
			yield return new WaitForSeconds(0.2f);
		}
		isUnlockingCardsInProgress = false;
	}

	public void showTutorialSelectCards(TutorialEventStruct message_){
		showTutorialOpenCards(message_);
		tutorialUIScript.SelectCards(message_,getLeastAvailableIndex());
	}

	public void showTutorialSpellLearn(TutorialEventStruct message_){
		tutorialUIScript.SpellLearn(message_);
	}

	public void showTutorialEnd(TutorialEventStruct message_){
		tutorialUIScript.TutorialEnd(message_);
	}

	/// <summary>
	/// Returns the first tile that holds a card and is not selected, or null. The tutorial uses it
	/// to point the hand hint.
	/// </summary>
	private PlayerUIScript getLeastAvailableIndex(){
			for (int i=0; i<playerUIScriptArray.Length; i++) {
				if(playerUIScriptArray[i].isPlayerSelected == false &&
					playerUIScriptArray[i].m_CardIndex != defaultCardIndex)
					return playerUIScriptArray[i];
			}
		return null;
	}

	public int getToBeSelectCardIndexTutorial(){
		return tutorialUIScript.getCardToBeSelectedIndex();
	}

	public void spellSelectedForTutorial(){
		if(NordaVelViewController.Instance != null && GameManager.Instance.isTutorialActivated()) {
			tutorialUIScript.disableHandAnim(false);
		}
	}

	/// <summary>
	/// With the default isForceUpdate of true, it only sets the canvas alpha and returns. Passing
	/// false plays the entry animation over a 2 s budget: the score panel starts at 0 s for 1 s,
	/// the side panels and counters at 0.5 s for 0.5 s, the card panel at 1 s for about 0.67 s, and
	/// the buy and selected-character panels at 1.5 s for 0.5 s. When the UI is not ready yet, the
	/// request is remembered for Initialize.
	/// </summary>
	public void AnimateStartGameUI(bool isForceUpdate = true){
		if(IsUIReady()){
			canvasGrp.alpha = 1;
			if(isForceUpdate)
				return;
			
			if(cameraTween1.gameObject.activeInHierarchy) {
				cameraTween1.duration = 1;
				cameraTween1.tweenFactor = 0;
				cameraTween1.PlayForward();
			} else if(cameraTween2.gameObject.activeInHierarchy) {
				cameraTween2.duration = 1;
				cameraTween2.tweenFactor = 0;
				cameraTween2.PlayForward();
			}

			float animationTotalTime = 2f;

			Vector3 playerScoreFinalPosition = scorePanelFinalPos.transform.localPosition;
			Vector3 playerScoreInitialPosition = new Vector3(playerScoreFinalPosition.x,
				playerScoreFinalPosition.y + scorePanelFinalPos.GetComponent<RectTransform>().rect.height,
				playerScoreFinalPosition.z);
			SetPanelTween(scorePanelTween,playerScoreInitialPosition,playerScoreFinalPosition,isForceUpdate,0f,animationTotalTime/2);

			Vector3 spellPanelFinalPosition = spellPanelFinalPos.transform.localPosition;
			Vector3 spellPanelInitialPosition = new Vector3(spellPanelFinalPosition.x - spellPanelFinalPos.GetComponent<RectTransform>().rect.width,
				spellPanelFinalPosition.y,
				spellPanelFinalPosition.z);
			SetPanelTween(spellPanelTween,spellPanelInitialPosition,spellPanelFinalPosition,isForceUpdate,animationTotalTime/4f,animationTotalTime/4f);

			Vector3 myCardCountFinalPosition = myCardCountFinalPos.transform.localPosition;
			Vector3 myCardCountInitialPosition = new Vector3(myCardCountFinalPosition.x - spellPanelFinalPos.GetComponent<RectTransform>().rect.width,
				myCardCountFinalPosition.y,
				myCardCountFinalPosition.z);
			SetPanelTween(myCardCountTween,myCardCountInitialPosition,myCardCountFinalPosition,isForceUpdate,animationTotalTime/4f,animationTotalTime/4f);

			Vector3 oppCardCountFinalPosition = oppCardCountFinalPos.transform.localPosition;
			Vector3 oppCardCountInitialPosition = new Vector3(oppCardCountFinalPosition.x + spellPanelFinalPos.GetComponent<RectTransform>().rect.width,
				oppCardCountFinalPosition.y,
				oppCardCountFinalPosition.z);
			SetPanelTween(oppCardCountTween,oppCardCountInitialPosition,oppCardCountFinalPosition,isForceUpdate,animationTotalTime/4f,animationTotalTime/4f);

			Vector3 addCharacterFinalPosition = addCharacterFinalPos.transform.localPosition;
			Vector3 addCharacterInitialPosition = new Vector3(addCharacterFinalPosition.x + addCharacterFinalPos.GetComponent<RectTransform>().rect.width,
				addCharacterFinalPosition.y,
				addCharacterFinalPosition.z);
			SetPanelTween(addCharacterPanelTween,addCharacterInitialPosition,addCharacterFinalPosition,isForceUpdate,animationTotalTime/4f,animationTotalTime/4f);

			Vector3 cardPanelFinalPosition = cardPanelFinalPos.transform.localPosition;
			Vector3 cardPanelInitialPosition = new Vector3(cardPanelFinalPosition.x,
				cardPanelFinalPosition.y - cardPanelFinalPos.GetComponent<RectTransform>().rect.height,
				cardPanelFinalPosition.z);
			SetPanelTween(cardPanelTween,cardPanelInitialPosition,cardPanelFinalPosition,isForceUpdate,animationTotalTime/2,animationTotalTime/3);

			// These panels slide up from one panel-height below their current spot to that spot.
			// The three blocks that follow share this from and to pattern.
			Vector3 buyDiamondInitialPosition = buyDiamondTween.transform.localPosition;
			Vector3 buyDiamondFinalPosition = new Vector3(buyDiamondInitialPosition.x,
				buyDiamondInitialPosition.y - buyDiamondTween.GetComponent<RectTransform>().rect.height,
				buyDiamondInitialPosition.z);
			Vector3 buyDiamondFinalPos = buyDiamondTween.transform.localPosition;
			SetPanelTween(buyDiamondTween,buyDiamondFinalPosition,buyDiamondFinalPos,isForceUpdate,3 * animationTotalTime/4f,animationTotalTime/4);

			Vector3 buyCharSlotInitialPosition = buySaveCharDiamondTween.transform.localPosition;
			Vector3 buyCharSlotFinalPosition = new Vector3(buyCharSlotInitialPosition.x,
				buyCharSlotInitialPosition.y - buySaveCharDiamondTween.GetComponent<RectTransform>().rect.height,
				buyCharSlotInitialPosition.z);
			Vector3 buyCharSlotFinalPos = buySaveCharDiamondTween.transform.localPosition;
			SetPanelTween(buySaveCharDiamondTween,buyCharSlotFinalPosition,buyCharSlotFinalPos,isForceUpdate,3 * animationTotalTime/4f,animationTotalTime/4);


			Vector3 selectedCharacterPanelInitialPosition = characterSelectedTween.transform.localPosition;
			Vector3 selectedCharacterPanelFinalPosition = new Vector3(selectedCharacterPanelInitialPosition.x,
				selectedCharacterPanelInitialPosition.y - characterSelectedTween.GetComponent<RectTransform>().rect.height,
				selectedCharacterPanelInitialPosition.z);
			Vector3 selectedCharacterPanelFinalPos = characterSelectedTween.transform.localPosition;
			SetPanelTween(characterSelectedTween,selectedCharacterPanelFinalPosition,selectedCharacterPanelFinalPos,isForceUpdate,3 * animationTotalTime/4f,animationTotalTime/4);


			// Each hand tile slides up from two tile-heights below. Its delay is 1 s plus a random
			// offset of up to ±0.33 s, so the tiles arrive staggered.
			foreach (PlayerUIScript playerUIScript_ in playerUIScriptArray) {
				TweenPosition tweenPosition = playerUIScript_.GetComponent<TweenPosition>();
				if(tweenPosition != null){
					Vector3 tileFinalPosition = playerUIScript_.transform.localPosition;
					Vector3 tileInitialPosition = tileFinalPosition;
					Vector3 tileFinalPos = new Vector3(tileFinalPosition.x,
						tileFinalPosition.y - playerUIScript_.GetComponent<RectTransform>().rect.height * 2,
						tileFinalPosition.z);

					SetPanelTween(tweenPosition,tileFinalPos,tileInitialPosition,false,animationTotalTime/2 + UnityEngine.Random.Range(-animationTotalTime/6,animationTotalTime/6),animationTotalTime/4);
				}
			}
		} else {
			isAnimateUIRequired = true;
		}
	}

	/// <summary>
	/// Panels inactive in the hierarchy are left untouched. A forced update sets no delay and a
	/// tween factor of 1.
	/// </summary>
	private void SetPanelTween(TweenPosition tweenToSet_,Vector3 tweenFrom_,Vector3 tweenTo_, bool isForeUpdate_,float delay_,float duration_){
		if(tweenToSet_.gameObject.activeInHierarchy)
		{
		tweenToSet_.from = tweenFrom_;
		tweenToSet_.to = tweenTo_;
		tweenToSet_.delay = (isForeUpdate_ == true) ? 0: delay_;
		tweenToSet_.tweenFactor = (isForeUpdate_ == true) ? 1: 0;
		tweenToSet_.duration = duration_;
		tweenToSet_.ResetToBeginning();
		tweenToSet_.PlayForward();
		}
	}

	/// <summary>
	/// True when any unlocked save slot currently holds a character.
	/// </summary>
	public bool IsAnyCharacterPresentSavedSlot(){
		foreach (AddCharacterItemUI addCharacterItem_ in addCharacterItemArray) {
			if(!addCharacterItem_.isLocked && !addCharacterItem_.isSlotEmpty) {
				return true;
			}
		}
		return false;
	}

	public void OnRematchReceived() {
		wantoToPlayAgainObj.SetActive (true);
		wantsToPlayAgainArrow.SetActive(true);
	}

	public void HideRematchReveiced() {
		if(wantoToPlayAgainObj != null)
			wantoToPlayAgainObj.SetActive (false);
		if(wantsToPlayAgainArrow != null)
			wantsToPlayAgainArrow.SetActive(false);
	}

	public void setMyCharReachedTutorial() {
		tutorialUIScript.OnMyCharScored();
	}

	public void OnShowCardInfoPanelClicked(){
		if(NordaVelViewController.getInstance() != null) {
			if (!GameManager.Instance.isTutorialActivated()) {
				activateCardInfoPanel (true);
			} else {
				tutorialUIScript.OnShowCardInfoClicked();
			}
		}
	}

	public void activateCardInfoPanel(bool enable_){
		cardInfoPanel.gameObject.SetActive (enable_);
	}

	public bool isCardInfoPanelActivated(){
		if(cardInfoPanel!=null)
			return cardInfoPanel.activeInHierarchy;
		else
			return false;
	}

	public void OnCardPanelCloseBtnClick(){
		activateCardInfoPanel (false);
		if(GameManager.Instance.isTutorialActivated()) {
			tutorialUIScript.OnScreenTouched();
		}
	}

	/// <summary>
	/// World touches are allowed only while no dialog, card-info panel or chat panel is open.
	/// </summary>
	public bool shouldAllowTouchInWorld(){
		return !MainApplication.mApp.dialogManager.isDialogShown () && !isCardInfoPanelActivated () && !chatHolderObj.activeInHierarchy;
	}
}
