/*
 * Keeps the client-side model of one game table: the constructor builds it from a table-info
 * snapshot, storing seated players by seat index, a list of watchers, the current turn info and
 * the game state, and publishes the object through a static instance. Requests to the server wait
 * in an outgoing queue, and applyOutgoingNetworkEvent sends the head only while m_outgoingEvent is
 * SEND_NONE, so at most one request is awaiting its reply at a time. Server events wait in an
 * incoming queue that applyIncomingNetworkEvent drains in order. Draining pauses while a request
 * is outstanding, unless the head event is that request's success or error reply
 * (responseReceived). Each handled event updates players, pot or state and passes an animation
 * event to the app delegate for the UI; afterwards the next outgoing request is tried. destroy
 * sends whatever is still queued without waiting for replies and clears the static instance.
 */
using System;
using System.Collections.Generic;
using NordaVel.Data;
using NordaVel.Structs;
using NordaVel.NetworkInterface;
using libjingleCSharp.Source.engine;
using libjingleCSharp.Source.XMPP;

namespace NordaVel.Game
{
	/// <summary>
	/// Constructing a table replaces the object that getInstance returns, so only the most recently
	/// built table can be reached that way until destroy clears it.
	/// </summary>
	public class MelvizoDemoGame {
		//Game engine world variables
		public int arenaId { get; protected set; }
		/// <summary>
		/// startDT and deltaTime_ are copied from the table info in the constructor and are not
		/// changed anywhere in this class.
		/// </summary>
		public int startDT { get; protected set; }
		public int deltaTime_ { get; private set; }
		/// <summary>
		/// Copied once from the table info; no handler here updates it when spawns arrive.
		/// </summary>
		public int totalCharactersSpawned { get; protected set; }

		//table about variables
		public string tableId { get; protected set;}
		/// <summary>
		/// Set only when a seat belonging to the local user is processed in
		/// createAndAddPlayerInGameWithInfo; other players' seats leave it unchanged.
		/// </summary>
		public int cameraAngle { get; private set; }
		public string TableType { get; private set; }
		/// <summary>
		/// Set by addPlayer to the seat key of the most recently added non-local player, so with
		/// several other players the last one added wins.
		/// </summary>
		public int opponentIndex { get; private set; }
		public long TableTimeout { get; private set; }
		public long totalGameTimer  { get; private set; }
		public int nextCardUnlockTime  { get; private set; }
		/// <summary>
		/// Filled in the constructor as a new list holding the same elements as
		/// tableInfo.characterList, so adding to or removing from one list does not change the
		/// other.
		/// </summary>
		public List<PlayerSpawnInfo> currnetActiveCharacterList { get; private set; }
		public int fight_distance { get; private set; }
		public int allowed_dt_diff { get; private set; }
		public int max_simulation_time_diff { get; private set; }
		public int sync_time_for_delay { get; private set; }
		public int allowed_score_diff_for_gameover { get; private set; }

		/// <summary>
		/// Incoming events form a queue with the next event to handle at index 0; an event is
		/// removed only after its handler finishes, and insertOnIncomingNetworkEvent puts an event
		/// at the front instead of the back.
		/// </summary>
		protected List<IncomingNetworkEvent> m_incomingNetworkEventArray;
		/// <summary>
		/// Requests waiting to be sent, oldest first; most adders and applyOutgoingNetworkEvent
		/// take a lock on this list before touching it.
		/// </summary>
		protected List<OutgoingNetworkEvent> m_outgoingNetworkEventArray;
		/// <summary>
		/// The request currently awaiting a reply, or SEND_NONE when nothing is outstanding.
		/// applyOutgoingNetworkEvent sets it when it dequeues a request, and the handler for the
		/// matching success or error event resets it to SEND_NONE.
		/// </summary>
		protected OutgoingNetworkEventForGame m_outgoingEvent;
		/// <summary>
		/// Seated players keyed by seat index; myIndex and opponentIndex are keys into this
		/// dictionary, and a player who stands up is moved out of it into watchingPlayers.
		/// </summary>
		private Dictionary<int, NordaVelPlayer> activePlayers;
		/// <summary>
		/// Players who are not seated. Lookups by jid search activePlayers first and fall back to
		/// this list.
		/// </summary>
		private List<NordaVelPlayer> watchingPlayers;
		/// <summary>
		/// Created empty here and handed out by reference through getTableChatVector, so callers
		/// that add to the returned list change this table's list.
		/// </summary>
		private List<GameMessageStruct> tableChatVector;
		/// <summary>
		/// The last player passed to addPlayer; it stays set when that player stands up or leaves,
		/// because those paths only change activePlayers and watchingPlayers.
		/// </summary>
		private NordaVelPlayer opponentPlayer;
		/// <summary>
		/// Both constants are matched by getTableStateFromString when the constructor maps the
		/// server's table-state string.
		/// </summary>
		public const string table_state_running = "recalculate_state";
		public const string table_state_start_time = "send_start_time";
		/// <summary>
		/// Assigned in the constructor and set to null by destroy.
		/// </summary>
		private static MelvizoDemoGame m_Instance;
		private NordaVelState m_gameState;
		private int maxPlayers;
		/// <summary>
		/// Seat key of the local user. It starts at 0 and is reset to 0 when the local user leaves
		/// the table or stands up to watch.
		/// </summary>
		private int myIndex;
		//game chips
		private long m_moneyInPot;
		/// <summary>
		/// m_index is the seat key of the player whose turn it is, held as a string; "-1" means no
		/// seated player's turn and is written whenever that player's seat is vacated.
		/// </summary>
		private NordaVelPlayerTurnStruct m_currentPlayerTurnInfo;
		//result related
		private long resultTimeoutTime;
		/// <summary>
		/// Filled when WINNER_RECEIVED is handled, alongside switching the game state to
		/// GAMESTATE_GAME_RESULT.
		/// </summary>
		public NordaVelResultStruct resultState;
		public int cardsUnlockedAtStart;
		public int cardUsed;

		/// <summary>
		/// Copies the tunables and timers from the table info, creates the queues and player
		/// collections, adds a player for each occupied seat, maps the state string, then copies
		/// the turn info and the character list.
		/// </summary>
		public MelvizoDemoGame (NordaVelTableInfoStruct tableInfo)
		{
			// Registered first, so getInstance already returns this table while the seat loop
			// below builds the players.
			m_Instance = this;
			this.fight_distance = tableInfo.fight_distance;
			this.allowed_dt_diff = tableInfo.allowed_dt_diff;
			this.max_simulation_time_diff = tableInfo.max_simulation_time_diff;
			this.sync_time_for_delay = tableInfo.sync_time_for_delay;
			this.allowed_score_diff_for_gameover = tableInfo.allowedScoreDiffForGameOver;
			this.arenaId = tableInfo.arenaId;
			this.cardsUnlockedAtStart = tableInfo.cardsUnlocked;
			this.cardUsed = tableInfo.cardUsed;
			// Starts with no outstanding request, so the first queued outgoing event can be sent
			// at once.
			this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
			this.totalCharactersSpawned = tableInfo.totalCharactersSpawned;
			this.TableTimeout = tableInfo.m_tableTimeout;
			this.nextCardUnlockTime = tableInfo.nextCardUnlockTime;
			this.totalGameTimer = tableInfo.totalGameTime;
			this.startDT = tableInfo.startDT;
			this.deltaTime_ = tableInfo.deltaTime;
			// myIndex starts at 0; the seat loop below changes it when one of the seats belongs to
			// the local user.
			this.myIndex = 0;
			this.tableChatVector = new List<GameMessageStruct>();
			this.tableId = tableInfo.m_tableId;
			this.TableType = tableInfo.m_tableType;
			this.maxPlayers = Convert.ToInt32 (tableInfo.m_maxPlayers);
			this.m_incomingNetworkEventArray = new List<IncomingNetworkEvent>();
			this.m_outgoingNetworkEventArray = new List<OutgoingNetworkEvent>();
			this.activePlayers = new Dictionary<int, NordaVelPlayer>();
			this.watchingPlayers = new List<NordaVelPlayer>();
			this.m_currentPlayerTurnInfo = new NordaVelPlayerTurnStruct();
			List<SeatInfoStruct> seatList = tableInfo.m_seats;
			// A seat becomes a player only when it has a name and a non-empty jid; other seats are
			// skipped as empty.
			for (int cnt = 0; cnt < seatList.Count; cnt++) {
				SeatInfoStruct seat = seatList[cnt];
				if (seat.m_playerName != null && seat.m_playerJid != null && seat.m_playerJid.Length > 0) {
					this.createAndAddPlayerInGameWithInfo (seat);
				}
			}
			// Mapping the state string needs a non-null m_tableState, since
			// getTableStateFromString calls Equals on it.
			this.m_gameState = this.getTableStateFromString (tableInfo.m_tableState);

			this.m_currentPlayerTurnInfo.m_index = "-1";
			this.m_currentPlayerTurnInfo.m_minChaal = tableInfo.playerTurn.m_minChaal;
			this.m_currentPlayerTurnInfo.m_maxChaal = tableInfo.playerTurn.m_maxChaal;
			this.m_currentPlayerTurnInfo.m_incChaal = tableInfo.playerTurn.m_incChaal;
			this.m_currentPlayerTurnInfo.m_dealerMoney = tableInfo.playerTurn.m_dealerMoney;
			this.m_currentPlayerTurnInfo.m_tableId = this.tableId;
			this.m_currentPlayerTurnInfo.m_index = tableInfo.playerTurn.m_index;
			// The turn index string is converted to a seat key; Convert.ToInt32 turns a null
			// string into 0 and throws FormatException on non-numeric text. A numeric key with
			// nobody seated there gives null, and m_player is then left unset.
			NordaVelPlayer playerForIndex = this.getPlayerAtIndex(Convert.ToInt32(tableInfo.playerTurn.m_index));

			if (playerForIndex != null) {
				// m_player holds the full jid string of the player whose turn it is, taken from
				// that player's contact.
				this.m_currentPlayerTurnInfo.m_player = playerForIndex.contact.FriendJid.Str();
			}
			this.m_currentPlayerTurnInfo.m_timeoutStartTime = tableInfo.playerTurn.m_timeoutStartTime;
			this.m_currentPlayerTurnInfo.m_timeoutEndTime = tableInfo.playerTurn.m_timeoutEndTime;

			this.m_currentPlayerTurnInfo.m_showSideShowState = tableInfo.playerTurn.m_showSideShowState;
			this.m_currentPlayerTurnInfo.m_chipsState = tableInfo.playerTurn.m_chipsState;
			this.m_currentPlayerTurnInfo.m_chipsInfo = tableInfo.playerTurn.m_chipsInfo;
			this.currnetActiveCharacterList = new List<PlayerSpawnInfo>();
			foreach(PlayerSpawnInfo playerInf in tableInfo.characterList){
				this.currnetActiveCharacterList.Add(playerInf);
			}
		}

		/// <summary>
		/// Returns the most recently constructed table, or null once destroy has run and no new
		/// table has been built.
		/// </summary>
		public static MelvizoDemoGame getInstance() {
			return m_Instance;
		}

		/// <summary>
		/// Maps the server's state string by exact, case-sensitive comparison. The three winner
		/// strings all give GAMESTATE_GAME_RESULT; "reset_table" and any unrecognised string give
		/// GAMESTATE_TABLECREATED. A null argument throws NullReferenceException because Equals is
		/// called on it.
		/// </summary>
		public NordaVelState getTableStateFromString(string stateString) {
			if (stateString.Equals("declare_winners")) {
				return NordaVelState.GAMESTATE_GAME_RESULT;
			}
			if (stateString.Equals("force_declare_winners")) {
				return NordaVelState.GAMESTATE_GAME_RESULT;
			}
			if (stateString.Equals("declare_winners_only_one_player_left")) {
				return NordaVelState.GAMESTATE_GAME_RESULT;
			}
			if (stateString.Equals("destroy")) {
				return NordaVelState.GAMESTATE_GAME_DESTROY;
			}
			if (stateString.Equals("reset_table")) {
				return NordaVelState.GAMESTATE_TABLECREATED;
			}
			if (stateString.Equals("rematch")) {
				return NordaVelState.GAMESTATE_GAME_REMATCH;
			}
			if (stateString.Equals (MelvizoDemoGame.table_state_start_time)) {
				return NordaVelState.GAMESTATE_GAME_SEND_START_PING;
			}

			// Either the class constant or the GameConst started-state string counts as a running
			// game.
			if (stateString.Equals(MelvizoDemoGame.table_state_running) || stateString.Equals(GameConst.table_state_game_started)) {
				return NordaVelState.GAMESTATE_GAME_RUNNING;
			}
			if (stateString.Equals (GameConst.table_state_game_tutorial)) {
				return NordaVelState.GAMESTATE_TUTORIAL;
			}
			return NordaVelState.GAMESTATE_TABLECREATED;
		}

		/// <summary>
		/// Stores the local user's player, overwriting anything already at that key, and makes the
		/// key the local seat.
		/// </summary>
		public void addMe(NordaVelPlayer me, int key) {
			activePlayers [key] = me;
			this.myIndex = key;
		}

		/// <summary>
		/// Stores another player, overwriting anything at that key, and records it as the opponent
		/// and its key as opponentIndex.
		/// </summary>
		public void addPlayer(NordaVelPlayer player, int key) {
			activePlayers [key] = player;
			this.opponentIndex = key;
			this.opponentPlayer = player;
		}
		/// <summary>
		/// Returns null when no player is stored at myIndex, for example after the local user has
		/// stood up or left.
		/// </summary>
		public NordaVelPlayer myPlayer() {
			NordaVelPlayer toRet = null;
			activePlayers.TryGetValue (this.myIndex, out toRet);
			return toRet;
		}
		public NordaVelPlayer OpponentPlayer(){
			return this.opponentPlayer;
		}
		public NordaVelPlayer getPlayerAtIndex(int key) {
			NordaVelPlayer toRet = null;
			activePlayers.TryGetValue (key, out toRet);
			return toRet;
		}
		/// <summary>
		/// Matches by substring of the full jid string, so fbId "12" would also match a jid
		/// containing "123". Seated players are searched first, in dictionary enumeration order,
		/// and watchers only when no seated player matched; the first hit is returned, or null.
		/// </summary>
		public NordaVelPlayer getPlayerForFbId(string fbId) {
			NordaVelPlayer toRet = null;
			ICollection<int> keyCollection = activePlayers.Keys;
			foreach (int key in keyCollection) {
				NordaVelPlayer aPlayer = activePlayers [key];
				Friend contact = aPlayer == null ? null : aPlayer.contact;
				if (contact != null && contact.FriendJid != null) {
					string playerJid = contact.FriendJid.Str();
					if (playerJid.Contains(fbId)) {
						toRet = aPlayer;
						break;
					}
				}
			}

			if (toRet == null) {
				for (int watchcnt = 0; watchcnt < this.watchingPlayers.Count; watchcnt++) {
					NordaVelPlayer aPlayer = this.watchingPlayers [watchcnt];
					Friend contact = aPlayer == null ? null : aPlayer.contact;
					if (contact != null && contact.FriendJid != null) {
						string playerJid = contact.FriendJid.Str();
						if (playerJid.Contains(fbId)) {
							toRet = aPlayer;
							break;
						}
					}
				}
			}
			return toRet;
		}

		/// <summary>
		/// Searches seated players only. A null or empty jid string returns null at once; otherwise
		/// each player is compared by bare jid through checkPlayerWithJid, so a resource part on
		/// either side does not prevent a match.
		/// </summary>
		public NordaVelPlayer getPlayerForJabberIdFromActive(string inJid) {
			if (inJid == null || inJid.Length == 0) {
				return null;
			}
			NordaVelPlayer toRet = null;
			ICollection<int> keyCollection = activePlayers.Keys;
			foreach (int key in keyCollection) {
				NordaVelPlayer aPlayer = activePlayers [key];
				if(this.checkPlayerWithJid(aPlayer, new Jid(inJid))){
					toRet = aPlayer;
					break;
				}
			}
			return toRet;
		}
		/// <summary>
		/// Searches seated players first and then watchers, comparing bare jids. A null jid, or one
		/// whose string form is empty, returns null without searching.
		/// </summary>
		public NordaVelPlayer getPlayerForJabberIdFromAll(Jid inJid) {

			if (inJid == null || inJid.Str().Length == 0) {
				return null;
			}
			NordaVelPlayer toRet = null;
			ICollection<int> keyCollection = activePlayers.Keys;
			foreach (int key in keyCollection) {
				NordaVelPlayer aPlayer = activePlayers [key];
				if (aPlayer != null && this.checkPlayerWithJid (aPlayer, inJid)) {
					toRet = aPlayer;
					break;
				}
			}

			if (toRet == null) {
				for (int watchcnt = 0; watchcnt < this.watchingPlayers.Count;watchcnt++) {
					NordaVelPlayer aPlayer = this.watchingPlayers [watchcnt];
					if (this.checkPlayerWithJid (aPlayer, inJid)) {
						toRet = aPlayer;
						break;
					}
				}
			}
			return toRet;
		}
		/// <summary>
		/// Counts seated players only; watchers are not included.
		/// </summary>
		public int getPlayerCount() {
			return activePlayers.Count;
		}
		/// <summary>
		/// Turns one seat record into a player. The local user's seat goes through addMe and fills
		/// in the full set of player details; any other seat becomes a new player registered
		/// through addPlayer, and its avatar is fetched when none is cached.
		/// </summary>
		public void createAndAddPlayerInGameWithInfo(SeatInfoStruct seat) {
			NordaVelPlayer nordaVelPlayerForJid = null;
			//First try to find if the contact exists in the active players list, if so he will be removed from that list
			//before adding him with current info
			Jid playerJid = new Jid(seat.m_playerJid);
			// A jid that is not seated is looked up again, which can only find it among the
			// watchers, and is removed from watchingPlayers. A jid that is already seated leaves
			// nordaVelPlayerForJid null, so a new player object is built below and stored over the
			// seat key.
			if(this.getPlayerForJabberIdFromActive(seat.m_playerJid) == null) {
				//since we did not find the same contact personID in the active players list,
				//then search for the contact in the watchers list, and if found remove him from the watchers list
				//we can remove the player from watchers list because he is now playing or is leaving the game
				nordaVelPlayerForJid = this.getPlayerForJabberIdFromAll(playerJid);
				if(nordaVelPlayerForJid != null) {
					watchingPlayers.Remove(nordaVelPlayerForJid);										
				}
			}
			// Bare comparison, so the local user is recognised even when the seat jid carries a
			// different resource part.
			if(MainApp.m_mainApp.CurrentUser.FriendJid.BareEquals(playerJid))
			{
				//Current user is self
				if(nordaVelPlayerForJid == null)
				{
					// A watcher object found above is reused for the local user; only when none
					// was found is a fresh player built from CurrentUser.
					nordaVelPlayerForJid = new NordaVelPlayer(MainApp.m_mainApp.CurrentUser);	
				}

				this.cameraAngle = seat.cameraAngle; //default Angle for each user
				//even if the contact was processed, fetch the info again, probably in next turn we will have better info.
				long seatPlayerMoney = Convert.ToInt64(seat.m_money);
				nordaVelPlayerForJid.totalGems = Convert.ToInt64(seat.m_gems);

				nordaVelPlayerForJid.setPlayerScore(seat.score);
				nordaVelPlayerForJid.setTotalChips(seatPlayerMoney);
				nordaVelPlayerForJid.setPlayerLevel(seat.m_level +"");
				nordaVelPlayerForJid.setSpellPriceList(seat.m_spellPriceCSV);
				nordaVelPlayerForJid.setSaveCharacterPrice(seat.m_saveCharCSV);
				nordaVelPlayerForJid.setSaveCharSlotAvailable (seat.m_saveCharSlotAvaialble);
				nordaVelPlayerForJid.setSpellAvialableInGame (seat.m_spellsAvialable);
				nordaVelPlayerForJid.setCardInfoAvialable(seat.m_cardInfoAvialable);
				nordaVelPlayerForJid.setPlayerMessage (seat.message);
				nordaVelPlayerForJid.setPlayerLastCharId (seat.lastCardId);
				nordaVelPlayerForJid.setSavedCharacters (seat.savedCharactersList);
				nordaVelPlayerForJid.setSpellAvailable (seat.availableSpells);
				nordaVelPlayerForJid.setDeadCharCount (seat.deadCharCount);
				nordaVelPlayerForJid.setCharacterAvailable(seat.allAvailableCharacterList);
				nordaVelPlayerForJid.setCardSequence(seat.cardSequenceList);
				this.addMe(nordaVelPlayerForJid, seat.m_index);
				this.myIndex = seat.m_index;
			}
			else {
				// A contact already known to the friend store is reused; otherwise a new Friend is
				// built from the seat name and the jid's node part, with Gender.Unknown.
				Friend contact = MainApp.m_mainApp.FriendStore.GetFriendByJabberId(new Jid(seat.m_playerJid));
				string playerName = playerJid.Node;

				if (contact == null) {
					contact = new Friend (Gender.Unknown, seat.m_playerName, playerName, seat.m_playerJid);
				}
				{

					// A cached avatar image is attached directly. Without one, the seat's image
					// URL is passed to VcardFromTable when it is present, and a vCard request for
					// the jid is made otherwise.
					byte[] img = (MainApp.m_mainApp.GetPlayerVCard(contact.FriendId));
					if (img == null) {
						if (string.IsNullOrEmpty(seat.m_playerImageUrl)) {
							VCardManager.GetVCard (playerJid.Str(), playerName, playerJid.Domain, false);
						} else {
							MainApp.m_mainApp.VcardFromTable(seat.m_playerJid, seat.m_playerImageUrl);
						}
					} else {
						contact.AvatarImage = img;
					}
				}
				// Unlike the local branch, a new player object is created here even when a watcher
				// for this jid was removed above.
				nordaVelPlayerForJid = new NordaVelPlayer(contact);
				long seatPlayerMoney = Convert.ToInt64(seat.m_money);
				nordaVelPlayerForJid.totalGems = Convert.ToInt64(seat.m_gems);
				nordaVelPlayerForJid.setDeadCharCount (seat.deadCharCount);
				nordaVelPlayerForJid.setTotalChips(seatPlayerMoney);
				nordaVelPlayerForJid.setPlayerLevel (seat.m_level);
				nordaVelPlayerForJid.setPlayerScore(seat.score);
				nordaVelPlayerForJid.setSpellAvailable (seat.availableSpells);
				nordaVelPlayerForJid.setSavedCharacters (seat.savedCharactersList);
				nordaVelPlayerForJid.setCharacterAvailable(seat.allAvailableCharacterList);
				nordaVelPlayerForJid.setCardSequence(seat.cardSequenceList);
				nordaVelPlayerForJid.setSpellPriceList (seat.m_spellPriceCSV);
				nordaVelPlayerForJid.setSaveCharacterPrice (seat.m_saveCharCSV);
				nordaVelPlayerForJid.setSaveCharSlotAvailable (seat.m_saveCharSlotAvaialble);
				this.addPlayer (nordaVelPlayerForJid, seat.m_index);
			}
		}

		/// <summary>
		/// Marks each player named in the boot info as playing, with cards not seen and not dealer.
		/// Empty ids and ids with no matching seated or watching player are skipped. Players not
		/// named are left as they were, including any still marked playing from earlier.
		/// </summary>
		public void makeActivePlayersPlayingAndResetTheirState(BootInfo bootInfo) {

			// Returns without any change when there is no boot info or its id list is empty.
			if (bootInfo == null || bootInfo.playerIdsList_.Count == 0) {
				return;
			}
			for (int cnt = 0; cnt < bootInfo.playerIdsList_.Count; cnt++) {
				string playerId = bootInfo.playerIdsList_[cnt];
				if (playerId.Length > 0) {
					NordaVelPlayer nordaVelPlayerForName = this.getPlayerForJabberIdFromAll(new Jid(playerId));
					if (nordaVelPlayerForName != null) {
						nordaVelPlayerForName.setPlaying();
						nordaVelPlayerForName.setCardsSeen(false);
						nordaVelPlayerForName.setDealer(false);
					}
				}
			}
		}

		/// <summary>
		/// Applies a boot event to the player flags; the pot and chip changes for the boot are made
		/// by the BOOT_INFO_RECEIVED handler.
		/// </summary>
		public void bootInfoReceived(BootInfo bootInfo) {
			this.makeActivePlayersPlayingAndResetTheirState(bootInfo);
		}
		/// <summary>
		/// Clears the playing, cards-seen and dealer flags on every seated and watching player.
		/// </summary>
		private void resetPlayersState() {
			foreach(NordaVelPlayer nordaVelPlayer in activePlayers.Values)
			{
				nordaVelPlayer.setNotPlaying();
				nordaVelPlayer.setCardsSeen(false);
				nordaVelPlayer.setDealer(false);
			}

			foreach (NordaVelPlayer nordaVelPlayer in watchingPlayers) {
				nordaVelPlayer.setNotPlaying ();
				nordaVelPlayer.setCardsSeen (false);
				nordaVelPlayer.setDealer (false);
			}
		}
		/// <summary>
		/// Returns the key of the first seated player flagged as dealer, in dictionary enumeration
		/// order. It also returns 0 when nobody is dealer, so that result alone cannot tell "no
		/// dealer" from a dealer in seat 0.
		/// </summary>
		public int getDealerPlayerIndex() {
			ICollection<int> keyCollection = activePlayers.Keys;
			foreach (int key in keyCollection) {
				NordaVelPlayer aPlayer = activePlayers [key];
				if (aPlayer.dealer) {
					int ret = key;
					return ret;
				}
			}
			return 0;
		}
		/// <summary>
		/// Moves the player at a seat into watchingPlayers and frees the seat; returns false when
		/// the seat is empty. If a watcher with the same bare jid already exists, that entry is
		/// replaced by this player object at the end of the list. IsLeader is cleared only when no
		/// such watcher existed.
		/// </summary>
		public bool playerStandUpAtIndex(int key) {
			NordaVelPlayer standingUpPlayer = this.getPlayerAtIndex (key);
			if (standingUpPlayer != null) {
				bool alreadyExisted = false;
				for (int watchcnt = 0; watchcnt < this.watchingPlayers.Count; watchcnt++) {
					NordaVelPlayer watcher = this.watchingPlayers [watchcnt];
					if (watcher.contact.FriendJid.BareEquals (standingUpPlayer.contact.FriendJid)) {
						this.watchingPlayers.Remove (watcher);
						this.watchingPlayers.Add (standingUpPlayer);
						alreadyExisted = true;
						break;
					}
				}
				if (alreadyExisted == false) {
					standingUpPlayer.IsLeader = false;
					this.watchingPlayers.Add (standingUpPlayer);
				} 
				this.activePlayers.Remove (key);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clears myIndex before handing the old seat key to playerLeaveTableAtIndex.
		/// </summary>
		public bool iLeaveTheTable() {
			int indexToRemove = this.myIndex;
			this.myIndex = 0;
			return this.playerLeaveTableAtIndex(indexToRemove);
		}
		/// <summary>
		/// Looks up the player at the seat and passes it to playerLeaveTableWithPlayer. Leaving
		/// changes only watchingPlayers; the seat entry in activePlayers is left as it is.
		/// </summary>
		public bool playerLeaveTableAtIndex(int key) {
			NordaVelPlayer playerLeft = this.getPlayerAtIndex (key);
			if (playerLeft != null) {
				this.playerLeaveTableWithPlayer (playerLeft);
			}
			return false;
		}
		/// <summary>
		/// Removes the player from watchingPlayers and returns true for any non-null player,
		/// including one that was not in that list.
		/// </summary>
		public bool playerLeaveTableWithPlayer(NordaVelPlayer player) {
			if (player != null) {
				this.watchingPlayers.Remove(player);
				return true;
			}
			return false;
		}
		public List<GameMessageStruct> getTableChatVector() {
			return this.tableChatVector;
		}
		/// <summary>
		/// Tells whether the event at the head of the incoming queue is the success or error reply
		/// to the request held in m_outgoingEvent. For example, with SEND_BET outstanding, a
		/// BET_SUCCESS at the head gives true, while a SEECARDS_SUCCESS there gives false. An empty
		/// queue also gives false.
		/// </summary>
		public bool responseReceived() {
			if (m_incomingNetworkEventArray.Count > 0) {
				IncomingNetworkEvent inEvent = this.m_incomingNetworkEventArray[0];
				if (((inEvent.m_event == IncomingNetworkEventForGame.SEAT_SELECTION_ERROR) ||
					(inEvent.m_event == IncomingNetworkEventForGame.SEAT_SELECTION_SUCCESS)) &&
					((this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_SEAT_INDEX) )) {
					return true;
				} else if (((inEvent.m_event == IncomingNetworkEventForGame.TABLE_LEAVE_ERROR) || 
					(inEvent.m_event == IncomingNetworkEventForGame.TABLE_LEAVE_SUCCESS)) &&
					((this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_LEAVE)) ) {
					return true;
				} else if (((inEvent.m_event == IncomingNetworkEventForGame.SEECARDS_ERROR) ||
					(inEvent.m_event == IncomingNetworkEventForGame.SEECARDS_SUCCESS)) &&
					((this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_SEE_CARDS) )) {
					return true;
				}else if (((inEvent.m_event == IncomingNetworkEventForGame.TABLE_STANDUP_ERROR) ||
					(inEvent.m_event == IncomingNetworkEventForGame.TABLE_STANDUP_SUCCESS)) &&
					((this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_STANDUP) )) {
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.PLAYER_INFO_ERROR) ||
					(inEvent.m_event == IncomingNetworkEventForGame.PLAYER_INFO_SUCCESS)) &&
					((this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_GET_PLAYER_INFO) )) {
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.BET_ERROR) ||
					(inEvent.m_event == IncomingNetworkEventForGame.BET_SUCCESS)) &&
					((this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_BET) )) {
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.SIDESHOW_ERROR) ||
					(inEvent.m_event == IncomingNetworkEventForGame.SIDESHOW_SUCCESS)) &&
					((this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_SIDESHOW) )) {
					return true;
				} else if (((inEvent.m_event == IncomingNetworkEventForGame.SIDESHOW_REPLY_ERROR) ||
					(inEvent.m_event == IncomingNetworkEventForGame.SIDESHOW_REPLY_SUCCESS)) &&
					((this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_SIDESHOW_REPLY) )) {
					return true;
				} else if (((inEvent.m_event == IncomingNetworkEventForGame.SHOW_ERROR) ||
					(inEvent.m_event == IncomingNetworkEventForGame.SHOW_SUCCESS)) &&
					((this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_SHOW) )) {
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.PURCHASE_GIFT_ERROR) ||
					(inEvent.m_event == IncomingNetworkEventForGame.PURCHASE_GIFT_SUCCESS)) &&
					((this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_PURCHASE_GIFT) )) {
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.CHANGE_DEALER_SUCCESS) ||
					(inEvent.m_event == IncomingNetworkEventForGame.CHANGE_DEALER_ERROR)) &&
					((this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_CHANGE_DEALER) )) {
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.TIP_DEALER_SUCCESS) ||
					(inEvent.m_event == IncomingNetworkEventForGame.TIP_DEALER_ERROR)) &&
					((this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_TIP_DEALER) )) {
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.GAME_CHAT_ACTION_SET_SUCCESS) ||
					(inEvent.m_event == IncomingNetworkEventForGame.GAME_CHAT_ACTION_SET_ERROR)) &&
					((this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_GAME_CHAT_ACTION) )) {
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.SELECT_VARIATION_SUCCESS) ||
							inEvent.m_event == IncomingNetworkEventForGame.SELECT_VARIATION_ERROR) &&
							this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_SELECT_VARIATION){
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.PLAYER_SPAWN_ERROR) ||
					inEvent.m_event == IncomingNetworkEventForGame.PLAYER_SPAWN_SUCCESS) &&
					this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_PLAYER_SPAWN){
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.PLAYER_SAVE_ERROR) ||
					inEvent.m_event == IncomingNetworkEventForGame.PLAYER_SAVE_SUCCESS) &&
					this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_CHARACTER_SAVE){
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.TIME_SYNC_ERROR) ||
					inEvent.m_event == IncomingNetworkEventForGame.TIME_SYNC_SUCCESS) &&
					this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_TIME_SYNC){
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.CHARACTER_DESTROYED_ERROR) ||
					inEvent.m_event == IncomingNetworkEventForGame.CHARACTER_DESTROYED_SUCCESS) &&
					this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_CHARACTER_DESTROYED){
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.PLAY_AGAIN_ERROR) ||
					inEvent.m_event == IncomingNetworkEventForGame.PLAY_AGAIN_SUCCESS) &&
					this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_PLAY_AGAIN){
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.CANCEL_REMATCH_ERROR) ||
					inEvent.m_event == IncomingNetworkEventForGame.CANCEL_REMATCH_SUCCESS) &&
					this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_CANCEL_REMATCH){
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.PLAYER_BUY_SAVE_CHAR_SLOT_ERROR) ||
					inEvent.m_event == IncomingNetworkEventForGame.PLAYER_BUY_SAVE_CHAR_SLOT_SUCCESS) &&
					this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_BUY_SAVE_CHAR_SLOT){
					return true;
				}
				else if (((inEvent.m_event == IncomingNetworkEventForGame.PLAYER_BUY_SPELL_ERROR) ||
						inEvent.m_event == IncomingNetworkEventForGame.PLAYER_BUY_SPELL_SUCCESS) &&
										this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_BUY_SPELL){
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Appends the event and handles the queue right away; the event waits its turn behind
		/// older ones and behind any outstanding request.
		/// </summary>
		public void addOnIncomingNetworkEvent(IncomingNetworkEvent obj) {
			m_incomingNetworkEventArray.Add(obj);
			this.applyIncomingNetworkEvent();
		}
		/// <summary>
		/// Puts the event at the front, so it is handled next once the queue is allowed to advance.
		/// </summary>
		public void insertOnIncomingNetworkEvent(IncomingNetworkEvent obj) {
			m_incomingNetworkEventArray.Insert(0, obj);
			this.applyIncomingNetworkEvent();
		}

		/// <summary>
		/// Wraps the event type and its payload and passes them to the app delegate's
		/// updateUIOnNetworkEvent.
		/// </summary>
		public void addNordaVelAnimationEvent(NordaVelAnimationEvent eventType, object data){
			NordaVelAnimations animEvent = new NordaVelAnimations();
			animEvent.m_event = eventType;
			animEvent.item = data;
			MainApp.m_mainApp.getAppDelegate().updateUIOnNetworkEvent (animEvent);
		}

		/// <summary>
		/// Same wrapping as addNordaVelAnimationEvent, but the app delegate's
		/// fastUpdateUIOnNetworkEvent receives it instead.
		/// </summary>
		public void insertNordaVelAnimationEvent(NordaVelAnimationEvent eventType, object data){
			NordaVelAnimations animEvent = new NordaVelAnimations();
			animEvent.m_event = eventType;
			animEvent.item = data;
			MainApp.m_mainApp.getAppDelegate().fastUpdateUIOnNetworkEvent (animEvent);
		}

		/// <summary>
		/// Sends the card animation only for a seated player who is currently playing; the payload
		/// is that player's full jid string.
		/// </summary>
		public void addAnimateCardEventToPlayerAtIndex(int index){
			NordaVelPlayer thisPlayer = this.getPlayerAtIndex(index);
			if(thisPlayer != null && thisPlayer.isPlaying()) {
				string playerId = thisPlayer.contact.FriendJid.Str();
				this.addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_CARD_TO_PLAYER, playerId);
			}
		}

		/// <summary>
		/// Handles incoming events in order for as long as none is outstanding or the head is the
		/// reply to the outstanding request. Unsolicited events, such as a gift, therefore wait
		/// while a request is outstanding. Returns true if at least one event was handled, and
		/// afterwards tries to send the next outgoing request. An exception from a handler, such as
		/// a failed cast of inEvent.item, leaves the event at index 0, because RemoveAt runs after
		/// the switch.
		/// </summary>
		public virtual bool applyIncomingNetworkEvent() {
			bool userAvailable = false;
			while (m_incomingNetworkEventArray.Count > 0 && (this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_NONE || this.responseReceived()) ) {
				IncomingNetworkEvent inEvent = m_incomingNetworkEventArray [0];
				switch (inEvent.m_event) {
				case IncomingNetworkEventForGame.SEAT_SELECTION_SUCCESS:
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					// The item is the chosen seat index as a string. A player for the current user
					// is stored there only when that seat is empty; an existing player at that key
					// is kept, and myIndex is then left unchanged.
					string indexStr = (string) inEvent.item;
					if (MainApp.m_mainApp.CurrentUser != null && indexStr != null) {
						int index = Convert.ToInt32(indexStr);
						NordaVelPlayer thisUser = this.getPlayerAtIndex (index);
						if (thisUser == null) {
							// Runs only when no player is stored at this key, so it stores a player
							// for the current user under that key and makes it the local seat.
							thisUser = new NordaVelPlayer(MainApp.m_mainApp.CurrentUser);
							this.addMe (thisUser, index);
						}
					}
					break;
				case IncomingNetworkEventForGame.SEAT_SELECTION_ERROR: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					// The failure is reported through syncNordaVelTable together with the error
					// text.
					MainApp.m_mainApp.getAppDelegate().syncNordaVelTable ("An error has occured while selecting seat");
					break;
				case IncomingNetworkEventForGame.PLAYER_AVATAR_UPDATED:
					// A null myPlayer() or OpponentPlayer() throws here and the catch drops the
					// event without any change. Only an avatar whose id equals one of these two
					// full jid strings is stored, and the UI is then notified.
					try{
						PlayerAvatarData data =  (PlayerAvatarData)inEvent.item;
						string myPlayerId = myPlayer().contact.FriendJid.Str();
						string opponentId = OpponentPlayer().contact.FriendJid.Str();
						if(data.id.Equals(myPlayerId) || data.id.Equals(opponentId)){
							if(data.id.Equals(myPlayerId)){
								myPlayer().contact.AvatarImage = data.image;
							}else{
								OpponentPlayer().contact.AvatarImage = data.image;
							}
							this.addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_AVATAR_UPDATED, data);
						}
					}catch(Exception){
					}
					break;
				case IncomingNetworkEventForGame.TABLE_SEAT_UPDATE_RECEIVED:
					// The seat's m_event decides the change: "join" adds the player and shows a
					// notification, and "watch" moves the seat's player to the watchers. The
					// table-update animation is sent whatever the value is.
					SeatInfoStruct seat = (SeatInfoStruct) inEvent.item;
					if (seat.m_event.Equals ("join")) {
						this.createAndAddPlayerInGameWithInfo (seat);
						string tableMsg = string.Format ("{0} has joined the table", seat.m_playerName);
						this.showActionBarNotification (tableMsg, null);
					} else if (seat.m_event.Equals ("watch")) {
						NordaVelPlayer playerToRemove = this.getPlayerAtIndex(seat.m_index);
						// Checked before playerStandUpAtIndex runs, because afterwards the seat is
						// empty and the player at it can no longer be found.
						if(playerToRemove != null && this.isItMe(playerToRemove.contact)) {
							//If the current user is the standing up player ... Set myIndex to 0
							this.myIndex = 0;
						}
						this.playerStandUpAtIndex(seat.m_index);
					}
					// When the vacated or newly filled seat is the one whose turn it is, the turn
					// index becomes "-1".
					int currentPlayingIndex = Convert.ToInt32(this.m_currentPlayerTurnInfo.m_index);
					if (currentPlayingIndex == seat.m_index) {
						this.m_currentPlayerTurnInfo.m_index = "-1";
					}
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_TABLE_UPDATE_RECEIVED, seat);
					break;
				case IncomingNetworkEventForGame.PLAYER_TURN_RECEIVED:
					// Consumed with no change.
					break;
				case IncomingNetworkEventForGame.PLAYER_TURN_UPDATE_RECEIVED:
					// Applied only when the update is for the seat whose turn it is and its
					// m_player equals the local user's bare jid string exactly; a jid carrying a
					// resource part does not match. Only the side-show state and previous player
					// are copied, and the UI is then notified.
					NordaVelPlayerTurnStruct turnInfo = (NordaVelPlayerTurnStruct) inEvent.item;
					if (turnInfo != null) {
						int animPlayerIndex = Convert.ToInt32(this.m_currentPlayerTurnInfo.m_index);
						int updatePlayerIndex = Convert.ToInt32(turnInfo.m_index);
						
						if(updatePlayerIndex == animPlayerIndex && this.isItMe(turnInfo.m_player)) {
							this.m_currentPlayerTurnInfo.m_showSideShowState = turnInfo.m_showSideShowState;
							this.m_currentPlayerTurnInfo.m_previousPlayer=turnInfo.m_previousPlayer;
							addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_TURN_UPDATE_RECEIVED, turnInfo);
						}
					}
					break;
				case IncomingNetworkEventForGame.TABLE_LEAVE_RECEIVED:
					// The item is the leaving player's jid string. The player is looked up among
					// seated and watching players but removed from the watchers only, and the
					// animation carries the id string.
					string leaveIdStr = (string) inEvent.item;
					Jid playFbJid = new Jid(leaveIdStr);
					NordaVelPlayer nordaVelPlayer = this.getPlayerForJabberIdFromAll(playFbJid);
					if(leaveIdStr != null) {
						this.playerLeaveTableWithPlayer(nordaVelPlayer);
					}
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_TABLE_LEAVE_RECEIVED, leaveIdStr);
					break;
				case IncomingNetworkEventForGame.TABLE_LEAVE_SUCCESS: 
					// The local user's own leave request succeeded: the outstanding request is
					// cleared and the local user leaves through iLeaveTheTable.
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					this.iLeaveTheTable();
					currentPlayingIndex = Convert.ToInt32(this.m_currentPlayerTurnInfo.m_index);
					if (currentPlayingIndex == this.myIndex) {
						this.m_currentPlayerTurnInfo.m_index = "-1";
					}
					break;
				case IncomingNetworkEventForGame.TABLE_LEAVE_ERROR: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					break;
				case IncomingNetworkEventForGame.TABLE_STANDUP_SUCCESS:
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					// The item is a bool. When true and it is the local seat's turn, the turn is
					// cleared. The seat itself is moved by the later "watch" seat update, not
					// here.
					bool flag1 = (bool) inEvent.item;
					if(flag1) {
						currentPlayingIndex = Convert.ToInt32(this.m_currentPlayerTurnInfo.m_index);
						if (currentPlayingIndex == this.myIndex) {
							this.m_currentPlayerTurnInfo.m_index = "-1";
						}
					}
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_TABLE_STANDUP, flag1);

					break;
				case IncomingNetworkEventForGame.TABLE_STANDUP_ERROR:
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					break;

				case IncomingNetworkEventForGame.BOOT_INFO_RECEIVED:
					// Order matters: players named in the boot are marked playing first, so the
					// loop below charges them. For example, a boot value of 10 with three playing
					// seated players takes 10 chips from each and adds 30 to the pot. The three UI
					// events before the charge and the initial-bet event after it go out in that
					// order.
					BootInfo bootInfo = (BootInfo) inEvent.item;
					this.bootInfoReceived(bootInfo);
					this.addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_STARTING_NEW_ROUND, bootInfo);
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_DEALER, null);
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_BOOT_INFO_RECEIVED, bootInfo);
					long bootValue = Convert.ToInt64(bootInfo.bootValue_);
					long activeP = 0;
					ICollection<int> keyCollection = activePlayers.Keys;
					foreach (int key in keyCollection) {
						NordaVelPlayer nordaVelPlayerInfo = activePlayers[key];
						if (nordaVelPlayerInfo.isPlaying()) {
							long totalMoney = nordaVelPlayerInfo.totalChips;
							totalMoney -= bootValue;
							nordaVelPlayerInfo.setTotalChips(totalMoney);
							activeP += bootValue;
						}
					}
					this.addChipsToPot(activeP);
					this.addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_INITIAL_BET, bootInfo);
					break;
				case IncomingNetworkEventForGame.LEADER_RECEIVED:
					string leaderId = (string) inEvent.item;
					// Exactly one seated player, the one whose object matches the lookup, gets
					// IsLeader; every other seated player has it cleared. An unknown id clears it
					// for all of them, and in that case no notification is shown.
					NordaVelPlayer leaderPlayer = this.getPlayerForJabberIdFromAll (new Jid (leaderId));
					ICollection<int> playerKeyCollection = activePlayers.Keys;
					foreach (int playerKey in playerKeyCollection) {
						NordaVelPlayer nordaVelPlayer1 = activePlayers [playerKey];
						if (nordaVelPlayer1 != null) {
							if (nordaVelPlayer1 == leaderPlayer) {
								nordaVelPlayer1.IsLeader = true;
							} else {
								nordaVelPlayer1.IsLeader = false;
							}
						}
					}
					NordaVelAnimations animEvent = new NordaVelAnimations();
					animEvent.m_event = NordaVelAnimationEvent.ANIMATE_LEADER_RECEIVED;
					animEvent.item = leaderId;
					MainApp.m_mainApp.getAppDelegate().updateUIOnNetworkEvent (animEvent);
					if (leaderId != null && leaderPlayer != null) {
						// The leader id is compared with the current user's full jid string to
						// choose between the "You" message and the one with the leader's name.
						bool isTheLeader = leaderId.Equals (MainApp.m_mainApp.CurrentUser.FriendJid.Str());
						string leaderMsg = null;
						if (isTheLeader) {
							leaderMsg = "You got a crown";
						} else {
							leaderMsg = string.Format ("{0} got a crown", leaderPlayer.contact.FriendName);
						}
						this.showActionBarNotification (leaderMsg, leaderPlayer.contact.AvatarImage);
					}
					break;
				case IncomingNetworkEventForGame.PLAYER_INFO_ERROR: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_INFO_ERROR, inEvent.item);
					break;
				case IncomingNetworkEventForGame.PLAYER_INFO_SUCCESS: 
					// Unlike the error case, success goes to the UI through the fast path.
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					this.insertNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_INFO_SUCCESS, inEvent.item);
					break;

				case IncomingNetworkEventForGame.WINNER_RECEIVED:{
					// Switches the table to the result state and keeps the result struct for later
					// readers of resultState.
					this.m_gameState = NordaVelState.GAMESTATE_GAME_RESULT;
						NordaVelResultStruct resultStateT =  (NordaVelResultStruct)inEvent.item;
						this.resultState = resultStateT;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_WINNER_COMES, resultStateT);
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					}break; 
				case IncomingNetworkEventForGame.UPDATE_WINNER_SCREEN: 
					{
						// The item is an object array; its second element is a string, which is
						// forwarded to the UI.
						object[] updateArr = (object[]) inEvent.item;
						string updateTableID = (string) updateArr[0];
						string updateD = (string) updateArr[1];
						this.addNordaVelAnimationEvent(NordaVelAnimationEvent.UPDATE_WINNER_SCREEN, updateD);
						break;
					}
				// Consumed with no change.
				case IncomingNetworkEventForGame.SHOW_AD:
					break;
				case IncomingNetworkEventForGame.PURCHASE_GIFT_ERROR: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
						MainApp.m_mainApp.getAppDelegate().syncNordaVelTable("An error has occured while show.");
					break;
				case IncomingNetworkEventForGame.PURCHASE_GIFT_SUCCESS: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					break;
				case IncomingNetworkEventForGame.GIFT_RECEIVED:
						// Only a seated recipient is updated; a gift for a watcher or an unknown
						// jid is consumed without any UI event.
						RecvGiftInfo recvGiftInfo = (RecvGiftInfo) inEvent.item;
						Jid giftToJid = new Jid (recvGiftInfo.getToId ());
						NordaVelPlayer recvGiftPlayer = this.getPlayerForJabberIdFromActive(giftToJid.Str());
						if (recvGiftPlayer != null) {
							recvGiftPlayer.setGiftIndex (recvGiftInfo.getGiftIndex ());

							NordaVelAnimations animGift = new NordaVelAnimations();
							animGift.m_event = NordaVelAnimationEvent.ANIMATE_GIFT_RECEIVED;
							animGift.item = recvGiftInfo;
							MainApp.m_mainApp.getAppDelegate().updateUIOnNetworkEvent (animGift);
						}
					break;
				case IncomingNetworkEventForGame.GAME_CHAT_ACTION_SET_SUCCESS: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					GameChatActionStruct actionStruct =  (GameChatActionStruct) inEvent.item;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_GAME_CHAT_ACTION_SET_SUCCESS, actionStruct);
					break;
				case IncomingNetworkEventForGame.TABLE_PLAYER_MONEY_UPDATE_RECEIVED:
					{
						// The item is an object array of strings: element 1 is compared with the
						// local user's bare jid string, and element 2 is a signed amount added to
						// the chips. For example, "-50" lowers totalChips by 50; updates for other
						// players are ignored.
						object[] moneyUpdateEventArr = (object[]) inEvent.item;
						if (this.myPlayer () != null && this.myPlayer().contact.FriendJid.BareJid.Str().Equals((string)moneyUpdateEventArr[1])) {
							this.myPlayer().totalChips += Convert.ToInt64((string)moneyUpdateEventArr[2]);
							addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_TABLE_PLAYER_MONEY_UPDATE_RECEIVED, (string)moneyUpdateEventArr[2]);
						}
					}break;
				
				case IncomingNetworkEventForGame.GAME_CHAT_ACTION_SET_ERROR: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					break;
				case IncomingNetworkEventForGame.DEALER_MESSAGE_RECEIVED: 
					GameDealerInfo dealerMessage =  (GameDealerInfo) inEvent.item;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_DEALER_MESSAGE_RECEIVED, dealerMessage);
					break;
				case IncomingNetworkEventForGame.SELECT_VARIATION_SUCCESS: 
					m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					break;
				case IncomingNetworkEventForGame.SELECT_VARIATION_ERROR: 
					m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					break;
				// Every state except GAMESTATE_GAME_SEND_START_PING lets the spawn through. It is
				// credited to the local player when playerId is the current user and to the
				// opponent otherwise, and a spawned saved character leaves that player's saved
				// list. The animation still goes out when either player is missing.
				case IncomingNetworkEventForGame.PLAYER_SPAWN_RECEIVED: 
					//if player send start after get start success
					if(this.getGameState()!= NordaVelState.GAMESTATE_GAME_SEND_START_PING){
						PlayerSpawnInfo spawnInfo_ =  (PlayerSpawnInfo) inEvent.item;
						if(this.myPlayer()!=null && this.opponentPlayer != null){
							if(MainApp.m_mainApp.isCurrentUser(spawnInfo_.playerId)){
								this.myPlayer().addPlayerSpawned(spawnInfo_);
								if(spawnInfo_.isSavedCharacterSpawned){
									this.myPlayer().removeFromSavedCharList(spawnInfo_.elementId);
								}
							}else{
									this.opponentPlayer.addPlayerSpawned(spawnInfo_);
								if(spawnInfo_.isSavedCharacterSpawned){
									this.opponentPlayer.removeFromSavedCharList(spawnInfo_.elementId);
								}
							}
						}
						addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_SPAWN, spawnInfo_);
					}
					break;
				case IncomingNetworkEventForGame.PLAYER_SPELL_RECEIVED: 
					//if player send start after get start success
					if(this.getGameState()!= NordaVelState.GAMESTATE_GAME_SEND_START_PING){
						SpellReceivedInfoStruct spell_ =  (SpellReceivedInfoStruct) inEvent.item;
						addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_SPELL, spell_);
					}
					break;
				case IncomingNetworkEventForGame.PLAYER_BUY_SPELL_SUCCESS: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					//if player send start after get start success
					if(this.getGameState()!= NordaVelState.GAMESTATE_GAME_SEND_START_PING){
						// The item is the gem cost as a boxed int. The UI event is dispatched
						// before the cost is taken from the local player's gems.
						int spellGems =  (int) inEvent.item;
						this.insertNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_BUY_SPELL_SUCCESS, spellGems);
						if (this.myPlayer () != null) {
							this.myPlayer ().totalGems -= (int)spellGems;
						}
					}
					break;
				case IncomingNetworkEventForGame.PLAYER_BUY_SPELL_ERROR: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					//if player send start after get start success
					if(this.getGameState()!= NordaVelState.GAMESTATE_GAME_SEND_START_PING){
						String errorMsg =  (string) inEvent.item;
						this.insertNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_BUY_SPELL_ERROR, errorMsg);
					}
					break;
				case IncomingNetworkEventForGame.PLAYER_BUY_SAVE_CHAR_SLOT_SUCCESS: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					//if player send start after get start success
					if(this.getGameState()!= NordaVelState.GAMESTATE_GAME_SEND_START_PING){
						int saveCharSlotGem =  (int) inEvent.item;
						this.insertNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_BUY_SAVE_CHAR_SLOT_SUCCESS, saveCharSlotGem);
						if (this.myPlayer () != null) {
							this.myPlayer ().totalGems -= (int)(saveCharSlotGem);
						}
					}
					break;
				case IncomingNetworkEventForGame.PLAYER_BUY_SAVE_CHAR_SLOT_ERROR: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					//if player send start after get start success
					if(this.getGameState()!= NordaVelState.GAMESTATE_GAME_SEND_START_PING){
						String errorMsg =  (string) inEvent.item;
						this.insertNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_BUY_SAVE_CHAR_SLOT_ERROR, errorMsg);
					}
					break;
				case IncomingNetworkEventForGame.GAME_TIME_SYNC_RECEIVED:
					//if player send start after get start success
					if(this.getGameState()!= NordaVelState.GAMESTATE_GAME_SEND_START_PING){
						// The item is a boxed int, forwarded unchanged to the UI.
						int dt_ =  (int) inEvent.item;
						addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_TIME_SYNC_RECEIVED, dt_);
					}
					break;
				case IncomingNetworkEventForGame.GAME_START_RECEIVED:
					// Sets the running state unconditionally, which also opens the
					// GAMESTATE_GAME_SEND_START_PING gate checked by the spawn, spell and purchase
					// handlers.
					this.m_gameState = NordaVelState.GAMESTATE_GAME_RUNNING;
					GameStartStruct startInfo_ =  (GameStartStruct) inEvent.item;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_START_GAME_RECEIVED, startInfo_);
					break;
				case IncomingNetworkEventForGame.PLAYER_SPAWN_SUCCESS: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					//if player send start after get start success
					if(this.getGameState()!= NordaVelState.GAMESTATE_GAME_SEND_START_PING){
						PlayerSpawnInfo playerSpawnSEvent_ =  (PlayerSpawnInfo) inEvent.item;
						// The cards used for the spawn are removed from the local player's card
						// sequence before the UI is told; the player is looked up by myIndex.
						NordaVelPlayer player = this.getPlayerAtIndex(this.getMyIndex());
						player.RemoveUsedCardsFromSequenceList(playerSpawnSEvent_.cardSelected);
						addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_SPAWN_SUCCESS, playerSpawnSEvent_);
					}
					break;
				case IncomingNetworkEventForGame.CANCEL_REMATCH_ERROR: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_CANCEL_REMATCH_ERROR, null);
					break;
				case IncomingNetworkEventForGame.CANCEL_REMATCH_SUCCESS: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_CANCEL_REMATCH_SUCCESS, null);
					break;
				case IncomingNetworkEventForGame.PLAY_AGAIN_SUCCESS: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAY_AGAIN_SUCCESS, null);
					break;
				case IncomingNetworkEventForGame.PLAY_AGAIN_ERROR: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					String errorMsg2 =  (string) inEvent.item;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAY_AGAIN_ERROR, errorMsg2);
					break;
				case IncomingNetworkEventForGame.PLAY_AGAIN_RECEIVED: 
					addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAY_AGAIN_RECEIVED, null);
					break;
				case IncomingNetworkEventForGame.PLAYER_SPAWN_ERROR: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					//if player send start after get start success
					if(this.getGameState()!= NordaVelState.GAMESTATE_GAME_SEND_START_PING){
						PlayerSpawnErrorInfo playerError =  (PlayerSpawnErrorInfo) inEvent.item;
						addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_SPAWN_ERROR, playerError);
					}
					break;
				case IncomingNetworkEventForGame.PLAYER_SAVE_ERROR: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					//if player send start after get start success
					if(this.getGameState()!= NordaVelState.GAMESTATE_GAME_SEND_START_PING){
						PlayerSpawnErrorInfo charError =  (PlayerSpawnErrorInfo) inEvent.item;
						addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_SAVE_ERROR, charError);
					}
					break;
				case IncomingNetworkEventForGame.PLAYER_SAVE_SUCCESS: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					// The item is cast before the state check, so a wrong payload type throws even
					// while the gate would skip the rest.
					SaveCharacterStruct playSaveEvent =  (SaveCharacterStruct) inEvent.item;
					NordaVelPlayer plyer = this.getPlayerAtIndex(this.getMyIndex());
					//if player send start after get start success
					if(this.getGameState()!= NordaVelState.GAMESTATE_GAME_SEND_START_PING){
						plyer.RemoveUsedCardsFromSequenceList(playSaveEvent.cardSelected);
						addNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_PLAYER_SAVE_SUCCESS, playSaveEvent);
					}
					break;
				case IncomingNetworkEventForGame.CHARACTER_DESTROYED_SUCCESS: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					// The UI learns of a destroyed character through the fast path.
					CharacterDestroyedInfo playCharDestroyedEvent =  (CharacterDestroyedInfo) inEvent.item;
					//if player send start after get start success
					if(this.getGameState()!= NordaVelState.GAMESTATE_GAME_SEND_START_PING){
						insertNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_CHARACTER_DESTROYEDS_SUCCESS, playCharDestroyedEvent);
					}
					break;
				case IncomingNetworkEventForGame.CHARACTER_DESTROYED_ERROR: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					String errorMsg3 =  (string) inEvent.item;
					//if player send start after get start success
					if(this.getGameState()!= NordaVelState.GAMESTATE_GAME_SEND_START_PING){
						insertNordaVelAnimationEvent(NordaVelAnimationEvent.ANIMATE_CHARACTER_DESTROYED_ERROR, errorMsg3);
					}
					break;
				case IncomingNetworkEventForGame.TIME_SYNC_SUCCESS: 
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					break;
				case IncomingNetworkEventForGame.TIME_SYNC_ERROR:
					this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
					break;
				case IncomingNetworkEventForGame.TUTORIAL_SHOW_WELCOM:{
					// The tutorial cases forward their TutorialEventStruct unchanged under the
					// matching animation event.
					TutorialEventStruct eventStruct_ =  (TutorialEventStruct) inEvent.item;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.TUTORIAL_SHOW_WELCOM, eventStruct_);}
					break;
				case IncomingNetworkEventForGame.TUTORIAL_SHOW_AIM:{
					TutorialEventStruct eventStruct_ =  (TutorialEventStruct) inEvent.item;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.TUTORIAL_SHOW_AIM, eventStruct_);}
					break;
				case IncomingNetworkEventForGame.TUTORIAL_OPEN_CARDS:{
					TutorialEventStruct eventStruct_ =  (TutorialEventStruct) inEvent.item;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.TUTORIAL_OPEN_CARDS, eventStruct_);}
					break;
				case IncomingNetworkEventForGame.TUTORIAL_SELECT_CARDS:{
					TutorialEventStruct eventStruct_ =  (TutorialEventStruct) inEvent.item;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.TUTORIAL_SELECT_CARDS, eventStruct_);}
					break;
				case IncomingNetworkEventForGame.TUTORIAL_SPELL:{
					TutorialEventStruct eventStruct_ =  (TutorialEventStruct) inEvent.item;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.TUTORIAL_SPELL, eventStruct_);}
					break;
				case IncomingNetworkEventForGame.TUTORIAL_END:{
					TutorialEventStruct eventStruct_ =  (TutorialEventStruct) inEvent.item;
					addNordaVelAnimationEvent(NordaVelAnimationEvent.TUTORIAL_END, eventStruct_);
				}break;
				case IncomingNetworkEventForGame.HIDE_GAME_TABLE_RECEVIED:{
					// During a rematch the loading scene is loaded and the loading panel
					// preference is stored; when no view controller exists, the app is asked to
					// switch to the main scene. destroy then clears the static instance, but this
					// loop keeps running on the object and handles any events still queued.
					if (this.getGameState () == NordaVelState.GAMESTATE_GAME_REMATCH) {
						UnityEngine.SceneManagement.SceneManager.LoadScene ("Loading");
						UnityEngine.PlayerPrefs.SetInt (Utils.Const.LOAD_PANEL, Utils.Const.PANEL_LOADING);
					}
					if (NordaVelViewController.getInstance () == null) {
						MainApplication.mApp.checkIfSwitchToMainScene (true, false);
					}
					addNordaVelAnimationEvent (NordaVelAnimationEvent.HIDE_GAME_TABLE, null);
					destroy ();
				}break;
				default: 
					break;
				}
				// Removal happens only after the handler completes, which keeps an event that
				// threw at the head of the queue.
				m_incomingNetworkEventArray.RemoveAt (0);
				userAvailable = true;
			}
			// A handler may have reset m_outgoingEvent, so the next queued request may be sent
			// now.
			this.applyOutgoingNetworkEvent();
			return userAvailable;
		}
		/// <summary>
		/// Under the queue lock, sends the head request only when nothing is outstanding, then
		/// removes it and returns true; otherwise it returns false and leaves the queue unchanged.
		/// Every dequeued request becomes m_outgoingEvent, including those whose case makes no
		/// call. No later request is sent until the handler for a matching reply resets
		/// m_outgoingEvent.
		/// </summary>
		public virtual bool applyOutgoingNetworkEvent() {
			lock (m_outgoingNetworkEventArray) {
				bool rtn = false;
				if (m_outgoingNetworkEventArray.Count > 0) {
					OutgoingNetworkEvent obj = m_outgoingNetworkEventArray[0];
					
					if (this.m_outgoingEvent == OutgoingNetworkEventForGame.SEND_NONE) {
						// m_outgoingEvent is recorded before the network call is made.
						this.m_outgoingEvent = obj.m_event;
						switch (obj.m_event) {
						case OutgoingNetworkEventForGame.SEND_LEAVE:
							MainApp.m_mainApp.leaveTable(tableId);
							break;
						case OutgoingNetworkEventForGame.SEND_STANDUP:
							MainApp.m_mainApp.playerStandupFromTable(tableId, obj.m_bool, obj.m_int);
							break;
						case OutgoingNetworkEventForGame.SEND_SEAT_INDEX:
							// The seat index is sent as its decimal string.
							MainApp.m_mainApp.selectMySeatIndex(tableId, obj.m_int+"");
							break;
						case OutgoingNetworkEventForGame.SEND_SEE_CARDS:
							MainApp.m_mainApp.seeMyNordaVelCards(tableId);
							break;
						case OutgoingNetworkEventForGame.SEND_SIDESHOW_REPLY:
							// The reply carries this table's id, the two player ids and the accept
							// or decline flag.
							MainApp.m_mainApp.sideShowReply(new ShowReplyData(this.tableId, obj.m_string, obj.m_string1, obj.m_bool));
							break;
						case OutgoingNetworkEventForGame.SEND_SIDESHOW:
							MainApp.m_mainApp.sideShow(obj.m_string, obj.m_int+"");
							break;
						case OutgoingNetworkEventForGame.SEND_SHOW:
							MainApp.m_mainApp.gameShow(obj.m_string, obj.m_int+"");
							break;
						case OutgoingNetworkEventForGame.SEND_GET_PLAYER_INFO:
							// The table id string is wrapped as a Jid for the player-info request.
							MainApp.m_mainApp.PlayerInfo(new Jid(tableId), obj.m_string);
							break;
						case OutgoingNetworkEventForGame.SEND_BET:							
							MainApp.m_mainApp.PlayerBetset(tableId, obj.m_int+"");
							break;
						case OutgoingNetworkEventForGame.SEND_CHANGE_DEALER:
							string seatIndex = string.Format ("{0}", obj.m_int);
							int eventId = obj.m_int1;
							break;
						case OutgoingNetworkEventForGame.SEND_TIP_DEALER:
							string dealerTipIndex = string.Format ("{0}", obj.m_int);
							MainApp.m_mainApp.tipDealer(tableId, dealerTipIndex);
							break;
						case OutgoingNetworkEventForGame.SEND_GAME_CHAT_ACTION:
							MainApp.m_mainApp.setGameChatAction(obj.m_string, obj.m_string1, obj.m_string2);
							break;
						case OutgoingNetworkEventForGame.SEND_SELECT_VARIATION:
							break;
						case OutgoingNetworkEventForGame.SEND_NONE: 
							break;
						case OutgoingNetworkEventForGame.SEND_CANCEL_REMATCH: 
							MainApp.m_mainApp.cancelRematch(tableId);
							break;
						case OutgoingNetworkEventForGame.SEND_PLAYER_SPAWN: 
							MainApp.m_mainApp.sendPlayerSpawnData(new Jid(this.tableId), (PlayerSpawnInfo)obj.m_data);
							break;
						case OutgoingNetworkEventForGame.SEND_PLAY_AGAIN: 
							MainApp.m_mainApp.PlayAgain(new Jid(this.tableId));
							break;
						case OutgoingNetworkEventForGame.SEND_CHARACTER_SAVE: 
							MainApp.m_mainApp.sendCharacterSavedData(new Jid(this.tableId), (SaveCharacterStruct)obj.m_data);
							break;
						case OutgoingNetworkEventForGame.SEND_TIME_SYNC: 
							MainApp.m_mainApp.sendTimeSyncData(new Jid(this.tableId), (string)obj.m_data);
							break;						
						case OutgoingNetworkEventForGame.SEND_CHARACTER_DESTROYED: 
							MainApp.m_mainApp.sendCharacterDestroyedData(new Jid(this.tableId), (CharacterDestroyedInfo)obj.m_data);
							break;
						case OutgoingNetworkEventForGame.SEND_BUY_SPELL: 
							MainApp.m_mainApp.sendBuySpell(new Jid(this.tableId), (int)obj.m_data);
							break;
						case OutgoingNetworkEventForGame.SEND_BUY_SAVE_CHAR_SLOT: 
							MainApp.m_mainApp.sendBuySaveCharSlot(new Jid(this.tableId), (int)obj.m_data);
							break;
						}
						// Dequeued only after the call returns, so a call that throws leaves the
						// request at the head with m_outgoingEvent already set.
						this.m_outgoingNetworkEventArray.RemoveAt (0);
						rtn = true;
					}
				}
				return (rtn);
			}
		}
		/// <summary>
		/// The sender methods below share one pattern: build an event, append it under the lock,
		/// and try to send it at once, which succeeds only when no other request is outstanding.
		/// </summary>
		public void leaveTable() {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_LEAVE;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}

		public void sendCancelRematch(){
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_CANCEL_REMATCH;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}

		/// <summary>
		/// Copies the caller's spawn data field by field into a fresh object with its own
		/// cardSelected list, so the caller changing its list later does not alter the queued
		/// request; a null list is sent as an empty one.
		/// </summary>
		public void sendPlayerSpawn(PlayerSpawnInfo spawnInfo_) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_PLAYER_SPAWN;
			PlayerSpawnInfo inf = new PlayerSpawnInfo();
			inf.buildingId = spawnInfo_.buildingId;
			inf.playerId = spawnInfo_.playerId;
			inf.elementId = spawnInfo_.elementId;
			inf.elementType = spawnInfo_.elementType; 
			inf.cardId = spawnInfo_.cardId; 
			inf.isSavedCharacterSpawned = spawnInfo_.isSavedCharacterSpawned; 
			inf.spellType = spawnInfo_.spellType; 
			inf.spawnTime = spawnInfo_.spawnTime;
			inf.cardSelected = new List<int>();
			if(spawnInfo_.cardSelected!=null){
				foreach(int i in spawnInfo_.cardSelected){
					inf.cardSelected.Add(i);
				}
			}
			obj.m_data = inf;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}

		public void SendPlayAgain() { 
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_PLAY_AGAIN;
			obj.m_data = this.tableId;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}
		/// <summary>
		/// Copies the player id, element id, element type and selected cards into a new struct, so
		/// the queued data is independent of the caller's list.
		/// </summary>
		public void sendCharacterAdded(SaveCharacterStruct charInfo_) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_CHARACTER_SAVE;
			SaveCharacterStruct inf = new SaveCharacterStruct();
			inf.playerId = charInfo_.playerId;
			inf.elementId = charInfo_.elementId;
			inf.elementType = charInfo_.elementType;
			if(charInfo_.cardSelected!=null){
				foreach(int i in charInfo_.cardSelected){
					inf.cardSelected.Add(i);
				}
			}
			obj.m_data = inf;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}
		/// <summary>
		/// Changes the caller's object itself: fileText is replaced by the Base64 form of its UTF-8
		/// bytes, so "ab" becomes "YWI=", and tableId is filled in. Passing the same object twice
		/// encodes the text twice, and a null fileText makes GetBytes throw.
		/// </summary>
		public void sendCharacterDestroyed(CharacterDestroyedInfo destroyedInfo_) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_CHARACTER_DESTROYED;
			destroyedInfo_.playerId=destroyedInfo_.playerId;
			Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(destroyedInfo_.fileText);
			destroyedInfo_.fileText = Convert.ToBase64String(bytes);
			destroyedInfo_.tableId=tableId;
			obj.m_data = destroyedInfo_;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}
		/// <summary>
		/// The amount is boxed into m_data and unboxed with an int cast when dispatched as
		/// SEND_BUY_SPELL.
		/// </summary>
		public void sendBuySpell(int diamond) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_BUY_SPELL;
			obj.m_data= diamond;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}
		public void sendBuySaveCharSlot(int diamond) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_BUY_SAVE_CHAR_SLOT;
			obj.m_data= diamond;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}
		/// <summary>
		/// The time string is sent unchanged through sendTimeSyncData.
		/// </summary>
		public void sendTimeSyncToServer(String timeStr) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_TIME_SYNC;
			obj.m_data= timeStr;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}


		/// <summary>
		/// The flag and the int are passed through unchanged to playerStandupFromTable with this
		/// table's id.
		/// </summary>
		public void standUpFromTable(bool falsew, int set) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_STANDUP;
			obj.m_int = set;
			obj.m_bool=falsew;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}
		/// <summary>
		/// The reply is PLAYER_INFO_SUCCESS or PLAYER_INFO_ERROR; both clear the outstanding
		/// request.
		/// </summary>
		public void signalGetPlayerInfo(string playerId) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_GET_PLAYER_INFO;
			obj.m_string = playerId;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}
		/// <summary>
		/// The value is dispatched as a decimal string together with this table's id.
		/// </summary>
		public void setBet (string inTableId, int val) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_BET;
			obj.m_string =inTableId;
			obj.m_int = val;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}
		/// <summary>
		/// A successful reply carries the seat index as a string, and the SEAT_SELECTION_SUCCESS
		/// handler uses it to seat the local user if that seat is still empty.
		/// </summary>
		public void selectDesiredSeatAtIndex(int index) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_SEAT_INDEX;
			obj.m_int = index;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}
		/// <summary>
		/// Sends no payload; the request is dispatched with this table's id only.
		/// </summary>
		public void seeCards() {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_SEE_CARDS;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}
		/// <summary>
		/// The reply goes out as a ShowReplyData built from this table's id, the two ids and the
		/// flag.
		/// </summary>
		public void sideShowReply(string fromPlayerId, string toPlayerId, bool reply) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_SIDESHOW_REPLY;
			obj.m_string = fromPlayerId;
			obj.m_string1 = toPlayerId;
			obj.m_bool = reply;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}
		
		/// <summary>
		/// The given table id and the value, as a decimal string, are passed to sideShow.
		/// </summary>
		public void sideShow(string _tableId, int value) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_SIDESHOW;
			obj.m_string = _tableId;
			obj.m_int = value;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}
		
		/// <summary>
		/// The given table id and the value, as a decimal string, are passed to gameShow.
		/// </summary>
		public void show(string _tableId, int value) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_SHOW;
			obj.m_string = _tableId;
			obj.m_int = value;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}

		/// <summary>
		/// Only toAll and playerId are stored on the queued event.
		/// </summary>
		public void purchaseGiftAtIndex(string giftIndex, string giftCost, string playerId, bool toAll) {
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_event = OutgoingNetworkEventForGame.SEND_PURCHASE_GIFT;
			obj.m_bool = toAll;
			obj.m_string = playerId;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}

		public string getTableId() {
			return this.tableId;
		}
		public int getMaxPlayers() {
			return this.maxPlayers;
		}

		public int getMyIndex() {
			return this.myIndex;
		}

		/// <summary>
		/// Returns the current turn's seat key, which is -1 when no seated player has the turn.
		/// </summary>
		public int getAnimatingPlayerKey() {
			return Convert.ToInt32(this.m_currentPlayerTurnInfo.m_index);
		}

		public NordaVelState getGameState() {
			return this.m_gameState;
		}
		public void setGameState(NordaVelState gameState) {
			this.m_gameState = gameState;
		}



		/// <summary>
		/// No lower bound is applied, so the pot can go below zero.
		/// </summary>
		public  void subtractChipsFromPot(long chips) {
			long moneyInPotyy = this.m_moneyInPot;
			moneyInPotyy -= chips;
			this.m_moneyInPot = moneyInPotyy;
		}
		public  void addChipsToPot(long chips) {
			long moneyInPotyy = this.m_moneyInPot;
			moneyInPotyy += chips;
			this.m_moneyInPot = moneyInPotyy;
		}

		public long getMoneyInPot() {
			return this.m_moneyInPot;
		}
		
		public long getResultTimeoutTime() {
			return this.resultTimeoutTime;
		}
		
		public NordaVelPlayerTurnStruct getCurrentPlayerTurnInfo() {
			return this.m_currentPlayerTurnInfo;
		}

		/// <summary>
		/// Forces m_outgoingEvent back to SEND_NONE before each send, so every queued request goes
		/// out in order without waiting for replies, and then clears the static instance. The
		/// object's fields are left as they are.
		/// </summary>
		public void destroy() {

			while (this.m_outgoingNetworkEventArray.Count > 0) {
				this.m_outgoingEvent = OutgoingNetworkEventForGame.SEND_NONE;
				this.applyOutgoingNetworkEvent();
			}
			m_Instance = null;
		}

		/// <summary>
		/// Compares bare jids, so resource parts are ignored; the player and its contact must be
		/// non-null.
		/// </summary>
		public bool checkPlayerWithJid(NordaVelPlayer player, Jid jid) {
			return player.contact.FriendJid.BareEquals(jid);
		}
		/// <summary>
		/// Compares bare jids of the current user and the contact.
		/// </summary>
		private bool isItMe(Friend contact) {
			return MainApp.m_mainApp.CurrentUser.FriendJid.BareEquals(contact.FriendJid);
		}
		/// <summary>
		/// Exact string comparison with the current user's bare jid, so a string carrying a
		/// resource part never matches.
		/// </summary>
		private bool isItMe(string jidStr) {
			return MainApp.m_mainApp.CurrentUser.FriendJid.BareJid.Str().Equals(jidStr);
		}

		/// <summary>
		/// Adds this table's id to the notification handed to the app delegate.
		/// </summary>
		protected void showActionBarNotification(string message, byte[] largeIcon) {
			MainApp.m_mainApp.getAppDelegate().showActionBarNotification(tableId, message, largeIcon);
		}


		//chat
		public void setGameChatAction(Jid tableId, string player, string action) {
			// The table jid is stored as a string; at dispatch the three strings go to
			// setGameChatAction.
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_string = tableId.Str();
			obj.m_string1 = player;
			obj.m_string2 = action;
			obj.m_event = OutgoingNetworkEventForGame.SEND_GAME_CHAT_ACTION;
			lock (m_outgoingNetworkEventArray) {
				this.m_outgoingNetworkEventArray.Add(obj);
			}
			this.applyOutgoingNetworkEvent();
		}

		/// <summary>
		/// With a local player seated, the amounts are taken from its chips and gems; for example,
		/// 500 chips and moneyVal 100 leave 400. Without one, the values passed to the app delegate
		/// are computed from CurrentUser.Money minus moneyVal.
		/// </summary>
		public void updateMyMoneyInGame(long moneyVal, long gemsVal = 0){
			if (this.myPlayer () != null) {
				this.myPlayer ().totalChips -= moneyVal;
				this.myPlayer().totalGems -= gemsVal;
			} else {
				MainApp.m_mainApp.getAppDelegate().setMoney(MainApp.m_mainApp.CurrentUser.Money - moneyVal);
				MainApp.m_mainApp.getAppDelegate().setGems(MainApp.m_mainApp.CurrentUser.Money - moneyVal);
			}
		}

		/// <summary>
		/// Sets IsLeader on the seated player whose bare jid string equals the argument and clears
		/// it on every other seated player; a null or empty dictionary leaves everything unchanged.
		/// </summary>
		private void setLeaderPlayer(string m_leaderPlayer) {
			if ((this.activePlayers != null) && (activePlayers.Count > 0)) {
				ICollection<int> keyCollection = this.activePlayers.Keys;
				foreach (int key in keyCollection) {
					NordaVelPlayer aPlayer = this.activePlayers [key];
					if(aPlayer.contact.FriendJid.BareJid.Str().Equals(m_leaderPlayer)){
						aPlayer.IsLeader = true;
					}else{
						aPlayer.IsLeader = false;
					}
				}
			}
		}


		/// <summary>
		/// The request makes no network call when dispatched, yet it still becomes the outstanding
		/// request until a SELECT_VARIATION_SUCCESS or SELECT_VARIATION_ERROR event is handled.
		/// </summary>
		public void selectVariation(string variationName){
			OutgoingNetworkEvent obj = new OutgoingNetworkEvent();
			obj.m_string = this.tableId;
			obj.m_string1 = variationName;
			obj.m_event = OutgoingNetworkEventForGame.SEND_SELECT_VARIATION;
			this.m_outgoingNetworkEventArray.Add(obj);
			this.applyOutgoingNetworkEvent();
		}
	}
}
