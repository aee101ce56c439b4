/*
 * Drives the table's presentation on top of a NordaVel3DTable that it creates and wakes in its
 * constructor, where it also subscribes to the app delegate's message notification event. Game
 * events are routed here. The handlers that have bodies turn events into table changes, such as
 * chip updates for my player or leave notices found by jid. setNordaVelViewController switches to
 * a new controller, then rebuilds and redraws every seat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using NordaVel.Utils;
using NordaVel.Structs;
using NordaVel.Game;
using NordaVel.NetworkInterface;

using libjingleCSharp.Source.talk_base;


namespace NordaVel.UiScripts
{
	public class NordaVelUi
	{
		private NordaVel3DTable gameTable;
		private NordaVelViewController controller;
		/// <summary>
		/// The table is woken before controller is stored, because awake takes its controller from
		/// NordaVelViewController.getInstance.
		/// </summary>
		public NordaVelUi(NordaVelViewController viewController) {
			gameTable = new NordaVel3DTable ();

			gameTable.awake ();
			this.controller = viewController;

			// The overload taking event args is the one subscribed to OnShowMessageNotification.
			MainApp.m_mainApp.getAppDelegate().OnShowMessageNotification += showMessageNotification;
		} 

		public void onPlayerTurnUpdateRecieved(NordaVelPlayerTurnStruct playerTurnInfo){}

		public NordaVel3DTable getNordaVelTable() {
			return gameTable;
		}

		public void animateBootInfoReceived(BootInfo info) {
			// Builds the message from bootValue_, then schedules the next step one second later
			// through setNextTime.
			showTableNotification("Collecting boot amount of " + info.bootValue_);
			controller.setNextTime (Const.ONE_SECOND);
		}
		IEnumerator showDelayedResultMsg(string str) {
			yield return new WaitForSeconds(1.5f);
		}
		public void showErrorString(string msg) {

			showTableNotification(msg);
		}
		/**
	  remove player from game
	*/
		public void clearMyStuffFromGame(){
		
			gameTable.clearMyStuffFromGame();
		}
		private void showJoinNotficationForPlayer(NordaVelPlayer player) {
			
			string notificationtext = player.contact.FriendName +  " has joined the table."; ;
		}

		private void showWatchingNotficationForPlayer(NordaVelPlayer player) {

			string notificationtext = player.contact.FriendName + " is now watching the game.";
			if(player.contact.FriendJid.BareEquals(MainApp.m_mainApp.CurrentUser.FriendJid)) {
				notificationtext = "You are now watching the game.";
			}
		}
		private void hideAnyShowSideShowInfoRelatedTo(NordaVelPlayer player) {
		}
	
		public void animateWinnerComes(NordaVelResultStruct info) {
		}
		public void animateWinnerReceived(NordaVelPlayerStruct info) {

		}
		
		public void removeSideShowRequestMenu(){
		}

		public void animatePlayerTurn(NordaVelPlayerTurnStruct turnInfo){

		}


		public void animateClearForNextRound(NordaVelResultStruct result) {
		}
		public void animatePlayerMoneyUpdate(string money){
			if (gameTable!= null && gameTable.getMyPlayer() != null) {
				NordaVelPlayer player = gameTable.getMyPlayer ();
				player.setTotalChips (player.getTotalChips () + System.Convert.ToInt64 (money));
			}
		}


		public void showGameNotification(string msg) {
		}
		public void showTableNotification(string msg)
		{
		}

		public void showNotification(System.Object obj, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs2<string,bool> e)
		{
		}
		public void showMessageNotification(System.Object obj, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<string> e)
		{
		}
		public void showMessageNotification(string msg)
		{
		}

		public void delayedGameNotification() {
		}

		public void animateTableLeaveReceived(string wrap){
			string jid = wrap;
			// The jid lookup finds only seated players, so a leave for an unknown or unseated jid
			// shows nothing.
			NordaVelPlayer player = gameTable.getPlayerForPlayerId (jid);

			if (player != null) {
				showLeaveNotficationForPlayer (player);
			}
		}

		public void animatePlayerTurnUpdateReceived( NordaVelPlayerTurnStruct turnStruct){}

		public void animateTableUpdateReceived(SeatInfoStruct seatinfo){}
		public void showLeaveNotficationForPlayer(NordaVelPlayer player) {

			// Leave notices are suppressed while playerActivityNotificationKey is false.
			if (MainApp.m_mainApp.getAppDelegate().playerActivityNotificationKey == false) {
				return;

			}
			string leaveText = null;
			// A reference comparison with my seat's player chooses between the self message and
			// the named message.
			if (player == gameTable.getMyPlayer()) {
				leaveText = "You leave the game.";
			} else {
				leaveText = string.Format ("{0} has left the table.", player.contact.FriendName);
			} 
		}

		/**
	  player sit on the new table
	*/
		internal void setNordaVelViewController(NordaVelViewController teenPattiViewController)
		{
			// setNextTime goes to the current controller, before setNordaVelTable swaps in the new
			// one.
			controller.setNextTime (Const.POINT_FIVE_SECOND);
			setNordaVelTable(teenPattiViewController);

		}
		private void setNordaVelTable(NordaVelViewController controller) {
			this.controller = controller;
			// reAwake rebuilds every seat from the game's player list. redrawTableSprite then
			// resets the empty seats and finds my seat again.
			gameTable.reAwake ();
			gameTable.redrawTableSprite ();
			NordaVelPlayer player = getNordaVelTable ().getMyPlayer ();
		}

		public void showVariationMenu(ChooseVariationStruct cvs){
		}

		public void hideVariationMenu(SelectedVariation sv){
		}

		internal void OnDestroy()
		{
		}

	}
}
