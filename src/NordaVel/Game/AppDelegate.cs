/*
 * Routes server callbacks for a table match into the running MelvizoDemoGame and into C# events
 * for the interface. Most callbacks build an IncomingNetworkEvent from a type and a payload and
 * queue it on the game. Many of them first call matchTableId so that data for another table, or
 * data arriving when no game runs, is dropped. Other callbacks update the CurrentUser held by
 * MainApp, cache the level and promotional-game lists, or raise events through private Fire
 * helpers. Shared state is the pending invitation table id, which decides whether leaving a table
 * goes on to accept that invitation, plus the setting flags loaded from AppSettings at
 * construction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NordaVel.Utils;
using NordaVel.NetworkInterface;
using NordaVel.Helpers;
using NordaVel.Structs;
using NordaVel;
using libjingleCSharp.Source.engine;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Data;
using Analytics;

namespace NordaVel.Game
{
    /// <summary>
    /// Coordinates the client side of a match. Server callbacks are turned into
    /// IncomingNetworkEvent items on the running MelvizoDemoGame, and profile, balance and
    /// settings changes are raised as events for the interface. Replies to this client's own
    /// requests (success and error callbacks) go through insertOnIncomingNetworkEvent. Table
    /// broadcasts (turns, spawns, seat updates, tutorials) go through addOnIncomingNetworkEvent.
    /// New handlers should follow the same split.
    /// </summary>
    public class AppDelegate
    {
        #region Fields

        /// <summary>
        /// Holds the server's level list. It is null until OnGetNordaVelLevelsListSuccess runs and
        /// again after a list error, so readers must allow for null.
        /// </summary>
        private List<NordaVelLevelStruct> levels_;
        /// <summary>
        /// Level text written by setMyLevel, starting at "0".
        /// </summary>
        private string m_level = "0";
        private static readonly string LAST_PURCHASE_MESSAGE = "Your last purchase was successful.";

        #endregion
        #region IAppDelegate implementating
        public List<RequestInfoStruct> m_incomingGameRequestArray;
        /// <summary>
        /// Notification flags copied from AppSettings by retrieveSettings. They are marked volatile
        /// so a write on one thread is seen by reads on other threads without a lock.
        /// </summary>
        public volatile bool friendsActivityNotificationKey;
        public volatile bool playerActivityNotificationKey;
        /// <summary>
        /// Table of an accepted invitation that is still waiting to be joined. While it is
        /// non-null, OnPlayerLeaveTableSuccess sends an accept reply for it, and
        /// OnTableSeatUpdateReceived skips its kill-table teardown. showNordaVelTable clears it
        /// once a view controller exists. onInvitationChanged clears it when that same table is
        /// reported removed.
        /// </summary>
        Jid toJoinTableId_;
        /// <summary>
        /// Promotional games stored by onPromotionalGamesList. The field is null until then, and
        /// showOtherGamePromotionsDialog checks for null or empty before raising its event.
        /// </summary>
        private List<PromotionalGame> games_;

        #region Sound Settings
        /// <summary>
        /// isAllSoundsEnabled is the master switch read by playSoundEffect: when it is false, no
        /// sound event is raised at all. The finer sound flags below are only loaded here and are
        /// not consulted by that method.
        /// </summary>
        public volatile bool isAllSoundsEnabled;
        public volatile bool timerOverNotificationSoundKey;
        public volatile bool playerTurnTickSoundKey;
        public volatile bool playerTurnVibrateKey;
        public volatile bool effectSoundKey;
        #endregion

        /// <summary>
        /// The flags are filled in before any callback can run, so they hold AppSettings values
        /// from the start. Call retrieveSettings again to pick up later changes.
        /// </summary>
        public AppDelegate()
        {
            retrieveSettings();
        }

        public event EventHandler OnInvitationChanged;
        public event EventHandler<GenericEventArgs2<string, bool>> OnShowNotification;
        public event EventHandler OnRetrievingTable;
        public event EventHandler OnShowGameTable;
        public event EventHandler<GenericEventArgs1<string>> OnHideGameTable;
        public event EventHandler OnSetSitting;
        public event EventHandler<GenericEventArgs1<NordaVelAnimations>> OnUpdateUIOnNetworkEvent;
        public event EventHandler<GenericEventArgs1<NordaVelAnimations>> OnFastUpdateUIOnNetworkEvent;
        public event EventHandler<GenericEventArgs1<string>> OnShowGetChipsAlertWithMessage;
        /// <summary>
        /// The fifth argument begins as false. A handler sets it to true to mark the message as
        /// consumed, and that stops OnMessageReceived from storing or announcing the message
        /// itself.
        /// </summary>
        public event EventHandler<GenericEventArgs5<Jid, string, MessageReceivedType, bool, bool>> OnChatMessageReceived;
        public event EventHandler<GenericEventArgs1<string>> OnSyncNordaVelTable;
        public event EventHandler<GenericEventArgs1<int>> OnPlaySoundEffect;
        public event EventHandler<GenericEventArgs1<GetPlayerInfoTaskData>> OnUpdatePlayerInfoDialog;
        public event EventHandler<GenericEventArgs1<GameMessageStruct>> OnUpdateChatTable;
        public event EventHandler OnShowOtherGamePromotionsDialog;
        public event EventHandler<GenericEventArgs1<string>> OnShowMessageNotification;
        public event EventHandler<GenericEventArgs1<string>> OnPlayerMoneyUpdateNotification;
        public event EventHandler<GenericEventArgs1<GetPlayerInfoTaskData>> OnPlayerInfoSuccess;
        public event EventHandler<GenericEventArgs1<string>> OnPlayerInfoError;
        public event EventHandler<GenericEventArgs1<string>> OnOpponentLeft;

        

        /// <summary>
        /// Returns the stored list itself, or null before onPromotionalGamesList has run.
        /// </summary>
        public List<PromotionalGame> getGames()
        {
            return games_;
        }

        /// <summary>
        /// Only raises OnOpponentLeft with the kill message; tableid is not read.
        /// </summary>
        public void handleOpponentLeft(string tableid, string killMessage)
        {
            if (OnOpponentLeft != null)
            {
                OnOpponentLeft(this, new GenericEventArgs1<string>(killMessage));
            }
        }

        /// <summary>
        /// Queues a hide event on the game. When switchToMainScene_ is true it also raises
        /// OnHideGameTable with msg. The opponent-left path passes false, so the interface gets
        /// OnOpponentLeft instead of OnHideGameTable.
        /// </summary>
        public void hideNordaVelTable(string msg, bool switchToMainScene_)
        {
            Debug.LogError("hideNordaVelTable " + switchToMainScene_ + " msg " + msg + " (MelvizoDemoGame.getInstance () != null)  " + (MelvizoDemoGame.getInstance() != null));
            // Calls MelvizoDemoGame.getInstance() without a null check, so this path expects a
            // running game.
            OnHideGameTableReceived();
            if (switchToMainScene_)
            {
                FireOnHideGameTable(msg);
            }
        }
			
  		/// <summary>
  		/// Returns true only when a game is running, tableId is non-empty, and tableId equals the
  		/// game's table id under string Equals, which is case-sensitive and ordinal. Every other
  		/// case logs a reason and returns false, so guarded callers do nothing when no game exists.
  		/// Example: with game table "t1", the id "t1" matches while "T1" and "" do not.
  		/// </summary>
  		public bool matchTableId (string tableId)
		{
			
			MelvizoDemoGame game = MelvizoDemoGame.getInstance ();
			bool match = false;
			if (game != null && !string.IsNullOrEmpty (tableId) && tableId.Equals (game.getTableId ())) {
                match = true; 
		    }      
		    else if (game == null)
		    {
		        Util.Log("XX AppDelegate XX {0}", "TableId donot match. No game is running or game is null");
			}
			else if (tableId == null) 
			{
				Util.Log("XX AppDelegate XX {0}", "TableId do not match or tableId is null");
			}
			else
			{
				Util.Log("XX AppDelegate XX {0}", "TableId donot match. Jid do not match");
			}
			return match;
		}
		
       
        public void onCreatePrivateTableSuccess(TableData tableData)
        {
        }

        /// <summary>
        /// Raises OnShowGameTable before touching the view controller. If no controller exists the
        /// method returns early, and the pending invitation id is left set.
        /// </summary>
        private void showNordaVelTable(MelvizoDemoGame gameObj)
        {
            FireOnShowGameTable();
            NordaVelViewController vc = NordaVelViewController.getInstance();
            if (vc == null)
                return;
            vc.setNordaVel(gameObj);

            this.setToJoinTableId(null);
        }

        /// <summary>
        /// A fresh MelvizoDemoGame is built from each table info before it is shown.
        /// </summary>
        public void OnTableInformationReceived(NordaVelTableInfoStruct tableInfo)
        {
            MelvizoDemoGame obj = new MelvizoDemoGame(tableInfo);
            showNordaVelTable(obj);
        }



        public void OnInviteFriendsToPrivateTableError(string table_id, string str)
        {

        }
        public void OnInviteFriendsToPrivateTableSuccess(string table_id_2_, List<Jid> frnd_list_2_)
        {
        }

        /// <summary>
        /// Appends the hide event without any table id check. The getInstance result is used
        /// directly, so a game must be running.
        /// </summary>
        public void OnHideGameTableReceived()
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.HIDE_GAME_TABLE_RECEVIED;
            MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
        }

        /// <summary>
        /// Packs the table id, seat index and error into an object array in that order. The game's
        /// handler must unpack the item by those positions.
        /// </summary>
        public void OnSelectDesiredSeatError(string tableId, string index, string error)
        {
            if (this.matchTableId(tableId))
            {
                object data = new object[] { tableId, index,error};
                IncomingNetworkEvent mIneTableSeatSelect = new IncomingNetworkEvent();
                mIneTableSeatSelect.m_event = IncomingNetworkEventForGame.SEAT_SELECTION_ERROR;
                mIneTableSeatSelect.item = data;
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableSeatSelect);
            }
        }

        /// <summary>
        /// Only the seat index string travels as the item; the table id is not included.
        /// </summary>
        public void OnSelectDesiredSeatSuccess(string tableId, string index)
        {
            if (this.matchTableId(tableId))
            {
                IncomingNetworkEvent mIneTableSeatSelect = new IncomingNetworkEvent();
                mIneTableSeatSelect.m_event = IncomingNetworkEventForGame.SEAT_SELECTION_SUCCESS;
                mIneTableSeatSelect.item = index;
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableSeatSelect);
            }
        }

        public void OnGetInvitationListError(string str)
        {
        }
        /// <summary>
        /// The list is dropped on error, so getNordaVelLevelInfoFromBootAmount and getLevels return
        /// null instead of stale data.
        /// </summary>
        public void OnGetNordaVelLevelsListError(string error)
        {
            levels_ = null;
        }
        public void OnGetNordaVelLevelsListSuccess(List<NordaVelLevelStruct> levelsList)
        {
            // Stores the given list reference; no copy is made.
            levels_ = levelsList;
        }
        public List<NordaVelLevelStruct> getLevels()
        {
            return levels_;
        }

        /// <summary>
        /// Clears the pending invitation only when the removed id equals it under Jid.Equals.
        /// OnInvitationChanged is raised in every case, including removals of unrelated
        /// invitations.
        /// </summary>
        public void onInvitationChanged(Jid removedTableId)
        {
            if (toJoinTableId_ != null && toJoinTableId_.Equals(removedTableId))
            {
                setToJoinTableId(null);
            }
            FireOnInvitationChanged();
        }


        /// <summary>
        /// Shows the server's message first, if it has at least one character. It then copies each
        /// profile field from infoData into CurrentUser, converting numeric fields with
        /// Convert.ToInt64 or Convert.ToInt32. If one conversion throws, the copy stops there, and
        /// fields assigned before it keep their new values.
        /// </summary>
        public void OnPlayerUpdateMoneyReceived(PlayerInfoData infoData)
        {
            CurrentUser user = (MainApp.m_mainApp.CurrentUser);

            long oldMoney = (user == null ? 0 : user.Money);
            long newMoney = Convert.ToInt64(infoData.money);
            string message = infoData.message;

            // A null or empty message skips the notification. The money value is not forwarded,
            // since showMoneyNotification passes on only its first argument.
            if (message != null && message.Length >= 1)
            {
                showMoneyNotification(message, String.Empty, true);
            }

            user.Money = newMoney;
            user.TotalAmritAllowed = infoData.totalAmritAllowed;
            user.Trophies = Convert.ToInt64(infoData.trophies);
            user.Gems = Convert.ToInt64(infoData.gems);
            user.Level = Convert.ToInt32(infoData.level);
            user.ArenaName = infoData.arena;
            user.ArenaBoot = infoData.arenaBoot;
            user.MaxLevel = Convert.ToInt32(infoData.maxLevel);
            user.NextLevel = infoData.nextLevel;
            user.NextLevelMoney = infoData.nextLevelMoney;
            user.CurrentLevel = infoData.currentLevel;
            user.CurrentLevelMoney = infoData.currentLevelMoney;

            user.CardUnlocked = Convert.ToInt32(infoData.cardUnlocked);
            user.TotalGame = Convert.ToInt32(infoData.totalGame);
            user.WinGame = Convert.ToInt32(infoData.winGame);
            user.WinStreak = Convert.ToInt32(infoData.winStreak);
            user.TotalWinnings = Convert.ToInt64(infoData.totalWinnings);
            user.TrailPercentage = Convert.ToInt32(infoData.trailPercentage);
            user.ChallengeWin = Convert.ToInt32(infoData.challengeWin);
            user.ChallengeLoss = Convert.ToInt32(infoData.challengeLoss);
        }
        /// <summary>
        /// Raises OnPlayerMoneyUpdateNotification with info only; money and autoHide are not read.
        /// </summary>
        public void showMoneyNotification(String info, String money, bool autoHide)
        {
            EventHandler<GenericEventArgs1<string>> h = OnPlayerMoneyUpdateNotification;
            if (h != null)
            {
                h(this, new GenericEventArgs1<string>(info));
            }
        }

        /// <summary>
        /// A kill-table update always hides the rematch notification first. If a game runs, the id
        /// matches, the table is killed and no invitation is pending, the table is torn down and
        /// nothing is queued. Otherwise a matching update is appended as a seat update. That
        /// includes kill updates that arrive while an invitation is pending.
        /// </summary>
        public void OnTableSeatUpdateReceived(string tableId, SeatInfoStruct updateSeatInfo, Boolean killtable)
        {

            Debug.LogError("OnTableSeatUpdateReceived " + (MelvizoDemoGame.getInstance() != null) + " and " + matchTableId(tableId) + " and " + killtable + " and " + (toJoinTableId_ == null));
            if (killtable)
            {
                MainApplication.mApp.hideNotification(NotificationType.REMATCH);
            }

            if(MelvizoDemoGame.getInstance() != null && matchTableId(tableId) && killtable && toJoinTableId_ == null)
            {
                // The comparison is exact and case-sensitive. So "oppleft" raises OnOpponentLeft
                // and hides without switching scene, while "OppLeft" or any other text hides and
                // switches scene.
                if (!string.IsNullOrEmpty(updateSeatInfo.m_killMessage) && updateSeatInfo.m_killMessage.Equals("oppleft"))
                {
                    handleOpponentLeft(tableId, updateSeatInfo.m_killMessage);
                    hideNordaVelTable(updateSeatInfo.m_killMessage, false);
                }
                else
                {
                    hideNordaVelTable(updateSeatInfo.m_killMessage, true);
                }
                // Returning here keeps a torn-down table from also being sent a seat update event.
                return;
            }
            if (this.matchTableId(tableId))
            {
                IncomingNetworkEvent mIneTableSeatUpdate = new IncomingNetworkEvent();
                mIneTableSeatUpdate.m_event = IncomingNetworkEventForGame.TABLE_SEAT_UPDATE_RECEIVED;
                mIneTableSeatUpdate.item = updateSeatInfo;
                if(MelvizoDemoGame.getInstance() != null)
                {
                    MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableSeatUpdate);
                }
            }
        }
		
		public void showNotification(string notificationString, bool autoHide)
		{
			FireOnShowNotification (notificationString, autoHide);
		}

        /// <summary>
        /// Another player's leave is appended as a table broadcast, with that player's id as the
        /// item.
        /// </summary>
        public void OnTableLeaveReceived(string tableId, string player)
        {
            if (matchTableId(tableId))
            {
                IncomingNetworkEvent mIneTableSeatUpdate = new IncomingNetworkEvent();
                mIneTableSeatUpdate.m_event = IncomingNetworkEventForGame.TABLE_LEAVE_RECEIVED;
                mIneTableSeatUpdate.item = player;
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableSeatUpdate);
            }
        }
        
		/// <summary>
		/// Checks only that a game exists, not the table id, and passes the table id along as the
		/// item.
		/// </summary>
		public void OnPlayerLeaveTableError(string tableId)
        {
            IncomingNetworkEvent mIneTableLeave = new IncomingNetworkEvent();
            mIneTableLeave.m_event = IncomingNetworkEventForGame.TABLE_LEAVE_ERROR;
            mIneTableLeave.item = tableId;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableLeave);
            }
        }

        /// <summary>
        /// Order matters here. The leave event is queued and the table hidden before any pending
        /// invitation is accepted, so the old table is gone when the reply for the new one goes
        /// out. The invitation branch runs even when the left table did not match.
        /// </summary>
        public void OnPlayerLeaveTableSuccess(PlayerLeaveStruct leaveInfo)
        {
            if (matchTableId(leaveInfo.tableId))
            {
				
                IncomingNetworkEvent mIneTableLeave = new IncomingNetworkEvent();
                mIneTableLeave.m_event = IncomingNetworkEventForGame.TABLE_LEAVE_SUCCESS;
                mIneTableLeave.item = leaveInfo.tableId;
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableLeave);
                hideNordaVelTable(string.Empty, true);
            }
            if (toJoinTableId_ != null)
            {
                FireOnRetrievingTable();

                // Accepts the pending invitation with an empty playerId. toJoinTableId_ is not
                // cleared here; showNordaVelTable clears it when the next table is shown.
                InviteReply reply = new InviteReply();
                reply.tableId_ = toJoinTableId_.Str();
                reply.playerId = string.Empty;
                reply.isAccept = true ;

                MainApp.m_mainApp.replyInviteToPrivateTable(reply);
            }
        }
        /// <summary>
        /// The sync delta is boxed as an int item. The game's handler must unbox it as int.
        /// </summary>
        public void HandleTimeSyncReceived(int syncDT)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.GAME_TIME_SYNC_RECEIVED;
            mIneTableStart.item = syncDT;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        /// <summary>
        /// Game start, spawn and spell broadcasts skip the table id check and only require a
        /// running game.
        /// </summary>
        public void OnStartGameReceived(GameStartStruct startInfo_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.GAME_START_RECEIVED;
            mIneTableStart.item = startInfo_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        /// <summary>
        /// Spawn broadcasts carry the same PlayerSpawnInfo payload as OnPlayerSpawnSuccess, but
        /// they are appended rather than inserted.
        /// </summary>
        public void OnPlayerSpawnReceived(PlayerSpawnInfo spawnInfo_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_SPAWN_RECEIVED;
            mIneTableStart.item = spawnInfo_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        public void OnPlayerSpellReceived(SpellReceivedInfoStruct spellInfo_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_SPELL_RECEIVED;
            mIneTableStart.item = spellInfo_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
            }
        }
        /// <summary>
        /// The diamond amount is boxed as an int item. The handler for PLAYER_BUY_SPELL_SUCCESS
        /// must unbox it as int, not long.
        /// </summary>
        public void OnBuySpellSuccess(int diamond)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_BUY_SPELL_SUCCESS;
            mIneTableStart.item = diamond;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }
        /// <summary>
        /// Same shape as the spell purchase: an int diamond item, inserted when a game runs.
        /// </summary>
        public void OnBuySaveCharSlotSuccess(int diamond)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_BUY_SAVE_CHAR_SLOT_SUCCESS;
            mIneTableStart.item = diamond;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }
        /// <summary>
        /// Error text travels as a string item, whereas the matching success event carries an int.
        /// </summary>
        public void OnBuySaveCharSlotError(string message)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_BUY_SAVE_CHAR_SLOT_ERROR;
            mIneTableStart.item = message;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        /// <summary>
        /// The tutorial callbacks from here on share one shape and differ only in the event type.
        /// Each passes the TutorialEventStruct through unchanged and needs only a running game,
        /// with no table id check.
        /// </summary>
        public void OnShowWelcomNoteTutorial(TutorialEventStruct message_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.TUTORIAL_SHOW_WELCOM;
            mIneTableStart.item = message_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        public void OnShowTutorialAim(TutorialEventStruct message_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.TUTORIAL_SHOW_AIM;
            mIneTableStart.item = message_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
            }
        }
        public void OnShowTutorialOpenCard(TutorialEventStruct message_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.TUTORIAL_OPEN_CARDS;
            mIneTableStart.item = message_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        public void OnShowTutorialSelectCard(TutorialEventStruct message_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.TUTORIAL_SELECT_CARDS;
            mIneTableStart.item = message_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        public void OnShowTutorialSpellLearn(TutorialEventStruct message_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.TUTORIAL_SPELL;
            mIneTableStart.item = message_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
            }
        }
        public void OnShowTutorialEnd(TutorialEventStruct message_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.TUTORIAL_END;
            mIneTableStart.item = message_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
            }
        }
        
        /// <summary>
        /// The error item is a string, whereas the success item is an int. The handler must tell
        /// them apart by event type.
        /// </summary>
        public void OnBuySpellError(string message)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_BUY_SPELL_ERROR;
            mIneTableStart.item = message;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }
        /// <summary>
        /// Two overloads raise PLAYER_SAVE_SUCCESS: this one with a SaveCharacterStruct, and the
        /// one further down with a PlayerSpawnErrorInfo. The handler for that event can therefore
        /// receive either type as its item.
        /// </summary>
        public void OnPlayerSaveSuccess(SaveCharacterStruct spawnInfo_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_SAVE_SUCCESS;
            mIneTableStart.item = spawnInfo_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        /// <summary>
        /// No item is set for either rematch cancel result; the event type alone carries the
        /// outcome.
        /// </summary>
        public void OnCancelRematchSuccess()
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.CANCEL_REMATCH_SUCCESS;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        public void OnCancelRematchError()
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.CANCEL_REMATCH_ERROR;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        /// <summary>
        /// The PlayerSpawnErrorInfo is passed whole as the item for the game's spawn error
        /// handling.
        /// </summary>
        public void OnPlayerSpawnError(PlayerSpawnErrorInfo error)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_SPAWN_ERROR;
            mIneTableStart.item = error;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }
        public void OnPlayerSpawnSuccess(PlayerSpawnInfo spawnInfo_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_SPAWN_SUCCESS;
            mIneTableStart.item = spawnInfo_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        /// <summary>
        /// tableId.Str() is called before matching, so tableId must not be null. The id of the
        /// player asking for a rematch is the item.
        /// </summary>
        public void OnPlayAgainReceived(Jid tableId, string playerId)
        {
            if (this.matchTableId(tableId.Str()))
            {
                IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
                mIneTableStart.m_event = IncomingNetworkEventForGame.PLAY_AGAIN_RECEIVED;
                mIneTableStart.item = playerId;
                if (MelvizoDemoGame.getInstance() != null)
                {
                    MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
                }
            }
        }
        /// <summary>
        /// Success carries no item, and it is queued only when the id matches the running table.
        /// </summary>
        public void OnPlayAgainSuccess(Jid tableId)
        {
            if (this.matchTableId(tableId.Str()))
            {
                IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
                mIneTableStart.m_event = IncomingNetworkEventForGame.PLAY_AGAIN_SUCCESS;
                if (MelvizoDemoGame.getInstance() != null)
                {
                    MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
                }
            }
        }

        /// <summary>
        /// Does not check the table id, so an error for any table reaches the running game, with
        /// message_ as the item.
        /// </summary>
        public void OnPlayAgainError(Jid tableId, string message_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PLAY_AGAIN_ERROR;
            mIneTableStart.item = message_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }
 
        /// <summary>
        /// The error info is inserted unchanged; only a running game is required.
        /// </summary>
        public void OnPlayerSaveError(PlayerSpawnErrorInfo error)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_SAVE_ERROR;
            mIneTableStart.item = error;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }



        /// <summary>
        /// Second PLAYER_SAVE_SUCCESS overload. Its item is a PlayerSpawnErrorInfo rather than a
        /// SaveCharacterStruct.
        /// </summary>
        public void OnPlayerSaveSuccess(PlayerSpawnErrorInfo error)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_SAVE_SUCCESS;
            mIneTableStart.item = error;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        /// <summary>
        /// The destroy info is inserted whole; no table id check is made.
        /// </summary>
        public void OnCharacterDestroyedSuccess(CharacterDestroyedInfo destroyInfo_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.CHARACTER_DESTROYED_SUCCESS;
            mIneTableStart.item = destroyInfo_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        /// <summary>
        /// The error string is the item; only a running game is required.
        /// </summary>
        public void OnCharacterDestroyedError(string error)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.CHARACTER_DESTROYED_ERROR;
            mIneTableStart.item = error;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        /// <summary>
        /// The item is a string here, while HandleTimeSyncReceived sends an int delta under a
        /// different event type.
        /// </summary>
        public void OnTimeSyncSuccess(string spawnInfo_)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.TIME_SYNC_SUCCESS;
            mIneTableStart.item = spawnInfo_;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }


        /// <summary>
        /// The error string is inserted as the item when a game runs.
        /// </summary>
        public void OnTimeSyncError(string error)
        {
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.TIME_SYNC_ERROR;
            mIneTableStart.item = error;
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart); 
            }
        }

        /// <summary>
        /// After a match, getInstance is used without a null check. That is safe only because
        /// matchTableId has just confirmed a game exists.
        /// </summary>
        public void OnPlayerStandUpFromTableError(string tableId)
        {
            if (this.matchTableId(tableId))
            {
                IncomingNetworkEvent mIneTableStandUp = new IncomingNetworkEvent();
                mIneTableStandUp.m_event = IncomingNetworkEventForGame.TABLE_STANDUP_ERROR;
                mIneTableStandUp.item = tableId;
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStandUp);
            }
        }
        /// <summary>
        /// The now flag is boxed as a bool item. The table id is only used for matching.
        /// </summary>
        public void OnPlayerStandUpFromTableSuccess(string tableId, Boolean now)
        {
            if (this.matchTableId(tableId))
            {
                IncomingNetworkEvent mIneTableStandUp = new IncomingNetworkEvent();
                mIneTableStandUp.m_event = IncomingNetworkEventForGame.TABLE_STANDUP_SUCCESS;
                mIneTableStandUp.item = now;
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStandUp);
            }
        }


        /// <summary>
        /// The leader's player id is appended as a broadcast for the matching table.
        /// </summary>
        public void OnLeaderPlayerReceived(string tableid, string player)
        {
            if (this.matchTableId(tableid))
            {
                IncomingNetworkEvent mIneTableSeatUpdate = new IncomingNetworkEvent();
                mIneTableSeatUpdate.m_event = IncomingNetworkEventForGame.LEADER_RECEIVED;
                mIneTableSeatUpdate.item = player;
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableSeatUpdate);
            }
        }

        /// <summary>
        /// Queues the info for the game first and then raises OnPlayerInfoSuccess with the same
        /// object, so both the game and the interface receive it. For another table, or with no
        /// game, neither happens.
        /// </summary>
        public void OnGetPlayerInfoSuccess(GetPlayerInfoTaskData playerInfo)
        {
            if (this.matchTableId(playerInfo.tableId.Str()))
            {
                IncomingNetworkEvent mIneTableSeatUpdate = new IncomingNetworkEvent();
                mIneTableSeatUpdate.m_event = IncomingNetworkEventForGame.PLAYER_INFO_SUCCESS;
                mIneTableSeatUpdate.item = playerInfo;
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableSeatUpdate);
				
                EventHandler<GenericEventArgs1<GetPlayerInfoTaskData>> h = OnPlayerInfoSuccess;
                if (h != null)
                {
                    h(this, new GenericEventArgs1<GetPlayerInfoTaskData>(playerInfo));
                }
            }
        }

        /// <summary>
        /// Mirrors the success path: the event is inserted for the game, then OnPlayerInfoError is
        /// raised with the player string. tableId must not be null because Str() is called before
        /// matching.
        /// </summary>
        public void OnGetPlayerInfoError(Jid tableId, string player)
        {
            if (this.matchTableId(tableId.Str()))
            {
                IncomingNetworkEvent mIneTableSeatUpdate = new IncomingNetworkEvent();
                mIneTableSeatUpdate.m_event = IncomingNetworkEventForGame.PLAYER_INFO_ERROR;
                mIneTableSeatUpdate.item = player;
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableSeatUpdate);
				
                EventHandler<GenericEventArgs1<string>> h = OnPlayerInfoError;
                if (h != null)
                {
                    h(this, new GenericEventArgs1<string>(player));
                }
            }
        }

        /// <summary>
        /// Turn and turn-update broadcasts match on the struct's own m_tableId and pass the whole
        /// struct as the item.
        /// </summary>
        public void OnPlayerTurnReceived(NordaVelPlayerTurnStruct wrap)
        {
            if (this.matchTableId(wrap.m_tableId))
            {
                IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
                mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_TURN_RECEIVED;
                mIneTableStart.item = wrap;
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        /// <summary>
        /// Same as a turn, but with PLAYER_TURN_UPDATE_RECEIVED, so the game can tell a new turn
        /// from a change to the current one.
        /// </summary>
        public void OnPlayerTurnUpdateReceived(NordaVelPlayerTurnStruct wrap)
        {
            if (this.matchTableId(wrap.m_tableId))
            {
                IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
                mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_TURN_UPDATE_RECEIVED;
                mIneTableStart.item = wrap;
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
            }
        }
        
        #endregion




        public void OnGetLeaderBoardError(string str)
        {
        }


        /// <summary>
        /// Uses getInstance without a null check, so a running game is required. The int value is
        /// boxed as the item.
        /// </summary>
        public void OnBuyGiftItemError(int strVal)
        {
            Util.Log("appadelegate  OnBuyGiftItemError");
            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PURCHASE_GIFT_ERROR;
            mIneTableStart.item = strVal;
            MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
        }

        /// <summary>
        /// The int argument is passed as the item and inserted as a reply.
        /// </summary>
        public void OnBuyGiftItemSuccess(int giftInfoWrap)
        {
            Util.Log("appadelegate : OnBuyGiftItemSuccess");

            IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
            mIneTableStart.m_event = IncomingNetworkEventForGame.PURCHASE_GIFT_SUCCESS;
            mIneTableStart.item = giftInfoWrap;
            MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
        }
        public void OnGetGiftStoreHashError(int str)
        {
            Util.Log("appadelegate : OnGetGiftStoreHashError");
        }
        
        public void OnGetGiftStoreHashSuccess(int str)
        {
        }

        public void OnGetGiftStoreItemsError(int str)
        {
        }

        /// <summary>
        /// Formats the absolute value, so -1500 and 1500 produce the same text. Callers that need a
        /// sign must add it themselves.
        /// </summary>
        public string getChipsInFormat(long inChips)
        {
            long chips = inChips;
            if (chips < 0) chips = (-1) * chips;
            string res = null;
            res = string.Format("{0}", NumberFormatter.FormatNumber(chips));
            return res;
        }

        /// <summary>
        /// Overwrites the balance rather than adding to it. buyGiftItemSuccess and
        /// onPurchaseThemeSuccess subtract the cost before calling it.
        /// </summary>
        public void setMoney(long money)
        {
            CurrentUser user = MainApp.m_mainApp.CurrentUser;
            user.Money = money;
        }

        /// <summary>
        /// Overwrites the gem count on CurrentUser with the given value.
        /// </summary>
        public void setGems(long gems)
        {
            CurrentUser user = MainApp.m_mainApp.CurrentUser;
            user.Gems = gems;
        }

        /// <summary>
        /// Convert.ToInt32 throws for text that is not a whole number, and turns null into 0. A
        /// zero value is stored as "0", and any other value is stored as given, so "007" stays
        /// "007".
        /// </summary>
        public void setMyLevel(string level)
        {
        	int _level = Convert.ToInt32(level);
        	if (_level == 0)
            {
                m_level = "0";
            }            
            else{
            	m_level =level;
            }
        }

        /// <summary>
        /// Reads CurrentUser.Level rather than m_level.
        /// </summary>
        public string getMyLevel()
        {
            return MainApp.m_mainApp.CurrentUser.Level.ToString();
        }

        /// <summary>
        /// The request is sent only when the id matches the running table. A mismatch is dropped
        /// after matchTableId logs it.
        /// </summary>
        public void leaveTable(string tableId)
        {
            if (matchTableId(tableId))
            {
                MelvizoDemoGame.getInstance().leaveTable();
            }
        }
        
        /// <summary>
        /// Forwards now and set unchanged once the table id matches.
        /// </summary>
        public void standUpFromTable(string tableId, Boolean now, int set)
        {
            if (matchTableId(tableId))
            {
                MelvizoDemoGame.getInstance().standUpFromTable(now,set);
            }
        }

        public void signalDeclaring(string tableId, string card)
        {
            if (matchTableId(tableId))
            {
                
            }
        }

        /// <summary>
        /// The player id is forwarded only for the running table.
        /// </summary>
        public void signalGetPlayerInfo(string tableId, string player)
        {
            if(matchTableId(tableId))
            {
                MelvizoDemoGame.getInstance().signalGetPlayerInfo(player);
            }
        }

        public void signalOpenChestInfo(string tableId, string chestId)
        {
            if (matchTableId(tableId))
            {
                MelvizoDemoGame.getInstance().signalGetPlayerInfo(chestId);
            }
        }

        /// <summary>
        /// Passes both the table id and the value on to the game after the match.
        /// </summary>
        public void setBet(string tableId, int val)
        {
            if (matchTableId(tableId))
            {
                MelvizoDemoGame.getInstance().setBet(tableId,val);
            }
        }

        public void sendDeclareCards(string tableId, List<string> houses)
        {
            if (matchTableId(tableId))
            {
               
            }
        }

        /// <summary>
        /// No table or null check is made, so a game must be running. The purchase result later
        /// returns through OnBuySpellSuccess or OnBuySpellError.
        /// </summary>
        public void sendBuySpell(int diamond)
        {
            MelvizoDemoGame.getInstance().sendBuySpell(diamond);
        }
        /// <summary>
        /// Needs a running game. The result returns through OnBuySaveCharSlotSuccess or
        /// OnBuySaveCharSlotError.
        /// </summary>
        public void sendBuySaveCharSlot(int diamond)
        {
            MelvizoDemoGame.getInstance().sendBuySaveCharSlot(diamond);
        }
        /// <summary>
        /// Raises OnSetSitting before the seat request is sent, so the interface is told before any
        /// OnSelectDesiredSeat reply can arrive.
        /// </summary>
        public void selectDesiredSeat(string tableId, int index)
        {
            if(this.matchTableId(tableId))
            {
                FireOnSetSitting();
                MelvizoDemoGame.getInstance().selectDesiredSeatAtIndex(index);
            }
        }

        public void startGame(string tableId)
        {
            if (!this.matchTableId(tableId) && tableId.Length == 0)
            {
            }
        }

        /// <summary>
        /// An empty tableId also lets the request through, in addition to a matching one. A null
        /// tableId must not be passed.
        /// </summary>
        public void seeCards(string tableId)
        {
            if (matchTableId(tableId) || tableId.Length == 0)
            {
                MelvizoDemoGame.getInstance().seeCards();
            }       
        }


        /// <summary>
        /// Forwards the animation to OnUpdateUIOnNetworkEvent.
        /// </summary>
        public void updateUIOnNetworkEvent(NordaVelAnimations animation)
        {
            FireOnUpdateUIOnNetworkEvent(animation);
        }


        /// <summary>
        /// Uses the separate OnFastUpdateUIOnNetworkEvent, so listeners can subscribe to either
        /// path on its own.
        /// </summary>
        public void fastUpdateUIOnNetworkEvent(NordaVelAnimations animation)
        {
            FireOnFastUpdateUIOnNetworkEvent(animation);
        }

        /// <summary>
        /// Returns null when no game runs. The me flag is not read.
        /// </summary>
        public NordaVelPlayer getGamePlayerAtIndex(int i, Boolean me)
        {
			if (MelvizoDemoGame.getInstance() != null)
			{
				NordaVelPlayer player = MelvizoDemoGame.getInstance().getPlayerAtIndex(i);
				return player;
			}
           
			return null;
		}
      
        #region Not Used

        public void OnDistributeCardsReceived(string tableId_, string cardsCount_)
        {
        }

        public void OnPlayerBetReceived(BetInfo betInfo)
        {
        }

        public void OnPlayerBetSetError(string tableId, string bet, string error)
        {
        }

        public void OnPlayerBetSetSuccess(string tableId, string bet)
        {
        }

        public void OnSeeMyCardsError(string tableId, string error)
        {
        }

        public void OnSeeMyCardsSuccess(string tableId)
        {
        }


        public void OnBootReceived(BootInfo boot)
        {
        }

        public void OnCardsSeenReceived(string tableId, string playerId, List<string> cards, int chaalMin, int chaalInc, int chaalMax, ShowSideShowState state)
        {
        }

        public void OnSideShowReceived(string tableId, string toPlayer, string fromPlayer, string bet, long timeout)
        {
        }

        public void OnSideShowReplyReceived(string tableId, string toPlayer, string fromPlayer, bool reply)
        {
        }

        public void OnSideShowResultReceived(NordaVelResultStruct result)
        {
        }

        public void OnSideShowReplyError(string tableId, string error)
        {
        }

        public void OnSideShowReplySuccess(string tableId, string fromPlayerId, string toPlayerId, Boolean reply)
        {
        }

        public void sideShowReply(string tableId, string fromPlayerId, string toPlayerId, Boolean reply)
        {
            
        }

        public void OnSideShowError(string tableId, string bet, string error)
        {
        }

        public void OnSideShowSuccess(string tableId, string bet, string toPlayer, string fromPlayer)
        {
        }

        public void sideShow(string tableId, int value)
        {
        }

        public void OnShowReceived(string tableId, string toPlayer, string fromPlayer, string bet)
        {
        }

        public void OnShowError(string tableId, string bet, string error)
        {
        }

        public void OnShowSuccess(string tableId, string bet)
        {
        }

        /// <summary>
        /// Forwards the table id and value to the game only for the running table.
        /// </summary>
        public void show(string tableId, int value)
        {
            if (matchTableId(tableId))
            {
                MelvizoDemoGame.getInstance().show(tableId, value);
            }
        }

        /// <summary>
        /// Saves the result before the table check, so results for any table are stored even when
        /// no game runs. Only the matching table also gets the WINNER_RECEIVED event.
        /// </summary>
        public void OnWinnerReceived(NordaVelResultStruct info)
        {
            saveUpdateResult(info);
            if (this.matchTableId(info.m_tableId))
            {
                IncomingNetworkEvent mIneTableSeatUpdate = new IncomingNetworkEvent();
                mIneTableSeatUpdate.m_event = IncomingNetworkEventForGame.WINNER_RECEIVED;
                mIneTableSeatUpdate.item = info;
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableSeatUpdate);
            }
        }

        public void onTournamentInfoReceived(TournamentInfoStruct tis)
        {
        }

        /// <summary>
        /// Hands the result to SaveLoadUpdateData.SaveorUpdate after a log line.
        /// </summary>
        public void saveUpdateResult(NordaVelResultStruct info)
        {
            UnityEngine.Debug.LogError("Going to save the result data : >>>>>> ");
            SaveLoadUpdateData.SaveorUpdate(info);
        }


        public void OnChangeDealerError(GameDealerInfo dealerInfo)
        {
        }

        public void OnChangeDealerSuccess(GameDealerInfo dealerInfo)
        {
        }

        public void OnChangeDealerReceived(GameDealerInfo dealerInfo)
        {
        }

        public void OnTipDealerSuccess(GameDealerInfo dealerInfo)
        {
        }

        public void OnTipDealerError(GameDealerInfo dealerInfo)
        {
        }

        public void OnTipDealerReceived(GameDealerInfo dealerInfo)
        {
        }

        public void tipDealer(int chips)
        {
        }

        public void OnDealerMessageReceived(GameDealerInfo dealerInfo)
        {
        }

        #endregion
        #region IAppDelegate implementating

        #region IAppDelegate Callbage

        /// <summary>
        /// Copies the current AppSettings values into the flags. Later changes in AppSettings are
        /// not seen until this runs again.
        /// </summary>
        public void retrieveSettings()
        {
            friendsActivityNotificationKey = AppSettings.Instance.IsFriendsNotificationActivityEnabled;
            playerActivityNotificationKey = AppSettings.Instance.IsPlayerNotificationActivityEnabled;

            isAllSoundsEnabled = AppSettings.Instance.IsGameSoundEnabled;
            timerOverNotificationSoundKey = AppSettings.Instance.IsTimeOverSoundEnabled;
            playerTurnTickSoundKey = AppSettings.Instance.IsPlayerTurnSoundSoundEnabled;
            playerTurnVibrateKey = AppSettings.Instance.IsPlayerTurnVibrateEnabled;
            effectSoundKey = AppSettings.Instance.IsGameEffectSoundsEnabled;
        }

        /// <summary>
        /// Looks up the sender among friends, then offers the message to OnChatMessageReceived. If
        /// a handler marks it handled, nothing else happens. Otherwise a friend's message is stored
        /// as a received chat under both bare jids. A message from anyone else becomes a
        /// notification such as "Someone says: hi".
        /// </summary>
        public void OnMessageReceived(Jid fromJid, string message, MessageReceivedType type, Boolean delay)
        {
            String senderDisplayName = null;
            Boolean chatReceived = false;

            Friend f = MainApp.m_mainApp.FriendStore.GetFriendByJabberId(fromJid);
            if (f != null)
            {
                senderDisplayName = f.FriendName;
            }
            else
            {
                senderDisplayName = "Someone";
            }

            chatReceived = FireOnChatMessageReceived(fromJid, message, type, delay);
            if (chatReceived) return;

            if (f != null)
            {
                // The current user's bare jid is the receiving side of the stored chat row.
                String myselfJabberIDString = MainApp.m_mainApp.CurrentUser.FriendJid.BareJid.Str();
                MainApp.m_mainApp.addChatToDataBase(fromJid.BareJid.Str(), myselfJabberIDString, f.FriendName, GameMessageType.RECEIVED_MSG, message, false);
            }
            else
            {
                showMessageNotification(string.Format("{0} says: {1}", senderDisplayName, message));
            }
        }

        public void showGetChipsAlertWithMessage(string msg)
        {
            FireOnShowGetChipsAlertWithMessage(msg);
        }

        public void syncNordaVelTable(string msg)
        {
            FireOnSyncNordaVelTable(msg);
        }

        /// <summary>
        /// With isAllSoundsEnabled false nothing is raised. Otherwise the tag is forwarded
        /// unchanged.
        /// </summary>
        public void playSoundEffect(int kticksoundtag)
        {
            if (!isAllSoundsEnabled)
            {
                return;
            }
            FireOnPlaySoundEffect(kticksoundtag);
        }


        /// <summary>
        /// To notify the before joining the table if 
        /// I have accepted an invitation.
        /// </summary>
        /// <param name="tableId"></param>
        public void setToJoinTableId(Jid tableId)
        {
            toJoinTableId_ = tableId;
        }

        public void startGame(Jid m_tableId)
        {
        }

        /// <summary>
        /// Raises OnShowMessageNotification with the text as given.
        /// </summary>
        public void showMessageNotification(string stringToShow)
        {
            EventHandler<GenericEventArgs1<string>> h = OnShowMessageNotification;
            if (h != null)
            {
                h(this, new GenericEventArgs1<string>(stringToShow));
            }
        }

        /// <summary>
        /// Avatar data is dropped when no game runs. When one does, it is appended for any friend
        /// id without a table check.
        /// </summary>
        public void onPlayerImage(string friendId, byte[] image, string fileName)
        {
            if (MelvizoDemoGame.getInstance() != null)
            {
                PlayerAvatarData datar = new PlayerAvatarData();
                datar.id = friendId;
                datar.image = image;
                datar.fileName = fileName;
                IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
                mIneTableStart.item = datar;
                mIneTableStart.m_event = IncomingNetworkEventForGame.PLAYER_AVATAR_UPDATED;
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableStart);
            }
        }



        /// <summary>
        /// Scans the list in order and returns the first level whose m_bootVal, converted with
        /// Convert.ToInt32, equals the boot value. It returns null when the list is missing or
        /// nothing matches. Example: for levels with boot values 100 and 500, an input of 500
        /// returns the second level and an input of 250 returns null.
        /// </summary>
        public NordaVelLevelStruct getNordaVelLevelInfoFromBootAmount(int m_bootValue)
        {
            NordaVelLevelStruct myLevelData = null;
            if (levels_ == null)
            {
                return myLevelData;
            }
            IEnumerator<NordaVelLevelStruct> enumr = levels_.GetEnumerator();
            while (enumr.MoveNext())
            {
                NordaVelLevelStruct gameLevelData = enumr.Current;
                if (Convert.ToInt32(gameLevelData.m_bootVal) == m_bootValue)
                {
                    myLevelData = gameLevelData;
                    break;
                }
            }
            return myLevelData;
        }

        /// <summary>
        /// Forwards the player info to OnUpdatePlayerInfoDialog.
        /// </summary>
        public void updatePlayerInfoDialog(GetPlayerInfoTaskData item)
        {
            FireOnUpdatePlayerInfoDialog(item);
        }

        public void onDistributeReceivedGift(RecvGiftInfo gInfo)
        {
        }


        /// <summary>
        /// Replaces any earlier list with the new one.
        /// </summary>
        public void onPromotionalGamesList(List<PromotionalGame> games)
        {
            games_ = games;
        }

        /// <summary>
        /// The list error is only reported through the analytics logger; games_ keeps its previous
        /// value.
        /// </summary>
        public void onPromotionalGamesListError(string error)
        {
            Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogError("Cross_Promo_Error", "Promotional games list error", this);
        }

        /// <summary>
        /// Nothing is raised when the list is null or empty, so listeners only hear of the dialog
        /// when there are games to show.
        /// </summary>
        public void showOtherGamePromotionsDialog()
        {
            if (games_ == null || games_.Count < 1)
            {
                return;
            }
            FireOnShowOtherGamePromotionsDialog();
        }

        public void changeDealer(int buyValue, int index)
        {
        }

        /// <summary>
        /// Forwards the table id, player and action when a game runs; no table id check is made
        /// here.
        /// </summary>
        public void setGameChatAction(Jid tableId, string player, string action)
        {
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().setGameChatAction(tableId,player,action);
            }
        }

        /// <summary>
        /// The reply is inserted only when its own m_tableId matches the running table.
        /// </summary>
        public void onGameChatActionSetSuccess(GameChatActionStruct gameChatAction_)
        {
            if (matchTableId(gameChatAction_.m_tableId))
            {
                IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
                mIneTableStart.item = gameChatAction_;
                mIneTableStart.m_event = IncomingNetworkEventForGame.GAME_CHAT_ACTION_SET_SUCCESS;
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }

        /// <summary>
        /// Same as the success path, but with GAME_CHAT_ACTION_SET_ERROR, and the struct is passed
        /// whole.
        /// </summary>
        public void onGameChatActionSetError(GameChatActionStruct gameChatAction_)
        {
            if (matchTableId(gameChatAction_.m_tableId))
            {
                IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
                mIneTableStart.item = gameChatAction_;
                mIneTableStart.m_event = IncomingNetworkEventForGame.GAME_CHAT_ACTION_SET_ERROR;
                MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
            }
        }
        /// <summary>
        /// In a game the cost goes through updateMyMoneyInGame. Outside one it is subtracted from
        /// the stored balance, so a balance of 10000 and a cost of 250 leave 9750.
        /// </summary>
        public void buyGiftItemSuccess(long giftCost)
        {
            if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().updateMyMoneyInGame(giftCost, 0);
            }
            else
            {
                setMoney(MainApp.m_mainApp.CurrentUser.Money - giftCost);
            }
        }
        /// <summary>
        /// Packs tableId, playerId and money into an object array in that order, with money still a
        /// string, and appends it for the matching table.
        /// </summary>
        public void handleTablePlayerMoneyUpdateReceived(string tableId, string playerId, string money)
        {
            if (matchTableId(tableId))
            {
                object[] data = new object[] { tableId, playerId, money };
                IncomingNetworkEvent mIneTableMoneyUpdate = new IncomingNetworkEvent();
                mIneTableMoneyUpdate.item = data;
                mIneTableMoneyUpdate.m_event = IncomingNetworkEventForGame.TABLE_PLAYER_MONEY_UPDATE_RECEIVED;
                MelvizoDemoGame.getInstance().addOnIncomingNetworkEvent(mIneTableMoneyUpdate);
				Util.Log("dealer", "handleTablePlayerMoneyUpdateReceived()==>money=" + money);
            }
        }
        /// <summary>
        /// Acts only while the app runs in the background. It calls showActionBarNotification on
        /// the current Android activity, obtained from UnityPlayer.currentActivity, passing the
        /// table id, message and image.
        /// </summary>
        public void showActionBarNotification(string tableId, string message, byte[] image)
        {
            if (!MainApp.m_mainApp.IsApplicationRunningInBackground)
                return;
            Debug.LogError("Showing AppliationBar Notification as running in background");

			Debug.LogError("Calling Java Code");
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			Debug.LogError("Java Class is " + jc);
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			Debug.LogError("Java Objet is " + jo);
			jo.Call("showActionBarNotification",tableId,message,image);
			
        }
		
		/// <summary>
		/// Same split as buyGiftItemSuccess: the running game updates its own money; otherwise the
		/// cost is taken from CurrentUser.
		/// </summary>
		public void onPurchaseThemeSuccess(long themeCost)
		{
			if (MelvizoDemoGame.getInstance() != null)
            {
                MelvizoDemoGame.getInstance().updateMyMoneyInGame(themeCost, 0);
            }
            else
            {
                setMoney(MainApp.m_mainApp.CurrentUser.Money - themeCost);
            }
		}

        /// <summary>
        /// Success carries no item and is inserted only for the running table.
        /// </summary>
        public void onSelectVariationSuccess(string tableId)
        {
            if (matchTableId(tableId))
            {
                IncomingNetworkEvent mIneTableStart = new IncomingNetworkEvent();
                mIneTableStart.m_event = IncomingNetworkEventForGame.SELECT_VARIATION_SUCCESS;
                if (MelvizoDemoGame.getInstance() != null)
                {
                    MelvizoDemoGame.getInstance().insertOnIncomingNetworkEvent(mIneTableStart);
                }
            }
        }

        public void onSelectVariationError()
        {
        }

        public void onSelectedVariationRecieved(SelectedVariation sv)
        {
        }

        public void onChooseVariationRecieved(ChooseVariationStruct cvs)
        {
        }

        public void selectVariation(string variationName)
        {
        }
        #endregion

        #region AppDelegate Event Handling
        /// <summary>
        /// Each Fire helper copies the event into a local before the null check. A handler removed
        /// on another thread between the check and the call therefore cannot cause a null
        /// invocation.
        /// </summary>
        void FireOnInvitationChanged()
        {
            EventHandler h = OnInvitationChanged;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Passes the message and the autoHide flag through as a two-value argument.
        /// </summary>
        void FireOnShowNotification(String msg, Boolean autoHide)
        {
            EventHandler<GenericEventArgs2<String, Boolean>> h = OnShowNotification;
            if (h != null)
            {
                h(this, new GenericEventArgs2<String, Boolean>(msg,autoHide));
            }
        }

        /// <summary>
        /// Raised by OnPlayerLeaveTableSuccess just before the invitation reply is sent.
        /// </summary>
        void FireOnRetrievingTable()
        {
            EventHandler h = OnRetrievingTable;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }

        void FireOnShowGameTable()
        {
            EventHandler h = OnShowGameTable;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Carries the kill message, or an empty string when called after leaving.
        /// </summary>
        void FireOnHideGameTable(string msg)
        {
            EventHandler<GenericEventArgs1<string>> h = OnHideGameTable;
            if (h != null)
            {
                h(this, new GenericEventArgs1<string>(msg));
            }
        }
        void FireOnSetSitting()
        {
            EventHandler h = OnSetSitting;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }

        void FireOnUpdateUIOnNetworkEvent(NordaVelAnimations anim)
        {
            EventHandler<GenericEventArgs1<NordaVelAnimations>> h = OnUpdateUIOnNetworkEvent;
            if (h != null)
            {
                h(this, new GenericEventArgs1<NordaVelAnimations>(anim));
            }
        }

        void FireOnFastUpdateUIOnNetworkEvent(NordaVelAnimations anim)
        {
            EventHandler<GenericEventArgs1<NordaVelAnimations>> h = OnFastUpdateUIOnNetworkEvent;
            if (h != null)
            {
                h(this, new GenericEventArgs1<NordaVelAnimations>(anim));
            }
        }

        void FireOnShowGetChipsAlertWithMessage(string msg)
        {
            EventHandler<GenericEventArgs1<string>> h = OnShowGetChipsAlertWithMessage;
            if (h != null)
            {
                h(this, new GenericEventArgs1<string>(msg));
            }
        }

        /// <summary>
        /// Returns the fifth argument after all handlers have run. It starts false and any handler
        /// may set it to true. With no handlers the method returns false, so OnMessageReceived goes
        /// on to store or notify.
        /// </summary>
        Boolean FireOnChatMessageReceived(Jid from, String msg, MessageReceivedType type, Boolean delay)
        {
            EventHandler<GenericEventArgs5<Jid, String, MessageReceivedType, Boolean, Boolean>> h = OnChatMessageReceived;
            Util.Log("FireOnChatMessageReceived " + (null != h));
            if (h != null)
            {
                GenericEventArgs5<Jid, String, MessageReceivedType, Boolean, Boolean> data =
                    new GenericEventArgs5<Jid, String, MessageReceivedType, Boolean, Boolean>(from, msg, type, delay, false);
                h(this, data);
                return data.data5_;
            }
            return false;
        }

        void FireOnSyncNordaVelTable(String msg)
        {
            EventHandler<GenericEventArgs1<string>> h = OnSyncNordaVelTable;
            if (h != null)
            {
                h(this, new GenericEventArgs1<string>(msg));
            }
        }

        void FireOnPlaySoundEffect(Int32 tag)
        {
            EventHandler<GenericEventArgs1<Int32>> h = OnPlaySoundEffect;
            if (h != null)
            {
                h(this, new GenericEventArgs1<Int32>(tag));
            }
        }

        void FireOnUpdatePlayerInfoDialog(GetPlayerInfoTaskData data)
        {
            EventHandler<GenericEventArgs1<GetPlayerInfoTaskData>> h = OnUpdatePlayerInfoDialog;
            if (h != null)
            {
                h(this, new GenericEventArgs1<GetPlayerInfoTaskData>(data));
            }
        }

        void FireOnUpdateChatTable(GameMessageStruct strt)
        {
            EventHandler<GenericEventArgs1<GameMessageStruct>> h = OnUpdateChatTable;
            if (h != null)
            {
                h(this, new GenericEventArgs1<GameMessageStruct>(strt));
            }
        }

        void FireOnShowOtherGamePromotionsDialog()
        {
            EventHandler h = OnShowOtherGamePromotionsDialog;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }
        #endregion

        #endregion
    }
}
