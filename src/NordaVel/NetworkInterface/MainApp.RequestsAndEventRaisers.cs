/*
 * Forwards lobby, store and server requests from the UI to the XMPP client held in m_jabber, and
 * hands back lists cached on the class. Chat history is read and written through
 * m_databaseManager, always keyed by the logged-in user's bare JID and skipped when no user is
 * set. Work arriving on other threads is wrapped as a JabberEvent and queued under a lock in
 * m_jabberMessagesQueue. Outcomes reach the rest of the game through the many Fire helpers, each
 * of which raises its matching event only when it has subscribers.
 */
using Analytics;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using libjingleCSharp.Source.XMPP;
using NordaVel.Data;
using NordaVel.Game;
using NordaVel.Helpers;
using NordaVel.Structs;
using NordaVel.ThirdPartyHandler;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace NordaVel.NetworkInterface
{
    public sealed partial class MainApp : MonoBehaviour, INotifyPropertyChanged
    {

        /// <summary>
        /// Asks the XMPP client for the store's product list using a fixed catalog identifier. The
        /// method returns nothing, so any reply has to reach callers by some route other than its
        /// return value.
        /// </summary>
        public void GetInAppProductList()
        {
            m_jabber.getInAppProductList("cardroyaleandroid");
        }
        public void GetPdmsList()
        {
            m_jabber.GetPdmsList();
        }
        public void GetTournamentList()
        {
            m_jabber.GetTournamentData();
        }
        public void CheckOwnedProducts()
        {
                   
        }
        internal bool isApplicationRunningInBackground()
        {
                return IsApplicationRunningInBackground;
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so callers share and can change the same
        /// instance this class holds; the next three getters work the same way.
        /// </summary>
        internal List<GameInvitationData> getGamesList()
        {

            return m_gameInvitationList;
        }

        public List<AcheivementDetailInfoStruct> getAchievementData()
        {
            return AchievemenatData;
        }
        public List<LeaderboardItemInfo> getFBConnFrndList()
        {
            return fbConnFrnd;
        }
        public List<GetArenaDetailStruct> getArenaDetail()
        {
            return arenaDetail;
        }


        internal bool createDealersBitmap()
        {
            return false;
        }

        /// <summary>
        /// Forces a full garbage collection, which blocks the calling thread until the collection
        /// finishes.
        /// </summary>
        internal void DestroyDealers()
        {
            System.GC.Collect();
        }
        private void showNotification(string msg)
        {
        }

        #region Public Methods

        /// <summary>
        /// Only the config's Host is changed to a fixed chat domain; the connection endpoint is set
        /// separately through SetServer.
        /// </summary>
        internal void SetLoggingInAsFacebook()
        {
            m_config.Host = "chat.cardgame.example";
        }
        /// <summary>
        /// Builds one socket address from server and port, stores it in the config, passes that
        /// same object to the client, and then saves both values in AppSettings. For example,
        /// SetServer("host", 5222) leaves PreviousServer as "host" and PreviousPort as 5222.
        /// </summary>
        internal void SetServer(string server, ushort port)
        {
            m_config.Server = TalkSocketAddress.CreateTalkSocketAddress(server, port);
            m_jabber.SetServer(m_config.Server);
            AppSettings.Instance.PreviousServer = server;
            AppSettings.Instance.PreviousPort = port;
        }
        internal void ShowServer()
        {

        }

        /// <summary>
        /// Forwards a one-off ping request to the XMPP client.
        /// </summary>
        internal void StartSinglePing()
        {
            m_jabber.StartSinglePing();
        }

        /// <summary>
        /// Disconnecting is done as a logout, passing false to DoLogout.
        /// </summary>
        internal void doDisconnect()
        {
            DoLogout(false);
        }
        #endregion
        private void UpdateApplicationTile()
        {

        }

        /// <summary>
        /// Ignores giftIndex and returns a new empty Texture, or null if creating it throws.
        /// </summary>
        internal Texture getGiftBitmap(int giftIndex)
        {
            try
            {
                return new Texture();
            }
            catch (Exception)
            {

            }
            return null;
        }



        /// <summary>
        /// Loads the stored conversation between the current user, identified by their bare JID
        /// string, and friendJid. If there is no user or no FriendJid, it returns a new empty list
        /// rather than null, so callers can iterate the result without checking it.
        /// </summary>
        internal List<GameMessageStruct> getAllChatMessages(string friendJid)
        {
            if (CurrentUser != null)
            {
                if (CurrentUser.FriendJid != null)
                {
                    return m_databaseManager.GetMessages(CurrentUser.FriendJid.BareJid.Str(), friendJid);
                }
            }
            return new List<GameMessageStruct>();
        }
        /// <summary>
        /// Uses the same guard as getAllChatMessages, but returns every unread message stored for
        /// the current user, whatever the sender.
        /// </summary>
        public List<GameMessageStruct> getUnreadMessage()
        {
            if (CurrentUser != null)
            {
                if (CurrentUser.FriendJid != null)
                {
                    return m_databaseManager.getUnreadMessage(CurrentUser.FriendJid.BareJid.Str());
                }
            }
            return new List<GameMessageStruct>();
        }

        /// <summary>
        /// Marks as read all stored messages that senderJid sent to the current user. Without a
        /// logged-in user and FriendJid, the call does nothing and reports nothing.
        /// </summary>
        public void markMessagesFromFriendAsRead(string senderJid)
        {
            if (CurrentUser != null)
            {
                if (CurrentUser.FriendJid != null)
                {
                    m_databaseManager.markMessagesAsRead(CurrentUser.FriendJid.BareJid.Str(), senderJid);
                }
            }
        }

        /// <summary>
        /// Marks a single stored message, found by its id, as read for the current user, with the
        /// same silent no-op guard.
        /// </summary>
        public void markMessagesIdAsRead(string messageID)
        {
            if (CurrentUser != null)
            {
                if (CurrentUser.FriendJid != null)
                {
                    m_databaseManager.markMessagesIdAsRead(CurrentUser.FriendJid.BareJid.Str(), messageID);
                }
            }
        }

        /// <summary>
        /// Marks every stored message for the current user as read, again doing nothing when no
        /// user is set.
        /// </summary>
        public void markAllMessagesAsRead()
        {
            if (CurrentUser != null)
            {
                if (CurrentUser.FriendJid != null)
                {
                    m_databaseManager.markAllMessagesAsRead(CurrentUser.FriendJid.BareJid.Str());
                }
            }
        }
        public void updateChatInDataBase(string friendJid)
        {

        }

        internal void updateChatInDataBase(string friendJid, int key)
        {
           
        }
        
        /// <summary>
        /// Stores one chat message for the current user; when there is no user or FriendJid,
        /// nothing is saved and no event is raised. The read flag defaults to false, so new
        /// messages count as unread.
        /// </summary>
        internal void addChatToDataBase(string sender, string receiver, string playerName, GameMessageType type, string msg, bool read = false)
        {
            if (CurrentUser != null)
            {
                if (CurrentUser.FriendJid != null)
                {
                    GameMessageStruct test = new GameMessageStruct();
                    test.m_message = playerName;
                    test.m_sender = sender;
                    test.m_type = type;
                    test.m_message = msg;
                    test.m_read = read;
                    test.m_receiver = receiver;
                    // The key returned by the database is written into the struct before the event
                    // fires, so handlers receive the stored row's key and not the default.
                    test.m_key = m_databaseManager.AddChatItem(test);
                    // Only received messages raise onChatDataBaseUpdated. Other message types are
                    // saved without notifying anyone.
                    if (onChatDataBaseUpdated != null && type == GameMessageType.RECEIVED_MSG)
                    {
                        onChatDataBaseUpdated(this, new GenericEventArgs1<GameMessageStruct>(test));
                    }
                }
            }
        }




        internal void CreateGifts()
        {
        }

        internal void DestroyGifts()
        {
        }

        void BeginInvoke(Action act)
        {

        }
        /// <summary>
        /// Wraps the raw callback data in a JabberEvent and enqueues it. The lock is taken on the
        /// queue itself, so any code that dequeues must lock the same object to stay consistent
        /// with producers on other threads.
        /// </summary>
        void BeginInvoke(object[] data)
        {
            JabberEvent ev = new JabberEvent(data);
            lock (m_jabberMessagesQueue)
            {
                m_jabberMessagesQueue.Enqueue(ev);
            }

        }
        /// <summary>
        /// Reports a connection state change to subscribers, wrapping the new XmppState in a
        /// one-value argument.
        /// </summary>
        private void FireOnJabberStateChange(XmppState state)
        {
            if (OnJabberStateChange != null)
            {
                OnJabberStateChange(this, new GenericEventArgs1<XmppState>(state));
            }
        }

      

        /// <summary>
        /// From here on, each Fire helper follows the same pattern. It checks that the event has
        /// subscribers, then raises it with the payload wrapped in GenericEventArgs1, 2 or 3, or
        /// with EventArgs.Empty when there is no payload.
        /// </summary>
        private void fireOnGetGameStuffSuccess(GameStuffData info)
        {
            if (OnGameStuffSuccess != null)
            {
                OnGameStuffSuccess(this, new GenericEventArgs1<GameStuffData>(info));
            }
        }
        /// <summary>
        /// Passes the arena list object itself to handlers, not a copy.
        /// </summary>
        private void fireOnGetArenaSuccess(List<GetArenaDetailStruct> info)
        {
            if (OnGetArenaSuccess != null)
            {
                OnGetArenaSuccess(this, new GenericEventArgs1<List<GetArenaDetailStruct>>(info));
            }
        }
        private void fireOnGetGameStuffError(string info)
        {
            if (OnGameStuffError != null)
            {
                OnGameStuffError(this, new GenericEventArgs1<string>(info));
            }
        }

        private void fireOnGetCancelRematchSuccess(string info)
        {
            if (OnCancelRematchSuccess != null)
            {
                OnCancelRematchSuccess(this, EventArgs.Empty);
            }
        }

        private void fireOnGetCancelRematchError(string info)
        {
            if (OnCancelRematchError != null)
            {
                OnCancelRematchError(this, new GenericEventArgs1<string>(info));
            }
        }
        private void FireOnChestInfoSuccess(ChestInfoTaskData chestInfo)
        {
            if (OnChestInfoSuccess != null)
            {
                OnChestInfoSuccess(this, new GenericEventArgs1<ChestInfoTaskData>(chestInfo));
            }
        }

        /// <summary>
        /// Public, unlike most raisers here, so code outside this class can also signal that a
        /// chest was opened.
        /// </summary>
        public void FireOnOpenChestSuccess(OpenChestTaskData openChest)
        {
            if (OnOpenChestSuccess != null)
            {
                OnOpenChestSuccess(this, new GenericEventArgs1<OpenChestTaskData>(openChest));
            }
        }
        private void FireOnUnlockChar(List<CardCharacter> charList)
        {
            if (OnCharUnlock != null)
            {
                OnCharUnlock(this, new GenericEventArgs1<List<CardCharacter>>(charList));
            }
        }
        /// <summary>
        /// Marks the product as purchased in inAppProductStruct before raising the event, so
        /// handlers already see the updated purchase state.
        /// </summary>
        public void fireOnReceiveOffer(string productId)
        {
            inAppProductStruct.setPurchaseStateTrue(productId);
            if (OnOfferBuyReceive != null)
            {
                OnOfferBuyReceive(this, new GenericEventArgs1<string>(productId));
            }
            // The analytics entry is written whether or not anyone subscribed to the event.
            AnalyticsLogWriter.Instance.LogOfferReceived();
        }
        /// <summary>
        /// Public with no payload; handlers only learn that a Facebook login result arrived and
        /// must read any details from elsewhere.
        /// </summary>
        public void FireOnFbResult()
        {
            if (OnFbLoginResult != null)
            {
                OnFbLoginResult(this, EventArgs.Empty);
            }
        }
        private void FireOnUnlockingChestSuccess(string chestId)
        {
            if (OnUnlockingChestSuccess != null)
            {
                OnUnlockingChestSuccess(this, new GenericEventArgs1<string>(chestId));
            }
        }
        private void FireOnLeaderBoardSuccess(List<Friend> list)
        {
            if (OnLeaderBoardSuccess != null)
            {
                OnLeaderBoardSuccess(this, new GenericEventArgs1<List<Friend>>(list));
            }
        }
        /// <summary>
        /// Pairs the Facebook id with the raw image bytes, so handlers can tell which player's
        /// picture arrived.
        /// </summary>
        private void FireOnVcardSuccess(string fbId, byte[] imageBytes)
        {
            if (OnGetVcardSuccess != null)
            {
                OnGetVcardSuccess(this, new GenericEventArgs2<string, byte[]>(fbId, imageBytes));
            }
        }
        private void FireOnLeaderBoardError(string error)
        {
            if (OnLeaderBoardError != null)
            {
                OnLeaderBoardError(this, new GenericEventArgs1<string>(error));
            }
        }
        private void FireOnAchieveCompError(string error)
        {
            if (OnAchieveCompError != null)
            {
                OnAchieveCompError(this, new GenericEventArgs1<string>(error));
            }
        }
        private void FireOnAchieveCompSuccess(List<AcheivementDetailInfoStruct> achieveData)
        {
            if (OnAchieveCompSuccess != null)
            {
                OnAchieveCompSuccess(this, new GenericEventArgs1<List<AcheivementDetailInfoStruct>>(achieveData));
            }
        }
        /// <summary>
        /// Sends the claimed achievement's id together with the gem amount as a long.
        /// </summary>
        private void FireOnClaimAchieveSuccess(string id, long gems)
        {
            if (OnClaimAchieveSuccess != null)
            {
                OnClaimAchieveSuccess(this, new GenericEventArgs2<string, long>(id, gems));
            }
        }

        private void FireOnClaimAchieveError(string error)
        {
            if (OnClaimAchieveError != null)
            {
                OnClaimAchieveError(this, new GenericEventArgs1<string>(error));
            }
        }
        private void FireOnAchievementCompleteReceived(List<CompleteAchievementInfoStruct> achieveData)
        {
            if (OnAchievementCompleteReceived != null)
            {
                OnAchievementCompleteReceived(this, new GenericEventArgs1<List<CompleteAchievementInfoStruct>>(achieveData));
            }
        }
        /// <summary>
        /// Hands the created private table's TableData to handlers.
        /// </summary>
        private void FireOnCreatePrivateTableSuccess(TableData data)
        {
            if (OnCreatePrivateTableSuccess != null)
            {
                OnCreatePrivateTableSuccess(this, new GenericEventArgs1<TableData>(data));
            }
        }
        private void FireOnCreateTableError(string error)
        {
            if (OnCreateTableError != null)
            {
                OnCreateTableError(this, new GenericEventArgs1<string>(error));
            }
        }
        private void FireOnJoinPublicTableSuccess()
        {
            if (OnJoinPublicTableSuccess != null)
            {
                OnJoinPublicTableSuccess(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sends the error text with two flags for handlers, showInAppDialog then showVideoAds, in
        /// that order.
        /// </summary>
        private void FireOnJoinPublicTableError(string error, bool showInAppDialog, bool showVideoAds)
        {
            if (OnJoinPublicTableError != null)
            {
                OnJoinPublicTableError(this, new GenericEventArgs3<string, bool, bool>(error, showInAppDialog, showVideoAds));
            }
        }
        /// <summary>
        /// Sends the table's Jid together with the rejoin flag.
        /// </summary>
        private void FireOnRejoinTableSuccess(Jid jid, bool rejoin)
        {
            if (OnRejoinTableSuccess != null)
            {
                OnRejoinTableSuccess(this, new GenericEventArgs2<Jid, bool>(jid, rejoin));
            }
        }
        private void FireOnRejoinTableError(string error)
        {
            if (OnRejoinTableError != null)
            {
                OnRejoinTableError(this, new GenericEventArgs1<string>(error));
            }
        }
        /// <summary>
        /// Both the table id and the level are passed as strings, table id first.
        /// </summary>
        private void FireOnJoinTournamentTableSuccess(string tableId, string level)
        {
            if (OnJoinTournamentTableSuccess != null)
            {
                OnJoinTournamentTableSuccess(this, new GenericEventArgs2<string, string>(tableId, level));
            }
        }

        /// <summary>
        /// Passes the consumed character product details on to purchase handlers.
        /// </summary>
        private void FireOnPurchaseCharacterSuccess(ConsumeCharacterProductStruct info_)
        {
            if (OnHandlePurchaseCharacterSuccess != null)
            {
                OnHandlePurchaseCharacterSuccess(this, new GenericEventArgs1<ConsumeCharacterProductStruct>(info_));
            }
        }
        private void FireOnPurchaseCharacterError(PurchaseCharacterErrorStruct errorInfo_)
        {
            if (OnHandlePurchaseCharacterError != null)
            {
                OnHandlePurchaseCharacterError(this, new GenericEventArgs1<PurchaseCharacterErrorStruct>(errorInfo_));
            }
        }

        private void FireOnPurchaseCoinSuccess(PurchaseCoinFromGemsStruct info_)
        {
            if (OnHandlePurchaseCoinSuccess != null)
            {
                OnHandlePurchaseCoinSuccess(this, new GenericEventArgs1<PurchaseCoinFromGemsStruct>(info_));
            }
        }
        /// <summary>
        /// Error handlers get the same PurchaseCoinFromGemsStruct type as the success event, not a
        /// plain message string.
        /// </summary>
        private void FireOnPurchaseCoinError(PurchaseCoinFromGemsStruct info)
        {
            if (OnHandlePurchaseCoinError != null)
            {
                OnHandlePurchaseCoinError(this, new GenericEventArgs1<PurchaseCoinFromGemsStruct>(info));
            }
        }

        private void FireOnPurchaseChestSuccess(ConsumeChestProductStruct info_)
        {
            if (OnHandlePurchaseChestSuccess != null)
            {
                OnHandlePurchaseChestSuccess(this, new GenericEventArgs1<ConsumeChestProductStruct>(info_));
            }
        }

        private void FireShowWelcomNoteTutorial(string message_)
        {
            if (OnShowWelcomeNoteTutorial != null)
            {
                OnShowWelcomeNoteTutorial(this, new GenericEventArgs1<string>(message_));
            }
        }

        /// <summary>
        /// Sends the error message together with the buyState flag.
        /// </summary>
        private void FireOnPurchaseChestError(string msg_, bool buyState)
        {
            if (OnHandlePurchaseChestError != null)
            {
                OnHandlePurchaseChestError(this, new GenericEventArgs2<string, bool>(msg_, buyState));
            }
        }
        private void FireOnJoinTournamentTableError(string error)
        {
            if (OnJoinTournamentTableError != null)
            {
                OnJoinTournamentTableError(this, new GenericEventArgs1<string>(error));
            }
        }
        private void FireOnJoinVariationTableInfoSuccess()
        {
            if (OnJoinVariationTableInfoSuccess != null)
            {
                OnJoinVariationTableInfoSuccess(this, EventArgs.Empty);
            }
        }
        private void FireOnJoinVariationTableInfoError(string error)
        {
            if (OnJoinVariationTableInfoError != null)
            {
                OnJoinVariationTableInfoError(this, new GenericEventArgs1<string>(error));
            }
        }
        private void FireOnInvitationListRetrieveSuccess()
        {
            if (OnInvitationListRetrieveSuccess != null)
            {
                OnInvitationListRetrieveSuccess(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Sends the table id, the updated seat info and the isKill flag as one three-value
        /// argument.
        /// </summary>
        private void FireOnHandleTableSeatUpdate(string tableId_, SeatInfoStruct seatInfo_,bool isKill_)
        {
            if (OnHandleTableSeatUpdateReceived != null)
            {
                OnHandleTableSeatUpdateReceived(this, new GenericEventArgs3<string,SeatInfoStruct,bool>(tableId_, seatInfo_,isKill_));
            }
        }


        private void FireOnInvitationListRetrieveError()
        {
            if (OnInvitationListRetrieveError != null)
            {
                OnInvitationListRetrieveError(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Passes the active table's Jid to handlers.
        /// </summary>
        private void FireOnActiveTableRetrieveSuccess(Jid table)
        {
            if (OnActiveTableRetrieveSuccess != null)
            {
                OnActiveTableRetrieveSuccess(this, new GenericEventArgs1<Jid>(table));
            }
        }
        private void FireOnActiveTableRetrieveError(string error)
        {
            if (OnActiveTableRetrieveError != null)
            {
                OnActiveTableRetrieveError(this, new GenericEventArgs1<string>(error));
            }
        }
        private void FireOnFriendListRetrieved()
        {
            if (OnFriendListRetrieved != null)
            {
                OnFriendListRetrieved(this, EventArgs.Empty);
            }
        }

        private void FireOnInMaintainanceMode()
        {
            if (OnInMaintainanceMode != null)
            {
                OnInMaintainanceMode(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Sends the new tournament enabled state as a single bool.
        /// </summary>
        private void FireOnTournamentEnableChangeEvent(bool enabled)
        {
            if (OnTournamentEnableChange != null)
            {
                OnTournamentEnableChange(this, new GenericEventArgs1<bool>(enabled));
            }
        }
        private void FireLeaveTableSuccess()
        {
            if (OnHandleLeaveTableSuccess != null)
            {
                OnHandleLeaveTableSuccess(this, EventArgs.Empty);
            }
        }
        private void HandleException(Exception e)
        {
            if (e != null)
            {
            }
        }
        //We do not want to throw expections from other thread to main thread.
        public void HandleExceptionOnThread(Exception e = null)
        {
            // Builds a two-element payload: the exception message code, then the exception.
            // Because of the default parameter, the exception may be null.
            object data_ = new object[] { CallbackMessages.MSG_EXCEPTION, e };
            // The payload array is itself wrapped as the single element of the array given to
            // Dispatcher.BeginInvoke.
            Dispatcher.BeginInvoke(new object[] { data_ });
        }

    }
}
