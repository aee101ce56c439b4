/*
 * Handles the results and pushes that the network layer reports for leaderboards, achievements,
 * chests, game invitations, table play, tournaments, in-app products, the theme store and Google
 * or Facebook account linking. Most handlers pass their data straight on to the app delegate,
 * which is reached through m_appDelegate or getAppDelegate(), or raise a matching Fire... event
 * for UI listeners. A smaller set first updates shared state: FriendStore and fbConnFrnd,
 * AchievemenatData, m_chestInfo, m_gameInvitationList, tournamentInfo, CurrentUser's money and
 * gems, ThemeStore and inAppProductStruct. The open-chest, unlock and winner handlers work on the
 * m_chestInfo object that HandleChestInfoSuccess stores, and both the winner and leave-table paths
 * feed UpdateTournamentInfoAfterGame.
 */
using libjingleCSharp.Source.XMPP;
using System;
using NordaVel.Structs;
using System.Collections.Generic;
using NordaVel.Helpers;
using NordaVel.Game;
using Facebook.Unity;
using NordaVel.Data;
using NordaVel.Utils;
using libjingleCSharp.Source.engine;
using UnityEngine.SceneManagement;
using UnityEngine;
using System.IO;
using Analytics;
using System.ComponentModel;

namespace NordaVel.NetworkInterface{
	public sealed partial class MainApp : MonoBehaviour, INotifyPropertyChanged{

        /// <summary>
        /// Rebuilds fbConnFrnd from the leaderboard and merges each entry into FriendStore. New
        /// players are added, known players get fresh stats, and the current user is skipped. Each
        /// entry then picks up an avatar already cached on disk. Listeners receive the buddy list
        /// once the whole leaderboard has been processed.
        /// </summary>
        private void HandleLeaderBoardSuccess(LeaderboardItemInfoList leaderboard)
        {
            // Records the local time of each successful leaderboard fetch on the friend store.
            FriendStore.CreatedAt = DateTime.Now;
            // The existing list is cleared rather than replaced, so afterwards it holds only the
            // entries from this leaderboard.
            if(fbConnFrnd != null)
                fbConnFrnd.Clear();
            else
                fbConnFrnd = new List<LeaderboardItemInfo>();

            foreach (LeaderboardItemInfo item in leaderboard)
            {
                fbConnFrnd.Add(item);
                // Add it to FRIEND STORE so that it can referred later 
                bool isCurrentUser = CurrentUser.FriendJid.BareEquals(new Jid(item.JidStr));
                Friend frnd = FriendStore.GetFriendByJabberId(item.JidStr);
                //if it is a new friend and not the CURRENT USER, add the friend to Friend Store
                string ID = JidTOidConvertor.getIdFromJabberId(new Jid(item.JidStr));
                // A player not yet in the store is created with gender, name, ID and JID, then
                // given the leaderboard stats before being added.
                if (!isCurrentUser && frnd == null)
                {
                    frnd = new Friend(GenderParser.GetGenderFromString(item.Gender), item.Name, ID,item.JidStr);
                    frnd.Level = item.Level;
                    frnd.Money = item.Money;
                    frnd.Gems = item.Gems;
                    frnd.Trophies = item.Trophies;
                    frnd.Rank = item.Rank;
                    frnd.Hash = item.Hash;
                    FriendStore.AddFriend(frnd);
                }
                else if(!isCurrentUser && frnd != null)
                {
                    frnd.Level = item.Level;
                    frnd.Money = item.Money;
                    frnd.Gems = item.Gems;
                    frnd.Trophies = item.Trophies;
                    frnd.Rank = item.Rank;
                    frnd.Hash = item.Hash;
                }

                string fileName = ID;
                string hash = item.Hash;
                string jid = item.JidStr;
                string prefix = string.Empty;
                // Only the current user's own avatar file carries a login prefix. It is "fb_" when
                // logged in to Facebook, otherwise "go_" when a Google account id is stored, and
                // otherwise nothing. This check compares ID to FriendId, whereas isCurrentUser
                // compares JIDs.
                if (ID.Equals(CurrentUser.FriendId))
                {
                    if (isFbLoggedIn())
                    {
                        prefix = "fb_";
                    }
                    else if (!string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId))
                    {
                        prefix = "go_";
                    }
                }

                string avatarPath = AppData.AVATAR_DIRECTORY + "//" + prefix + jid + ".png";

                //check whether any image file is available

                if (!string.IsNullOrEmpty(avatarPath) && File.Exists(avatarPath))
                {
                    byte[] buffer = File.ReadAllBytes(avatarPath);

                    // The current user's image is stored on m_currentUser and also refreshes the
                    // application tile. Other players get it on their Friend object.
                    if (isCurrentUser)
                    {
                        m_currentUser.AvatarImage = buffer;
                        UpdateApplicationTile();
                    }
                    else if(frnd != null)
                    {
                        frnd.AvatarImage = buffer;
                    }
                }
            }

			// Listeners receive a new List built from RealBuddyList, so adding to or removing from
			// that list does not change the store's own list.
			FireOnLeaderBoardSuccess (new List<Friend>(FriendStore.RealBuddyList));
        }

        /// <summary>
		///  Check if image has to be downloaded or Downloaded image has to be Updated into database
		/// </summary>
		/// <returns><c>true</c>, if the picture has to be downloaded, <c>false</c> otherwise.</returns>
		/// <param name="fbID">Fb I.</param>
		/// <param name="hashNew">Hash new.</param>
		private bool isPicNeededDownload(string fbID,string hashNew)
		{
			// A null or empty hash always asks for a download.
			if (string.IsNullOrEmpty (hashNew))
				return true;
			string prefix = "";
			string picHash = hashNew;
			string jid = fbID;
			string avatarPath = "";
			// fbID is compared with the current user's full JID string. On a match, the cache key
			// gets a prefix: "fb_" for Facebook, "go_" for a stored Google account id, or "guest_"
			// for neither. Other players use fbID unchanged.
			if (fbID.Equals (CurrentUser.FriendJid.Str())) 
			{
				if (isFbLoggedIn())
				{
					prefix = "fb_";
					jid = "fb_" + fbID ;
				} 
				else if (!string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId))
				{
					prefix = "go_";
					jid = "go_" + fbID ;
				}
				else 
				{
					jid = "guest_" +fbID;
				}
				
			} 
			else  
			{
				jid = fbID;
			}
			// The same key names both the file and the stored hash. For example, the current user
			// logged in to Facebook with fbID "u1" is checked as AVATAR_DIRECTORY//fb_u1.png
			// against GetBuddyHash("fb_u1").
			avatarPath = AppData.AVATAR_DIRECTORY + "//" + jid + ".png";
			// A download is skipped only when the file exists, the hash saved for that key equals
			// the new hash, and the file can be read. Any other outcome returns true.
			if (!string.IsNullOrEmpty(avatarPath) && File.Exists(avatarPath))
			{
				string databaseHash = AppSettings.Instance.GetBuddyHash(jid);
				if (databaseHash.Equals (picHash)) {
					byte[] buffer = File.ReadAllBytes (avatarPath);
					if (buffer != null) {
						return false;
					}
				}
			}
			return true;
		}

        private void HandleLeaderBoardError(string error)
        {
            FireOnLeaderBoardError (error);
        }

		void HandleAchieveCompSuccess (List<AcheivementDetailInfoStruct> achieveData)
		{
            // AchievemenatData is replaced with the server's list, not merged with it.
            AchievemenatData.Clear();
			foreach (AcheivementDetailInfoStruct item in achieveData) {
                AchievemenatData.Add (item);
                // Every status other than exactly "locked" is reported to Google achievements
                // through LoginhandleManager, with false as the second argument. The comparison is
                // case-sensitive.
                if (!item.status.Equals ("locked")) {
					LoginhandleManager.Instance.FireGoogleAchievement (item.googleHash, false);
				}
			}
			// Listeners receive the list passed in, not AchievemenatData.
			FireOnAchieveCompSuccess (achieveData);
		}

		void HandleAchieveCompError (string error)
		{
			FireOnAchieveCompError (error);
		}

		void HandleClaimAchieveSuccess (string id, long gems)
		{
			// The gems value from the server is assigned as the new total, not added to the old
			// one.
			CurrentUser.Gems = gems;
			// The loop does not stop at the first match, so every stored achievement with this id
			// is marked "claimed".
			for (int i = 0; i < AchievemenatData.Count; i++) {
				if (AchievemenatData[i].id.Equals (id)) {
                    AchievemenatData[i].status = "claimed";
				}
			}

            FireOnClaimAchieveSuccess (id,gems);
        }

        void HandleClaimAchieveError(string error){
            FireOnClaimAchieveError(error);
        }


		void HandleClaimVideoAdSuccess (string reason)
		{

		}

		void HandleClaimVideoAdError (string error)
		{
			
		}

        /// <summary>
        /// Handles the player info success.
        /// </summary>
        /// <param name="playerInfo">Player info.</param>
        private void HandlePlayerInfoSuccess(GetPlayerInfoTaskData playerInfo)
        {
            getAppDelegate().OnGetPlayerInfoSuccess(playerInfo);
        }

        /// <summary>
        /// Handles the player info error.
        /// </summary>
        /// <param name="playerInfo">Player info.</param>
        private void HandlePlayerInfoError(GetPlayerInfoTaskData playerInfo)
        {
            // Only the table id and player are taken from the task data and passed to the
            // delegate.
            m_appDelegate.OnGetPlayerInfoError(playerInfo.tableId, playerInfo.player);
        }

		/// <summary>
		/// Handles the chest info success.
		/// </summary>
		/// <param name="chestInfo">Chest info.</param>
		private void HandleChestInfoSuccess(ChestInfoTaskData chestInfo){
            // The stored chest info becomes the shared object that the open-chest, start-unlock
            // and winner handlers update later.
            m_chestInfo = chestInfo;
            // Local notifications are scheduled from the chest data before listeners are told.
            m_chestInfo.SetLocalNotifications();
			FireOnChestInfoSuccess (m_chestInfo);
			// On success the loading progress is advanced by calling updateDataLoading with 10.
			MainApplication.mApp.updateDataLoading (10);
		}

		/// <summary>
		/// Handles the chest info error.
		/// </summary>
		/// <param name="error">Error.</param>
		private void HandleChestInfoError(string error){
			// On failure m_chestInfo is left untouched and handleDataLoading is called instead.
			handleDataLoading ();
		}

        /// <summary>
		/// Handles the open chest success.
		/// </summary>
		/// <param name="openChest_">Open chest.</param>
		void HandleOpenChestSuccess(OpenChestTaskData openChest_){
            ProcessOpenCharResult(openChest_);
		}

        /// <summary>
        /// Processes the result data for open chest.
        /// </summary>
        /// <param name="openChest_"></param>
        private void ProcessOpenCharResult(OpenChestTaskData openChest_)
        {
            // The waiting UI is hidden first, so it also closes when the reward processing below
            // updates several systems.
            MainApplication.mApp.hideWaitingForServerUI();
            // Gems are first set to the server's usergems, then gemsGained is added. For example,
            // usergems 50, gemsGained "5", coingained "100" and Money 1000 give Gems 55 and Money
            // 1100.
            CurrentUser.Gems = openChest_.usergems;
            if (CurrentUser != null)
            {
                long gems = 0;
                long coins = 0;
                // TryParse leaves 0 for a null or non-numeric string, so a bad field adds nothing.
                long.TryParse(openChest_.coingained, out coins);
                long.TryParse(openChest_.gemsGained, out gems);
                CurrentUser.Money = CurrentUser.Money + coins;
                CurrentUser.Gems = CurrentUser.Gems + gems;
            }
            // Each card in the chest adds cardCount to that character's m_currentXP, marks it
            // unlocked and writes it back. A card with cardId "7" and cardCount "3" adds 3 XP to
            // character 7. A non-numeric id looks up character 0.
            foreach (var character in openChest_.charactor)
            {
                int cardId = 0;
                int cardCount = 0;
                int.TryParse(character.cardId, out cardId);
                int.TryParse(character.cardCount, out cardCount);
                NordaVelCharacterDetailsStruct charData = CharacterUIManager.Instance.GetcharcterDataObject(cardId);
                charData.m_currentXP += cardCount;
                charData.setCharUnlocked();
                CharacterUIManager.Instance.UpdateCharacterData(charData);

            }
            // Character data is already updated when the unlock event fires. m_chestInfo records
            // the opened chest before the open-chest success event.
            FireOnUnlockChar(openChest_.charactor);
            m_chestInfo.OpenChestReceieved(openChest_);
            FireOnOpenChestSuccess(openChest_);
        }

		/// <summary>
		/// Handles the open chest error.
		/// </summary>
		/// <param name="openChestError_">Open chest error.</param>
		/// <param name="isBuyGems_">Whether gems have to be bought.</param>
		void HandleOpenChestError(string openChestError_, bool isBuyGems_){
            MainApplication.mApp.hideWaitingForServerUI();
            // A gems shortage opens the buy-gems dialog with fixed text. Any other error shows the
            // server's message as a notification.
            if (isBuyGems_)
            {
                MainApplication.mApp.showDialog("Buy Gems", "Buy gems to unlock this chest.", DialogType.GEMS_BUY);
            }
            else
                MainApplication.mApp.showNotification(openChestError_, true);
		}

		private void HandleStartUnlockSuccess (string ChestId)
		{
			// The chest id is kept in m_chestId and marked as unlocking in the shared chest info
			// before listeners are told.
			m_chestId = ChestId;
			m_chestInfo.UpdateChestUnlocking (ChestId);
			FireOnUnlockingChestSuccess (m_chestId);
		}

		private void HandleStartUnlockError (string error)
		{
		}

		private void HandleFriendInvitationCancelReceived (string msg)
		{
			MainApplication.mApp.showDialog("Request Cancelled", msg, DialogType.GENERAL);
		}

		private void HandleFriendInvitationReceived (string tableId, string sender, string name, string pointValue, bool forDestroy) {
					// The invitation is keyed by the table JID and stamps its Time with
					// getCurrentTime() divided by 1000. Convert.ToInt64 turns a null pointValue
					// into 0 and throws FormatException for non-numeric text.
					GameInvitationData invitationData = new GameInvitationData(new Jid(tableId));
					invitationData.Sender = new Jid(sender);
					invitationData.BootValue = Convert.ToInt64(pointValue);
					invitationData.Time = TimeParser.getCurrentTime()/ 1000;
			        
                    // For a new invitation, the name stored in FriendStore is preferred over the
                    // name the server sent, and the invite dialog is given both the table id and
                    // the sender.
                    if (!forDestroy)
                    {
                        Friend frnd = m_friendStore.GetFriendByJabberId(sender);
                        string friendName = null;
                        if (frnd != null)
                        {
                            friendName = frnd.FriendName;
                        }
                        else
                        {
                            friendName = name;
                        }
                        invitationData.SenderName = friendName;
                        string showMsg = friendName + " has Challenged you for a battle !";

                        MainApplication.mApp.showDialog("INVITATION", showMsg, DialogType.INVITE, URL_: tableId, palyerId_: sender);
                        // Any entry equal under GameInvitationData's equality is removed first, so
                        // an equal invitation is replaced rather than duplicated and the new one
                        // sits at the end of the list.
                        if (m_gameInvitationList.Contains(invitationData))
                            m_gameInvitationList.Remove(invitationData);
                        m_gameInvitationList.Add(invitationData);
                        getAppDelegate().onInvitationChanged(new Jid(tableId));
                    }
               else
               {
                    // For a destroy notice, the delegate hears of the change only when an equal
                    // invitation was actually removed.
                    if(m_gameInvitationList.Remove(invitationData))
                        getAppDelegate().onInvitationChanged(new Jid(tableId));

                }
		}

        private void HandleInvitationListRetrieved(List<GameInvitationData> gameList)
        {
            // Each retrieved invitation opens its own dialog, using the same name lookup as a
            // single invitation. Unlike that path, no sender is passed to the dialog and
            // m_gameInvitationList is not changed.
            foreach(GameInvitationData gameInvitationData in gameList)
            {
                Friend frnd = m_friendStore.GetFriendByJabberId(gameInvitationData.Sender);
                string friendName = null;
                if (frnd != null)
                {
                    friendName = frnd.FriendName;
                }
                else
                {
                    friendName = gameInvitationData.SenderName;
                }
                gameInvitationData.SenderName = friendName;
                string showMsg = friendName + " has Challenged you for a battle !";

                MainApplication.mApp.showDialog("INVITATION", showMsg, DialogType.INVITE, URL_: gameInvitationData.TableId.Str());
            }
			FireOnInvitationListRetrieveSuccess ();
        }

        private void HandleInvitationListRetrieveError()
        {
			FireOnInvitationListRetrieveError ();
        }

        /// <summary>
        /// Handles the table information received.
        /// </summary>
        /// <param name="tableInfo">Table info.</param>
        void HandleTableInformationReceived(NordaVelTableInfoStruct tableInfo){
			
            foreach(SeatInfoStruct seat in tableInfo.m_seats)
            {

            }
            // The order is: hide the wait UI, raise the join-success event, hand the table to the
            // delegate, hide any rematch notification, then set isActiveTableReceived.
            MainApplication.mApp.hideWaitingForServerUI();
			FireOnJoinPublicTableSuccess ();
			m_appDelegate.OnTableInformationReceived (tableInfo);
			MainApplication.mApp.hideNotification (NotificationType.REMATCH);
			isActiveTableReceived = true;
		}

		void HandleTableSeatUpdate(string tableId, SeatInfoStruct seat, bool destroy){

			FireOnHandleTableSeatUpdate (tableId, seat, destroy);
			getAppDelegate().OnTableSeatUpdateReceived(tableId, seat, destroy);
		}

        private void HandlePlayerTurn(NordaVelPlayerTurnStruct playerTurn)
        {

            m_appDelegate.OnPlayerTurnReceived(playerTurn);
        }

		private void HandleUpdateLB(bool refLB)
		{
			// The leaderboard is fetched again only when the user is logged in to Facebook and the
			// server asked for a refresh.
			if(isFbLoggedIn() && refLB)
			{
				getLeaderBoard(refLB);
			}
		}

		private void HandleBootReceived(string tableId,string dealerIndex,string bootValue,List<string> playerIdsList)
		{
			// The boot fields are copied into a BootInfo as the raw strings received and passed to
			// the delegate in one object.
			BootInfo bootInfo = new BootInfo();
			bootInfo.tableId_=tableId;
			bootInfo.dealerIndex_=dealerIndex;
			bootInfo.bootValue_=bootValue;
			bootInfo.playerIdsList_=playerIdsList;
			getAppDelegate().OnBootReceived (bootInfo);

		}
		private void HandleSideShowReplyReceived(string tableId,string toPlayer,string fromPlayer,bool reply)
		{
			m_appDelegate.OnSideShowReplyReceived (tableId,toPlayer,fromPlayer,reply);	

		}
		private void HandleSideShowReceived(string tableId,string toPlayer,string fromPlayer,string bet,long timeout){

			m_appDelegate.OnSideShowReceived (tableId,toPlayer,fromPlayer,bet,timeout);	
		}
		void HandleShowSuccess (string tableId, string bet)
        {
			m_appDelegate.OnShowSuccess (tableId, bet);
		}
		void HandleCardsSeenError(string tableId, string error){
			getAppDelegate().OnSeeMyCardsError(tableId, error);
		}
		void HandleCardsSeenSuccess(string tableId){
			getAppDelegate().OnSeeMyCardsSuccess(tableId);
		}
		void HandleGameChatActionSuccess(GameChatActionStruct data){
			getAppDelegate().onGameChatActionSetSuccess(data);
		}
		void HandleGameChatActionError(GameChatActionStruct data){
			getAppDelegate().onGameChatActionSetError(data);
		}

		private void UpdateTournamentInfoAfterGame(int winCount_, int loseCount_)
		{
			// Only the first tournament that is IN_PROGRESS or TO_BE_CLAIM is updated. If none
			// matches, nothing changes and the screen is not switched.
			TournamentStruct tournament=null;
			foreach (TournamentStruct tournament_ in tournamentInfo) {
				if (tournament_.tournamentState == TournamentStateEnum.IN_PROGRESS || tournament_.tournamentState == TournamentStateEnum.TO_BE_CLAIM) {
					tournament = tournament_;
					break;

				}
			}
			if (tournament == null) {
				return;
			}
			tournament.setWinCount (winCount_);
			tournament.setLoseCount (loseCount_);
			tournament.setState ();
			// After the counts and state are set, the main menu is switched to the tournament
			// screen.
			MainApplication.mApp.switchCurrentScreenOnMainMenu (ScreenEnum.TOURNAMENT);
		}

		private void HandleWinnerReceived(NordaVelResultStruct result)
        {
            // Chest progress from the result is applied only once chest info has been loaded, and
            // listeners are sent the same updated object again.
            if (m_chestInfo != null)
            {
                m_chestInfo.UpdateWinnerReceived(result);
                FireOnChestInfoSuccess(m_chestInfo);
            }
			if (result.isTournament) {
				UpdateTournamentInfoAfterGame (result.tournamentWinCount, result.tournamentLoseCount);
			}
            m_appDelegate.OnWinnerReceived(result);
            // The rating prompt's game count goes up once for each winner result received, after
            // the delegate has handled it.
            AppRater.IncrementGameCount();

        }

        private void HandleShowError(string tableId, string bet, string error)
        {

            m_appDelegate.OnShowError(tableId, bet, error);
        }
		public void HandleSideShowSuccess(string tableId,string bet,string toPlayer,string fromPlayer){
			m_appDelegate.OnSideShowSuccess (tableId,bet,toPlayer,fromPlayer);		
		}
		public void HandleSideShowError(string tableId,string bet,string error){
			m_appDelegate.OnSideShowError (tableId,bet,error);		
		}
		public void HandleSideShowReplySuccess(string tableId,string fromPlayerId,string toPlayerId,bool reply){
			m_appDelegate.OnSideShowReplySuccess(tableId,fromPlayerId,toPlayerId,reply);
		}
		public void HandleSideShowReplyError(string tableId,string error){
		    m_appDelegate.OnSideShowReplyError(tableId,error);
		}

        private void HandleTablePlayerMoneyUpdateReceived(string tableId,string playerId,string money)
        {
        	getAppDelegate().handleTablePlayerMoneyUpdateReceived(tableId,playerId,money);
        }

        private void HandleDealerStoreHash(string dealerStoreHash)
        {
            // The dealer store hash is used at once to request the store items from m_jabber.
            m_jabber.getDealerStoreItems(dealerStoreHash);
        }
	private void HandlePlayerTurnUpdateReceived(NordaVelPlayerTurnStruct turnInfo)
        {
			getAppDelegate().OnPlayerTurnUpdateReceived(turnInfo);

        }

        private void HandleTipDealerReceived(GameDealerInfo info)
        {
            getAppDelegate().OnTipDealerReceived(info);
		}
        private void HandleChangeDealerReceived(GameDealerInfo info)
        {
            getAppDelegate().OnChangeDealerReceived(info);
        }

		private void HandleSideShowResultReceived(NordaVelResultStruct result){
			m_appDelegate.OnSideShowResultReceived(result);
		}

        private void HandleDealerMessage(GameDealerInfo gameDealerInfo)
        {
            getAppDelegate().OnDealerMessageReceived(gameDealerInfo);
        }

        private void HandlePlayerLeaveReceived(string tableId, string player){
            m_appDelegate.OnTableLeaveReceived(tableId, player);
        }

        void HandleLeaderPlayerReceived (string tableId, string player)
        {
            m_appDelegate.OnLeaderPlayerReceived(tableId,player);
        }

        private void HandleChooseIndexSuccess(string tableId, string index){
            getAppDelegate().OnSelectDesiredSeatSuccess(tableId, index);
        }

        void HandleSelectDesiredSeatError (string tableId, string index, string error)
        {
            getAppDelegate().OnSelectDesiredSeatError(tableId, index, error);
        }

        void HandleLeaveTableSuccess (PlayerLeaveStruct leaveInfo_)
        {
			// Tournament counts are updated before the delegate and listeners hear that the player
			// left.
			if (leaveInfo_.isTournament) {
				UpdateTournamentInfoAfterGame (leaveInfo_.tournamentWinCount, leaveInfo_.tournamentLoseCount);
			}
            getAppDelegate().OnPlayerLeaveTableSuccess(leaveInfo_);
			FireLeaveTableSuccess ();
        }

        void HandleLeaveTableError (string tableId)
        {
            getAppDelegate().OnPlayerLeaveTableError(tableId);
        }

        void HandleStandUpSuccess (string tableId, bool now)
        {
            getAppDelegate().OnPlayerStandUpFromTableSuccess(tableId, now);
        }

        void HandleStandUpError (string tableId)
        {
            getAppDelegate().OnPlayerStandUpFromTableError(tableId);
        }

        void HandleTableLevelListSuccess (List<NordaVelLevelStruct> levels)
        {
            m_appDelegate.OnGetNordaVelLevelsListSuccess(levels);
        }

        void HandleTableLevelListError (string error)
        {
            m_appDelegate.OnGetNordaVelLevelsListError(error);
        }



        void HandleRejoinTableSuccess (Jid tableId, bool rejoin)
        {
            FireOnRejoinTableSuccess(tableId, rejoin);

        }

        void HandleRejoinTableError (Jid tableId, bool rejoin, string error)
        {
            // Only the error text reaches listeners; the table id and rejoin flag are not passed
            // on.
            FireOnRejoinTableError(error);

        }



        void HandleCreateTableSuccess (TableData data)
        {
            MainApplication.mApp.hideWaitingForServerUI();
			FireOnCreatePrivateTableSuccess (data);
			m_appDelegate.onCreatePrivateTableSuccess (data);
        }

        void HandleCreateTableError (string error, bool showDialogue, bool showVideoAds)
        {
            // Both the wait UI and the matchmaking panel are closed before the error is shown.
            MainApplication.mApp.hideWaitingForServerUI();
            MainApplication.mApp.matchMakingcontroller.DeactivatePanel();
            // showDialogue adds a BUY_GEMS button and showVideoAds adds a WATCH_VIDEO button. For
            // example, only showVideoAds gives a dialog with just WATCH_VIDEO. With neither flag,
            // the server error is shown as a notification.
            if (showDialogue || showVideoAds)
            {
                List<DialogButtonType> buttons = new List<DialogButtonType>();
                if (showDialogue)
                {
                    buttons.Add(DialogButtonType.BUY_GEMS);
                }
                if (showVideoAds)
                {
                    buttons.Add(DialogButtonType.WATCH_VIDEO);
                }
                MainApplication.mApp.showDialog("Out of trophies", "Please  watch video to play more", DialogType.VIDEO_GEMS, buttonToAdd_: buttons);


            }
            else
            {
                MainApplication.mApp.showNotification(error, true);
            }
			// The create-table error event fires in every case, whichever way the error was shown.
			FireOnCreateTableError (error);
        }

        void HandleJoinTournamentSuccess (string TournamentId_, string level)
        {
            MainApplication.mApp.hideWaitingForServerUI();
			// The first tournament with this id is marked IN_PROGRESS. If no id matches, no state
			// changes, but the success event still fires.
			foreach (var item in tournamentInfo) {
				if (TournamentId_.Equals (item.tournamentId)) {
					item.setTournamentState (TournamentStateEnum.IN_PROGRESS);
					break;
				}
			}
            FireOnJoinTournamentTableSuccess(TournamentId_, level);

        }

        void HandleJoinTournamentError (string error)
        {
            MainApplication.mApp.hideWaitingForServerUI();
            MainApplication.mApp.showNotification(error, true);
			FireOnJoinTournamentTableError (error);
        }

        void HandleVariationListSuccess (List<Variation> variation)
        {
            // The variation list is replaced by the server's list as a whole.
            Variations = variation;
        }

        void HandleVariationListError (string error)
        {
            
        }

        private void HandleButtonOrderReceived(List<NordaVelButtonsOrderStruct> buttonOrder)
        {
            ButtonOrder = buttonOrder;
        }

		void HandleTournamentInfo (TournamentInfoStruct info)
		{
			m_appDelegate.onTournamentInfoReceived (info);
        }

		void HandleInAppProducts (InAppProductStruct inappProducts)
		{
			// The products are stored even when null. The store is initialised only when the gems
			// product list has at least one entry.
			inAppProductStruct = inappProducts;
			if (inappProducts != null && inappProducts.inappGemsProductInfo !=null) {
				if (inappProducts.inappGemsProductInfo.Count > 0) {
					MainApplication.mApp.InitStore ();
				}
			}
			// The OnProductsReceived event is raised only if something has subscribed to it.
			if( OnProductsReceived != null ) OnProductsReceived.Invoke( this, EventArgs.Empty );

			// Loading progress is advanced by calling updateDataLoading with 20, and the product
			// strings are then set up on the stored struct.
			MainApplication.mApp.updateDataLoading (20);
			inAppProductStruct.setInAppString ();
		}

		void HandlePaymentSuccess (string productId)
		{
			// The purchase is consumed through the OpenIABTest component on the object tagged
			// TAG_INAPP_PREFAB. If no such object exists, nothing happens.
			GameObject tempObject = GameObject.FindGameObjectWithTag (Const.TAG_INAPP_PREFAB);
			if (tempObject != null) {
				tempObject.GetComponent<OpenIABTest> ().consumeProduct (productId);
			}
		}

		void HandlePaymentError (string productId, string error, string errorCode)
		{
			// An error code of exactly "409" is handled like a success, so the product is
			// consumed. All other payment errors are ignored here.
			if (!string.IsNullOrEmpty (errorCode) && errorCode.Equals ("409")) {
				HandlePaymentSuccess (productId);
			}
		}

        private void HandleDealerStoreItemSuccess(GameDealerStoreStruct dealersStore)
        {
        }


		private void HandleBuyGiftSuccess (string cost)
		{
			// Convert.ToInt64 throws for non-numeric text. A negative cost stops here, while zero
			// or more goes to both the view controller and the delegate when each exists.
			long costCoins = Convert.ToInt64(cost);
			if (costCoins < 0) {
				return;
			}
			if (NordaVelViewController.getInstance () != null) {
				NordaVelViewController.getInstance ().updateMyMoney (costCoins);
			}
            if (m_appDelegate != null)
            {
                m_appDelegate.buyGiftItemSuccess(costCoins);
            }
		}
        private void HandleReceivedGift(string from, string to, int giftIndex)
        {
            m_appDelegate.onDistributeReceivedGift(new RecvGiftInfo(from, to, giftIndex));
        }

        private void downloadDealersImage()
		{
		}

		private void setDealerImageWidthHeight ()
		{
			// Both dealer image dimensions are set to 75.
			m_dealersStore.m_dealerImageWidth = 75;
			m_dealersStore.m_dealerImageHeight = 75;
        }


		private void HandleThemeStoreHashSuccess (string hash)
		{
			// Receiving the theme store hash leads straight to a request for the theme items that
			// match it.
			GetThemeStoreItems (hash);
		}

		private void HandleThemeStoreHashError (string error)
		{
			
		}

		private void HandleThemeStoreItemsSuccess (string hash, VirtualThemeStore themes)
		{
			// The whole theme store is replaced, then every theme's download URLs are rewritten in
			// place.
			ThemeStore = themes;

			foreach( VirtualThemeCategory category in ThemeStore.m_themeCategories )
			{
				foreach( VirtualTheme theme in category.m_virtualThemes )
				{
					string s1 = theme.ThemeDetailUrl;
					if( !string.IsNullOrEmpty(s1) )
					{
						// Non-empty URLs get the "hdpi" suffix and a file extension. For example,
						// "t/forest" becomes "t/forest_hdpi.jpg" for the detail image and
						// "t/forest_hdpi.zip" for the theme package.
						theme.ThemeDetailUrl = string.Format( "{0}_{1}.jpg", s1, "hdpi" );
					}

					string s2 = theme.ThemeUrl;
					if( !string.IsNullOrEmpty(s2) )
					{
						theme.ThemeUrl = string.Format( "{0}_{1}.zip", s2, "hdpi" );
					}
				}
			}
		}

		private void HandleThemeStoreItemsError (string error)
		{
			
		}

        /// <summary>
        /// To play the game again after completion of current game
        /// </summary>
        public void PlayAgain(Jid tableId)
        {
            // The request is sent through m_jabber. The answer arrives later through
            // HandlePlayAgainSuccess or HandlePlayAgainError.
            m_jabber.PlayAgain(tableId);
        }

        private void HandlePlayAgainSuccess(Jid tableId)
        {
            m_appDelegate.OnPlayAgainSuccess(tableId);
        }

        private void HandlePlayAgainError(Jid tableId, string error)
        {
            m_appDelegate.OnPlayAgainError(tableId, error);
        }

        /// <summary>
        /// Get the facebook Image from mentioned URL (Starts the co-routine)
        /// </summary>
        /// <param name="Url"> Profile PIC Url Path</param>
        /// <param name="jidObj"> Jab Obj</param>
        /// <param name="fileName">Path to save the imgae</param>
        /// <param name="hash">Image Hash</param>
		public void downloadFacebookPicFromURL(string Url,Jid jidObj,string fileName, string hash,bool ifFileToBeSave=false,bool ifVCardManagerToBeUpdated=true)
        {
            // Without network access no coroutine starts and HandleFriendVCard is never called for
            // this request.
            if (Util.IsNetworkAvailable())
            {
                StartCoroutine(downloadFacebookPic(Url,jidObj,fileName,hash,ifFileToBeSave,ifVCardManagerToBeUpdated));
            }
        }

		public System.Collections.IEnumerator downloadFacebookPic(string Url, Jid jidObj, string fileName, string hash,bool ifFileToBeSave=false,bool ifVCardManagerToBeUpdated=true)
        {
            string fbId = jidObj.Node;
          string link = Url;


            // The WWW request starts here, and the yield resumes the coroutine only once it has
            // finished.
            WWW pic = new WWW(link);

            yield return pic;

            if (pic.error == null)
            {
                // On success the downloaded bytes go to HandleFriendVCard together with the hash
                // and file name, and only then is the request disposed.
                HandleFriendVCard(jidObj.Str(), hash, fileName, pic.bytes);
				pic.Dispose ();
				pic = null;

				// clear all assets present in the resource folder while instantiating a object
				Resources.UnloadUnusedAssets ();

            }
            else
            {
                pic.Dispose();
                pic = null;

				// clear all assets present in the resource folder while instantiating a object
				Resources.UnloadUnusedAssets ();

                // On failure the coroutine waits 3 seconds and then calls HandleFriendVCard with
                // null bytes. The download itself is not retried.
                yield return new WaitForSeconds(3);
              HandleFriendVCard(jidObj.Str(), hash, fileName,null);
            }
        }

        private void HandleRematchCancelled (string data)
        {
			// The scene at build index 0 is loaded, then the cancellation text is shown and the
			// rematch notification is hidden.
			SceneManager.LoadScene (0);
            MainApplication.mApp.showNotification(data, true);
            MainApplication.mApp.hideNotification(NotificationType.REMATCH);
        }

		private void HandlePlayAgainReceived (Jid tableId, string playerId)
		{
            m_appDelegate.OnPlayAgainReceived(tableId, playerId);
        }

        private void HandleSetCharacterToDefaultError(string errorMsg_, string defaultCharStr_)
        {
            // A notification appears only when the server sent a non-empty message.
            if (!String.IsNullOrEmpty(errorMsg_))
            {
                MainApplication.mApp.showNotification(errorMsg_, true);
            }
        }

        private void HandleSetCharacterToDefaultSuccess(string defaultCharStr_)
        {
        }

        /// <summary>
        /// Handles the player spawn error.
        /// </summary>
        /// <param name="error">Error.</param>
        private void HandlePlayerSpawnError(PlayerSpawnErrorInfo error){
            m_appDelegate.OnPlayerSpawnError(error);
        }

        /// <summary>
        /// Handles the get cancel rematch success.
        /// </summary>
        /// <param name="data">Data.</param>
        private void HandleGetCancelRematchSuccess(string data)
        {
            // The delegate is told before the listeners, which also receive the server's data.
            m_appDelegate.OnCancelRematchSuccess();
            fireOnGetCancelRematchSuccess(data);
        }

        /// <summary>
        /// Handles the get cancel rematch error.
        /// </summary>
        /// <param name="message">Message.</param>
        private void HandleGetCancelRematchError(string message)
        {
            m_appDelegate.OnCancelRematchError();
        }


		/// <summary>
		/// Handles the player spawn success.
		/// </summary>
		/// <param name="spawnInfo_">Spawn info.</param>
		private void HandlePlayerSpawnSuccess(PlayerSpawnInfo spawnInfo_){
			m_appDelegate.OnPlayerSpawnSuccess(spawnInfo_);
		}

		/// <summary>
		/// Handles the player save error.
		/// </summary>
		/// <param name="error">Error.</param>
		private void HandlePlayerSaveError(PlayerSpawnErrorInfo error){
			m_appDelegate.OnPlayerSaveError(error);
		}

		/// <summary>
		/// Handles the player save success.
		/// </summary>
		/// <param name="saveCharInfo_">Save char info.</param>
		private void HandlePlayerSaveSuccess(SaveCharacterStruct saveCharInfo_){
			m_appDelegate.OnPlayerSaveSuccess(saveCharInfo_);
		}

		void HandleGoogleAccountSyncSuccess(string SuccessStr)
		{
			// Clearing GuestId ends the guest identity. The display name is then read from
			// LoginhandleManager using the current user's bare JID before the account switch is
			// handled.
			AppSettings.Instance.GuestId = string.Empty;
			MainApplication.mApp.hideWaitingForServerUI();
			CurrentUser.FriendName = LoginhandleManager.Instance.getUserName(CurrentUser.FriendJid.BareJid.Str());
			handleSwitchAccountCase (true);
		}

		void HandleGoogleAccountSyncError (string errorStr)
		{
			MainApplication.mApp.hideWaitingForServerUI();
			// Only a trimmed message exactly equal to "switch account", case-sensitive, opens the
			// switch-account dialog. Other errors just close the wait UI.
			string tempStr = errorStr.Trim();
			if (tempStr.Equals("switch account"))
			{
				var message = "Account already exists. Do you want to download your game progress? Or tap 'Cancel' to continue as 'Guest'";
				MainApplication.mApp.showDialog("Switch Account", message, DialogType.SWITCH_ACCOUNT);

            }
		}

        void HandleAssoFBSuccess(string SuccessStr)
        {
			MainApplication.mApp.hideWaitingForServerUI();
			// Any reply other than "Deassociate Successful" counts as a new Facebook link: the
			// user is marked logged in, and the leaderboard and invitation list are fetched. That
			// exact reply logs the user out and clears the stored Facebook credentials.
			if (!SuccessStr.Equals("Deassociate Successful"))
			{
				FbLogin = FBLoginStatus.FB_LOGGED_IN;
				getLeaderBoard(false);
				GetGameInvitationsList();
			}
            if (SuccessStr.Equals("Deassociate Successful"))
            {
                FbLogin = FBLoginStatus.FB_LOGGED_OUT;
                AppSettings.Instance.clearFbLoginCredentials();
            }
           // Listeners hear the Facebook result in both cases.
           FireOnFbResult();
        }

        void HandleAssoFBError(string errorStr)
        {
            MainApplication.mApp.hideWaitingForServerUI();
            //For Deassociation failiure
            if (string.Equals(errorStr, "Deassociate Unsuccessful"))
            {
                
            }
            else
            {
                // A failed deassociation keeps the stored Facebook token and id. Any other error
                // clears both. Either way the user ends up marked as logged out.
                AppSettings.Instance.FacebookAccessToken = string.Empty;
                AppSettings.Instance.FacebookAccountId = string.Empty;
            }
            FbLogin = FBLoginStatus.FB_LOGGED_OUT;
            FireOnFbResult();
            List<DialogButtonType> buttons = new List<DialogButtonType>();
            buttons.Add(DialogButtonType.OK);
            if (string.IsNullOrEmpty(errorStr))
            {
                // An empty server message is replaced with a default text so the user always sees
                // something.
                errorStr = "Oops ! Unable to verify your account. Try Again !";
            }
            // The error dialog opens at once only in scene 0 after the loading panel has filled
            // completely. Otherwise it is queued as a "general" admin message to show later.
            if (SceneManager.GetActiveScene().buildIndex == 0 && MainApplication.mApp.dataLoadingPanelObj.GetComponent<DATALoadingPanel>().getCurrentImageFill() >= 1f)
            {
                MainApplication.mApp.showDialog("Error", errorStr, DialogType.GENERAL, buttonToAdd_: buttons);
            }
            else
            {
                AdminMessageStruct adminMessage = new AdminMessageStruct();
                adminMessage.Header = "Error";
                adminMessage.Message = errorStr;
                adminMessage.msgType = "general";
                MainApplication.mApp.adminMsgQueue.Enqueue(adminMessage);
            }
        }

        /// <summary>
        /// Handles the character destroy error.
        /// </summary>
        /// <param name="error">Error.</param>
        private void HandleCharacterDestroyError(string error){
            m_appDelegate.OnCharacterDestroyedError(error);
        }

        /// <summary>
        /// Handles the character destroy success.
        /// </summary>
        /// <param name="spawnInfo_">Spawn info.</param>
        private void HandleCharacterDestroySuccess(CharacterDestroyedInfo spawnInfo_){
            m_appDelegate.OnCharacterDestroyedSuccess(spawnInfo_);
        }

		/// <summary>
		/// Handles the time sync error.
		/// </summary>
		/// <param name="error">Error.</param>
		private void HandleTimeSyncError(string error){
			m_appDelegate.OnTimeSyncError(error);
        }

		/// <summary>
		/// Handles the time sync success.
		/// </summary>
		/// <param name="timeSync_">Time sync.</param>
		private void HandleTimeSyncSuccess(string timeSync_){
			m_appDelegate.OnTimeSyncSuccess(timeSync_);
        }

        /// <summary>
        /// Handles the player spawn received.
        /// </summary>
        /// <param name="spawnInfo_">Spawn info.</param>
        private void HandlePlayerSpawnReceived(PlayerSpawnInfo spawnInfo_){
            m_appDelegate.OnPlayerSpawnReceived(spawnInfo_);
        }

        /// <summary>
        /// Handles the player spell received.
        /// </summary>
        /// <param name="spawnInfo_">Spawn info.</param>
        private void HandlePlayerSpellReceived(SpellReceivedInfoStruct spawnInfo_)
        {
            m_appDelegate.OnPlayerSpellReceived(spawnInfo_);
        }


		/// <summary>
		/// Handles the player arena changed.
		/// </summary>
		/// <param name="arenaInfo_">Arena info.</param>
		private void HandlePlayerArenaChangedReceived(ArenaChangedStruct arenaInfo_){
			// The server's message is shown, then the in-app product list is requested again after
			// the arena change.
			MainApplication.mApp.showDialog ("Message",arenaInfo_.messageToShow, DialogType.GENERAL );
			GetInAppProductList ();
		}

    }
}
