/*
 * Drives a Unity card-game table view through a queue of animation items. Network events add items
 * to the queue, and Update applies them one per frame. Handlers attached in Start to MainApp and
 * its app delegate append items to the tail or insert fast-path ones at the head, and setNordaVel
 * empties the queue whenever a game is bound. Update dequeues only once the current time passes a
 * gate that setNextTime can push forward and GameManager reports ready. applyAnimatedMoves then
 * casts the head item's payload and hands it to gameUi, GameManager or MainApplication. The class
 * also holds table state, turn info, the pot counter animation and the Instance reference that
 * getInstance returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NordaVel.Game;
using NordaVel.UiScripts;
using NordaVel.Utils;
using NordaVel.NetworkInterface;
using NordaVel.Helpers;
using NordaVel.Structs;

/// <summary>
/// Awake publishes this component as Instance. Start needs MainApp.m_mainApp to exist already,
/// because it subscribes to that object's events and checks its login state.
/// </summary>
public class NordaVelViewController : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance shares one card texture, and each run of loadCardTexture replaces
    /// it.
    /// </summary>
    public static Texture2D CARD_TEXTURE;

    public GameObject Card;

    /// <summary>
    /// Set in Awake and set back to null both in OnDestroy and when a HIDE_GAME_TABLE item is
    /// applied, so callers of getInstance must expect null.
    /// </summary>
    public static NordaVelViewController Instance { get; private set; }

    private bool destroy = false;

    private SHOW_PAGE showPage_;

    /// <summary>
    /// Zero means no value has been chosen, and getMyChaalValue then falls back to the minimum from
    /// the current turn info.
    /// </summary>
    private int m_myChaalValue=0;

    public int m_bootValue;

    public int m_maxPlayers;

    internal bool m_noLimitTable;

    public string m_tableId;

    public int cardsPerPlayer;

    public Material defaultCardMat;

    /// <summary>
    /// Pending animation items, with index 0 applied next. Start assigns a new list before anything
    /// is queued, and setNordaVel empties it when a game is bound.
    /// </summary>
    public List<NordaVelAnimations> m_animationArray;

    public ShowSideShowInfo sideInfo;

    public Material playerChipsNameMat;

    public MelvizoDemoGame game_ { get; private set; }

    public Texture2D GIFT_TEXTURE;

    public Texture2D GIFT_DEFAULT_TEXTURE;

    public GameObject backMenu;

    public GameObject prefabeMenuButtons;

    public GameObject prefabeOtherWinningPFX;

    public GameObject prefabeMyWinningPFX;

    public GameObject PlaneBg;

    public GameObject potValueTextDisplay;

    public int TableLevel { get; private set; }


    public string TableType { get; private set; }


    public long TableTimeout { get; private set; }

    public NordaVelUi gameUi { get; private set; }

    /// <summary>
    /// Update will not dequeue another item until TimeParser.getCurrentTime exceeds this value.
    /// </summary>
    private long m_nextItemProcessTime;

    private bool isWaitingDialogEnable;

    public long m_moneyInPot = 0L;

    /// <summary>
    /// The value the pot counter currently shows; IncreasePotValue steps it toward
    /// targetChipsValue.
    /// </summary>
    public long currentChipsValue = 0;

    /// <summary>
    /// True while IncreasePotValue runs, so animatePotCounter starts at most one counter coroutine
    /// at a time.
    /// </summary>
    private bool isPotAnimating = false;

    private long targetChipsValue = 0;

    public int dealerIndex;

    private bool isDealerInfoInProcessing;

    private GameDealerInfo gameDealerInfo;

    private List<GameDealerInfo> dealerInfoQueue;

    private ShowSideShowInfo showSideShowInfo;

    /// <summary>
    /// checkTableState compares this with &gt;=, so the declaration order of NordaVelTableState
    /// values matters.
    /// </summary>
    public NordaVelTableState m_tableState;

    public NordaVelPlayerTurnStruct playerTurnInfo;

    public bool m_standupNextRound;

    public long m_resultTimeoutTime;

    public static NordaVelViewController getInstance()
    {
        return Instance;
    }

    public void mySideShowInfo(ShowSideShowInfo info){

    }

    /// <summary>
    /// Loads the "Card_Texture" resource into the shared static and builds defaultCardMat from the
    /// "Custom/CardCliping" shader with that texture as its main texture. The as-cast leaves
    /// CARD_TEXTURE null when the loaded resource is not a Texture2D.
    /// </summary>
    private void loadCardTexture() {
        CARD_TEXTURE = new Texture2D(4,4,TextureFormat.ARGB32,false); 
		CARD_TEXTURE = Resources.Load("Card_Texture") as Texture2D;
        Shader shader = Shader.Find("Custom/CardCliping");
        defaultCardMat = new Material(shader);
        defaultCardMat.mainTexture = CARD_TEXTURE;
    }

    IEnumerator loadGiftImage()
    {
        yield return null;
    }

    /// <summary>
    /// Runs before Start. Resetting showPage_ to NONE here means Start only replays a logout that
    /// OnLoggedout records after this point.
    /// </summary>
    void Awake() {
        Instance = this;
        destroy = false;
        showPage_ = SHOW_PAGE.NONE;
    }

    void OnLevelWasLoaded(){

    }

    void OnApplicationPause(bool pauseStatus) {

    }

    /// <summary>
    /// Creates the queue before setNordaVel, which clears it and may add to it.
    /// </summary>
    void Start() {
        m_animationArray = new List<NordaVelAnimations>();
        // Returns without binding when the user is not logged in or no game exists, which leaves
        // game_ null.
        setNordaVel(MelvizoDemoGame.getInstance());
        // Subscriptions happen even when no game was bound, because the early return below comes
        // after them.
        subscribeEvents();

        // With no game, the table state is left unchanged and no logout replay happens.
        if (null == game_)
        {
            return;
        }

        // Update the table state
        m_tableState = NordaVelTableState.TS_TABLE_CREATED;

        // Setting the gate to now lets Update apply the first queued item on the first frame that
        // GameManager reports ready.
        m_nextItemProcessTime = TimeParser.getCurrentTime();

        // Queues ANIMATE_LOGGEDOUT again, after setNordaVel has already emptied the list.
        if (showPage_ != SHOW_PAGE.NONE) {
            OnLoggedout(showPage_);
        }
    }

    /// <summary>
    /// Attaches ten handlers in all. unsubscribeAllEvents removes nine of them, and OnDestroy
    /// removes OnRejoinTableError.
    /// </summary>
    private void subscribeEvents() {
        MainApp.m_mainApp.getAppDelegate().OnUpdateUIOnNetworkEvent += UpdateUIOnNetworkEvent;
        MainApp.m_mainApp.getAppDelegate().OnFastUpdateUIOnNetworkEvent += FastUpdateUIOnNetworkEvent;
        MainApp.m_mainApp.getAppDelegate().OnSyncNordaVelTable += OnSyncNordaVelTable;
        MainApp.m_mainApp.getAppDelegate().OnHideGameTable += setToMainScene;
        MainApp.m_mainApp.getAppDelegate().OnChatMessageReceived += OnChatMessageReceived;
        MainApp.m_mainApp.OnShowLoginActivity += onShowLoginActivity;
        MainApp.m_mainApp.OnShowMainActivity += onShowMainActivity;
        MainApp.m_mainApp.OnActiveTableRetrieveSuccess += OnActiveTableRetrieveSuccess;
        MainApp.m_mainApp.OnActiveTableRetrieveError += OnActiveTableRetrieveError;
        MainApp.m_mainApp.OnRejoinTableError += OnRejoinTableError;
    }

    /// <summary>
    /// When not logged in or given null, it changes nothing: the previous game_, queue and table
    /// info all stay. Otherwise the order is: store the game, empty the queue, send table info to
    /// GameManager, then let checkGameState queue a winner item. Clearing first is what keeps that
    /// winner item from being dropped.
    /// </summary>
    public void setNordaVel(MelvizoDemoGame game)
    {
        if (!MainApp.m_mainApp.IsLoggedIn() || game == null)
            return ;

        game_ = game;

        lock(this)
        {
            // Uses the same lock as the internal enqueue methods, so a locked Add cannot
            // interleave with the clear.
            if(m_animationArray.Count > 0)
             m_animationArray.Clear();
        }

        if (null != GameManager.Instance)
        {
            // The false argument is passed through unchanged; skipped when no GameManager exists
            // yet.
            GameManager.Instance.setTableInfo(game_, false);
        }

        checkGameState(game_);
        
    }

    /// <summary>
    /// The parameter shadows the game_ property, so this checks exactly the game passed in.
    /// </summary>
    private void checkGameState(MelvizoDemoGame game_)
    {
        NordaVelState gameState = game_.getGameState();
        // Queues ANIMATE_WINNER_COMES only when the game is in GAMESTATE_GAME_RESULT and
        // resultState is set. In any other case nothing is queued and no result screen appears.
        if (NordaVelState.GAMESTATE_GAME_RESULT.Equals(gameState) && null != game_.resultState) {
            NordaVelResultStruct winnerInfo = game_.resultState;
            NordaVelAnimations itemToAdd = new NordaVelAnimations();
            itemToAdd.m_event = NordaVelAnimationEvent.ANIMATE_WINNER_COMES;
            itemToAdd.item = winnerInfo;
            updateUIOnNetworkEvent(itemToAdd);
		}
    }

    private NordaVelResultStruct CreateWinnerStruct(MelvizoDemoGame game_)
    {
        return null;
    }

    private void destroyLoadingSceneDialog()
    {
        Util.HideSceneLoadingDialog();
        
    }

    private void unsubscribeAllEvents() {
        MainApp.m_mainApp.getAppDelegate().OnHideGameTable -= setToMainScene;
        MainApp.m_mainApp.getAppDelegate().OnUpdateUIOnNetworkEvent -= UpdateUIOnNetworkEvent;
        MainApp.m_mainApp.getAppDelegate().OnSyncNordaVelTable -= OnSyncNordaVelTable;
        MainApp.m_mainApp.getAppDelegate().OnFastUpdateUIOnNetworkEvent -= FastUpdateUIOnNetworkEvent;
        MainApp.m_mainApp.getAppDelegate().OnChatMessageReceived -= OnChatMessageReceived;
        MainApp.m_mainApp.OnShowLoginActivity -= onShowLoginActivity;
        MainApp.m_mainApp.OnShowMainActivity -= onShowMainActivity;
        MainApp.m_mainApp.OnActiveTableRetrieveSuccess -= OnActiveTableRetrieveSuccess;
        MainApp.m_mainApp.OnActiveTableRetrieveError -= OnActiveTableRetrieveError;
    }

    /// <summary>
    /// With both a game instance and MainApp available, asks the app delegate to leave the table
    /// with that game's id. Otherwise it switches scenes directly with
    /// checkIfSwitchToMainScene(true, false).
    /// </summary>
    public void onBackToLobbyPressed(System.Object sender, System.EventArgs e) {
        if (null != MelvizoDemoGame.getInstance() && null!=MainApp.m_mainApp) {
            MainApp.m_mainApp.getAppDelegate().leaveTable(MelvizoDemoGame.getInstance().getTableId());
		} else {
			MainApplication.mApp.checkIfSwitchToMainScene( true ,false );
		}
    }

    /// <summary>
    /// Handler for OnHideGameTable. Unlike the back-button fallback, it passes true for both flags.
    /// </summary>
    public void setToMainScene(System.Object sender, System.EventArgs e) {
        MainApplication.mApp.checkIfSwitchToMainScene(true, true);
    }

    private void OnChatMessageReceived(System.Object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs5<libjingleCSharp.Source.XMPP.Jid, string, libjingleCSharp.Source.engine.MessageReceivedType, bool, bool> e)
    {
        // The value from handleReceivedMessage is written back into the event args, where the
        // raiser can read it. Chat messages (the opponent's quick chat) are passed on to GameManager.
        e.data5_ = handleReceivedMessage(e.data1_, e.data2_, e.data3_, e.data4_);
        if (e.data3_ == libjingleCSharp.Source.engine.MessageReceivedType.CHAT_MESSAGE)
        {

            GameManager.Instance.ChatMessageReceived(e.data1_, e.data2_);
        }
    }

    public void onShowLoginActivity(System.Object sender, System.EventArgs e) {
    }

    public void onShowMainActivity(System.Object sender, System.EventArgs e) {
    }

    void OnDisable() {
        // Every handler is detached here, so a disabled table gets no more events.
        // OnRejoinTableError stays subscribed while disabled and is removed at destroy.
        unsubscribeAllEvents();
    }

    /// <summary>
    /// Rebinds to the current game singleton through syncGame. syncGame ignores the message text,
    /// so a sync always empties the queue when a game is bound.
    /// </summary>
    private void OnSyncNordaVelTable(System.Object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string> e)
    {
        syncGame(MelvizoDemoGame.getInstance(), e.data_);
    }

    /// <summary>
    /// Appends the item to the tail of the queue. Unlike updateUIOnNetworkEvent, it does not take
    /// the lock.
    /// </summary>
    public void UpdateUIOnNetworkEvent(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<NordaVelAnimations> e) {
        if (null == m_animationArray)
        {

        }

        if (null == e) {

        }

        if (null == e.data_)
        { 
        }
        m_animationArray.Add(e.data_);
    }

    /// <summary>
    /// Inserts at index 0, so this item is applied before everything already queued; like the other
    /// public handler, it does not lock.
    /// </summary>
    public void FastUpdateUIOnNetworkEvent(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<NordaVelAnimations> e)
    {
              m_animationArray.Insert (0, e.data_);
    }

    public bool IsDestroying {
        get {
            return destroy;
        }
    }

    internal void OnDestroying()
    {

    }

    /// <summary>
    /// retry picks the signed-in-elsewhere dialog with LOGIN_EXIT; otherwise it shows the
    /// no-internet dialog with NO_INTERNET_IN_GAME.
    /// </summary>
    public void HandleLoggedOut(bool retry = false) {
        if (retry)
            MainApplication.mApp.showDialog("Sign In Issue", "You have been logout, because your account has been signed in from another location. Do you want to retry login ?", DialogType.LOGIN_EXIT,null,null,null,null);
        else
            MainApplication.mApp.showDialog("Lost Connection", "Internet Is Not Available.", DialogType.NO_INTERNET_IN_GAME,null,null,null,null);
    }

    private void OnActiveTableRetrieveSuccess(System.Object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<libjingleCSharp.Source.XMPP.Jid> e) {
    }

    /// <summary>
    /// Returns to the main panel through checkIfSwitchToMainScene(false, true), then clears
    /// isWaitingDialogEnable.
    /// </summary>
    private void OnActiveTableRetrieveError(System.Object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string> e) {
        loadMainPanel();
        hideWaitingDialog();
    }

    IEnumerator ShowWaitingDialog(long time) {
        yield return new WaitForSeconds((float)time);

    }
    /// <summary>
    /// Seat indices are 1-based and include m_maxPlayers, so with m_maxPlayers 4 it checks seats 1
    /// to 4. Empty seats and players not in STATE_PLAYER_SEATED are skipped. gameUi must already be
    /// set.
    /// </summary>
    private void resetPlayerTimers() {
        NordaVel3DTable table = gameUi.getNordaVelTable();
        for (int i = 1; i <= m_maxPlayers; i++) {
            NordaVel3DPlayer player = table.get3DPlayerAtIndex(i);
            if (player != null && player.state == SEAT_STATE.STATE_PLAYER_SEATED) {
                player.stopTurnTimer();
            }
        }
    }

    private void hideWaitingDialog() {
        isWaitingDialogEnable = false;
    }

    /// <summary>
    /// Takes the same exit path as the table-retrieve error but leaves the waiting flag alone.
    /// </summary>
    private void OnRejoinTableError(System.Object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string> e) {
        loadMainPanel();
    }

    private void loadMainPanel() {
        MainApplication.mApp.checkIfSwitchToMainScene(false, true);
    }

    public void setMyChaalValue(int value) {
        m_myChaalValue = value;
    }

    /// <summary>
    /// Zero acts as unset. Before any call, or after setMyChaalValue(0), it returns
    /// playerTurnInfo.m_minChaal, for example 50 when the turn's minimum is 50. Any other stored
    /// value, such as 120, is returned as is.
    /// </summary>
    public int getMyChaalValue()
    {
        // playerTurnInfo must already be set, since its field is read whenever no value was
        // chosen.
        return (m_myChaalValue == 0) ? playerTurnInfo.m_minChaal : m_myChaalValue;
    }
           
    /// <summary>
    /// If a counter coroutine is already running, this call only changes the target. The running
    /// loop rereads targetChipsValue on every step, so it heads for the newest value.
    /// </summary>
    public void animatePotCounter(long chipsCount)
    {
        targetChipsValue = chipsCount;
        if(!isPotAnimating)
            StartCoroutine(IncreasePotValue());
    }

    /// <summary>
    /// Each step adds one eighth of the remaining gap, using integer division, and waits 0.02
    /// seconds, for at most 100 steps. Counting from 0 toward 800 it shows 100, then 187 (100 +
    /// 700/8), then 263 (187 + 613/8), and so on.
    /// </summary>
    IEnumerator IncreasePotValue()
    {
        isPotAnimating = true;
        for(int i=0; i<100; i++)
        {
            currentChipsValue = currentChipsValue + (targetChipsValue - currentChipsValue)/8;
            
            yield return new WaitForSeconds(0.02f);
            potValueTextDisplay.GetComponent<TextMesh>().text = MainApp.m_mainApp.getAppDelegate().getChipsInFormat(currentChipsValue);
            // Ends the loop once the target is less than 8 above the current value, and also when
            // the target is below it. A gap under 8 divided by 8 gives 0, so without this exit the
            // value would stop moving.
            if(targetChipsValue < currentChipsValue + 8)
                i = 100;
        }

        // After the loop the text shows the exact target, whatever the last step reached.
        potValueTextDisplay.GetComponent<TextMesh>().text = MainApp.m_mainApp.getAppDelegate().getChipsInFormat(targetChipsValue);
        isPotAnimating = false;
    }

    public bool isTournament()
    {
        return false;
    }

    public long getNextTime() {
        return m_nextItemProcessTime;
    }

    /// <summary>
    /// duration is in seconds and multiplied by 1000 before being added to the current time, so 3
    /// gives now + 3000. The field is written before the check, so a duration over 10 seconds still
    /// moves the gate and then throws ArgumentException.
    /// </summary>
    public void setNextTime(long duration)
    {
        m_nextItemProcessTime = TimeParser.getCurrentTime() + (duration * 1000);
        long maxTime = TimeParser.getCurrentTime() + (10 * 1000);
        if (maxTime < m_nextItemProcessTime)
        {
            throw new ArgumentException("duration is greater than 5 seconds");
        }
    }

    /// <summary>
    /// Works like the long overload but keeps fractional seconds before truncating, so 1.5 gives
    /// now + 1500. The ceiling here is 5 seconds, and a larger value likewise moves the gate before
    /// the exception.
    /// </summary>
    public void setNextTime(float duration)
    {
        m_nextItemProcessTime = TimeParser.getCurrentTime() + (long)(duration * 1000);
        long maxTime = TimeParser.getCurrentTime() + (5 * 1000);
        if (maxTime < m_nextItemProcessTime)
        {
            throw new ArgumentException("duration is greater than 5 seconds");
        }
    }

    int m_myIndex = 0;
    public int getMyIndex()
    {
        return m_myIndex;
    }

    public void setMyIndex(int index)
    {
        m_myIndex = index;
    }

    public void setTableState(MelvizoDemoGame game) {
	}

    /// <summary>
    /// From TS_NS_ROUND onward it queues three items behind anything already waiting, in this
    /// order: cards without animation, a turn item carrying playerTurnInfo, and a sideshow item
    /// carrying showSideShowInfo. Earlier states, TS_GAME_RESET included, queue nothing.
    /// </summary>
    private void checkTableState()
    {
        if(m_tableState >= NordaVelTableState.TS_NS_ROUND)
        {
            // show all seated players card to other players
            NordaVelAnimations animation1 = new NordaVelAnimations();
            animation1.m_event = NordaVelAnimationEvent.SHOW_PLAYERS_CARDS_WITHOUT_ANIMATION;
            this.updateUIOnNetworkEvent(animation1);

            // remaining turn time for active player 
            NordaVelAnimations animation2 = new NordaVelAnimations();
            animation2.m_event = NordaVelAnimationEvent.ANIMATE_PLAYER_TURN;
            // Carries the stored turn info, so its timeout times are whatever was last copied in
            // through setTurnInfo or initializePlayerTurnInfo.
            animation2.item = (playerTurnInfo);
            this.updateUIOnNetworkEvent(animation2);

            // sideshow info 
            NordaVelAnimations animation3 = new NordaVelAnimations();
            animation3.m_event = NordaVelAnimationEvent.ANIMATE_SIDESHOW_RECEIVED;
            animation3.item = (showSideShowInfo);
            this.updateUIOnNetworkEvent(animation3);
        }
        else if(m_tableState == NordaVelTableState.TS_GAME_RESET)
        {
        }
        setMyIndex(m_myIndex);
    }

    /// <summary>
    /// Copies thirteen fields into playerTurnInfo, which must already be non-null. Unlike
    /// setTurnInfo, it also copies m_player, m_chipsInfo and m_chipsState.
    /// </summary>
    private void initializePlayerTurnInfo(NordaVelPlayerTurnStruct info)
    {
        playerTurnInfo.m_tableId = info.m_tableId;
        playerTurnInfo.m_player = info.m_player;
        playerTurnInfo.m_index = info.m_index;
        playerTurnInfo.m_incChaal = info.m_incChaal;
        playerTurnInfo.m_maxChaal = info.m_maxChaal;
        playerTurnInfo.m_minChaal = info.m_minChaal;
        playerTurnInfo.m_dealerMoney = info.m_dealerMoney;
        playerTurnInfo.m_timeoutStartTime = info.m_timeoutStartTime;
        playerTurnInfo.m_timeoutEndTime = info.m_timeoutEndTime;
        playerTurnInfo.m_showSideShowState = info.m_showSideShowState;
        playerTurnInfo.m_chipsInfo = info.m_chipsInfo;
        playerTurnInfo.m_chipsState = info.m_chipsState;
        playerTurnInfo.m_previousPlayer = info.m_previousPlayer;
    }

    /// <summary>
    /// Copies only toPlayer and fromPlayer into the held showSideShowInfo, which must already
    /// exist.
    /// </summary>
    public void setShowSideShowInfo(ShowSideShowInfo info)
    {
        showSideShowInfo.toPlayer = info.toPlayer;
        showSideShowInfo.fromPlayer = info.fromPlayer;
    }

    /// <summary>
    /// Sets both names to empty strings rather than replacing showSideShowInfo itself.
    /// </summary>
    public void clearShowSideShowInfo()
    {
        showSideShowInfo.toPlayer = string.Empty;
        showSideShowInfo.fromPlayer = string.Empty;
    }

    internal void showGameErrorDialog()
    {
        
    }

    /// <summary>
    /// Asks the app delegate for player details, passing this table's m_tableId and the player's
    /// contact JID as a string.
    /// </summary>
    internal void playerInformation(NordaVelPlayer player)
    {
        MainApp.m_mainApp.getAppDelegate().signalGetPlayerInfo(m_tableId, player.contact.FriendJid.Str());
    }

    internal GameDealerInfo getGameDealerInfo()
    {
        return gameDealerInfo;
    }

    internal ShowSideShowInfo getShowSideShowInfo()
    {
        return showSideShowInfo;
    }
    internal long getTimeoutEndTime()
    {
        return playerTurnInfo.m_timeoutEndTime;
    }

    internal long getTimeoutStartTime()
    {
        return playerTurnInfo.m_timeoutStartTime;
    }

    internal void isShowingChatController(Action<bool> action)
    {
    }

    internal void showMessageNotification(string p)
    {
        MainApp.m_mainApp.getAppDelegate().showMessageNotification(p);
    }

    internal void updateChatTable(GameMessageStruct gms)
    {

    }

    internal void showMoneyNotification(string notificationString, bool autoHide)
    {
    }

    /// <summary>
    /// After this call isSittingAndWaiting returns true, until another state is set.
    /// </summary>
    internal void setSitting()
    {
        m_tableState = NordaVelTableState.TS_SEAT_SELECTED;
    }

    /// <summary>
    /// Both internal enqueue methods lock on this, and so does the clear in setNordaVel.
    /// applyAnimatedMoves reads and removes items without the lock.
    /// </summary>
    internal void updateUIOnNetworkEvent(NordaVelAnimations animation)
    {
        lock(this)
        {
            m_animationArray.Add(animation);
        }
    }

    internal void fastUpdateUIOnNetworkEvent(NordaVelAnimations animation)
    {
        lock(this)
        {
            m_animationArray.Insert(0, animation);
        }
    }

    /// <summary>
    /// Always returns false, and OnChatMessageReceived writes that result into data5_.
    /// </summary>
    internal bool handleReceivedMessage(libjingleCSharp.Source.XMPP.Jid fromJid, string message, libjingleCSharp.Source.engine.MessageReceivedType type, bool delay)
    {
        return false;
    }

    internal void showGetChipsAlert(string msg)
    {
        
    }

    /// <summary>
    /// message is not used. The call rebinds the game, which empties the queue when the user is
    /// logged in and game is not null.
    /// </summary>
    internal void syncGame(MelvizoDemoGame game, string message)
    {
        setNordaVel(game);
    }

    internal bool isOtherPlayerTurnState()
    {
        return (m_tableState == NordaVelTableState.TS_OTHER_PLAYER_TURN);
    }

    internal bool isTableJustCreated()
    {
        return (m_tableState == NordaVelTableState.TS_TABLE_CREATED);
    }

    internal bool isWaitingGameStart()
    {
        return (m_tableState == NordaVelTableState.TS_WAITING_GAME_START);
    }

    internal bool isSittingAndWaiting()
    {
        return (m_tableState == NordaVelTableState.TS_SEAT_SELECTED);
    }

    /// <summary>
    /// Creates playerTurnInfo on first use, then copies ten fields. m_player, m_chipsInfo and
    /// m_chipsState keep whatever values they had before.
    /// </summary>
    internal void setTurnInfo(NordaVelPlayerTurnStruct turnInfo)
    {
        if (null == playerTurnInfo)
        {
            playerTurnInfo = new NordaVelPlayerTurnStruct();
        }
        playerTurnInfo.m_tableId = turnInfo.m_tableId;
        playerTurnInfo.m_index = turnInfo.m_index;
        playerTurnInfo.m_incChaal = turnInfo.m_incChaal;
        playerTurnInfo.m_minChaal = turnInfo.m_minChaal;
        playerTurnInfo.m_maxChaal = turnInfo.m_maxChaal;
        playerTurnInfo.m_dealerMoney = turnInfo.m_dealerMoney;
        playerTurnInfo.m_showSideShowState = turnInfo.m_showSideShowState;
        playerTurnInfo.m_timeoutStartTime = turnInfo.m_timeoutStartTime;
        playerTurnInfo.m_timeoutEndTime = turnInfo.m_timeoutEndTime;
        playerTurnInfo.m_previousPlayer = turnInfo.m_previousPlayer;
    }


    internal void setMyTurn()
    {
        m_tableState = NordaVelTableState.TS_MY_TURN;
    }

    internal void setOtherPlayerTurn()
    {
        m_tableState = NordaVelTableState.TS_OTHER_PLAYER_TURN;
    }

    internal void updateStandUpNextRoundButton()
    {
        
    }

    /// <summary>
    /// Returns -1 when no turn info has been stored; otherwise returns m_index converted with
    /// Convert.ToInt32.
    /// </summary>
    internal int getAnimatingPlayerKey()
    {
        return (null != playerTurnInfo) ? Convert.ToInt32(playerTurnInfo.m_index) : -1;
    }

    /// <summary>
    /// gameUi must be set, since the lookup goes through its 3D table.
    /// </summary>
    internal NordaVelPlayer getNordaVelPlayerForId(string playerId)
    {
          NordaVelPlayer player = gameUi.getNordaVelTable().getPlayerForPlayerId(playerId);
          return player;
    }

    internal void seeCardsResultComes()
    {
        
    }

    internal bool isMyTurn()
    {
        return (m_tableState == NordaVelTableState.TS_MY_TURN);
    }

    internal bool isAnyDialogViewOpened()
    {
        return false;
    }

    internal void showTableStateInfo()
    {
        
    }

    /// <summary>
    /// Records page so Start can replay it, then queues ANIMATE_LOGGEDOUT at the tail.
    /// applyAnimatedMoves dequeues that item without doing anything else.
    /// </summary>
    internal void OnLoggedout(SHOW_PAGE page) {
        showPage_ = page;
        NordaVelAnimations animation2 = new NordaVelAnimations();
        animation2.m_event = NordaVelAnimationEvent.ANIMATE_LOGGEDOUT;
        updateUIOnNetworkEvent(animation2);
    }

    private void OnSendPrivateMessage(System.Object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string> e) {
    }

    private void OnSendPrivateMessageCancelled(System.Object sender, System.EventArgs e) {

    }

    internal void ShowPrivateChatView(NordaVelPlayer playerInfo) {

    }

    public void buyGiftItem(libjingleCSharp.Source.XMPP.Jid toJid, string giftCost, string giftIndex, bool buyToAll) {
    
    }

    public void updateMyMoney(long money) {

    }

    private void LeaderBoardOpenButton(System.Object sender, System.EventArgs e) {

    }


    // Update is called once per frame
    void Update() {
        long currentTime = TimeParser.getCurrentTime();
        // Both the time gate and GameManager readiness must hold; otherwise items stay queued for
        // later frames.
        if (currentTime > getNextTime() && GameManager.Instance.isGameReady())
        {
            // Applies at most one item per frame, and the returned flag is not used.
            applyAnimatedMoves();
        }
        else
        {
 
        }
    }

    /// <summary>
    /// Acts only on the head item. Each case casts item to the payload type its event carries, so a
    /// payload of the wrong type throws InvalidCastException. Events whose case body is empty are
    /// still dequeued. Returns true only when an item was removed.
    /// </summary>
    private bool applyAnimatedMoves()
    {
        bool processed = false;

        if (null == m_animationArray)
        {

        }

        if (m_animationArray.Count > 0)
        {
            NordaVelAnimations itemToProcess = m_animationArray[0];
            switch (itemToProcess.m_event)
            {
                case NordaVelAnimationEvent.ANIMATE_STARTING_NEW_ROUND:
                    {
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_BOOT_INFO_RECEIVED:
                    {
                        BootInfo m_bootDealInfo = (BootInfo)itemToProcess.item;
                        gameUi.animateBootInfoReceived(m_bootDealInfo);
                        
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_PLAYER_TURN_RECEIVED:
                // Turn events and turn-received events share one handler on gameUi.
                case NordaVelAnimationEvent.ANIMATE_PLAYER_TURN:
                    {
                        NordaVelPlayerTurnStruct m_player = (NordaVelPlayerTurnStruct)itemToProcess.item;
                        gameUi.animatePlayerTurn(m_player);
                        break;
                    }

                case NordaVelAnimationEvent.ANIMATE_PLAYER_TURN_UPDATE_RECEIVED:
                    {
                        NordaVelPlayerTurnStruct m_player = (NordaVelPlayerTurnStruct)itemToProcess.item;
                        gameUi.animatePlayerTurnUpdateReceived(m_player);
                        break;
                    }
                     
                case NordaVelAnimationEvent.ANIMATE_PLAYER_AVATAR_UPDATED:
                    {
                        PlayerAvatarData playerAvatarData = (PlayerAvatarData)itemToProcess.item;

                        GameManager.Instance.updatePlayerImages(playerAvatarData);

                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_TABLE_STANDUP:
                    {
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_TABLE_LEAVE_RECEIVED:
                    {
                        string index = (string)itemToProcess.item;
                        gameUi.animateTableLeaveReceived(index);
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_TABLE_UPDATE_RECEIVED:
                    {
                        SeatInfoStruct tableInfoStruct = (SeatInfoStruct)itemToProcess.item;
                        gameUi.animateTableUpdateReceived(tableInfoStruct);
                        break;
                    }

                case NordaVelAnimationEvent.ANIMATE_LEADER_RECEIVED:
                    {
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_PLAYER_INFO_ERROR:
                    {
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_PLAYER_INFO_SUCCESS:
                    {
                        break;
                    }

                case NordaVelAnimationEvent.ANIMATE_WINNER_COMES:
                    {
                        NordaVelResultStruct winner = (NordaVelResultStruct)itemToProcess.item;
                        if (null != GameManager.Instance)
                        {
                            GameManager.Instance.showResult(winner);
                        }
                        break;
                    }
                case NordaVelAnimationEvent.UPDATE_WINNER_SCREEN:
                    {
                        string message = (string) itemToProcess.item;
                        if (null != GameManager.Instance)
                        {
                            GameManager.Instance.UpdateResultScreen(message);
                        }
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_WINNER_RECEIVED:
                    {
                        break;
                    }

                case NordaVelAnimationEvent.ANIMATE_CLEAR_FOR_NEXT_ROUND:
                    {

                        NordaVelResultStruct winner = (NordaVelResultStruct)itemToProcess.item;
                        gameUi.animateClearForNextRound(winner);
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_SHOW_AD:
                    {

                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_GAME_CHAT_ACTION_SET_SUCCESS:
                    {

                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_TABLE_PLAYER_MONEY_UPDATE_RECEIVED:
                    {
                        string getJsonString = (string)itemToProcess.item;
                        gameUi.animatePlayerMoneyUpdate(getJsonString);
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_TOURNAMENT_MESSAGE_RECEIVED:
                    {

                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_TABLE_INFO_DIALOG:
                    {
                        // Needs a boxed bool. startTimeNow(false) runs only for true; a false
                        // payload is just dequeued.
                        bool showButton = (bool)itemToProcess.item;
                        if(showButton)
                            GameManager.Instance.startTimeNow(false);

                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_LOGGEDOUT:
                    {
                        break;
                    }

                    //Variation Events
                case NordaVelAnimationEvent.ANIMATE_CHOOSE_VARIATION_RECEIVED:
                    {
                        ChooseVariationStruct varibaton = (ChooseVariationStruct)itemToProcess.item;
                        gameUi.showVariationMenu(varibaton);
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_SELECTED_VARIATION_RECEIVED:
                    {
                        SelectedVariation selectedVaribaton = (SelectedVariation)itemToProcess.item;
                        gameUi.hideVariationMenu(selectedVaribaton);
                        break;
                    }

                case NordaVelAnimationEvent.ANIMATE_PLAYER_SPAWN:
                    {
                        PlayerSpawnInfo playerSpawnInfo = (PlayerSpawnInfo)itemToProcess.item;
                        // Only a spawn from a saved character consumes a saved slot. Comparing
                        // playerId with the current user decides whether the local or the opponent
                        // list loses the element. Every spawn is then passed to GameManager.
                        if (playerSpawnInfo.isSavedCharacterSpawned)
                        {
                            if (MainApp.m_mainApp.isCurrentUser(playerSpawnInfo.playerId))
                            {
                                game_.myPlayer().removeFromSavedCharList(playerSpawnInfo.elementId);
                            }
                            else 
                            {
                                game_.OpponentPlayer().removeFromSavedCharList(playerSpawnInfo.elementId);
                            }

                        }
                        GameManager.Instance.setCharacterFromServer(playerSpawnInfo);
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_PLAYER_SPELL:
                    {
                        SpellReceivedInfoStruct spellInfo = (SpellReceivedInfoStruct) itemToProcess.item;
                        GameManager.Instance.spellFound(spellInfo);
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_PLAYER_BUY_SPELL_ERROR:
                    {
                        string errorString = (string)itemToProcess.item;
                        GameManager.Instance.StopBuySpellAnimation(errorString);
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_PLAYER_BUY_SAVE_CHAR_SLOT_ERROR:
                    {
                        string errorString = (string)itemToProcess.item;
                        GameManager.Instance.StopBuySaveCharSlotAnimation(errorString);
                        break;
                    }

                case NordaVelAnimationEvent.ANIMATE_PLAYER_BUY_SAVE_CHAR_SLOT_SUCCESS:
                    {
                        break;
                    }

                case NordaVelAnimationEvent.ANIMATE_PLAYER_BUY_SPELL_SUCCESS:
                    {
                        break;
                    }

                case NordaVelAnimationEvent.ANIMATE_TIME_SYNC_RECEIVED:
                    {
                        // The unbox cast needs a boxed int exactly; a boxed long would throw.
                        int sTimeStamp = (int)itemToProcess.item;
                        GameManager.Instance.CheckServerSyncTime(sTimeStamp);
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_START_GAME_RECEIVED:
                    {
                        GameStartStruct gameStart = (GameStartStruct)itemToProcess.item;
                        // Passes true to startTimeNow, while the table-info dialog path passes
                        // false.
                        GameManager.Instance.startTimeNow(true);
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_CHARACTER_DESTROYED_ERROR:
                    {
                        GameManager.Instance.setSyncResultText("SYNC ERROR");
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_CHARACTER_DESTROYEDS_SUCCESS:
                    {
                        CharacterDestroyedInfo destroyedInfo = (CharacterDestroyedInfo)itemToProcess.item;
                        // Only items flagged bToProcess change the sync text; others are dequeued
                        // silently.
                        if (destroyedInfo.bToProcess)
                        {
                            GameManager.Instance.setSyncResultText("SYNC SUCCESS");
                        }
                        break;
                    }

                case NordaVelAnimationEvent.ANIMATE_PLAYER_SPAWN_ERROR:
                    {
                         PlayerSpawnErrorInfo playerSpawnError = (PlayerSpawnErrorInfo)itemToProcess.item;
                         // Shows a notification only for non-empty error text, but GameManager
                         // always receives the error.
                         if (!string.IsNullOrEmpty(playerSpawnError.errorStr))
                         {
                             MainApplication.mApp.showNotification(playerSpawnError.errorStr, true, NotificationType.GENERAL);
                         }
                         GameManager.Instance.setPlayerSpawnError(playerSpawnError);
                         break;
                    }
                case NordaVelAnimationEvent.ANIMATE_PLAYER_SPAWN_SUCCESS:
                    {
                        PlayerSpawnInfo playerSpawn = (PlayerSpawnInfo)itemToProcess.item;
                        // Used cards are removed from both the local player's list and
                        // GameManager's m_GameInfo, so the two lists stay in step.
                        game_.myPlayer().RemoveUsedCardsFromSequenceList(playerSpawn.cardSelected);
                        GameManager.Instance.m_GameInfo.RemoveUsedCardsFromSequenceList(playerSpawn.cardSelected);
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_PLAY_AGAIN_RECEIVED:
                    {
                        GameManager.Instance.OnRematchReceived();
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_PLAY_AGAIN_SUCCESS:
                    {
                       
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_PLAY_AGAIN_ERROR:
                    {
                        string errorStr = (string)itemToProcess.item;
                        MainApplication.mApp.showNotification(errorStr, true, NotificationType.GENERAL);
                        // After showing the notification, leaves the table when a game instance
                        // exists.
                        if (null != NordaVel.Game.MelvizoDemoGame.getInstance())
                        {
                            NordaVel.Game.MelvizoDemoGame.getInstance().leaveTable();
                        }
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_CANCEL_REMATCH_ERROR:
                    {
                        string errorStr = (string)itemToProcess.item;
                        MainApplication.mApp.showNotification(errorStr, true, NotificationType.GENERAL);
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_CANCEL_REMATCH_SUCCESS:
                    {

                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_PLAYER_SAVE_ERROR:
                    {
                         PlayerSpawnErrorInfo playerSaveError = (PlayerSpawnErrorInfo)itemToProcess.item;
                         if (!string.IsNullOrEmpty(playerSaveError.errorStr))
                         {
                             MainApplication.mApp.showNotification(playerSaveError.errorStr, true, NotificationType.GENERAL);
                         }
                         GameManager.Instance.setCharacterSaveError(playerSaveError);
                        break;
                    }
                case NordaVelAnimationEvent.ANIMATE_PLAYER_SAVE_SUCCESS:
                    {
                        SaveCharacterStruct saveCharacter = (SaveCharacterStruct)itemToProcess.item;
                        // Same double removal as a successful spawn, followed by passing the saved
                        // character to GameManager.
                        game_.myPlayer().RemoveUsedCardsFromSequenceList(saveCharacter.cardSelected);
                        GameManager.Instance.m_GameInfo.RemoveUsedCardsFromSequenceList(saveCharacter.cardSelected);
                        
                        GameManager.Instance.setSavedChar(saveCharacter);
                        break;
                    }

                case NordaVelAnimationEvent.TUTORIAL_SHOW_WELCOM:
                    {
                        TutorialEventStruct tutorData = (TutorialEventStruct)itemToProcess.item;
                        GameManager.Instance.showTutorialWelcome(tutorData);
                        break;
                    }

                case NordaVelAnimationEvent.TUTORIAL_SHOW_AIM:
                    {
                        TutorialEventStruct tutorData = (TutorialEventStruct)itemToProcess.item;
                        GameManager.Instance.showTutorialAim(tutorData);
                        break;
                    }

                case NordaVelAnimationEvent.TUTORIAL_OPEN_CARDS:
                    {
                        TutorialEventStruct tutorData = (TutorialEventStruct)itemToProcess.item;
                        GameManager.Instance.showTutorialOpenCards(tutorData);

                        break;
                    }
                case NordaVelAnimationEvent.TUTORIAL_SELECT_CARDS:
                    {
                        TutorialEventStruct tutorData = (TutorialEventStruct)itemToProcess.item;
                        GameManager.Instance.showTutorialSelectCards(tutorData);
                        break;
                    }
                case NordaVelAnimationEvent.TUTORIAL_SPELL:
                    {
                        TutorialEventStruct tutorData = (TutorialEventStruct)itemToProcess.item;
                        GameManager.Instance.showTutorialSpell(tutorData);
                        break;
                    }
                case NordaVelAnimationEvent.TUTORIAL_END:
                    {
                        TutorialEventStruct tutorData = (TutorialEventStruct)itemToProcess.item;
                        GameManager.Instance.showTutorialEnd(tutorData);
                        break;
                    }
                case NordaVelAnimationEvent.HIDE_GAME_TABLE:
                    {
                        GameManager.Instance.hideRematchReceived();
                        // From here on getInstance returns null. Destroy(this) removes only this
                        // component, not its GameObject. Unity defers the destruction until later
                        // in the frame, so the Remove below still runs, and OnDestroy follows
                        // afterwards.
                        Instance = null;
                        Destroy(this);
                        break;
                    }
                default:
                    break;
            }
            // Dequeue only after the handler returns, so an item is never lost mid-dispatch; if a
            // handler throws, the same item stays at the head and is retried on the next frame.
            // The fast path inserts at index 0, so a fast item queued during a handler lands ahead
            // of the current one; the processed item is removed by reference so the fast item stays.
            m_animationArray.Remove(itemToProcess);
            // Set only after the item has been removed.
            processed = true;
        }

        return processed;
    }
    
    /// <summary>
    /// Clears Instance again, which also covers destruction that did not come from a
    /// HIDE_GAME_TABLE item, and detaches OnRejoinTableError.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
        MainApp.m_mainApp.OnRejoinTableError -= OnRejoinTableError;
    }
}
