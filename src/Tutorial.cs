/*
 * Runs a scripted offline tutorial match. TutorialData entries are queued, and each
 * FireNextTutorialEvents call raises the C# event for the front entry and removes it. Calls come
 * from sendNextEvent or from timed coroutines. StartTutorial raises a locally built table with two
 * seats, the current user and a bot, then fires the first event once GameManager or the view
 * controller exists. In the spell lesson a coroutine spawns bot characters every three seconds
 * until the player's placement resolves to a spell, which schedules the last event. Coroutines run
 * on MainApp.m_mainApp because this is not a MonoBehaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Analytics;
using NordaVel.ThirdPartyHandler;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Game;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Tutorial{
	public enum EventEnum{
		BLOCK_UI,PAUSE_GAME,
		MESSAGE, 
		WELCOME,
		HOW_TO_SCORE,
		AIM,
		OPEN_CARDS,
		SELECT_CARDS,
		DEPLOY_CHARACTER,
		FIRST_POINT_SCORED,
		SHOW_CARD_RANKING_INFO_BUTTON,
		SHOW_CARD_RANKING_INFO,
		COLLECT_GEMS_FOR_SPELL,
		BUY_SPELL,
		GIVE_SPELL,
		SPELL_INFO,
		SPELL_DEPLOYEMENT_LEARN,
		DEPLOY_OPPONENT_CHAR_FOR_SPELL,
		SHOW_SPELL_RANKING_INFO_BUTTON,
		SHOW_SPELL_RANKING_INFO,
		END
	};
	public struct EventDataStruct{
		public EventEnum eventEnum_;
		public string message_;
		public string buttonMsg_;
	}
	/// <summary>
	/// Events in the order given to setTutorialEvents; the front entry is the next one shown.
	/// </summary>
	private Queue<EventDataStruct> eventQueue;
	/// <summary>
	/// Built once in the constructor, so the same objects reach StartCoroutine and StopCoroutine.
	/// </summary>
	public IEnumerator opponentCharacterroutine, spellTutorialRoutine;
	private static Tutorial m_Instance;
	public GamePlayUI gameplayUIScript;
	/// <summary>
	/// Set when the player deploys a spell; ends the bot spawn loop.
	/// </summary>
	private bool isSpellDeployed=false;
	private bool isOpponentCharacterDeployInProgress = false;
	private bool isSpellTutorialInProgress = false;
	/// <summary>
	/// Makes bot card ids distinct: 200, 201, 202 and so on.
	/// </summary>
	private int enemyCharacterDeployedCount = 0;
	private static int count=0;
	private bool isStartTutorialCalled = false;

	public event EventHandler<GenericEventArgs1<NordaVelTableInfoStruct>> OnTableInformationReceivedTutorial;	
	public event EventHandler<GenericEventArgs1<TutorialEventStruct>> OnShowWelcomeNoteTutorial;									
	public event EventHandler<GenericEventArgs1<TutorialEventStruct>> OnShowGameAimTutorial;									
	public event EventHandler<GenericEventArgs1<TutorialEventStruct>> OnShowOpenCardTutorial;									
	public event EventHandler<GenericEventArgs1<TutorialEventStruct>> OnShowSelectCardTutorial;									
	public event EventHandler<GenericEventArgs1<TutorialEventStruct>> OnShowSpellDeployementTutorial;									
	public event EventHandler<GenericEventArgs1<TutorialEventStruct>> OnEndTutorial;									
	
	//Spell events
	public event EventHandler<GenericEventArgs1<PlayerSpawnInfo>> OnCharacterSpawnedTutorial;															
	public event EventHandler<GenericEventArgs1<SpellReceivedInfoStruct>> OnCharacterSpellReceivedTutorial;															
	
	public Tutorial(){
		count++;
		// Each new instance replaces the one getInstance returns.
		m_Instance = this;
		eventQueue = new Queue<EventDataStruct> ();
		opponentCharacterroutine = deployOpponentCharacterCoroutine ();
		spellTutorialRoutine = fireSpellTutorial ();
	}

	public static Tutorial getInstance(){
		return m_Instance;
	}

	/// <summary>
	/// Null or empty input queues nothing. Entries are appended in list order after anything
	/// already queued.
	/// </summary>
	public void setTutorialEvents(List<TutorialData> eventList_){
		if (eventList_ != null && eventList_.Count > 0) {
			foreach (var val in eventList_) {
				fillEventDataToQueue (val.tutorialEvent, val.messgage, val.btnMsg);
			}
		}
	}

	/// <summary>
	/// Every event type is queued the same way, keeping the given message and button text, which
	/// may be null.
	/// </summary>
	private void fillEventDataToQueue(EventEnum eventEnum_, string messageStr_=null, string buttonText_=null){
		EventDataStruct data = new EventDataStruct ();
		data.eventEnum_ = eventEnum_;
		switch(eventEnum_){
		case EventEnum.BLOCK_UI: 
			break;
		case EventEnum.PAUSE_GAME:
			break;
		case EventEnum.WELCOME:
			break;
		case EventEnum.AIM:
			break;
		case EventEnum.OPEN_CARDS:
			break;
		case EventEnum.SELECT_CARDS:
			break;
		case EventEnum.DEPLOY_CHARACTER:
			break;
		case EventEnum.SPELL_DEPLOYEMENT_LEARN:
			break;
		case EventEnum.END:
			break;
		}
		data.message_ = messageStr_;
		data.buttonMsg_ = buttonText_;
		eventQueue.Enqueue (data);
	}

	public void StartTutorial(){
		// Starts only outside build index 1 and only once. The flag is set even when the scene
		// check fails, so a call from scene 1 blocks later starts. Jabber events and the table
		// info come before the first tutorial event is scheduled.
		if (SceneManager.GetActiveScene ().buildIndex != 1 && !isStartTutorialCalled) {
			MainApp.m_mainApp.InitTutorialJabberEvent ();
			setTableInfoTutorial ();
			MainApp.m_mainApp.StartCoroutine (setTutorialReady ());
		}
		isStartTutorialCalled = true;
	}

	IEnumerator setTutorialReady(){
		// Polls once a second and stops as soon as either singleton exists.
		while (NordaVelViewController.Instance == null && GameManager.Instance == null) {
			yield return new WaitForSeconds (1.0f);
		}
		FireNextTutorialEvents ();
	}

	private TutorialEventStruct getTutorialEventStruct(string message_, string btnMsg_,EventEnum eventEnum_){
		return new TutorialEventStruct (){ buttonText = btnMsg_, message = message_, eventEnum = eventEnum_ };
	}

	/// <summary>
	/// Raises the event for the front entry, then removes it, and does nothing on an empty queue.
	/// BLOCK_UI, PAUSE_GAME and DEPLOY_CHARACTER raise nothing but are still removed. Types without
	/// their own case go to OnShowGameAimTutorial, carrying their own enum value.
	/// </summary>
	private void FireNextTutorialEvents(){
		if (eventQueue.Count > 0) {
			EventDataStruct data = eventQueue.Peek ();
			switch (data.eventEnum_) {
			case EventEnum.WELCOME: 
				fireStringEvent (getTutorialEventStruct(data.message_ ,data.buttonMsg_, EventEnum.WELCOME),OnShowWelcomeNoteTutorial);
				break;
			case EventEnum.BLOCK_UI: 
				break;
			case EventEnum.PAUSE_GAME: 
				break;
			case EventEnum.AIM:
				fireStringEvent (getTutorialEventStruct(data.message_, data.buttonMsg_, EventEnum.AIM), OnShowGameAimTutorial);	
				break;
			case EventEnum.OPEN_CARDS: 
				fireStringEvent (getTutorialEventStruct(data.message_, data.buttonMsg_, EventEnum.OPEN_CARDS),OnShowOpenCardTutorial);	
				break;
			case EventEnum.SELECT_CARDS: 
				fireStringEvent (getTutorialEventStruct(data.message_, data.buttonMsg_, EventEnum.SELECT_CARDS), OnShowSelectCardTutorial);				break;
			case EventEnum.DEPLOY_CHARACTER: 
				break;
			case EventEnum.SPELL_DEPLOYEMENT_LEARN: 
				fireStringEvent (getTutorialEventStruct(data.message_, data.buttonMsg_, EventEnum.SPELL_DEPLOYEMENT_LEARN), OnShowSpellDeployementTutorial);
				break;
			case EventEnum.END:
				fireStringEvent (getTutorialEventStruct(data.message_, data.buttonMsg_, EventEnum.END), OnEndTutorial);				break;
			default:
				fireStringEvent (getTutorialEventStruct(data.message_, data.buttonMsg_, data.eventEnum_), OnShowGameAimTutorial);	
				break;
			}
			eventQueue.Dequeue ();	
		}
	}

	private void setTableInfoTutorial(){
		NordaVelTableInfoStruct tInfoStruct = getTableInfoData ();
		TableInformationReceived(this, new GenericEventArgs1<NordaVelTableInfoStruct>(tInfoStruct));
	}

	/// <summary>
	/// Unity never calls this on a plain class, so an owner must call it. It unsubscribes jabber
	/// events, stops both coroutines and clears getInstance.
	/// </summary>
	public void OnDestroy(){
		if (MainApp.m_mainApp != null) {
			MainApp.m_mainApp.UnSubscribeTutorialJabberEvent ();
			MainApp.m_mainApp.StopCoroutine (spellTutorialRoutine);
			MainApp.m_mainApp.StopCoroutine (opponentCharacterroutine);
		}
		m_Instance = null;
	}

	private NordaVelTableInfoStruct getTableInfoData(){
		return new NordaVelTableInfoStruct () {
			cameraAngle = 0,
			deltaTime= 200,
			m_tableId="tutorial",
			arenaId= 1,
			m_tableState= GameConst.table_state_game_tutorial,
			m_seats = getSeatListForTutorial()
		};
	}

	private List<SeatInfoStruct> getSeatListForTutorial(){
		// The local player's seat comes first, then the bot's.
		List<SeatInfoStruct> seatInfoStructList = new List<SeatInfoStruct>{ getPlayerFromData (true), getPlayerFromData (false)};
		 return seatInfoStructList;
	}

	private SeatInfoStruct getPlayerFromData(bool isMe_){
		SeatInfoStruct seatInfoStruct = new SeatInfoStruct ();
		seatInfoStruct.m_spellsAvialable = true;
		seatInfoStruct.m_cardInfoAvialable = true;
		if (isMe_) {
			seatInfoStruct.m_playerName = MainApp.m_mainApp.CurrentUser.FriendName;
			seatInfoStruct.cameraAngle = 0;
			seatInfoStruct.m_index = 1;
			seatInfoStruct.m_playerJid = MainApp.m_mainApp.CurrentUser.FriendJid.Str();

			// The local player gets six keys with second value 0, then 47 keys from 42 through 88
			// with second value 2000, 53 in all. The two key ranges do not overlap.
			seatInfoStruct.cardSequenceList.Add (2, 0);
			seatInfoStruct.cardSequenceList.Add (28, 0);
			seatInfoStruct.cardSequenceList.Add (41, 0);
			seatInfoStruct.cardSequenceList.Add (22, 0);
			seatInfoStruct.cardSequenceList.Add (21, 0);
			seatInfoStruct.cardSequenceList.Add (12, 0);

			for (int k = 0; k <= 46; k++) {
				seatInfoStruct.cardSequenceList.Add (42 + k, 2000);
			}


		}
		else{
			seatInfoStruct.m_playerName = "BOT";
			seatInfoStruct.cameraAngle = 180;
			seatInfoStruct.m_index = 2;
			// Same id as the playerId on bot spawns in DeployOpponentCharacter.
			seatInfoStruct.m_playerJid = "tutorial@game.example";
		}
		// Both seats receive the same six characters and the lane bomb spell.
		getAllAvaialbleCharacter (seatInfoStruct);
		addSpellAvialableList (seatInfoStruct);
		seatInfoStruct.m_spellPriceCSV = "2";
		return seatInfoStruct;
	}

	private void addSpellAvialableList(SeatInfoStruct SeatInfoStruct_){
		// Id 14 is the id giveSpellToPlayer hands out on GIVE_SPELL.
		SeatInfoStruct_.allAvailableCharacterList.Add (getSpellInfoFromData (SpellType.LANE_BOMB, 100, 1,14));
	}

	private playerInfo getSpellInfoFromData(SpellType spellType , int factor_, int duration_, int id_){
		return new playerInfo () {
			elementId = id_,
			elementType = ElementType.SPELL,
			spellType = spellType,
			characterName = "LANE BOMB",
			spellFactor = factor_,
			duration = duration_,
			Range = 0
		};
	}

	private void getAllAvaialbleCharacter(SeatInfoStruct SeatInfoStruct_){
		List<playerInfo> playerList = SeatInfoStruct_.allAvailableCharacterList;
		// Ids 1 to 6, one per hand type; bot spawns always use id 1.
		playerList.Add (getCharacterFromData (10, 1, "bhalamati", 1,HandType.HighCard ));
		playerList.Add (getCharacterFromData (40, 1, "garuda", 2,HandType.Color));
		playerList.Add (getCharacterFromData (40, 1, "talwaarbaj", 3,HandType.Pair));
		playerList.Add (getCharacterFromData (40, 1, "gadadhari", 4,HandType.PureSequence));
		playerList.Add (getCharacterFromData (40, 1, "raka", 5,HandType.Sequence));
		playerList.Add (getCharacterFromData (40, 1, "yamraaj",6, HandType.Trail));
	}

	private playerInfo getCharacterFromData(int health_, int attack_, string playerName,int id_, HandType cardHandType_){
		return new playerInfo () {
			handTypeAllowed = cardHandType_,
			health = health_,
			charLevel = 1,
			attackCapacity = attack_,
			characterName = playerName,
			elementId = id_,
			elementType = ElementType.CHARACTER,
			speed = 200,
			scoreAdded = 1
		};
	}

	/// <summary>
	/// With no subscribers the passed event is null and nothing is raised.
	/// </summary>
	private void fireStringEvent(TutorialEventStruct eStr_, EventHandler<GenericEventArgs1<TutorialEventStruct>> event_){
		var eventData = new GenericEventArgs1<TutorialEventStruct>(eStr_);
		var handler = event_;
		if(handler != null )
			handler(this, eventData);	
	}

	//Spell via jabber
	private void fireCharacterPlaced(PlayerSpawnInfo spawnInfo_){
		var eventData = new GenericEventArgs1<PlayerSpawnInfo>(spawnInfo_);
		var handler = OnCharacterSpawnedTutorial;
		if(handler != null )
			handler(this, eventData);	
	}

	private void fireSpellReceived(SpellReceivedInfoStruct spellInfo_){
		var eventData = new GenericEventArgs1<SpellReceivedInfoStruct>(spellInfo_);
		var handler = OnCharacterSpellReceivedTutorial;
		if(handler != null )
			handler(this, eventData);	
	}

	private void TableInformationReceived(object sender, GenericEventArgs1<NordaVelTableInfoStruct> e)
	{
		var handler = OnTableInformationReceivedTutorial;
		if(handler != null )
			handler(this, e);	
	}

	public void onMyCharacterPlaced(PlayerSpawnInfo spawnInfo_){
		spawnInfo_.elementId = spawnInfo_.elementId;
		// Marks the spawn as the local user's, by bare JID.
		spawnInfo_.playerId = MainApp.m_mainApp.CurrentUser.FriendJid.BareJid.Str();

		// Adds the same five-unit offset bot spawns use and keeps dtCount equal to it. If the
		// element id resolves to anything but CHARACTER, the spell lesson ends through
		// spellDeployed.
		spawnInfo_.spawnTime +=  5;
		spawnInfo_.dtCount = spawnInfo_.spawnTime;
		string cardIdThatSpawned;
		spawnInfo_.spellType = GameManager.Instance.getSpellTypeByElementId (spawnInfo_.elementId,out cardIdThatSpawned);
		fireCharacterPlaced (spawnInfo_);
		if(spawnInfo_.spellType!=SpellType.CHARACTER){
			spellDeployed ();
		}
	}

	private void giveSpellToPlayer(SpellType spellType_, int id_){
		SpellReceivedInfoStruct spellInfo_ = new SpellReceivedInfoStruct ();
		spellInfo_.playerId = MainApp.m_mainApp.CurrentUser.FriendJid.BareJid.Str();
		spellInfo_.spellType = spellType_;
		spellInfo_.elementId = id_;
		fireSpellReceived (spellInfo_);
	}

	/// <summary>
	/// Waits three seconds, then fires the next event; the flag is true only while waiting.
	/// </summary>
	IEnumerator fireSpellTutorial(){
		isSpellTutorialInProgress = true;
		yield return new WaitForSeconds (3.0f);
		FireNextTutorialEvents ();
		isSpellTutorialInProgress = false;
	}

	/// <summary>
	/// After each three-second wait, spawns a bot in building 2 if GameManager exists. Loops until
	/// isSpellDeployed is set.
	/// </summary>
	IEnumerator deployOpponentCharacterCoroutine(){
		isOpponentCharacterDeployInProgress = true;
		while (!isSpellDeployed) {
			yield return new WaitForSeconds (3.0f);
			if (GameManager.Instance != null) {
				DeployOpponentCharacter (GameManager.Instance.GetCurrentDT(), 2);
			}
		}
		isOpponentCharacterDeployInProgress = false;
	}

	private void DeployOpponentCharacter(int deployTime_, int BuildingId_){
		PlayerSpawnInfo spawnInfo = new PlayerSpawnInfo ();
		spawnInfo.buildingId = BuildingId_;
		spawnInfo.elementId = 1;
		spawnInfo.playerId = "tutorial@game.example";
		// For example, with GetCurrentDT at 120 the spawn time is 125.
		spawnInfo.spawnTime = deployTime_ + 5;
		spawnInfo.dtCount = spawnInfo.spawnTime;
		spawnInfo.cardId = (200 + enemyCharacterDeployedCount).ToString ();
		enemyCharacterDeployedCount++;
		fireCharacterPlaced (spawnInfo);
	}

	IEnumerator EndTutorial(){
		yield return new WaitForSeconds (2.0f);
		FireNextTutorialEvents ();
	}

	/// <summary>
	/// Schedules the next event two seconds out. Ends the bot loop both through the flag and
	/// through StopCoroutine.
	/// </summary>
	private void spellDeployed(){
		MainApp.m_mainApp.StartCoroutine (EndTutorial ());
		isSpellDeployed = true; 
		NordaVel.NetworkInterface.MainApp.m_mainApp.StopCoroutine(opponentCharacterroutine);

	}


	public void sendNextEvent(){
		if (eventQueue.Count > 0) {
			// Peeked before firing because FireNextTutorialEvents removes the entry. The switch
			// below reacts to the event just shown.
			EventDataStruct data = eventQueue.Peek ();
			FireNextTutorialEvents ();
			switch(data.eventEnum_){
			case EventEnum.BLOCK_UI:
				break;
			case EventEnum.PAUSE_GAME:
				break;
			case EventEnum.WELCOME:
				break;
			case EventEnum.AIM:
				break;
			case EventEnum.OPEN_CARDS:
				break;
			case EventEnum.SELECT_CARDS:
				break;
			case EventEnum.DEPLOY_CHARACTER:
				break;
			case EventEnum.SPELL_DEPLOYEMENT_LEARN:
				// One bot spawns at once; the repeating loop starts only if it is not already
				// running.
				DeployOpponentCharacter(GameManager.Instance.GetCurrentDT(), 2);
				if (!isOpponentCharacterDeployInProgress) {
					MainApp.m_mainApp.StartCoroutine (opponentCharacterroutine);
				}
				break;
			case EventEnum.END:
				break;
			case EventEnum.MESSAGE:
				break;
			case EventEnum.HOW_TO_SCORE:
				break;
			case EventEnum.FIRST_POINT_SCORED:
				break;
			case EventEnum.SHOW_CARD_RANKING_INFO_BUTTON:
				break;
			case EventEnum.SHOW_CARD_RANKING_INFO:
				break;
			case EventEnum.COLLECT_GEMS_FOR_SPELL:
				break;
			case EventEnum.BUY_SPELL:
				break;
			case EventEnum.SPELL_INFO:
				break;
			case EventEnum.DEPLOY_OPPONENT_CHAR_FOR_SPELL:
				// Spawns a single bot character, with no repeat.
				DeployOpponentCharacter(GameManager.Instance.GetCurrentDT(), 2);
				break;
			case EventEnum.SHOW_SPELL_RANKING_INFO_BUTTON:
				break;
			case EventEnum.SHOW_SPELL_RANKING_INFO:
				break;
			case EventEnum.GIVE_SPELL:
				// Gives the player the lane bomb with id 14 from the seat's spell list.
				giveSpellToPlayer(SpellType.LANE_BOMB, 14);
				break;
			default:
				// Reached only for values outside the named members, such as an int cast to
				// EventEnum.
				throw new ArgumentOutOfRangeException ();
			}
		}
	}
}
