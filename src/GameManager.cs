/*
 * Runs the in-match side of a two-player lane battle as a fixed-step simulation kept in step with
 * a game server, and connects it to the gameplay UI. The current tick is the wall-clock time
 * elapsed since startTimeLong divided by deltaTimeSimulation. While RUNNING, each Update advances
 * lastSimulationDT one tick at a time until it catches up; each tick rebuilds the lanes, applies
 * spells, resolves fights and movement, expires spells, records a text snapshot and checks for
 * game over. Server input arrives through setTableInfo (the full table at start or rejoin, needed
 * before any simulation), setCharacterFromServer (new units, possibly rolling players back) and
 * CheckServerSyncTime (clock jumps). Snapshots collect in dtLoggerMap and are sent to the server
 * in batches through sendCharacterDestroyed.
 */
using Analytics;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using NordaVel.Game;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using NordaVel.ThirdPartyHandler;
using NordaVel.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public UnityEngine.Texture[] arenaArray;

    /// <summary>
    /// setArenaImage swaps this material's mainTexture at runtime, so every renderer that shares
    /// the material shows the new arena picture.
    /// </summary>
    public Material arenaMaterial;

    public GamePlayUI gamePlayUI;

    public GameObject cameraObj_zeroAngle, cameraObj_rotateAngle;

    /// <summary>
    /// Set in resetAllCharactersInfo as the highest health among both players' characters divided
    /// by 10 with integer division. For example, a top health of 250 gives 25 per dot, and a top
    /// health under 10 gives 0.
    /// </summary>
    public int singleHealthDotValue { get; private set; } // value of one dot on health bar, it depends on max health value

    /// <summary>
    /// Set only by rotateCamera: an angle of exactly 0 makes this player FORWARD and the opponent
    /// BACKWARD, and any other angle swaps them. OnMyPlayerPlaced ignores taps whose direction is
    /// not m_direction, and activateBuilding keeps only the buildings facing m_direction active.
    /// </summary>
    public DirectionEnum m_direction, opponentDirection;

    /// <summary>
    /// lastSimulationDT is the last tick that has been fully simulated, and the catch-up loop runs
    /// until it reaches dtCount. m_serverSimulatedDT is the last tick the server reported; it is
    /// compared with lastSimulationDT to decide whether to pause.
    /// </summary>
    int lastSimulationDT, m_serverSimulatedDT;
    /// <summary>
    /// Length of one tick in the units returned by TimeParser.getCurrentTime. It is copied from the
    /// table in setTableInfo, and updateTime divides by it, so it must be nonzero before the first
    /// updateTime call.
    /// </summary>
    public int deltaTimeSimulation { get; private set; }
    const int INT_MAX = 99999999;
    public const int TOTAL_LANE_DIST = 9379;
    const int LOG_LINE_TO_SEND = 60;
    /// <summary>
    /// startLogDT and endLogDT bound the window of ticks (startLogDT, endLogDT] whose snapshot text
    /// checkForGameOver sends next. After each send, startLogDT advances to endLogDT, so no tick is
    /// sent twice.
    /// </summary>
    int startLogDT = 0;
    int endLogDT = 0;

    float startTime;
    /// <summary>
    /// Reference moment of tick 0. Moving it earlier makes the computed tick jump ahead, which is
    /// how setTableInfo resumes mid-game and UpdateToDT catches up with the server.
    /// </summary>
    public long startTimeLong;
    /// <summary>
    /// dtMilliLong is the time elapsed since startTimeLong. dtCount is the number of whole ticks in
    /// it, and dt is dtCount scaled back to time, so dt always falls on a tick boundary.
    /// </summary>
    public long dtMilliLong;
    public int dtCount;
    int dt;
    public GameState gameState { get; private set; }
    /// <summary>
    /// Assigned in Awake and cleared in OnDisable. Other objects, and showResult, reach the manager
    /// through it, so it is null while the manager is disabled.
    /// </summary>
    public static GameManager Instance { get; private set; }
    public List<RedPlayer> playerList { get; private set; }
    public List<ImmediateSpell> spellList { get; private set; }
    /// <summary>
    /// Queue for deferred removal. Players found dead or invalid during iteration of playerList or
    /// a lane list are added here and removed afterwards by removeUnusedCharacters, which avoids
    /// changing a list while it is being enumerated.
    /// </summary>
    public List<RedPlayer> playerListToRemove { get; private set; }
    /// <summary>
    /// Rebuilt by resetAllCharactersInfo from this player's characters that have card combinations,
    /// holding each element id, its sorted combinations and its allowed hand type.
    /// </summary>
    public List<SpecialCharacterCardStruct> specialCharacters { get; private set; }
    /// <summary>
    /// The server's list of characters alive at the time of the last table info.
    /// setPlayerAccordingToTable uses it as the authority when rebuilding players after a rejoin.
    /// </summary>
    public List<PlayerSpawnInfo> currentActiveCharacterList { get; private set; }
    /// <summary>
    /// Both are copies of the table's player objects made in setTableInfo. Scores, indices and
    /// saved-character lists are then changed on these copies, not on the table's originals.
    /// </summary>
    public NordaVel.Game.NordaVelPlayer m_GameInfo { get; private set; }
    public NordaVel.Game.NordaVelPlayer opponentGameInfo { get; private set; }

    /// <summary>
    /// Recorded by changeState when entering PAUSE so that ResumeGame can return to the state that
    /// was interrupted.
    /// </summary>
    GameState previousGameState;
    DelayCounter delayCounter;

    /// <summary>
    /// Per-building-pair player lists picked by getPlayerListFromBuildingId: buildings 1 and 4
    /// share the first list, 2 and 5 the second, 3 and 6 the third.
    /// </summary>
    List<RedPlayer> rightBuildingPlayersList;
    List<RedPlayer> centerBuildingPlayersList;
    List<RedPlayer> leftBuildingPlayersList;

    /// <summary>
    /// Maps a simulation tick to the snapshot text produced for it by PrintDTStateToFile.
    /// checkForGameOver reads ranges of it when uploading to the server.
    /// </summary>
    Dictionary<int, string> dtLoggerMap = new Dictionary<int, string>();
    /// <summary>
    /// Compared by shouldPlayerBeUpdated against a player's building id and against the opposite
    /// building id.
    /// </summary>
    int toBeUpdateLaneId;

    public GameObject explosionPrefab;
    public GameObject speedAnimPrefabFront, speedAnimPrefabBack;
    public GameObject playerSpawnedParticle;
    public GameObject poisionPrefab, poisionPrefabOpponent;
    public GameObject healthPfxPrefab, healthPfxPrefabOpponent;

    public GameObject freezePfxPrefab, freezePfxPrefabOpponent;
    public GameObject stormPfxPrefab, stormPfxPrefabOpponent;

    /// <summary>
    /// Start replaces this with every Building found in the scene, before activateBuilding hides
    /// the ones facing away. Spawn positions and building lookups search this array.
    /// </summary>
    Building[] buildingArray = new Building[6];

    float testSclaeValue = 0.5f;
    /// <summary>
    /// Debug maps keyed by the numeric card id. They feed PrintDTStateToFile, which walks them in
    /// ascending key order. Dead players are dropped from the player map once their final line has
    /// been written.
    /// </summary>
    Dictionary<int, RedPlayer> playerListToDebug = new Dictionary<int, RedPlayer>();
    Dictionary<int, ImmediateSpell> spellListToDebug = new Dictionary<int, ImmediateSpell>();
    /// <summary>
    /// Running count of cards this client has placed. setTableInfo seeds it with the number of dead
    /// characters plus currently active characters. sendMyPlayerSelectedInfo increments it before
    /// each spawn, and setUniqueCardId combines it with the player index to form the card id.
    /// </summary>
    int tempcounter;

    /// <summary>
    /// Tuning values with local defaults. setTableInfo overrides each one only when the table
    /// supplies a nonzero value. SYNC_TIME_FOR_DELAY is both the packet lag in ticks that forces a
    /// rejoin and the number of ticks a dead player is kept before removal.
    /// </summary>
    int FIGHT_DISTANCE = GameConst.FIGHT_DISTANCE;
    int SYNC_TIME_FOR_DELAY = 50;
    int MAX_SIMUL_TIME_DIFF_DT = 30;
    int ALLOWED_DT_DIFF_CLIENT_SERVER = 15;
    int MIN_DT_DIFFERENCE_TO_REFLECT_UI = 5;
    public int gameSpeed = 1;
    public Sprite emptyHealthSprite;
    public Sprite fillHealthSprite;
    public Sprite processingHealthSprite;
    public Sprite health2xSprite;

    /// <summary>
    /// Set by updateTime when dt differs from debugDtPrinted, the tick last recorded by
    /// PrintDTStateToFile.
    /// </summary>
    public bool isFrameUpdated = false;
    int debugDtPrinted = 0;
    /// <summary>
    /// Lane id to Lane. Lanes are created on first use by GetLaneObjectForBUildingID and then
    /// cleared and refilled every tick rather than recreated.
    /// </summary>
    Dictionary<int, Lane> laneList = new Dictionary<int, Lane>();
    /// <summary>
    /// Set by reSyncGameState on a running table. On the next Update, players are rebuilt from the
    /// table instead of simulated for that frame, and the flag is cleared.
    /// </summary>
    bool isResynRequired = false;
    bool isStartTimeReceived = false;
    public struct DelayCounter
    {
        public DateTime time_;
        public float delayCount;
    }

    private void Awake()
    {
        // Set in Awake rather than Start so that other components' Start methods can already reach
        // the manager through Instance.
        Instance = this;
    }

    void Start()
    {
        // Resets all per-match collections and enters START. The startTimeLong set here is
        // provisional; setTableInfo or startTimeNow replace it before any tick is simulated.
        MainApplication.mApp.disableRoyalSceneSync();
        MainApplication.mApp.matchMakingcontroller.DeactivatePanel();
        playerListToRemove = new List<RedPlayer>();
        laneList = new Dictionary<int, Lane>();
        spellList = new List<ImmediateSpell>();
        currentActiveCharacterList = new List<PlayerSpawnInfo>();
        playerListToDebug = new Dictionary<int, RedPlayer>();
        spellListToDebug = new Dictionary<int, ImmediateSpell>();
        delayCounter = new DelayCounter();
        rightBuildingPlayersList = new List<RedPlayer>();
        centerBuildingPlayersList = new List<RedPlayer>();
        leftBuildingPlayersList = new List<RedPlayer>();
        gameState = GameState.START;
        playerList = new List<RedPlayer>();
        startTimeLong = TimeParser.getCurrentTime();
        buildingArray = FindObjectsOfType(typeof(Building)) as Building[];

    }

    /// <summary>
    /// Handler for the arena image download event. It ignores the event payload and re-applies the
    /// arena id stored by setTableInfo, so the newly downloaded texture replaces the fallback.
    /// </summary>
    void resetArenaimage(System.Object sender, TalkEventArgs.GenericEventArgs1<int> e)
    {
        setArenaImage(arenaId);
    }

    int arenaId;
    /// <summary>
    /// Ids below 1 are clamped to 1. When no texture is available for the id, the built-in
    /// "Arena/1" resource is used instead.
    /// </summary>
    void setArenaImage(int arenaId)
    {
        if (arenaId < 1)
            arenaId = 1;

        Texture texture = Util.getArenaTexture(arenaId);
        
        if (texture == null)
        {
            texture = Resources.Load("Arena/1") as Texture2D;
        }
        
        arenaMaterial.mainTexture = null;
        arenaMaterial.mainTexture = texture;
    }


    void Update() {
        // Nothing runs until the view controller exists. On a frame flagged for resync, the
        // players are reconciled with the table instead of simulated, and the resync tick is
        // recorded with a rejoin marker.
        if(NordaVelViewController.getInstance() == null)
        {
            return;
        }

    if (!isResynRequired)
        {
            updateState();
        }
        else
        {
            setPlayerAccordingToTable();
            isResynRequired = false;
            PrintDTStateToFile(lastSimulationDT, true);
        }
    
    }

    /// <summary>
    /// Builds the snapshot text for one tick and stores it in dtLoggerMap. An earlier entry for the
    /// same tick is removed first, so a tick re-simulated after a rollback replaces its old text.
    /// Spells that have started and are not destroyed come first, then players whose ready time has
    /// been reached, each group in ascending card-id order so the output does not depend on
    /// insertion order. Nothing is recorded without a MelvizoDemoGame instance, and an empty result
    /// is not stored.
    /// </summary>
    void PrintDTStateToFile(int simulationDT, bool IsRejoin_ = false)
    {
        if (dtLoggerMap.ContainsKey(simulationDT))
        {
            dtLoggerMap.Remove(simulationDT);
        }
        if (MelvizoDemoGame.getInstance() != null)
        {
            string path = Application.persistentDataPath + "/serverSync" + MelvizoDemoGame.getInstance().tableId + ".txt";

            List<int> deadPlayer = new List<int>();
            string line = string.Empty;
            if (IsRejoin_)
            {
                // On a rejoin the snapshot begins with a "tick,rejoin" marker line, so the
                // uploaded log shows where the state was reset.
                line = simulationDT + ",rejoin" + Environment.NewLine;
            }
           foreach( var el in spellListToDebug.OrderBy(i=>i.Key) )
            {
                if (el.Value.startTime <= simulationDT && !el.Value.isSpellDestroyed(simulationDT))
                {
                    line += el.Value.writeDataToFileForServer(simulationDT);
                    line += Environment.NewLine;
                }
            }

            if (playerListToDebug.Count > 0) {
                foreach (var el in playerListToDebug.OrderBy(i=>i.Key)) {
                    if (el.Value.StartReadyStateTime <= simulationDT)
                    {
                        line += el.Value.writeDataToFileForServer(simulationDT);
                        line += Environment.NewLine;
                    }
                    // A dead player still gets its line for this tick and is only removed from the
                    // debug map afterwards, through a separate list because the map is being
                    // enumerated.
                    if (el.Value.isDead()) {
                        deadPlayer.Add(el.Key);
                    }
                }
                foreach (var id in deadPlayer) {
                    playerListToDebug.Remove(id);
                }
            }
            if (!String.IsNullOrEmpty(line))
            {
                dtLoggerMap.Add(simulationDT, line);
            }
            debugDtPrinted = simulationDT;
        }
    }

    /// <summary>
    /// Unsubscribes from the same three events that OnEnable subscribes to, under the same guard.
    /// If CurrentUser was null when the manager was enabled, nothing was subscribed and nothing is
    /// removed here.
    /// </summary>
    void OnDisable()
    {
        Instance = null;
       if (MainApp.m_mainApp != null && MainApp.m_mainApp.CurrentUser != null)
        {
            MainApp.m_mainApp.CurrentUser.PropertyChanged -= CurrentUser_PropertyChanged;
            MainApp.m_mainApp.getAppDelegate().OnOpponentLeft -= OnOpponentLeft;

            MainApp.m_mainApp.OnArenaImageDownload -= resetArenaimage;
        }
    }

    void OnEnable()
    {
        if (MainApp.m_mainApp != null && MainApp.m_mainApp.CurrentUser != null)
        {
            MainApp.m_mainApp.CurrentUser.PropertyChanged += CurrentUser_PropertyChanged;
            MainApp.m_mainApp.getAppDelegate().OnOpponentLeft += OnOpponentLeft;

            MainApp.m_mainApp.OnArenaImageDownload += resetArenaimage;
        }
    }

    /// <summary>
    /// Any property change on the current user refreshes the player info shown in the gameplay UI.
    /// </summary>
    private void CurrentUser_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if(gamePlayUI != null )
        {
            gamePlayUI.updateCurrentUserInfo();
        }
    }

    /// <summary>
    /// Derives the clock values from wall time. For example, with startTimeLong 1000, a current
    /// time of 1530 and deltaTimeSimulation 50, dtMilliLong is 530, dtCount is 10 (integer
    /// division) and dt is 500.
    /// </summary>
    private void updateTime(bool isIncludeTimeAdjust = true)
    {
        dtMilliLong = TimeParser.getCurrentTime() - startTimeLong;
        dtCount = (int)(dtMilliLong / deltaTimeSimulation);
        dt = dtCount * deltaTimeSimulation;
        if (debugDtPrinted != dt) {
            isFrameUpdated = true;
        }
        else
            isFrameUpdated = false;
    }

    private void pauseEditor()
    {
    }


    /// <summary>
    /// Returns true unconditionally, so the START state waits only for the UI to be ready.
    /// </summary>
    private bool IsBuildingInitialized()
    {
        return true;
    }

    public bool isGameReady()
    {
        return !(gameState == GameState.START);
    }

    /// <summary>
    /// Per-frame state machine. Any exception thrown inside a state handler is caught and
    /// discarded, so that frame's work is abandoned and the next frame tries again from the current
    /// state.
    /// </summary>
    private void updateState()
    {
        try
        {
            switch (gameState)
            {
                case GameState.START:
                    // The table is loaded once the UI is ready and the game is not in its rematch
                    // state, and the previous sync file for this table is deleted. setTableInfo
                    // can already move the state on, which is why START is checked again before
                    // choosing between READY and RUNNING.
                    if (gamePlayUI.IsUIReady() && IsBuildingInitialized())
                    {
                        if (NordaVelViewController.getInstance() != null && NordaVelViewController.getInstance().game_ != null && NordaVelViewController.getInstance().game_.getGameState() != NordaVelState.GAMESTATE_GAME_REMATCH)
                        {
                            MelvizoDemoGame game = NordaVelViewController.getInstance().game_;

                            setTableInfo(NordaVelViewController.getInstance().game_, true);

                            if (MelvizoDemoGame.getInstance() != null)
                            {
                                string path = Application.persistentDataPath + "/serverSync" + MelvizoDemoGame.getInstance().tableId + ".txt";
                                if (File.Exists(path))
                                {
                                    File.Delete(path);
                                }
                            }

                            if (gameState == GameState.START)
                            {
                                // Only a fresh non-tutorial game starting at tick 0 waits in
                                // READY. A rejoin into a running table, or a tutorial, goes
                                // straight to RUNNING.
                                if (lastSimulationDT == 0 && !isTutorialActivated())
                                {
                                    changeState(GameState.READY);
                                }
                                else
                                {
                                    changeState(GameState.RUNNING);
                                }
                            }
                        }
                        else
                        {
                            // Without a usable game, for example while it is flagged for rematch
                            // after clearData, the start timer is hidden and only the opponent's
                            // info is shown.
                            gamePlayUI.setGameStartingTimer(false);
                            gamePlayUI.setPlayerInfo(opponentGameInfo);
                        }
                    }
                    break;
                case GameState.READY:
                    // READY only shows the countdown. The manager leaves READY through
                    // startTimeNow or another changeState call.
                    gamePlayUI.setGameStartingTimer(true);
                    break;
                case GameState.PAUSE:
                    // showNetworkLoading requests PAUSE again every frame. changeState ignores a
                    // request for the current state, so previousGameState is not overwritten while
                    // paused.
                    showNetworkLoading("Delay encounter . Waiting for server ");
                    break;
                case GameState.RUNNING:
                    if (true)
                    {
                        int playerId = 0;
                        // The clock is refreshed first so that simulatePlayers catches up to the
                        // current tick.
                        updateTime();
                        simulatePlayers();
                    }
                    break;

                case GameState.RESULT:
                    break;
                case GameState.KILL:
                    break;
            }

        }
        catch (Exception e)
        {
        }

    }

    /// <summary>
    /// Lanes are numbered from 1. Building i+1 and its opposite building both map to lane i+1; for
    /// example, building 5 is the opposite of 2 and maps to lane 2. An id matching no lane gives 0.
    /// </summary>
    public int getLaneIdFromBuidlingId(int buildingId_)
    {
        int laneId = 0;
        for(int i=0; i<GameConst.lane_count; i++)
        {
            int leftBuildingId = (i + 1);
            if(buildingId_ == leftBuildingId || buildingId_ == getOppositeBuildingId(leftBuildingId))
                laneId = (i+1);
        }
        return laneId;
    }

    /// <summary>
    /// Returns the Lane for the building's lane, creating and registering it on first use. Unknown
    /// buildings all share lane 0.
    /// </summary>
    Lane GetLaneObjectForBUildingID(int buildingId)
    {

        int laneId = getLaneIdFromBuidlingId(buildingId);
        Lane lane = null;
        if (laneList.TryGetValue(laneId, out lane))
        {
        }
        else
        {
            lane = new Lane();
            laneList.Add(laneId, lane);
        }
        return lane;
    }

    /// <summary>
    /// Returns the current time rounded down to a tick boundary, not the tick index; GetCurrentDT
    /// returns the index.
    /// </summary>
    public int getTimeAccordingToInterval()
    {
        return dt;
    }

    /// <summary>
    /// Returns true when the check is disabled, or when the building, or its opposite, equals
    /// toBeUpdateLaneId.
    /// </summary>
    public bool shouldPlayerBeUpdated(int playerBuildingId, bool isCheckdBuildingIdCheck)
    {
        if (!isCheckdBuildingIdCheck || playerBuildingId == toBeUpdateLaneId || getOppositeBuildingId(playerBuildingId) == toBeUpdateLaneId)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Catch-up loop: every missed tick is simulated in the same fixed order, so a frame arriving
    /// five ticks late runs the body five times. The loop does not look at gameState, so a game
    /// over reached mid-loop still lets the remaining ticks run. Drawing happens once, for the
    /// final tick only.
    /// </summary>
    void simulatePlayers()
    {
        int deltaTime = GetCurrentDT();
        while (deltaTime > lastSimulationDT)
        {
            lastSimulationDT++;
            createLaneList();
            simulateSpells(laneList, lastSimulationDT);
            simulateLanes(laneList,  lastSimulationDT);
            removeDeadSpells(laneList, lastSimulationDT);
            PrintDTStateToFile(lastSimulationDT);
            checkForGameOver();
        }
        ShowNetworkIconIfLowServerTime(lastSimulationDT);
        foreach (RedPlayer player_ in playerList)
        {
            player_.DrawObject(lastSimulationDT);
        }
        gamePlayUI.m_update();
    }

    /// <summary>
    /// Skipped in tutorials and outside RUNNING, so once the manager has paused it is not called
    /// again until something else restores RUNNING. If the server is not too far off,
    /// RestoreSimulation runs every frame; it cancels any pending timeout and hides the loading UI.
    /// </summary>
    void ShowNetworkIconIfLowServerTime(int lastSimulationTime)
    {
        if (isTutorialActivated())
            return;
        if (gameState != GameState.RUNNING)
            return;
        if (IsServerTimeBehind(lastSimulationTime))
        {
            PauseSimulation();
        }
        else {
            RestoreSimulation();
        }
    }

    /// <summary>
    /// Current tick index as computed by updateTime. The catch-up loop and the server delay checks
    /// measure against it.
    /// </summary>
    public int GetCurrentDT()
    {
        return dtCount;
    }

    /// <summary>
    /// Lanes are emptied, not discarded, and then refilled from playerList. Spells and dead players
    /// are left out, so fights and movement only ever see living units.
    /// </summary>
    void createLaneList()
    {
        foreach (KeyValuePair<int, Lane> keyValue in laneList)
        {
            keyValue.Value.ClearData();
        }
        foreach (RedPlayer player_ in playerList)
        {
            Lane lane = GetLaneObjectForBUildingID(player_.buildingId);
            if (player_.elementType != ElementType.SPELL && !player_.isDead())
                lane.AddPlayer(player_);

        }
    }

    void simulateSpells(Dictionary<int,Lane> laneList, int simulationDT) {
        foreach (ImmediateSpell spell in spellList)
        {
            spell.Process(laneList,simulationDT);
        }
    }

    /// <summary>
    /// For each spell that has spawned and is still alive, ResetCharacterProp is applied to every
    /// unit in the spell's lane every tick. Once a spell is destroyed, the units in its lane have
    /// particles cleared and freezing undone before DestroySpell runs. This step follows
    /// simulateLanes, so the lane lists still hold this tick's units.
    /// </summary>
    void removeDeadSpells(Dictionary<int, Lane> laneList, int simulationDT)
    {
        // Remove Immediate speel From Eachlane
        foreach (ImmediateSpell spell in spellList)
        {
            int laneId = spell.getLaneId();
            if (!spell.isSpellDestroyed(simulationDT) && spell.isReadyToSpawn(simulationDT))
            { 

                foreach (KeyValuePair<int, Lane> keyValue in laneList)
                {
                    if (keyValue.Key == laneId)
                    {
                        foreach (RedPlayer players_ in keyValue.Value.playersList)
                        {
                            spell.ResetCharacterProp(players_, simulationDT);
                        }
                    }
                }
            }
            if (spell.isSpellDestroyed(simulationDT))
            {
                foreach (KeyValuePair<int, Lane> keyValue in laneList)
                {
                    if (keyValue.Key == laneId)
                    {
                        foreach (RedPlayer players_ in keyValue.Value.playersList)
                        {
                            spell.resetCharacterParticle(players_, simulationDT);
                            players_.freezeSimulation(false, false);
                            players_.showFreezeAnim(false);
                        }
                    }
                }
                spell.DestroySpell();
            }
        }

    }

    /// <summary>
    /// In each lane at most one opposing pair fights per tick, and every other unit moves. A unit
    /// that dies this tick before reaching the end of the lane releases its minions. Dead units are
    /// queued for removal only after SYNC_TIME_FOR_DELAY + 1 ticks: with 50 and a death at tick
    /// 100, removal starts at tick 152. That matches the deepest rollback setCharacterFromServer
    /// performs before it rejoins instead.
    /// </summary>
    void simulateLanes(Dictionary<int, Lane> laneList, int simulationDT)
    { 
        foreach (KeyValuePair<int, Lane> keyValue in laneList)
        {
            Lane laneData = keyValue.Value;
            RedPlayer FightChar1 = null;
            RedPlayer FightChar2 = null;
            bool isFightInProgress = findFightingCharacter(laneData, out FightChar1, out FightChar2, simulationDT);
            if (isFightInProgress)
            {
                ProcessFights(FightChar1, FightChar2,  simulationDT);
            }
            foreach (RedPlayer player_ in laneData.playersList)
            {
                if (!(isFightInProgress && (player_.character_id.Equals(FightChar1.character_id) || player_.character_id.Equals(FightChar2.character_id))))
                    MovePlayer(player_, isFightInProgress, FightChar1, FightChar2, simulationDT);
                if (player_.isDead() && player_.deathTime == simulationDT && player_.getDistanceCovered() < GameConst.TOTAL_LANE_DIST)
                {
                    addCharacterFromSpecialCharacter(player_);
                }
                if (player_.isDead() && player_.deathTime + SYNC_TIME_FOR_DELAY + 1 < simulationDT)
                {
                    playerListToRemove.Add(player_);
                }
            }
        }

        // The snapshot for this tick is saved before the queued units are destroyed, so ResetToDT
        // can later restore players as they were at this tick.
        SaveState(simulationDT);
        removeUnusedCharacters();
    }

    /// <summary>
    /// When a unit with a minion type dies, that many minions are spawned. The count is used as the
    /// number of lanes to fill.
    /// </summary>
    void addCharacterFromSpecialCharacter(RedPlayer parentInfo_)
    {
        playerInfo info = getPlayerInfoOfType(parentInfo_.elementId, parentInfo_.IsMe);
        if (info.minnionId > 0)
        {
            activateMinnionsFromSpecialCharacter(parentInfo_, info.minnionId, info.minnionCount);         
        }
    }

    /// <summary>
    /// Minions spawn at the tick after the parent's death. The first one uses the parent's building
    /// and distance; each further one goes to the next building on the same side, starting at
    /// distance 0. Card ids are the parent's numeric id plus buildingId*100; for example, parent
    /// "1005" on building 2 gives 1205 and then 1305. One spawn-info object is reused and changed
    /// between spawns.
    /// </summary>
    void activateMinnionsFromSpecialCharacter(RedPlayer parentInfo_, int minnionsId_, int totalLanesToBeActivated_)
    {
        PlayerSpawnInfo spawnInfo_ = new PlayerSpawnInfo();
        bool isMe = MainApp.m_mainApp.isCurrentUser(parentInfo_.player_Friend_id);
        playerInfo info = getPlayerInfoOfType(minnionsId_, isMe);
        if (info == null)
            return;
        
        spawnInfo_.elementId = minnionsId_;
        spawnInfo_.playerId = parentInfo_.player_Friend_id;
        spawnInfo_.dtCount = parentInfo_.deathTime + 1;
        spawnInfo_.spawnTime = spawnInfo_.dtCount;
        spawnInfo_.distanceCovered = parentInfo_.getDistanceCovered();
        spawnInfo_.health = info.health;

        for (int i = 0; i < totalLanesToBeActivated_; i++)
        {
            spawnInfo_.buildingId = i == 0 ? parentInfo_.buildingId : getNextBuildingId(spawnInfo_.buildingId);

            int temp = 0;
            int.TryParse(parentInfo_.character_id, out temp);
            temp += spawnInfo_.buildingId * 100;
            spawnInfo_.cardId = temp.ToString();
            InstantiateSyncCharacter(spawnInfo_, true);
            spawnInfo_.distanceCovered = 0;
        }
    }

    /// <summary>
    /// Cycles through the buildings on one side: 1→2→3→1 and 4→5→6→4.
    /// </summary>
    int getNextBuildingId(int currentBuildId_)
    {
        if (currentBuildId_ > 3)
        {
            currentBuildId_++;
            if (currentBuildId_ > 6)
            {
                currentBuildId_ = 4;
            }
        }
        else
        {
            currentBuildId_++;
            if (currentBuildId_ > (3))
            {
                currentBuildId_ = 1;
            }
        }
        return currentBuildId_;
    }

    /// <summary>
    /// Removes each queued unit from the lists and destroys it, then empties the queue so the next
    /// tick starts clean.
    /// </summary>
    void removeUnusedCharacters()
    {
        foreach (RedPlayer player_ in playerListToRemove)
        {
            removePlayerFromList(player_);
            player_.KillMe();
        }
        playerListToRemove.Clear();
    }

    void SaveState(int savedDT)
    {
        foreach (RedPlayer player_ in playerList)
        {
            player_.saveData(savedDT);
        }
    }

    /// <summary>
    /// A unit moves only after its ready time and while alive. During a fight in its lane, a unit
    /// moves only if its own side's fighter is ahead by more than one step. For example, with speed
    /// 20, a gap of 10 keeps it in place and a gap of 30 lets it advance, so followers stack up
    /// behind the fighter.
    /// </summary>
    void MovePlayer(RedPlayer player_, bool isFightInProgress, RedPlayer FightChar1, RedPlayer FightChar2, int simulationDT)
    {
        if (player_.StartReadyStateTime < simulationDT && !player_.isDead())
        {
            if (!isFightInProgress)
            {
                player_.MovePlayer(simulationDT);
            }
            else
            {
                RedPlayer movingChar = (player_.IsMe == FightChar1.IsMe) ? FightChar1 : FightChar2;
                int playerPosition = UnityEngine.Mathf.RoundToInt(UnityEngine.Mathf.Abs(player_.initialPos.z - player_.m_position.z));
                int movingCharPosition = UnityEngine.Mathf.RoundToInt(UnityEngine.Mathf.Abs(movingChar.initialPos.z - movingChar.m_position.z));
                if ((movingCharPosition - playerPosition) > player_.getMoveSpeed())
                {
                    player_.MovePlayer(simulationDT);
                }
            }
        }
    }

    /// <summary>
    /// The gap between two units is the lane length minus the sum of the distances both have
    /// covered, because they walk from opposite ends; for example, 9379 − (4000 + 5000) = 379.
    /// Among spawned, living pairs within FIGHT_DISTANCE, the smallest gap wins. A tie goes to the
    /// opponent with the lower numeric card id, so every client picks the same pair.
    /// </summary>
    bool findFightingCharacter(Lane laneData, out RedPlayer playerA, out RedPlayer playerB, int simulationDT)
    {
        playerA = null;
        playerB = null;
        int closestFightingDist = GameConst.INT_MAX;
        string closestPlayerCharacterId = "0";
        foreach (RedPlayer userPlayer_ in laneData.playersList)
        {
            if (userPlayer_.IsMe && userPlayer_.checkIfPlayerReadyToSpawn(simulationDT, false))
            {
                if (!userPlayer_.isDead())
                {
                    foreach (RedPlayer opponentPlayer_ in laneData.playersList)
                    {
                        if (!opponentPlayer_.IsMe && opponentPlayer_.checkIfPlayerReadyToSpawn(simulationDT, false))
                        {
                            if (!opponentPlayer_.isDead())
                            {
                                int distance = UnityEngine.Mathf.RoundToInt(UnityEngine.Mathf.Abs(userPlayer_.initialPos.z - userPlayer_.m_position.z) + UnityEngine.Mathf.Abs(opponentPlayer_.initialPos.z - opponentPlayer_.m_position.z));
                                distance = GameConst.TOTAL_LANE_DIST - distance;
                                if (distance <= FIGHT_DISTANCE)
                                {
                                    if (distance < closestFightingDist)
                                    {
                                        closestFightingDist = distance;
                                        playerA = userPlayer_;
                                        playerB = opponentPlayer_;
                                        closestPlayerCharacterId = opponentPlayer_.character_id;
                                    }
                                    else if (distance == closestFightingDist)
                                    {
                                        // Card ids are parsed with int.Parse, so a non-numeric id
                                        // throws here.
                                        int closestCharacterIntId = int.Parse(closestPlayerCharacterId);
                                        int playerCharacterIntId = int.Parse(opponentPlayer_.character_id);
                                        if (playerCharacterIntId < closestCharacterIntId)
                                        {
                                            closestFightingDist = distance;
                                            playerA = userPlayer_;
                                            playerB = opponentPlayer_;
                                            closestPlayerCharacterId = opponentPlayer_.character_id;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        if (playerA != null && playerB != null)
        {
            return true;
        }
        return false;
    }

    void ProcessFights(RedPlayer playerA, RedPlayer playerB, int simulationDT)
    {
        // Both units strike each other in the same tick, the local player's unit first.
        playerA.Fight(playerB,  simulationDT);
        playerB.Fight(playerA, simulationDT);
    }

    /// <summary>
    /// Queues a unit for removal; the removal happens at the next removeUnusedCharacters call.
    /// </summary>
    public void updatePlayerListToRemove(RedPlayer player_)
    {
        playerListToRemove.Add(player_);
    }

    /// <summary>
    /// Requesting the current state does nothing. Entering RUNNING hides the loading and game-over
    /// UI, entering RESULT shows the game-over text, and entering PAUSE records the state being
    /// left.
    /// </summary>
    public void changeState(GameState state)
    {
        if (state != gameState)
        {
            switch (state)
            {
                case GameState.START:
                    break;
                case GameState.READY:
                    break;
                case GameState.RUNNING:
                    disabelNetworkLoading();
                    gamePlayUI.gameOverText.SetActive(false);
                    break;
                case GameState.RESULT:
                    gamePlayUI.gameOverText.SetActive(true);
                    break;
                case GameState.KILL:
                    break;
                case GameState.PAUSE:
                    previousGameState = gameState;
                    break;
            }
            gameState = state;
        }

    }

    /// <summary>
    /// Returns to the state that was interrupted by PAUSE, falling back to RUNNING.
    /// </summary>
    void ResumeGame()
    {
        if (previousGameState != GameState.PAUSE)
            changeState(previousGameState);
        else
            changeState(GameState.RUNNING);

    }

    /// <summary>
    /// Compares final scores and plays the matching win, loss or draw sound on each call.
    /// </summary>
    public string getResultText()
    {
        if (m_GameInfo.FinalScore > opponentGameInfo.FinalScore)
        {
            AudioManager.getInstance().playWinAudio();
            return "Winner";
        }
        else if (m_GameInfo.FinalScore < opponentGameInfo.FinalScore)
        {
            AudioManager.getInstance().playLooseAudio();
            return "Looser";
        }
        AudioManager.getInstance().playDrawAudio();
        return "DRAW";
    }

    public void UpdateResultScreen(string killMessage)
    {

        gamePlayUI.updateRematchBtn();
        // "tabletimeout" opens a timeout dialog. "oppleft" shows a notification unless the last
        // result was a tournament.
        if (killMessage.Equals("tabletimeout"))
        {

            MainApplication.mApp.showDialog("Timeout", "Your game session has been closed due to inactivity", DialogType.GENERAL, null, null, null, null);

        }
        else if (killMessage.Equals("oppleft") && !isTournament)
        {
            MainApplication.mApp.showNotification("Opponent has Left ", true, NotificationType.GENERAL);

        }
    }

    bool isTournament = false;
    /// <summary>
    /// A null result is ignored. Each player's score is parsed into the matching info object; a
    /// non-numeric score sets it to 0. Win counts go to the result UI. The menu then switches to
    /// the main menu, or to the tournament screen when the result is a tournament.
    /// </summary>
    public void showResult(NordaVelResultStruct resultStruct_)
    {
        
        if (resultStruct_ == null)
            return;
        int myWinnerCount = 0;
        int opponentWinnerCount = 0;
        foreach (NordaVelPlayerStruct playerStruct in resultStruct_.m_players)
        {
            if (MainApp.m_mainApp.isCurrentUser(playerStruct.m_playerId))
            {
                int.TryParse(playerStruct.m_score, out GameManager.Instance.m_GameInfo.FinalScore);
                myWinnerCount = playerStruct.winCount;
                if (!String.IsNullOrEmpty(playerStruct.m_winReason))
                    MainApplication.mApp.showNotification(playerStruct.m_winReason, true, NotificationType.GENERAL);
            }
            else
            {
                int.TryParse(playerStruct.m_score, out GameManager.Instance.opponentGameInfo.FinalScore);
                opponentWinnerCount = playerStruct.winCount;
            }
        }
        gamePlayUI.showResultUI(resultStruct_, myWinnerCount, opponentWinnerCount);
        isTournament = resultStruct_.isTournament;
        if (!resultStruct_.isTournament)
        MainApplication.mApp.switchCurrentScreenOnMainMenu(ScreenEnum.MAIN_MENU);
        else
        {
            gamePlayUI.updateRematchBtn();
            MainApplication.mApp.switchCurrentScreenOnMainMenu(ScreenEnum.TOURNAMENT);
        }
    }

    /// <summary>
    /// Searches this player's or the opponent's character list and returns the first entry with the
    /// element id, or null if there is none.
    /// </summary>
    public playerInfo getPlayerInfoOfType(int type_, bool isMe_)
    {
        playerInfo info = null;
        List<playerInfo> infoList = (isMe_) ? m_GameInfo.allAvailableCharacterList : opponentGameInfo.allAvailableCharacterList;
        foreach (playerInfo e in infoList)
        {
            if (e.elementId == type_)
            {
                info = e;
                break;
            }
        }
        return info;
    }

    /// <summary>
    /// Looks only in this player's list.
    /// </summary>
    public Sprite getPlayerSpriteByType(int playerType_)
    {
        Sprite sprite = null;

        playerInfo info = getPlayerInfoOfType(playerType_, true);
        sprite = info.playerSprite;
        return sprite;
    }

    /// <summary>
    /// Handles a tap that places the local player's selected card. A type of 0 falls back to the
    /// UI's selected character id. For spells, the card id is rebuilt from tempcounter after
    /// sendMyPlayerSelectedInfo has incremented it, so it matches the id just sent.
    /// </summary>
    public void OnMyPlayerPlaced(int buildingId, Vector3 position_, DirectionEnum directionEnum_, int spawnTime)
    {

        if (gameState != GameState.RESULT && gamePlayUI.shouldAllowTouchInWorld())
        {
            if (gamePlayUI.isSelectedPlayerBeLaunched())
            {
                int characterType = gamePlayUI.returnPlayerTypeSelected();
                bool isSavedCharacterSelected = gamePlayUI.isAddedCharacterSelected();
                if (characterType == 0)
                {
                    characterType = gamePlayUI.characterSelectedId_;
                }
                if (directionEnum_ == m_direction)
                {
                    playerInfo info = getPlayerInfoOfType(characterType, true);

                    sendMyPlayerSelectedInfo(buildingId, info, spawnTime, isSavedCharacterSelected);
                    if (info.elementType == ElementType.SPELL)
                    {
                        string cardStr = setUniqueCardId(true, tempcounter);
                        int cardId = 0;
                        int.TryParse(cardStr, out cardId);
                        gamePlayUI.getSpellSelectedUIScript().spellIdSpawned = cardId;
                        int laneId = getLaneIdFromBuidlingId(buildingId);
                        gamePlayUI.spellActivateUI(info.playerSprite, spawnTime, dtCount, laneId, setUniqueCardId(true, tempcounter),true);
                    }
                    else
                    {
                        lastSpawnedElementId = characterType;
                        // Choosing a saved character does not use up a card from the hand, so the
                        // next card is advanced only for a normal selection.
                        if (!isSavedCharacterSelected)
                        {
                            gamePlayUI.setNextCharacterAvailable();
                            gamePlayUI.OnCharacterSelected();
                        }
                    }
                }
            }
            else
            {
                // Placement without a launchable selection is logged for analytics and shows an
                // error at the tap position.
                AnalyticsLogWriter.Instance.LogCardNotSelected();
                gamePlayUI.activeCharacterLaunchErrorMsg("Not enough cards", Input.mousePosition);
            }
        }
    }

    /// <summary>
    /// Builds the spawn request. tempcounter is incremented before the id is made, so the first
    /// card after seeding uses seed + 1. Hand card indexes are copied only for normal cards. Spells
    /// also get their spell type.
    /// </summary>
    void sendMyPlayerSelectedInfo(int buildingId, playerInfo playerInfo_, int spawnTime, bool isAddedCharacterSelected_)
    {
        if (MelvizoDemoGame.getInstance() != null)
        {
            PlayerSpawnInfo spawnInfo_ = new PlayerSpawnInfo();
            spawnInfo_.buildingId = buildingId;
            tempcounter++;
            spawnInfo_.cardId = setUniqueCardId(true, tempcounter);
            spawnInfo_.playerId = MainApp.m_mainApp.CurrentUser.FriendId;
            spawnInfo_.isSavedCharacterSpawned = isAddedCharacterSelected_;
            if (!gamePlayUI.isSpellSelected())
            {
                List<int> cardSelected = gamePlayUI.getCardSelected();
                spawnInfo_.cardSelected = new List<int>();
                if (!isAddedCharacterSelected_)
                {
                    foreach (int index in cardSelected)
                    {
                        spawnInfo_.cardSelected.Add(index);
                    }
                }
                spawnInfo_.elementId = playerInfo_.elementId;
                spawnInfo_.spawnTime = spawnTime;
                spawnInfo_.elementType = playerInfo_.elementType;
            }
            else
            {
                spawnInfo_.elementId = playerInfo_.elementId;
                spawnInfo_.elementType = playerInfo_.elementType;
                spawnInfo_.spawnTime = spawnTime;
                string spellName = string.Empty;
                spawnInfo_.spellType = getSpellTypeByElementId(playerInfo_.elementId, out spellName);
            }
            if (!isTutorialActivated())
            {

                // After the request is sent, the same info is reused for a local placeholder, with
                // spawn time and tick pushed far ahead by fixed offsets and the player id switched
                // to the bare JID. When the server's spawn with the same card id arrives,
                // InstantiatePlayer reuses this object and reinitializes it.
                MelvizoDemoGame.getInstance().sendPlayerSpawn(spawnInfo_);
                spawnInfo_.spawnTime += 10000;
                spawnInfo_.dtCount += 100000;
                spawnInfo_.playerId = MainApp.m_mainApp.CurrentUser.FriendJid.BareJid.Str();
                AddCharacter(spawnInfo_, true);
            }
            else
            {
                if (playerInfo_ != null)
                {
                    spawnInfo_.elementId = playerInfo_.elementId;
                    spawnInfo_.elementType = playerInfo_.elementType;
                }
                else
                {
                    spawnInfo_.elementId = gamePlayUI.tutorialUIScript.selectedCharacterId;
                }
                // In a tutorial nothing goes to the server; the tutorial manager gets the spawn,
                // stamped with the current tick.
                spawnInfo_.spawnTime = GetCurrentDT();
                MainApp.m_mainApp.m_tutorialManager.onMyCharacterPlaced(spawnInfo_);
            }
        }

    }
    public int lastSpawnedElementId;
    /// <summary>
    /// Creates or reuses the scene object for a spawn. An existing player or spell with the same
    /// card id is reused, so a server spawn turns the local placeholder into the real unit. New
    /// objects get a sound and prefab instance, and use up the spell or saved character.
    /// Placeholders are drawn at half opacity; everything else is reset to opaque white.
    /// </summary>
    RedPlayer InstantiatePlayer(playerInfo playerInfo_, Vector3 position_, Vector3 dir, bool isMe_, PlayerSpawnInfo spawnInfo_, bool isMyPlayerPlaced_, bool isFromSpecialChar_)
    {
        bool alreadyExist = false;
        GameObject playerObject = null;

        foreach (RedPlayer redPlayer in playerList)
        {
            if (redPlayer.character_id.Equals(spawnInfo_.cardId))
            {
                alreadyExist = true;
                playerObject = redPlayer.gameObject;
            }
        }

        foreach (ImmediateSpell spell in spellList)
        {
            if (spell.getCharacterId().Equals(spawnInfo_.cardId))
            {
                alreadyExist = true;
                playerObject = spell.gameObject;
            }
        }

        if (!alreadyExist)
        {
            if (playerInfo_.elementId < 4 && playerInfo_.elementType == ElementType.NORMAL_UNIT)
                AudioManager.getInstance().playCardDeployedNormalAudio();
            else
                AudioManager.getInstance().playCardDeployedHeavyAudio();
            playerObject = Instantiate(playerInfo_.playerPrefab);
            if (isMe_)
                playerObject.name += setUniqueCardId(isMe_, tempcounter);
            else
                playerObject.name += spawnInfo_.cardId;
            if (playerInfo_.elementType == ElementType.SPELL)
            {
                if (isMe_)
                    gamePlayUI.SpellUtilized(playerInfo_.spellType);
            }
            else
            {
                if (isMe_ && gamePlayUI.isAddedCharacterSelected())
                    gamePlayUI.AddedCharacterUtilized(playerInfo_.elementId);
            }
        }

        SpriteRenderer spriteRenderer_ = playerObject.GetComponent<SpriteRenderer>();
        if(spriteRenderer_ == null)
        {
            spriteRenderer_ = playerObject.GetComponentInChildren<SpriteRenderer>();
        }

        if (isMyPlayerPlaced_)
        {
            Color mainColor_ = spriteRenderer_.color;
            mainColor_.a = 0.5f;
            spriteRenderer_.color = mainColor_;
        }
        else
        {
            spriteRenderer_.color = Color.white;
        }
        
        playerObject.transform.SetParent(this.transform);
        
        RedPlayer redPlayerScript = playerObject.GetComponent<RedPlayer>();
        // Simulation coordinates are the world x and z multiplied by 1000 and truncated, with a
        // fixed height. For example, (1.2, 0, −3.456) becomes (1200, 300, −3456).
        Vector3 wayPoint = new Vector3((int)(position_.x * 1000), 300, (int)(position_.z * 1000));
        playerObject.transform.position = position_;

        pauseEditor();

        if (playerInfo_.elementType != ElementType.SPELL)
        {
            GameObject particle_ = UnityEngine.Object.Instantiate(playerSpawnedParticle);
            particle_.transform.position = new Vector3(position_.x, particle_.transform.position.y, position_.z);
            UnityEngine.Object.Destroy(particle_, 2.5f);
        }

        if (isMe_)
        {
            redPlayerScript.player_Friend_id = MainApp.m_mainApp.CurrentUser.FriendJid.BareJid.Str();
        }
        else
        {
            redPlayerScript.player_Friend_id = MelvizoDemoGame.getInstance().OpponentPlayer().contact.FriendJid.Str();
        }
        redPlayerScript.elementType = playerInfo_.elementType;
        // The caller's flag is replaced by one derived from the card id, so minions are recognized
        // by their id range.
        isFromSpecialChar_ = isSpecialCharacter(spawnInfo_.cardId, isMe_);
        redPlayerScript.Initialize(isMe_, wayPoint, dir, spawnInfo_.buildingId, playerInfo_, spawnInfo_.spawnTime, spawnInfo_.cardId, isFromSpecialChar_, playerInfo_.elementId, spawnInfo_.isAddedFromServer, spawnInfo_.cardIndex , spawnInfo_.combinaitonName);

        changeScaleOfGameObject(playerObject, testSclaeValue);

        // For spells, the ImmediateSpell component is configured from the element's data and the
        // spell's lane. Opponent spells also appear in the spell UI, because the local player's
        // own spells were already shown when placed.
        if (playerInfo_.elementType == ElementType.SPELL)
        {
            ImmediateSpell spellScript = playerObject.GetComponent<ImmediateSpell>();
            if (spellScript != null)
            {
                SpellProperty property = new SpellProperty();
                property.spellType = playerInfo_.spellType;
                property.range = playerInfo_.Range;
                property.Factor = playerInfo_.spellFactor;
                property.damage = playerInfo_.spellFactor;
                property.duration = playerInfo_.duration;
                int lane = getLaneIdFromBuidlingId(redPlayerScript.buildingId);
                spellScript.Initialize(spawnInfo_.spawnTime, property, redPlayerScript.m_position, lane, isMe_, spawnInfo_.cardId, dtCount, dir, playerInfo_.characterName);

                if (!isMe_)
                {
                    gamePlayUI.spellActivateUI(playerInfo_.playerSprite, spawnInfo_.spawnTime, dtCount, lane, spawnInfo_.cardId,false);
                }
            }
        }
        // Registration is skipped when the card id is already registered, so a reused object is
        // not added twice.
        addPlayerToList(redPlayerScript);

        return redPlayerScript;
    }

    /// <summary>
    /// Subtracts the owner's index times 1000 and treats a remainder of 100 or more as a spawned
    /// special character. For example, with index 2, "2205" leaves 205 and is special, while "2007"
    /// leaves 7 and is not. This matches the buildingId*100 added to minion ids.
    /// </summary>
    public bool isSpecialCharacter(string cardId_, bool isMe_)
    {
        int temp = -1;
        int.TryParse(cardId_, out temp);
        if(temp == -1)
        {
            return false;
        }
        int myIndex = isMe_ ? m_GameInfo.m_index : opponentGameInfo.m_index;
        temp = temp - (myIndex * 1000);
        if(temp >= 100)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Any direction other than FORWARD or BACKWARD keeps the forward default.
    /// </summary>
    Vector3 setDirectionOfNewPlayer(DirectionEnum directionEnum_)
    {

        Vector3 dir = new Vector3(0, 0, 1);
        switch (directionEnum_)
        {
            case DirectionEnum.FORWARD:
                dir = Vector3.forward;
                break;
            case DirectionEnum.BACKWARD:
                dir = Vector3.back;
                break;
        }
        return dir;
    }

    /// <summary>
    /// Only an angle of exactly 0 counts as the unrotated view.
    /// </summary>
    public void rotateCamera(float angle)
    {
        if (angle == 0)
        {
            cameraObj_rotateAngle.SetActive(false);
            cameraObj_zeroAngle.SetActive(true);
            m_direction = DirectionEnum.FORWARD;
            opponentDirection = DirectionEnum.BACKWARD;
        }
        else
        {
            cameraObj_rotateAngle.SetActive(true);
            cameraObj_zeroAngle.SetActive(false);
            m_direction = DirectionEnum.BACKWARD;
            opponentDirection = DirectionEnum.FORWARD;
        }
    }

    /// <summary>
    /// When the server spawns a normal unit that came from a saved slot, it is taken off its
    /// owner's saved-character list, so the slot is not offered again.
    /// </summary>
    void savedCharacterSpawned(PlayerSpawnInfo spawnInfo_)
    {
        if (spawnInfo_.isAddedFromServer)
        {
            playerInfo info = getPlayerInfoOfType(spawnInfo_.elementId, MainApp.m_mainApp.isCurrentUser(spawnInfo_.playerId));
            if (info != null && info.elementType == ElementType.NORMAL_UNIT)
            {
                if(MainApp.m_mainApp.isCurrentUser(spawnInfo_.playerId))
                    m_GameInfo.removeFromSavedCharList(spawnInfo_.elementId);                   
                else
                    opponentGameInfo.removeFromSavedCharList(spawnInfo_.elementId);
            }
        }
    }
    
    /// <summary>
    /// Main entry point for units spawned by the server. It returns true only when a rejoin was
    /// triggered, which stops the replay loop in SpawnCharacterReceivedInBetweenRejoin. Any
    /// exception is reported and false is returned.
    /// </summary>
    public bool setCharacterFromServer(PlayerSpawnInfo spawnInfo_)
    {
        try
        {
            if (MainApp.m_mainApp == null)
                return false;
            savedCharacterSpawned(spawnInfo_);
            if (gameState == GameState.RESULT)
            {
                changeState(GameState.RUNNING);
            }
            m_serverSimulatedDT = spawnInfo_.serverSimulatedDTCount;
            spawnInfo_.spawnTime = spawnInfo_.dtCount;
            // For a packet at or behind the current tick: a lag over SYNC_TIME_FOR_DELAY pauses
            // and rejoins the table. A smaller lag over MIN_DT_DIFFERENCE_TO_REFLECT_UI briefly
            // shows the delay indicator, which is hidden again at once.
            if (spawnInfo_.dtCount <= dtCount)
            {
                if (dtCount - spawnInfo_.dtCount > SYNC_TIME_FOR_DELAY)
                {
                    showNetworkLoading("Delay in packet");
                    MainApp.m_mainApp.RejoinTable(new Jid(MelvizoDemoGame.getInstance().tableId), true);
                    return true;
                }
                else if (dtCount - spawnInfo_.dtCount > MIN_DT_DIFFERENCE_TO_REFLECT_UI)
                {
                    gamePlayUI.showNetworkLoading("Delay in packet",false);
                    gamePlayUI.disabelNetworkLaoding();
                }
                // If the spawn tick is already simulated, players are rolled back to the tick
                // before it and lastSimulationDT is rewound so the catch-up loop replays from
                // there. For example, with dtCount 120, lastSimulationDT 120 and a spawn at 110,
                // the reset goes to 109 and ticks 110 to 120 run again next frame.
                if (spawnInfo_.dtCount - 1 < lastSimulationDT)
                {
                    ResetToDT(spawnInfo_.dtCount - 1);
                    AddCharacter(spawnInfo_);
                    lastSimulationDT = spawnInfo_.dtCount - 1;
                }
                else
                {
                    AddCharacter(spawnInfo_);
                }
            }
            else
            {
                AddCharacter(spawnInfo_);
            }
        }
        catch (Exception e)
        {
            MainApplication.mApp.HandleException(e.ToString());
            return false;
        }
        return false;
    }

    /// <summary>
    /// Resolves ownership, element data, spawn building position and walking direction, then
    /// creates or reuses the unit.
    /// </summary>
    RedPlayer AddCharacter(PlayerSpawnInfo spawnInfo_,bool isMyPlayerPlaced_ = false, bool isFromSpecialChar_= false)
    {
        bool isMe = IsME(spawnInfo_.playerId);
        playerInfo info = getPlayerInfoOfType(spawnInfo_.elementId, isMe);
        Vector3 position = getSpawnPositionFromBuiding(spawnInfo_.buildingId);
        Vector3 direction = GetDirectionForUser(isMe);
        RedPlayer player = InstantiatePlayer(info, position, direction, isMe, spawnInfo_, isMyPlayerPlaced_, isFromSpecialChar_);
        return player;
    }

    bool IsME(string playerID)
    {
        if (MainApp.m_mainApp.isCurrentUser(playerID))
            return true;
        return false;
    }

    Vector3 GetDirectionForUser(bool isME)
    {
        if (isME)
            return setDirectionOfNewPlayer(m_direction);
        return setDirectionOfNewPlayer(opponentDirection);
    }

    /// <summary>
    /// Restores every unit in playerList to its saved snapshot for the tick. Spells in spellList
    /// are not touched here.
    /// </summary>
    void ResetToDT(int resetDT)
    {
        foreach (RedPlayer player_ in playerList)
        {
			player_.ResetToDT(resetDT);
        }
    }

    /// <summary>
    /// Moves startTimeLong earlier by the tick difference, so the next updateTime reports updateDT.
    /// For example, with dtCount 100, a target of 130 and deltaTimeSimulation 50, the start moves
    /// 1500 earlier.
    /// </summary>
    void UpdateToDT(int updateDT)
    {
        int diff = updateDT - GetCurrentDT();
        startTimeLong = startTimeLong - diff * deltaTimeSimulation;
    }

    /// <summary>
    /// Ignored during START. If the server is ahead of the last simulated tick by more than
    /// ALLOWED_DT_DIFF_CLIENT_SERVER, the clock jumps to the server's tick. For example, with an
    /// allowance of 15, a lastSimulationDT of 100 and a sync at 120, ticks 101 to 120 are simulated
    /// next frame. Either way, a pause is lifted.
    /// </summary>
    public void CheckServerSyncTime(int syncDT)
    {
        if (gameState == GameState.START)
        {
            return;
        }
        m_serverSimulatedDT = syncDT;
        int diff = syncDT - lastSimulationDT;
        if (diff > ALLOWED_DT_DIFF_CLIENT_SERVER)
        {
            UpdateToDT(syncDT);
        }
        RestoreSimulation();
    }
    
    
    /// <summary>
    /// The difference counts in either direction. For example, with a limit of 30, ticks 150 and
    /// 115 differ by 35, which counts as behind.
    /// </summary>
    bool IsServerTimeBehind(int lastSimulationDT)
    {
        int diff = UnityEngine.Mathf.Abs(lastSimulationDT - m_serverSimulatedDT);

        if (diff > MAX_SIMUL_TIME_DIFF_DT)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Enters PAUSE and starts a ten-second timer by name, so RestoreSimulation can cancel it with
    /// the same name. If the timer runs out, control goes to checkIfSwitchToMainScene.
    /// </summary>
    void PauseSimulation()
    {
        StartCoroutine("ShowWaitingDialog", 10);
        showNetworkLoading("we are lagging.. trying to catch up ");
    }

    IEnumerator ShowWaitingDialog(long time)
    {
        yield return new WaitForSeconds(time);
        MainApplication.mApp.checkIfSwitchToMainScene(false, true);
    }
    
    void RestoreSimulation()
    {
        StopCoroutine("ShowWaitingDialog");
        disabelNetworkLoading();
        changeState(GameState.RUNNING);
    }

    /// <summary>
    /// Takes the part after the last '-'; for example, "a-b-17" gives 17. Without a '-' the whole
    /// string is parsed, and non-numeric text gives 0.
    /// </summary>
    int getCardId(string cardStr_)
    {
        int intCardId = 0;
        cardStr_ = cardStr_.Substring(cardStr_.LastIndexOf('-') + 1);
        int.TryParse(cardStr_, out intCardId);
        return intCardId;
    }

    /// <summary>
    /// Strips the index prefix; for example, 2007 % 2000 gives 7. An index of 0 makes the modulus
    /// zero, which throws.
    /// </summary>
    int getCountFromUniqueCardId(int fullCardId_, int playerIndex_)
    {
        fullCardId_ = fullCardId_ % (playerIndex_ * 1000);
        return fullCardId_;
    }

    /// <summary>
    /// The local player's id is index*1000 + counter; for example, index 1 and counter 7 give
    /// "1007". For the opponent, the index and the counter are joined as text; for example, index 2
    /// and counter 7 give "27".
    /// </summary>
    string setUniqueCardId(bool isMe_, int cardIntegerId_)
    {
        string uniqueCardId = String.Empty;
        int value = (m_GameInfo.m_index) * 1000 + cardIntegerId_;
        if (isMe_)
        {
            uniqueCardId = value.ToString();
        }
        else
        {
            uniqueCardId = opponentGameInfo.m_index.ToString() + cardIntegerId_.ToString();
        }
        return uniqueCardId;
    }

    /// <summary>
    /// Ids that do not parse to a nonzero number are not tracked, and the first unit registered
    /// under an id is kept.
    /// </summary>
    public void addToDebugList(RedPlayer redPlayerScript_)
    {
        int id = 0;
        Int32.TryParse(redPlayerScript_.character_id, out id);
        if (id != 0)
        {
            if (!playerListToDebug.ContainsKey(id))
            {
                playerListToDebug.Add(id, redPlayerScript_);
            }
        }
    }

    /// <summary>
    /// Returns the position of the last building in the array with the id, or the zero vector if
    /// none matches.
    /// </summary>
    Vector3 getSpawnPositionFromBuiding(int buildingId_)
    {
        Vector3 pos = Vector3.zero;
        foreach (Building building_ in buildingArray)
        {
            if (building_.Id == buildingId_)
            {
                pos = building_.gameObject.transform.position;
            }
        }
        return pos;
    }

    /// <summary>
    /// Copies the server's active list. Because time stays 0, lastSpawnedElementId ends as the
    /// element of the last of the local player's entries in list order with a positive spawn time,
    /// or 0 if there is none.
    /// </summary>
    public void setCharacterListAvailable(List<PlayerSpawnInfo> characterList_)
    {
        currentActiveCharacterList.Clear();
        lastSpawnedElementId = 0;
        int time = 0;
        foreach (var item in characterList_)
        {
            currentActiveCharacterList.Add(item);
            if (IsME(item.playerId) && time < item.spawnTime)
            {
                lastSpawnedElementId = item.elementId;
            }

        }
    }

    /// <summary>
    /// Applies a full table snapshot at start or rejoin. Calls not coming from the START handler
    /// are ignored while still in START. The order matters: the player copies must exist before the
    /// indices and resync use them, and deltaTimeSimulation must be set before updateTime divides
    /// by it. Exceptions are caught and discarded.
    /// </summary>
    public void setTableInfo(MelvizoDemoGame game_, bool fromStartState_ = false)
    {
        if (game_ == null || game_.myPlayer() == null || game_.OpponentPlayer() == null)
            return;

        if (!fromStartState_ && gameState == GameState.START)
            return;

        MainApplication.mApp.matchMakingcontroller.DeactivatePanel();
        arenaId = game_.arenaId;
        setArenaImage(game_.arenaId);
        try
        {
            if (gameState == GameState.PAUSE)
            {
                ResumeGame();
            }
            if (game_.max_simulation_time_diff != 0)
            {
                MAX_SIMUL_TIME_DIFF_DT = game_.max_simulation_time_diff;
            }
            if (game_.allowed_dt_diff != 0)
            {
                ALLOWED_DT_DIFF_CLIENT_SERVER = game_.allowed_dt_diff;
            }

            if (game_.sync_time_for_delay != 0)
            {
                SYNC_TIME_FOR_DELAY = game_.sync_time_for_delay;
            }
            if (game_.fight_distance != 0)
            {
                FIGHT_DISTANCE = game_.fight_distance;
            }
            
            setCharacterListAvailable(game_.currnetActiveCharacterList);


            
            m_GameInfo = game_.myPlayer().copy();
            opponentGameInfo = game_.OpponentPlayer().copy();

            rotateCamera(game_.cameraAngle);
            activateBuilding();
            gamePlayUI.setMaxGameTimer(game_.totalGameTimer);
            deltaTimeSimulation = game_.deltaTime_;


            m_GameInfo.m_index = game_.getMyIndex();
            opponentGameInfo.m_index = game_.opponentIndex;
            tempcounter = m_GameInfo.getDeadCharCount() + game_.currnetActiveCharacterList.Count;

            // The clock is back-dated so the current tick equals the table's startDT; for example,
            // startDT 200 and deltaTime 50 put the start 10000 before now. lastSimulationDT is set
            // to startDT so past ticks are not simulated again. On a rejoin the server tick is
            // seeded with it too, so the lag check does not pause at once.
            startTimeLong = TimeParser.getCurrentTime() - (game_.startDT) * game_.deltaTime_;
            updateTime();
            lastSimulationDT = game_.startDT;
            if (lastSimulationDT != 0)
            {
                m_serverSimulatedDT = lastSimulationDT;
            }
            reSyncGameState(game_);
            calculateTotalScore();
            gamePlayUI.Initialize(game_.cardsUnlockedAtStart, game_.myPlayer().spellAvailable, game_.myPlayer().savedCharacterList, game_.cardUsed, m_GameInfo.playerMessageAtStartInfo);
        }
        catch (Exception e)
        {
        }
    }
    
    /// <summary>
    /// Lane ids start at 1, so lane 1 maps to index 0. A building in no lane gives index −1, which
    /// throws.
    /// </summary>
    public int getMyScoreLaneWise(int buildingId_)
    {
        return m_GameInfo.ScoreLaneWise[getLaneIdFromBuidlingId(buildingId_) - 1];
    }

    public int getOpponentScoreLaneWise(int buildingId_)
    {
        return opponentGameInfo.ScoreLaneWise[getLaneIdFromBuidlingId(buildingId_) - 1];
    }

    /// <summary>
    /// Overwrites both players' score for the building's lane, then recomputes the totals and
    /// refreshes the score display.
    /// </summary>
    public void resetScore(int myScore_, int opponentScore_, int buildingId_)
    {
        m_GameInfo.ScoreLaneWise[getLaneIdFromBuidlingId(buildingId_) - 1] = myScore_;
        opponentGameInfo.ScoreLaneWise[getLaneIdFromBuidlingId(buildingId_) - 1] = opponentScore_;
        calculateTotalScore();
        gamePlayUI.setScoreText();
    }

    /// <summary>
    /// Does nothing until m_GameInfo has been loaded. Otherwise it plays the start effects,
    /// restarts the clock so the current tick becomes 0, refreshes the scores and, outside
    /// tutorials, enters RUNNING.
    /// </summary>
    public void startTimeNow(bool isStartGamePacketReceived= false)
    {
        if (m_GameInfo == null)
        {
            return;
        }
        gamePlayUI.AnimateStartGameUI(!isStartGamePacketReceived);

        AudioManager.getInstance().playGameStartAudio();
        startTime = 0;
        gamePlayUI.StartTime(startTime);
        gamePlayUI.deactivetaGameStartingText();
        startTimeLong = TimeParser.getCurrentTime();
        calculateTotalScore();
        gamePlayUI.setScoreText();
        if (!isTutorialActivated())
            changeState(GameState.RUNNING);
    }

    /// <summary>
    /// Every loading message also enters PAUSE, which stops the simulation until something restores
    /// RUNNING.
    /// </summary>
    public void showNetworkLoading(string message_)
    {
        changeState(GameState.PAUSE);
        gamePlayUI.showNetworkLoading(message_, true);
    }
    
    public void disabelNetworkLoading()
    {
        gamePlayUI.disabelNetworkLaoding();
    }

    /// <summary>
    /// Ignores a card id already present in either list. Spells are tracked through their
    /// ImmediateSpell component, everything else in playerList, and each also goes into its debug
    /// map.
    /// </summary>
    void addPlayerToList(RedPlayer playerScript_)
    {
        foreach (RedPlayer r in playerList)
        {
            if (r.character_id.Equals(playerScript_.character_id))
            {
                return;
            }
        }
        foreach (ImmediateSpell r in spellList)
        {
            if (r.getCharacterId().Equals(playerScript_.character_id))
            {
                return;
            }
        }
        if (playerScript_.elementType != ElementType.SPELL)
        {
            playerList.Add(playerScript_);
            addToDebugList(playerScript_);
        }
        else
        {
            int cardId = 0;
            int.TryParse(playerScript_.character_id, out cardId);
            spellList.Add(playerScript_.gameObject.GetComponent<ImmediateSpell>());
            if (!spellListToDebug.ContainsKey(cardId))
            {
                spellListToDebug.Add(cardId, playerScript_.gameObject.GetComponent<ImmediateSpell>());
            }
           
        }
        
    }

    /// <summary>
    /// Removes the unit from playerList and from its building-pair list. For a building id outside
    /// 1 to 6, the pair lookup returns null and the call throws.
    /// </summary>
    public void removePlayerFromList(RedPlayer playerScript_)
    {
        playerList.Remove(playerScript_);
        int id = playerScript_.buildingId;
        getPlayerListFromBuildingId(id).Remove(playerScript_);
    }

    public List<RedPlayer> getPlayerListFromBuildingId(int buildingId_)
    {
        switch (buildingId_)
        {
            case 1:
            case 4:
                return rightBuildingPlayersList;
            case 2:
            case 5:
                return centerBuildingPlayersList;
            case 3:
            case 6:
                return leftBuildingPlayersList;
        }
        return null;
    }

    /// <summary>
    /// Buildings 1 to 3 face buildings 4 to 6 in order; any other id gives 0.
    /// </summary>
    public int getOppositeBuildingId(int id_)
    {
        switch (id_)
        {
            case 1:
                return 4;
            case 2:
                return 5;
            case 3:
                return 6;
            case 4:
                return 1;
            case 5:
                return 2;
            case 6:
                return 3;
            default:
                return 0;
        }
         

    }


    /// <summary>
    /// Returns the Building opposite the given id, not the one with that id; for example, 2 returns
    /// building 5. Ids outside 1 to 6 give null.
    /// </summary>
    public Building getBuildingScriptByBuildingId(int id_)
    {
        id_ = getOppositeBuildingId(id_);
        if (id_ == 0) return null;
        foreach (Building buildingScript_ in buildingArray)
        {
            if (buildingScript_.Id == id_)
            {
                return buildingScript_;
            }
        }
        return null;
    }

    public void sendCharacterDestroyed(int buildingId_, string cardId_, float destroyTime_,bool isMe_)
    {
    }

    /// <summary>
    /// Only living normal units count, so spells and special unit types do not keep a side in play.
    /// </summary>
    bool isAnyCharacterAlive(bool isMe_)
    {
        foreach (RedPlayer player_ in playerList)
        {
            if (player_.IsMe == isMe_ && !player_.isDead() && player_.elementType == ElementType.NORMAL_UNIT)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The game ends when a side has 17 or more dead characters, no living normal unit and no saved
    /// characters, or when the score gap reaches the table's limit. Outside RUNNING and in
    /// tutorials nothing is checked or uploaded.
    /// </summary>
    public void checkForGameOver()
    {
        if(gameState != GameState.RUNNING || isTutorialActivated())
        {
            return;
        }
        bool isGameOver = false;
        bool isUploadLogFile = false;
        string logLines = string.Empty;
        if (((m_GameInfo.DeadCharacterId.Count + m_GameInfo.getDeadCharCount()) >= 17 && !isAnyCharacterAlive(true) && m_GameInfo.savedCharacterList.Count == 0) 
            || ((opponentGameInfo.DeadCharacterId.Count + opponentGameInfo.getDeadCharCount()) >= 17 && !isAnyCharacterAlive(false) && opponentGameInfo.savedCharacterList.Count == 0)
            || (Mathf.Abs(m_GameInfo.FinalScore - opponentGameInfo.FinalScore)) >= NordaVelViewController.getInstance().game_.allowed_score_diff_for_gameover)
        {
            changeState(GameState.RESULT);
            isGameOver = true;
        }
        if (!isGameOver)
        {
            // Batch upload: once enough ticks have been logged past startLogDT, the window ends
            // LOG_LINE_TO_SEND − 30 ticks after it; for example, a start of 0 ends at 30 and sends
            // ticks 1 to 30. On game over the window runs to the last simulated tick, so nothing
            // is left unsent.
            if (dtLoggerMap.Count > (startLogDT + GameConst.LOG_LINE_TO_SEND))
            {
                isUploadLogFile = true;
                endLogDT = startLogDT + LOG_LINE_TO_SEND - 30;
            }
        }
        else
        {
            endLogDT = lastSimulationDT;
            isUploadLogFile = true;
        }
        if (MelvizoDemoGame.getInstance() != null && isUploadLogFile)
        {
            CharacterDestroyedInfo destroyedPlayer_ = new CharacterDestroyedInfo();
            destroyedPlayer_.fileText = String.Empty;
            var selectedList = dtLoggerMap.Where(d => d.Key <= endLogDT && d.Key > startLogDT);
            foreach(var logLine in selectedList)
            {
                logLines += logLine.Value;
            }
            destroyedPlayer_.fileText = logLines;
            destroyedPlayer_.bToProcess = false;
            MelvizoDemoGame.getInstance().sendCharacterDestroyed(destroyedPlayer_);
            startLogDT = endLogDT;
        }

        // After the final log batch, an empty message with bToProcess set is sent on game over.
        if (isGameOver)
        {
            CharacterDestroyedInfo destroyedPlayer_ = new CharacterDestroyedInfo();
            destroyedPlayer_.fileText = String.Empty;
            destroyedPlayer_.bToProcess = true;
            MelvizoDemoGame.getInstance().sendCharacterDestroyed(destroyedPlayer_);
        }
    }

    /// <summary>
    /// Stores the scale for units spawned later and applies it to every current unit.
    /// </summary>
    public void changeScaleOfCharacterForTesting(float value_)
    {
        testSclaeValue = value_;
        foreach (RedPlayer player_ in playerList)
        {
            changeScaleOfGameObject(player_.gameObject, value_);
        }
    }

    void changeScaleOfGameObject(GameObject obj_, float value_)
    {
    }

    public void deSelectBuildingObj()
    {
        foreach (Building building in buildingArray)
        {
            building.laneDeSelected();
        }
    }

    public void selectAllBuildingObj()
    {
        foreach (Building building in buildingArray)
        {
            building.laneSelected();
        }
    }



    /// <summary>
    /// Handles a card granted by the server. For the local player, a normal unit goes to the
    /// saved-character list in both UI and model, and anything else becomes an available spell. For
    /// the opponent, only normal units are tracked.
    /// </summary>
    public void spellFound(SpellReceivedInfoStruct spellInfo_)
    {
        if (spellInfo_ == null)
            return;
        playerInfo spellPlayerInfo = getPlayerInfoOfType(spellInfo_.elementId, MainApp.m_mainApp.isCurrentUser(spellInfo_.playerId));
        if (spellPlayerInfo == null)
            return;
        if (MainApp.m_mainApp.isCurrentUser(spellInfo_.playerId))
        {
            if (spellPlayerInfo.elementType == ElementType.NORMAL_UNIT)
            {
                gamePlayUI.AddCharacterToSaveList(spellPlayerInfo.elementId);
                m_GameInfo.setCharacterToSaveList(spellInfo_.elementId);
            }
            else gamePlayUI.AddSpell(spellInfo_.elementId);
        }
        else if (spellPlayerInfo.elementType == ElementType.NORMAL_UNIT)
        {
                opponentGameInfo.setCharacterToSaveList(spellInfo_.elementId);
        }
    }

    /// <summary>
    /// After a purchase, the gem total is refreshed from the game's player, when a game exists, and
    /// the message is shown.
    /// </summary>
    public void StopBuySpellAnimation(string message)
    {
        gamePlayUI.stopBuySpellAnimation(message);
        if (MelvizoDemoGame.getInstance() != null)
        {
            m_GameInfo.setTotalGems(MelvizoDemoGame.getInstance().myPlayer().getTotalGems());
        }
        MainApplication.mApp.showNotification(message, true, NotificationType.GENERAL);
    }

    public void StopBuySaveCharSlotAnimation(string message_)
    {
        gamePlayUI.stopBuySaveCharSlotAnimation(message_);
        m_GameInfo.setTotalGems(MelvizoDemoGame.getInstance().myPlayer().getTotalGems());
        MainApplication.mApp.showNotification(message_, true, NotificationType.GENERAL);
    }

    /// <summary>
    /// Snaps a value to a multiple of the step. For example, step 50 and value 130 give 100, or 150
    /// when rounding up. Exact multiples are returned unchanged.
    /// </summary>
    public float getRoundToStepInMilli(int stepDelta_, float value_, bool isRoundToHiherValue)
    {
        if ((value_ % stepDelta_) != 0)
        {
            int temp = (((int)value_) / stepDelta_);
            if (isRoundToHiherValue)
                temp += 1;
            value_ = (temp) * stepDelta_;
        }
        return value_;
    }

    public void updatePlayerImages(PlayerAvatarData data_)
    {
        gamePlayUI.updateUserImage(data_);
    }

    /// <summary>
    /// Sync text is ignored until the table has been loaded.
    /// </summary>
    public void setSyncResultText(string text_)
    {
        if (gameState == GameState.START)
        {
            return;
        }
        gamePlayUI.setSyncText(text_);
    }

    public void leaveTable()
    {
        if (MelvizoDemoGame.getInstance() != null)
        {
            MelvizoDemoGame.getInstance().leaveTable();
        }
    }

    public void destroySpellUI(string cardid_)
    {
        gamePlayUI.spellDestroyed(cardid_);
    }

    public void updateDelpoytTime(string cardId_, float timer_)
    {
        gamePlayUI.updateDeployTimer(timer_, cardId_);
    }

    /// <summary>
    /// Searches only the local player's list. If the element is not found, it returns NONE and an
    /// empty name.
    /// </summary>
    public SpellType getSpellTypeByElementId(int elementId, out string SpellName_)
    {
        SpellType spell = SpellType.NONE;
        SpellName_ = string.Empty;
        foreach (playerInfo info_ in m_GameInfo.allAvailableCharacterList)
        {
            if (info_.elementId == elementId)
            {
                SpellName_ = info_.characterName;
                return info_.spellType;
            }
        }
       return spell;
    }

    /// <summary>
    /// Clearing m_GameInfo makes startTimeNow return early. Marking the game as rematch keeps the
    /// next START handler from loading this table again.
    /// </summary>
    public void clearData()
    {
        m_GameInfo = null;
        if (MelvizoDemoGame.getInstance() != null)
            MelvizoDemoGame.getInstance().setGameState(NordaVelState.GAMESTATE_GAME_REMATCH);
    }

    /// <summary>
    /// Non-numeric input gives speed 0.
    /// </summary>
    public void AnimationTest(string inputString_)
    {
        int speed = 0;
        int.TryParse(inputString_, out speed);
        foreach (RedPlayer r_ in playerList)
        {
            if (r_.animationController != null)
            {
                r_.animationController.setCurrentAnimationSpeed(speed);
            }
        }
    }

    /// <summary>
    /// A rejected spawn restores the card UI and destroys any unit with the rejected card id, such
    /// as the local placeholder. Errors during START are ignored.
    /// </summary>
    public void setPlayerSpawnError(PlayerSpawnErrorInfo errorInfo_)
    {
        if (gameState == GameState.START)
        {
            return;
        }
        gamePlayUI.resetCardOnError();
        if (!String.IsNullOrEmpty(errorInfo_.characterId_))
        {
            foreach (RedPlayer player_ in playerList)
            {
                if (player_.character_id.Equals(errorInfo_.characterId_))
                {
                    playerListToRemove.Add(player_);
                }
            }
        }
        removeUnusedCharacters();
    }

    public void setCharacterSaveError(PlayerSpawnErrorInfo errorInfo_)
    {
        gamePlayUI.resetCardOnError();
        int elementId = 0;
        // Non-numeric ids give 0 before the saved character is marked as used.
        int.TryParse(errorInfo_.characterId_, out elementId);
        gamePlayUI.AddedCharacterUtilized(elementId);
    }

    public void setSavedChar(SaveCharacterStruct savedCharInfo_)
    {
    }


    /// <summary>
    /// Only the buildings facing the local player's direction stay active.
    /// </summary>
    void activateBuilding()
    {
        foreach (Building building in buildingArray)
        {
            if (building.directionEnum == m_direction)
            {
            building.gameObject.SetActive(true);
            }
            else
            {
                building.gameObject.SetActive(false);
            }
        }
    }

    private void setUIToRejoinState()
    {
        // The match timer starts from the time already elapsed, so a rejoin shows the real game
        // time.
        gamePlayUI.StartTime(dtMilliLong);
    }

    /// <summary>
    /// Reacts to the server's table state. A running table at tick 0 starts fresh; otherwise only
    /// the start effects play, and in both cases the next Update rebuilds players through
    /// isResynRequired. During START the state is left for the START handler to choose. A tutorial
    /// starts without entering RUNNING, and a finished table shows the result.
    /// </summary>
    private void reSyncGameState(MelvizoDemoGame game_)
    {
        resetAllCharactersInfo();
        switch (game_.getGameState())
        {
            case NordaVelState.GAMESTATE_GAME_RUNNING:
                if (game_.startDT == 0)
                {
                    startTimeNow();
                }
                else
                {
                    gamePlayUI.AnimateStartGameUI(true);
                    AudioManager.getInstance().playGameStartAudio();
                }
                gamePlayUI.deactivetaGameStartingText();
                setUIToRejoinState();
                isResynRequired = true;
                if (gameState != GameState.START)
                {
                    changeState(GameState.RUNNING);
                }
                break;
            case NordaVelState.GAMESTATE_GAME_SEND_START_PING:
                break;
            case NordaVelState.GAMESTATE_TUTORIAL:
                startTimeNow(true);
                enableTutorial(game_);
                break;
            case NordaVelState.GAMESTATE_GAME_RESULT:
                changeState(GameState.RESULT);
                if (game_.resultState != null)
                {
                    showResult(game_.resultState);
                }

                break;
        }
    }

    /// <summary>
    /// Resolves each character's prefab and sprite, falling back to resources by name, and to
    /// element 1's name when no name exists. For the local player, combinations are sorted in
    /// descending order and registered as special characters, then handTypeAllowed is cleared on
    /// the info. Health across both players sets the health-dot value.
    /// </summary>
    private void resetAllCharactersInfo()
    {
        if (specialCharacters == null)
            specialCharacters = new List<SpecialCharacterCardStruct>();
        specialCharacters.Clear();
        int maxHealth = 0;
        for (int i = 0; i < m_GameInfo.allAvailableCharacterList.Count; i++)
        {
            playerInfo info_ = m_GameInfo.allAvailableCharacterList[i];
            if (maxHealth < info_.health)
            {
                maxHealth = info_.health;
            }
            info_.playerPrefab = CharacterUIManager.Instance.getCharacterPrefab(info_.elementId);
            info_.playerSprite = CharacterUIManager.Instance.GetCharacterImage(info_.elementId);
            if (info_.playerPrefab == null)
            {
                String prefabName = CharacterUIManager.Instance.getPrefabName(info_.elementId);
                if (String.IsNullOrEmpty(prefabName))
                {
                    MainApplication.mApp.HandleException(" prefab not loaded with id " + info_.elementId + " name " + info_.characterName);
                    prefabName = CharacterUIManager.Instance.getPrefabName(1);
                }
                if (info_.playerSprite == MainApplication.mApp.defaultImageSprite)
                {
                    string imgFileName_ = "CharacterSprites/character/" + prefabName;
                    info_.playerSprite = Resources.Load<Sprite>(imgFileName_);
                }
                string fileName_ = "CharacterPrefab/" + prefabName;
                info_.playerPrefab = Resources.Load<GameObject>(fileName_);
            }
            if (info_.combination.Count > 0)
            {
                for (int j = 0; j < info_.combination.Count; j++)
                {
                    info_.combination[j] = info_.combination[j].OrderByDescending(c => c).ToArray();
                }
                SpecialCharacterCardStruct data = new SpecialCharacterCardStruct();
                data.characterId = info_.elementId;
                data.cardIndexList = info_.combination;
                data.handType = info_.handTypeAllowed;
                specialCharacters.Add(data);
                info_.handTypeAllowed = HandType.Nothing;
            }
        }

        for (int i = 0; i < opponentGameInfo.allAvailableCharacterList.Count; i++)
        {
            playerInfo info_ = opponentGameInfo.allAvailableCharacterList[i];
            if (maxHealth < info_.health)
            {
                maxHealth = info_.health;
            }
            info_.playerPrefab = CharacterUIManager.Instance.getCharacterPrefab(info_.elementId);
            info_.playerSprite = CharacterUIManager.Instance.GetCharacterImage(info_.elementId);
            if (info_.playerPrefab == null)
            {
                String prefabName = CharacterUIManager.Instance.getPrefabName(info_.elementId);
                if (String.IsNullOrEmpty(prefabName))
                {
                    MainApplication.mApp.HandleException(" prefab not loaded with id " + info_.elementId + " name " + info_.characterName);
                    prefabName = CharacterUIManager.Instance.getPrefabName(1);
                }
                // For opponent characters without a prefab, the sprite is always reloaded from
                // resources. For the local player it is reloaded only when it is still the default
                // image.
                string imgFileName_ = "CharacterSprites/character/" + prefabName;
                string fileName_ = "CharacterPrefab/" + prefabName;
                info_.playerSprite = Resources.Load<Sprite>(imgFileName_);
                info_.playerPrefab = Resources.Load<GameObject>(fileName_);
            }
        }
        singleHealthDotValue = maxHealth / 10;
    }

    /// <summary>
    /// Reconciles local units with the server's active list, matching on both card id and owner.
    /// Unlisted units are destroyed. Listed ones either get their health and position reset at
    /// lastSimulationDT or are created. Spawns received since the table info are then replayed.
    /// </summary>
    void setPlayerAccordingToTable()
    {

        foreach (RedPlayer redPlayer in playerList)
        {
            bool isFoundInList = false;
            foreach (var info in currentActiveCharacterList)
            {
                if (redPlayer.character_id.Equals(info.cardId) && redPlayer.player_Friend_id.Equals(info.playerId))
                {
                    isFoundInList = true;
                    break;
                }
            }
            if (!isFoundInList)
            {
                playerListToRemove.Add(redPlayer);
            }
        }
        removeUnusedCharacters();
        if (currentActiveCharacterList.Count > 0)
        {
            if (playerList.Count > 0)
            {
                foreach (var info in currentActiveCharacterList)
                {
                    RedPlayer redPlayerScript = null;
                    foreach (RedPlayer redPlayer in playerList)
                    {
                        if (redPlayer.character_id.Equals(info.cardId) && redPlayer.player_Friend_id.Equals(info.playerId))
                        {
                            redPlayerScript = redPlayer;
                            break;
                        }
                    }
                    if (redPlayerScript == null)
                    {
                        InstantiateSyncCharacter(info);
                    }
                    else
                    {
                        resetCharacterPropSync(info.health, info.distanceCovered, redPlayerScript, lastSimulationDT);
                    }
                }
            }
            else
            {
                foreach (var info in currentActiveCharacterList)
                {
                    InstantiateSyncCharacter(info);
                }
            }
        }
        SpawnCharacterReceivedInBetweenRejoin();
    }

    /// <summary>
    /// Replays the local player's spawns first, then the opponent's, and stops once one of them
    /// triggers a rejoin.
    /// </summary>
    void SpawnCharacterReceivedInBetweenRejoin()
    {
        bool spawnCharacterExit = false;
        foreach (PlayerSpawnInfo item_ in m_GameInfo.allPlayerSpawnedSinceTableInfoReceivedList)
        {
            if (spawnCharacterExit)
                break;
            spawnCharacterExit = setCharacterFromServer(item_);
        }
        foreach(PlayerSpawnInfo item_ in opponentGameInfo.allPlayerSpawnedSinceTableInfoReceivedList)
        {
            if (spawnCharacterExit)
                break;
            spawnCharacterExit = setCharacterFromServer(item_);
        }

    }

    /// <summary>
    /// A spell that already exists with this card id is not recreated. New non-spell units take
    /// their health and distance from the server values at lastSimulationDT.
    /// </summary>
    void InstantiateSyncCharacter(PlayerSpawnInfo spawnInfo_, bool isFromSpecialCharacter_ = false)
    {
        foreach (ImmediateSpell spell in spellList)
        {
            if (spawnInfo_.cardId.Equals(spell.getCharacterId()))
            {
                return;
            }
        }
        RedPlayer redPlayerScript = AddCharacter(spawnInfo_, false, isFromSpecialCharacter_);
        if (redPlayerScript.elementType != ElementType.SPELL)
        {
            resetCharacterPropSync(spawnInfo_.health, spawnInfo_.distanceCovered, redPlayerScript, lastSimulationDT);
        }
    }

    /// <summary>
    /// The position is derived from the distance covered along the lane rather than sent directly.
    /// </summary>
    void resetCharacterPropSync(int health_, int distanceCovered_, RedPlayer player_, int dt_)
    {
        player_.setHealth(health_, dt_);
        Vector3 pos = player_.getPositionAccToDistanceTravelled(distanceCovered_);
        player_.m_position = pos;
    }

    /// <summary>
    /// Returns the first unit in playerList with the card id, or null.
    /// </summary>
    public RedPlayer getPlayerSciptById(string characterId_)
    {
        foreach (RedPlayer player_ in playerList)
        {
            if (player_.character_id.Equals(characterId_))
                return player_;
        }
        return null;
    }

    /// <summary>
    /// Adds points to the scoring side's lane total, then recomputes the final scores and updates
    /// the UI. In tutorials, a local point also advances the tutorial.
    /// </summary>
    public void setScore(bool isMe, int score, int buildingId_)
    {
        if (isMe)
        {
            m_GameInfo.ScoreLaneWise[getLaneIdFromBuidlingId(buildingId_) - 1] += score;
        }
        else
        {
            opponentGameInfo.ScoreLaneWise[getLaneIdFromBuidlingId(buildingId_) - 1] += score;
        }
        AudioManager.getInstance().playPointScored();

        calculateTotalScore();
        gamePlayUI.setScore(score);
        if (isMe)
        {
            if (NordaVelViewController.getInstance() != null && NordaVelViewController.getInstance().game_ != null && isTutorialActivated())
            {
                gamePlayUI.setMyCharReachedTutorial();
            }
        }
    }

    /// <summary>
    /// The final score is the player's own score plus the three lane scores. Exceptions, for
    /// example before m_GameInfo is loaded, are caught and discarded.
    /// </summary>
    void calculateTotalScore()
    {
        try
        {
            m_GameInfo.FinalScore = m_GameInfo.getPlayerScore() + m_GameInfo.ScoreLaneWise[0] + m_GameInfo.ScoreLaneWise[1] + m_GameInfo.ScoreLaneWise[2];
            opponentGameInfo.FinalScore = opponentGameInfo.getPlayerScore() + opponentGameInfo.ScoreLaneWise[0] + opponentGameInfo.ScoreLaneWise[1] + opponentGameInfo.ScoreLaneWise[2];
        }
        catch (Exception e)
        {
        }
    }

    public void ChatMessageReceived(Jid playerJid_, string message_)
    {
        gamePlayUI.onChatReceived(playerJid_, message_);
    }

    public void enableTutorial(MelvizoDemoGame game_)
    {
        gamePlayUI.enableTutorial(true);
    }

    public void showTutorialWelcome(TutorialEventStruct msg_)
    {
        gamePlayUI.showTutorialWelcome(msg_);
    }

    public void showTutorialAim(TutorialEventStruct msg_)
    {
        gamePlayUI.showTutorialAim(msg_);
    }

    public void showTutorialOpenCards(TutorialEventStruct msg_)
    {
        gamePlayUI.showTutorialOpenCards(msg_);
    }

    public void showTutorialSelectCards(TutorialEventStruct msg_)
    {
        gamePlayUI.showTutorialSelectCards(msg_);
    }

    public void showTutorialSpell(TutorialEventStruct msg_)
    {
        gamePlayUI.showTutorialSpellLearn(msg_);
    }

    public void showTutorialEnd(TutorialEventStruct msg_)
    {
        gamePlayUI.showTutorialEnd(msg_);
    }

    /// <summary>
    /// Opens a mail draft through a mailto URL whose subject and body, containing the app version,
    /// are URL-escaped.
    /// </summary>
    public void onSendDataBtnClick()
    {
        string email = "game.data@mail.example";
        string subject = MyEscapeURL("Game Data Packet");
        string path = MainApplication.mApp.filePath;
        

        string body = MyEscapeURL("********** DO NOT DELETE************* \r\n Version : "+ DeviceHelper.GetApplicationVersion() + "\r\n ******************************************** \r\n\r\n\r\n");
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    /// <summary>
    /// The event's string payload is the kill message, for example "oppleft", passed to the result
    /// screen.
    /// </summary>
    private void OnOpponentLeft(System.Object sender, TalkEventArgs.GenericEventArgs1<string> e)
    {
        string msg = e.data_;
        UpdateResultScreen(msg);
    }

    /// <summary>
    /// Clears the match data before reloading the scene, so the new manager waits instead of
    /// reusing this table.
    /// </summary>
    public void reloadGame()
    {
        clearData();
        SceneManager.LoadScene("royale");
    }

    /// <summary>
    /// Counts the opponent's living units that were placed directly, excluding server-saved spawns
    /// and special-character spawns, plus all of the opponent's dead characters.
    /// </summary>
    public int getTotalOpponentCardPlaced()
    {
        int opponentSpawnedChars = 0;
        foreach(RedPlayer player_ in playerList)
        {
            if ((!MainApp.m_mainApp.isCurrentUser(player_.player_Friend_id)) 
                && !player_.isDead() && !player_.IsAddedFromServer && !player_.isSpawnFromSpecialCharacter)
            {
                opponentSpawnedChars++;
            }
        }
        opponentSpawnedChars = opponentGameInfo.DeadCharacterId.Count + opponentGameInfo.getDeadCharCount() + opponentSpawnedChars;
        return opponentSpawnedChars;
    }

    public void OnRematchReceived()
    {
        gamePlayUI.OnRematchReceived();
    }
    public void hideRematchReceived()
    {
        gamePlayUI.HideRematchReveiced();
    }

    /// <summary>
    /// True only when a view controller exists and its game is in the tutorial state.
    /// </summary>
    public bool isTutorialActivated()
    {
        return NordaVelViewController.getInstance() != null && NordaVelViewController.getInstance().game_.getGameState() == NordaVelState.GAMESTATE_TUTORIAL;
    }

    /// <summary>
    /// Any opponent unit in playerList counts, dead or alive, once its covered distance reaches the
    /// value.
    /// </summary>
    public bool isOpponentCoverdDistance(int distance_)
    {

        foreach (RedPlayer player_ in playerList)
        {
            if (player_.getDistanceCovered() >= distance_ && !player_.IsMe)
            {
                return true;
            }
        }
        return false;
    }
}
