/*
 * Keeps one NordaVel3DPlayer seat object for each table position, keyed 1 to the controller's
 * m_maxPlayers, and keeps those seats in step with the game's player list. awake or reAwake builds
 * the map through createSprites. createSprites fetches each seat's component by its TAG_SEAT_ tag
 * and puts it in a seated, tournament, sit-here or invite-friend state. Later lookups walk the
 * same keys to find a seat by jid, FriendId or index. Pot money lives on the shared
 * NordaVelViewController, which this class reads, animates and resets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using NordaVel.Utils;
using NordaVel.Structs;
using NordaVel.Game;
using NordaVel.Data;
using NordaVel.NetworkInterface;

namespace NordaVel.UiScripts
{
	public class NordaVel3DTable
	{
		/// <summary>
		/// Seat objects keyed by 1-based seat index. Most lookups read every key from 1 to
		/// m_maxPlayers directly, so createSprites must have filled each key first.
		/// </summary>
		private Dictionary<int, NordaVel3DPlayer> teenPatti3dPlayers;
		/// <summary>
		/// The current user's seat. createSprites and resetTempSprites set it; redrawTableSprite
		/// clears it, and so does removePlayerSpriteAtIndex when that seat is emptied.
		/// </summary>
		private NordaVel3DPlayer myPlayer;
		private NordaVelViewController controller;


		public NordaVel3DTable ()
		{

		}

		/// <summary>
		/// Must run before any lookup because it creates the map; the controller comes from the
		/// singleton, not from the caller.
		/// </summary>
		public void awake() {
			teenPatti3dPlayers = new Dictionary<int, NordaVel3DPlayer>();
			controller = NordaVelViewController.getInstance ();
			add3DPlayers ();
		}
	
		/// <summary>
		/// Clears and then refills the map, so seat entries from a previous table do not survive.
		/// </summary>
		public void reAwake() {
			teenPatti3dPlayers.Clear();
			controller = NordaVelViewController.getInstance ();
			add3DPlayers ();
		}

		public NordaVel3DPlayer get3DPlayerAtIndex(int index) {
			// A missing key and a null entry both give null.
			if(teenPatti3dPlayers.ContainsKey(index) && teenPatti3dPlayers[index] != null){
				return teenPatti3dPlayers[index];
			}
			return null;
		}

		public void updatePlayerAvtarImages(PlayerAvatarData avtarData){
			// Finds the seated player by FriendId and stores the image on that player's contact,
			// then finds the seat again by jid to refresh it. Nothing happens if no seated player
			// has that id.
			NordaVelPlayer player = getPlayerForFbId (avtarData.id);
			if (player != null) {
				player.contact.AvatarImage = avtarData.image;
				NordaVel3DPlayer playerSprite = getPlayerSpriteForPlayer (player);
				if (playerSprite != null) {
					playerSprite.updateAvtarImage ();
				}
			}
		}


		public NordaVel3DPlayer getPlayerSpriteForPlayer (NordaVelPlayer player){
			NordaVel3DPlayer ref3dPlayer = null;
			if (player == null)
				return ref3dPlayer;
			// Only seats in STATE_PLAYER_SEATED are compared, by bare jid, and the first match
			// wins.
			for (int i = 1; i <= NordaVelViewController.getInstance().m_maxPlayers; i++) {
				NordaVel3DPlayer thisSprite = teenPatti3dPlayers[i];
				if (thisSprite.state == SEAT_STATE.STATE_PLAYER_SEATED) {
					NordaVel3DPlayer teenPatti3dPlayer =  thisSprite;
					if (teenPatti3dPlayer.Player.contact.FriendJid.BareEquals (player.contact.FriendJid)) {
						ref3dPlayer = teenPatti3dPlayer;
						break;
					}
				}
			}
			return ref3dPlayer;
		}

		public NordaVelPlayer getPlayerForFbId(string Id)
		{
			NordaVelPlayer p= null;
			for (int i = 1; i <= NordaVelViewController.getInstance().m_maxPlayers; i++) {
				NordaVel3DPlayer thisSprite = teenPatti3dPlayers[i];
				if (thisSprite.state == SEAT_STATE.STATE_PLAYER_SEATED) {
					NordaVel3DPlayer teenPattiPlayer = thisSprite;
					NordaVelPlayer player = teenPattiPlayer.Player;
					Friend contact = player == null ? null : player.contact;
					// Matches FriendId by string equality and skips seats with no player or no
					// FriendId, so a null Id never matches.
					if (contact != null && (contact.FriendId != null) && contact.FriendId.Equals (Id)) {
						p = player;
						break;
					}
				}
			}

			return p;
			}

		private bool isItMe(Friend contact) {

			// When the current user has no jid, no contact counts as me.
			if (MainApp.m_mainApp.CurrentUser.FriendJid != null) {
				return MainApp.m_mainApp.CurrentUser.FriendJid.BareEquals (contact.FriendJid);
			} else {
				return false;
			}
		}

		private void init3dPlayer(NordaVel3DPlayer player3d, NordaVelPlayer player, int index, SEAT_STATE state) {
			init3dPlayer (player3d, player, index, state, false);
		}


		/// <summary>
		/// Player and Index are set before initSeat, so the seat already holds them when it applies
		/// the state.
		/// </summary>
		private void init3dPlayer(NordaVel3DPlayer player3d, NordaVelPlayer player, int index, SEAT_STATE state, bool removePlayer) {
			player3d.Player = player;
			player3d.Index = index;
			player3d.initSeat (state, removePlayer);
		}

		/**
	  Create players and invite player sprite seq wise
	*/
		public void createSprites() {
			// inGame means the current user holds a seat (my index above zero); it decides how
			// empty seats are shown.
			bool inGame = false;
			NordaVelViewController teenPattiViewController = NordaVelViewController.getInstance();
			if(  teenPattiViewController.getMyIndex() > 0) {
				inGame = true;
			}
			bool isTournament = Util.IsTournament();

			for (int i = 1; i <= teenPattiViewController.m_maxPlayers; i++) {
				NordaVelPlayer player = MainApp.m_mainApp.getAppDelegate().getGamePlayerAtIndex(i, false);
				NordaVel3DPlayer  teenPatti3dPlayer = null;
				if (player != null) {
					// The seat keeps the result of copy(), not the app delegate's object.
					player = player.copy();
					NordaVel3DPlayer thisPlayer = null;
					if (isItMe (player.contact)) {
						thisPlayer = Util.GetComponentByTag<NordaVel3DPlayer> (Const.TAG_SEAT_ + i);
						thisPlayer.isMe = true;
						// Remembered for getMyPlayer and clearMyStuffFromGame.
						myPlayer = thisPlayer;
					} else {
						thisPlayer = Util.GetComponentByTag<NordaVel3DPlayer> (Const.TAG_SEAT_ + i);
					}
					init3dPlayer (thisPlayer, player, i, SEAT_STATE.STATE_PLAYER_SEATED);
					teenPatti3dPlayer = thisPlayer;

				} else {
					
					NordaVel3DPlayer tempPlayer = Util.GetComponentByTag<NordaVel3DPlayer> (Const.TAG_SEAT_ + i);
					if (isTournament) {
						init3dPlayer (tempPlayer, null, i, SEAT_STATE.STATE_TOURNAY);
						teenPatti3dPlayer = tempPlayer;
					} else if (inGame == false) {
						init3dPlayer (tempPlayer, null, i, SEAT_STATE.STATE_SIT_HERE);
						teenPatti3dPlayer = tempPlayer;
					} else {
						init3dPlayer (tempPlayer, null, i, SEAT_STATE.STATE_INVITE_FRIEND);
						teenPatti3dPlayer = tempPlayer;
					}
				}
				teenPatti3dPlayers [i] = teenPatti3dPlayer;
			}

		}

		public void add3DPlayers() {
			createSprites ();
			setPlayerSprites ();
		}
		/**
	 Get the player sprite for a jid
	*/
		public NordaVel3DPlayer getPlayerSpriteForPlayerId( string  playerId) {
			NordaVel3DPlayer ref3dPlayer = null;
			// A null or empty id returns null without scanning.
			if (string.IsNullOrEmpty(playerId)) {
				return ref3dPlayer;
			}
			NordaVelViewController teenPattiViewController = NordaVelViewController.getInstance();
			for (int i = 1; i <= teenPattiViewController.m_maxPlayers; i++) {
				NordaVel3DPlayer thisSprite =teenPatti3dPlayers[i];
				if (thisSprite.state == SEAT_STATE.STATE_PLAYER_SEATED) {
					NordaVel3DPlayer teenPatti3dPlayer = thisSprite;
					Friend contact = teenPatti3dPlayer.Player == null ? null : teenPatti3dPlayer.Player.contact;
					if (contact != null && (contact.FriendJid != null) && (contact.FriendJid.BareJid.Str().CompareTo(playerId) == 0)) {
						ref3dPlayer = teenPatti3dPlayer;
						break;
					}
				}
			}
			return ref3dPlayer;
		}

		public NordaVelPlayer getMyPlayer() {
			if (myPlayer != null) {
				return myPlayer.Player;
			} else {
				return null;
			}
		}

		public void winnerInfoReceived(NordaVelPlayerStruct info) {
			
		}

		public void updatePlayermoney(NordaVel3DPlayer playerSprite, int moneyWon) {
			// Adds moneyWon to the current total, so a negative value lowers it.
			playerSprite.Player.setTotalChips (playerSprite.Player.totalChips + moneyWon);
		}

		public void clearPlayersBeforeNewRound(BootInfo info){
			NordaVelViewController teenPattiViewController = NordaVelViewController.getInstance ();
			for (int i = 1; i <= teenPattiViewController.m_maxPlayers; i++) {
				NordaVel3DPlayer thisSprite =teenPatti3dPlayers[i];
				// Each seated seat with a player is marked playing with cards unseen, and only the
				// seat equal to dealerIndex_ becomes dealer. For example, dealerIndex_ "2" sets
				// dealer on seat 2 and clears it on every other seated seat.
				if (thisSprite.state == SEAT_STATE.STATE_PLAYER_SEATED && (thisSprite != null) && (thisSprite.Player != null)) {
					thisSprite.Player.setPlaying ();
					thisSprite.Player.setCardsSeen(false);
					if (i == System.Convert.ToInt32( info.dealerIndex_ )) {
						thisSprite.Player.setDealer(true);
					} else {
						thisSprite.Player.setDealer(false);
					}
				}

			}
		}
		/// <summary>
		/// Adds to the controller's running pot total. Example: a pot of 500 plus 200 becomes 700,
		/// and the counter animates to 700.
		/// </summary>
		public void IncreasePotMoney(long chips) {
			controller.m_moneyInPot += chips;
			updatePotMoneyChips(controller.m_moneyInPot);
		}
		public void hidePotMoneyChips() {
			// Blanks the pot text and zeroes currentChipsValue.
			controller.potValueTextDisplay.GetComponent<TextMesh>().text = string.Empty;
			controller.currentChipsValue = 0;
		}
		public void showPotMoney() {
			// Shows the pot total formatted by the app delegate, with no animation.
			controller.potValueTextDisplay.GetComponent<TextMesh>().text = MainApp.m_mainApp.getAppDelegate ().getChipsInFormat(controller.m_moneyInPot) ;
		}

		private void updatePotMoneyChips(long chipsCount) {
			// A total of zero or below hides the pot instead of animating it.
			if (chipsCount <= 0) {
				hidePotMoneyChips ();
				return;
			}
			controller.animatePotCounter (chipsCount);
		}
		/**
	   player packed the cards
	 */
		public void playerHasPacked(NordaVelPlayer player, SeatInfoStruct isTimedout){
			
		}


		/**
	     get the player sprite for position
	   */
		public NordaVelPlayer getPlayerAtIndex(int key) {
			NordaVel3DPlayer playerSprite;
			// Uses TryGetValue, so an index outside the map returns null rather than throwing.
			// Only a seated seat gives a player.
			teenPatti3dPlayers.TryGetValue (key, out playerSprite);
			if (playerSprite != null && playerSprite.state == SEAT_STATE.STATE_PLAYER_SEATED) {
				return playerSprite.Player;
			}
			return null;
		}
		/**
		   remove the player sprite at index
		 */
		public void removePlayerSpriteAtIndex(int index) {
			NordaVel3DPlayer refplayer3d = teenPatti3dPlayers[index];
			if (refplayer3d != null) {
				// Emptying my own seat drops the myPlayer reference.
				if(refplayer3d.Equals(myPlayer)) {
					myPlayer = null;
				}
				// The emptied seat takes the same empty state that createSprites would give it.
				if (Util.IsTournament ()) {
					init3dPlayer (refplayer3d, null, index, SEAT_STATE.STATE_TOURNAY);
				} else {
					init3dPlayer (refplayer3d, null, index, (controller.getMyIndex () > 0) ? SEAT_STATE.STATE_INVITE_FRIEND : SEAT_STATE.STATE_SIT_HERE);

				}
			}

		}

		public void stopPlayerWinAnimation(){}

		private void setPlayerSprites() {
		}

		/**
	  before drawing the schene remove the old sprites and create new one
	*/
		


		public float redrawTableSprite() {
			myPlayer = null;
			resetTempSprites ();
			setPlayerSprites ();
		    // Returns the POINT_FIVE_SECOND constant to the caller.
		    return Const.POINT_FIVE_SECOND;
		}
		/**
	   set temp invite and sit here sprites
	 */
		public void resetTempSprites() {
			bool inGame = false;
			if (controller.getMyIndex() > 0) {
				inGame = true;
				// My seat is picked by the controller's index, not by jid.
				myPlayer = teenPatti3dPlayers[controller.getMyIndex()];
			}
			bool isTournament = Util.IsTournament();

			for (int i = 1; i <= controller.m_maxPlayers; i++) {
				NordaVel3DPlayer thisPlayer = teenPatti3dPlayers[i];
		// Only seats that are not seated are reset; seated seats keep their player and state.
		if ((thisPlayer == null) || !(thisPlayer.state.Equals (SEAT_STATE.STATE_PLAYER_SEATED))) {
					if (isTournament) {
						init3dPlayer (thisPlayer, null, i, SEAT_STATE.STATE_TOURNAY);
					} else if (inGame == false) {
						init3dPlayer (thisPlayer, null, i, SEAT_STATE.STATE_SIT_HERE);
					} else {
						init3dPlayer (thisPlayer, null, i, SEAT_STATE.STATE_INVITE_FRIEND);
					}
				}
			}
		}
		public void createAndAddPlayerSpriteWithSeatInfo(SeatInfoStruct seatInfo) {
			// Reuses the seat object already in the map at m_index and seats a copy of the game
			// player there. Does nothing if the game has no player at that index.
			NordaVelPlayer player = MainApp.m_mainApp.getAppDelegate().getGamePlayerAtIndex(seatInfo.m_index, false);
			if (player != null) {
				player = player.copy();
				NordaVel3DPlayer player3d = null;

				 teenPatti3dPlayers.TryGetValue (seatInfo.m_index, out player3d);

				if (isItMe (player.contact)) {
					// Only sets isMe; it does not clear the flag on any other seat.
					player3d.isMe = true;
				}

				init3dPlayer (player3d, player, seatInfo.m_index, SEAT_STATE.STATE_PLAYER_SEATED);
			}
		}

		public void clearPlayersHandsAndStates() {
			
		}
		public void clearTableForNextRound() {
	
			clearPlayersHandsAndStates ();
			if (controller.playerTurnInfo != null) {
				// The turn index is a string, and "-1" marks that no turn is current.
				controller.playerTurnInfo.m_index = "-1";
				controller.playerTurnInfo.m_incChaal = 0;
				controller.playerTurnInfo.m_maxChaal = 0;
				controller.playerTurnInfo.m_minChaal = 0;
				controller.playerTurnInfo.m_showSideShowState = ShowSideShowState.NO_BUTTON;
			}
	
			// Resets my chaal, the pot total and the pot display for the next round.
			controller.setMyChaalValue (0);
			controller.m_moneyInPot = 0;
			hidePotMoneyChips ();
		}

		public void clearMyStuffFromGame() {
			if (myPlayer == null) {
				return;
			}
			myPlayer.isMe = false;
			myPlayer.clearLastState();
		}
		public int getIndexForPlayerId(string inJid) {
			// A null jid gives 0, no match gives -1, and a match gives the 1-based seat index.
			// Unlike the other lookups, a seat in any state counts if its player matches.
			if (inJid == null)
				return 0;
			int index = -1;
			for (int i = 1; i <= NordaVelViewController.getInstance().m_maxPlayers; i++) {
				object player = teenPatti3dPlayers[i];
				if (player is NordaVel3DPlayer) {
					NordaVel3DPlayer refplayer3d = (NordaVel3DPlayer)player;
					NordaVelPlayer player1 = refplayer3d.Player;
					Friend contact = player1 == null ? null : player1.contact;
					if (contact != null && (contact.FriendJid != null) && contact.FriendJid.BareJid.Str().CompareTo(inJid) == 0) {
						index = i;
						break;
					}
				}
			}
			return index;
		}

		public void moneyUpdateinPlayerSprite(NordaVel3DPlayer playerSprite) {
			playerSprite.updateMoneyInPlayerSprite ();
		}

		/**
	    Get the 3D player for a jid
	   */
		public NordaVel3DPlayer getNordaVel3DPlayer(string playerId) {
			NordaVel3DPlayer ref3dPlayer = null;
			// Only checks for an empty id, so playerId must not be null; getPlayerForPlayerId
			// checks for null before calling.
			if (playerId.Length == 0) {
				return ref3dPlayer;
			}
			for (int i = 1; i <= NordaVelViewController.getInstance().m_maxPlayers; i++) {
				NordaVel3DPlayer thisPlayer =teenPatti3dPlayers[i];
				if (thisPlayer.state == SEAT_STATE.STATE_PLAYER_SEATED) {
					NordaVel3DPlayer teenPatti3dPlayer = thisPlayer;
					NordaVelPlayer player1 = teenPatti3dPlayer.Player;
					Friend contact = player1 == null ? null : player1.contact;
					if (contact != null && (contact.FriendJid != null) && contact.FriendJid.BareJid.Str().CompareTo(playerId) == 0) {
						ref3dPlayer = teenPatti3dPlayer;
						break;
					}
				}
			}
			return ref3dPlayer;
		}


		public NordaVelPlayer getMyPlayerObject() {
			if (myPlayer != null)
				return myPlayer.Player;
			else
				return null;
		}

		public NordaVelPlayer getPlayerForPlayerId( string playerId) {
			NordaVelPlayer player = null;
			// A null or empty id, or no seated match, gives null.
			if (playerId == null || (playerId.Length == 0)) {
				return player;
			}
			NordaVel3DPlayer refplayer3d = getNordaVel3DPlayer(playerId);
			if (refplayer3d == null) {
				return player;
			}
			player = refplayer3d.Player;
			return player;
		}
	}

}
