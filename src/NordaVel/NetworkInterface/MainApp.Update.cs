using UnityEngine;
using libjingleCSharp;
using System.Collections.Generic;
using libjingleCSharp.Source.XMPP;

using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.engine;
using System;
using System.Security.Policy;
using System.ComponentModel;
using NordaVel.Structs;
using UnityEngine.UI;
using NordaVel.Game;
using NordaVel;

using Facebook.Unity;
using Analytics;


#if UNITY_IOS || UNITY_STANDALONE_OSX
using UnityEngine.SocialPlatforms.GameCenter;
#endif

namespace NordaVel.NetworkInterface
{
    public sealed partial class MainApp : MonoBehaviour, INotifyPropertyChanged
    {
        internal void Update()
        {
            #region key mapping for debug
#if UNITY_EDITOR || DEVELOPMENT_BUILD

            if (Input.GetKeyDown(KeyCode.Q))
            {
                m_jabber.DoLogout(actualLogout: true, pingMeBackFail: false);
            }
            if (Input.GetKeyDown(KeyCode.W))
            {
                doLoginAsGuest();
            }
#endif


            #endregion
            lock (m_jabberMessagesQueue)
            {
                if (m_jabberMessagesQueue.Count < 1)
                    return;

                JabberEvent jabberEvent = m_jabberMessagesQueue.Dequeue();

                object[] messageFromJabber = (object[])jabberEvent.parameters[0 /* Always  the messge type*/];
                switch ((CallbackMessages)messageFromJabber[0])
                {
                    case CallbackMessages.MSG_EXCEPTION:
                        System.Exception e = (System.Exception)messageFromJabber[1];
                        HandleException(e);
                        break;
                    case CallbackMessages.MSG_LOGGEDIN:
                        Jid loggedInJid = (Jid)messageFromJabber[1];
                        HandleLoggedIn(loggedInJid);

                        break;
                    case CallbackMessages.MSG_STATE_CHANGE:
                        HandleStateChange();
                       
                        break;
                    case CallbackMessages.MSG_TRY_LOGIN:
                        break;
                    case CallbackMessages.MSG_LOGGEDOUT:
                        XmppError xmppError = (XmppError)messageFromJabber[1];
                        int reconnectingTime = (int)messageFromJabber[2];
                        bool restart = (bool)messageFromJabber[3];
                        HandleLoggedOut(xmppError, reconnectingTime, restart);
                        break;
                    case CallbackMessages.MSG_MESSAGE_RECEIVED:
                        libjingleCSharp.Source.talk_base.TalkEventArgs.MessageEventArgs messagesEventArgs = (libjingleCSharp.Source.talk_base.TalkEventArgs.MessageEventArgs)messageFromJabber[1];

                        HandleMessageReceived(messagesEventArgs.jid, messagesEventArgs.text, messagesEventArgs.delayed, messagesEventArgs.delay, messagesEventArgs.type);

                        break;
                    case CallbackMessages.MSG_FRIEND_LIST:
                        List<FriendInfo> currentfriendList = (List<FriendInfo>)messageFromJabber[1];
                        bool forceUpdate = (bool)messageFromJabber[2];

                        HandleFriendList(currentfriendList, forceUpdate);

                        break;
                    case CallbackMessages.MSG_SET_VCARD:
                        #region vCard
                        VCardInfoStrt vCardSet = (VCardInfoStrt)messageFromJabber[1];

                        HandleSetVCard(vCardSet);
                        #endregion
                        break;
                    case CallbackMessages.MSG_FRIEND_VCARD:
                        string fromJid = (string)messageFromJabber[1];
                        string nickNameS = (string)messageFromJabber[2];
                        string photoResourceStr = (string)messageFromJabber[3];
                        byte[] photoByteData = (byte[])messageFromJabber[4];
                        string imageURL = (string)messageFromJabber[5];

                        if (!string.IsNullOrEmpty(imageURL))
                        {
                            Jid friendJid = new Jid(fromJid);
                            downloadFacebookPicFromURL(imageURL, friendJid, photoResourceStr, nickNameS, true, true);                               
                        }
                        else if (string.IsNullOrEmpty(imageURL) && photoByteData != null)
                        {
                            HandleFriendVCard(fromJid, nickNameS, photoResourceStr, photoByteData);
                        }
                        else
                        {
                            VCardManager.OnVcardRetrieved(fromJid);
                        }
                        break;
                    case CallbackMessages.MSG_FRIEND_VCARD_ERROR:
                        string fromJidE = (string)messageFromJabber[1];
                        string errorCode = (string)messageFromJabber[2];
                        string vCardRequestId = (string)messageFromJabber[3];

                        HandleFriendVCardError(fromJidE, errorCode, vCardRequestId);
                        break;
                    case CallbackMessages.MSG_ADMIN_MESSAGE:
                        AdminMessageStruct adminStruct = (AdminMessageStruct)messageFromJabber[1];

                        HandleAdminMessage(adminStruct);

                        break;

                    case CallbackMessages.MSG_ACTIVE_TABLES:
                        #region ACTIVE TABLE
                        Jid tableId = (Jid)messageFromJabber[1];
                        tableReceivedId = tableId;
                        HandleActiveTableRetrieved(tableId);

                        #endregion

                        break;

                    case CallbackMessages.MSG_ACTIVE_TABLES_ERROR:
                        #region ACTIVE TABLE RECEIVED ERROR
                        tableReceivedId = null;
                        string activeTableError = (string)messageFromJabber[1];
                        HandleActiveTableRetrieveError(activeTableError);

                        #endregion

                        break;

                    case CallbackMessages.MSG_REJOIN_TABLE_SUCCESS:
                        #region REJOIN TABLE
                        Jid table_id = (Jid)messageFromJabber[1];
                        bool isPrivate_ = (bool)messageFromJabber[2];

                        HandleRejoinTableSuccess(table_id, isPrivate_);

                        #endregion

                        break;
                    case CallbackMessages.MSG_REJOIN_TABLE_ERROR:
                        #region REJOIN TABLE ERROR
                        Jid table_id_ = (Jid)messageFromJabber[1];
                        bool isPrivateTable = (bool)messageFromJabber[2];
                        string error_message = (string)messageFromJabber[3];
                        HandleRejoinTableError(table_id_, isPrivateTable, error_message);
                        #endregion

                        break;

                    case CallbackMessages.MSG_PROMOTIONAL_GAMES_SUCCESS:
                        List<PromotionalGame> list = (List<PromotionalGame>)messageFromJabber[1];
                        HandlePromotionGamesSuccess(list);


                        break;

                    case CallbackMessages.MSG_PROMOTIONAL_GAMES_ERROR:
                        string promotional_error = (string)messageFromJabber[1];
                        HandlePromotionGamesError(promotional_error);
                        break;

                    case CallbackMessages.MSG_GET_PDMS_LIST_SUCCESS:

                        List<GetPdmDataStruct> pdmsList = (List<GetPdmDataStruct>)messageFromJabber[1];
                        HandlePdmsList(pdmsList);

                        break;

                    case CallbackMessages.MSG_GET_PDMS_LIST_ERROR:
                        #region PDMS ERROR
                        string pdmsError = (string)messageFromJabber[1];
                        HandlePdmsListError(pdmsError);
                        #endregion
                        break;


                    case CallbackMessages.MSG_JOIN_TABLE_SUCCESS:

                        #region JOIN TABLE
                        string jid = (string)messageFromJabber[1];

                        HandleJoinTableSuccess(jid);
                        #endregion

                        break;
                    case CallbackMessages.MSG_JOIN_TABLE_ERROR:
                        #region JOIN TABLE ERROR
                        string error_msg = (string)messageFromJabber[1];
                        bool isPlayNow_ = (bool)messageFromJabber[2];
                        bool isPrivate = (bool)messageFromJabber[3];

                        HandleJoinTableError(error_msg, isPlayNow_, isPrivate);
                        #endregion
                        break;
                    case CallbackMessages.MSG_CANCEL_JOIN_TABLE_SUCCESS:
                        #region CANCEL JOIN TABLE
                        string jid_ = (string)messageFromJabber[1];

                        HandleCancelJoinTableSuccess(jid_);
                        #endregion
                        break;
                    case CallbackMessages.MSG_CANCEL_JOIN_TABLE_ERROR:
                        #region CANCEL JOIN TABLE ERROR
                        string error_reason = (string)messageFromJabber[1];


                        HandleCancelJoinTableError(error_reason);
                        #endregion
                        break;

                    case CallbackMessages.MSG_CREATE_TABLE_SUCCESS:
                        TableData tableD = (TableData)messageFromJabber[1];


                        HandleCreateTableSuccess(tableD);
                        break;
                    case CallbackMessages.MSG_CREATE_TABLE_ERROR:

                        string error_reason_create = (string)messageFromJabber[1];
                        bool isPlayNow_create = (bool)messageFromJabber[2];
                        bool isPrivate_create = (bool)messageFromJabber[3];


                        HandleCreateTableError(error_reason_create, isPlayNow_create, isPrivate_create);
                        break;

                    case CallbackMessages.MSG_JOIN_TOURNAMENT_SUCCESS:
                        string joinSuccess = (string)messageFromJabber[1];
                        string tournamentJID = (string)messageFromJabber[2];
                        HandleJoinTournamentSuccess(joinSuccess, tournamentJID);
                        break;

                    case CallbackMessages.MSG_JOIN_TOURNAMENT_ERROR:
                        string joinSuccessError = (string)messageFromJabber[1];
                        HandleJoinTournamentError(joinSuccessError);
                        break;
                    case CallbackMessages.MSG_TOURNAMENT_INFO:
                        TournamentInfoStruct tournamentInfo = (TournamentInfoStruct)messageFromJabber[1];
                        HandleTournamentInfo(tournamentInfo);
                        break;
                    case CallbackMessages.MSG_BUTTON_ORDER_RECEIVED:
                        List<NordaVelButtonsOrderStruct> list1 = (List<NordaVelButtonsOrderStruct>)messageFromJabber[1];
                        HandleButtonOrderReceived(list1);
                        break;

                    case CallbackMessages.MSG_PAYMENT_SUCCESS:
                        string payment_success_payload = (string)messageFromJabber[1];
                        HandlePaymentSuccess(payment_success_payload);
                        break;

                    case CallbackMessages.MSG_PAYMENT_ERROR:
                        string payment_error = (string)messageFromJabber[1];
                        string requestid = (string)messageFromJabber[2];
                        string created_time = (string)messageFromJabber[3];
                        HandlePaymentError(payment_error, requestid, created_time);
                        break;

                    case CallbackMessages.MSG_LEADER_PLAYER_RECEIVED:
                        string leader_points = (string)messageFromJabber[1];
                        string leader_player_id = (string)messageFromJabber[2];
                        HandleLeaderPlayerReceived(leader_points, leader_player_id);

                        break;


                    case CallbackMessages.MSG_FRIEND_INVITATION_RECEIVED:
                        string friendTableId = (string)messageFromJabber[1];
                        string friendPlayerId = (string)messageFromJabber[2];
                        string amount_in_table = (string)messageFromJabber[3];
                        string friend_resource = (string)messageFromJabber[4];
                        bool is_coin = (bool)messageFromJabber[5];

                        HandleFriendInvitationReceived(friendTableId, friendPlayerId, amount_in_table, friend_resource, is_coin);

                        break;

                    case CallbackMessages.MSG_FRIEND_INVITATION_CANCEL_RECEIVED:
                        string friendTableId_cancel = (string)messageFromJabber[1];
                        HandleFriendInvitationCancelReceived(friendTableId_cancel);
                        break;

                    case CallbackMessages.MSG_PLAYER_TURN_RECEIVED:
                        NordaVelPlayerTurnStruct nordaVelPlayerTurnStruct = (NordaVelPlayerTurnStruct)messageFromJabber[1];
                        HandlePlayerTurn(nordaVelPlayerTurnStruct);
                        break;
                    case CallbackMessages.MSG_UPDATE_LEADERBOARD_RECEIVED:
                        bool showFlash = (bool)messageFromJabber[1];
                        HandleUpdateLB(showFlash);
                        break;

                    #region Addded to change states

                    case CallbackMessages.MSG_MONEY_DISTRIBUTION_RECEIVED:

                        break;

                    case CallbackMessages.MSG_PLAYER_MONEY_UPDATE_RECEIVED:
                        PlayerInfoData receivedData = (PlayerInfoData)messageFromJabber[1];
                        Debug.LogError("       MSG_PLAYER_MONEY_UPDATE_RECEIVED        ");
                        HandlePlayerMoneyUpdate(receivedData);
                        break;

                    case CallbackMessages.MSG_OFFER_RECEIVED:
                        OfferReceivedData receivedOfferData = (OfferReceivedData)messageFromJabber[1];
                        Debug.LogError("       MSG_OFFER_RECEIVED        ");
                        HandleOfferReceived(receivedOfferData);
                        break;

                    case CallbackMessages.MSG_ACHIEVEMENT_COMPLETE_RECEIVED:
                        List<CompleteAchievementInfoStruct> completedAchievementStrucList = (List<CompleteAchievementInfoStruct>)messageFromJabber[1];
                        HandleAchivementCompUpdate(completedAchievementStrucList);
                        break;

#endregion

                    case CallbackMessages.MSG_TABLE_INFORMATION_RECEIVED:
                        NordaVelTableInfoStruct nordaVelTableInfoStruct = (NordaVelTableInfoStruct)messageFromJabber[1];

                        HandleTableInformationReceived(nordaVelTableInfoStruct);


                        break;

                    case CallbackMessages.MSG_TABLE_LEAVE_RECEIVED:
                        string leavingPlayerId = (string)messageFromJabber[1];
                        string username_ = (string)messageFromJabber[2];

                        HandlePlayerLeaveReceived(leavingPlayerId, username_);

                        break;

                    case CallbackMessages.MSG_TABLE_SEAT_UPDATE_RECEIVED:
                        string playerId_ = (string)messageFromJabber[1];
                        SeatInfoStruct seatInfo = (SeatInfoStruct)messageFromJabber[2];
                        bool myself = (bool)messageFromJabber[3];
                        HandleTableSeatUpdate(playerId_, seatInfo, myself);
                        break;

                    case CallbackMessages.MSG_BOOT_RECEIVED:
                        string boot_tableJID = (string)messageFromJabber[1];
                        string boot_amount = (string)messageFromJabber[2];
                        string boot_playerId = (string)messageFromJabber[3];
                        List<string> boot_potCards = (List<string>)messageFromJabber[4];
                        HandleBootReceived(boot_tableJID, boot_amount, boot_playerId, boot_potCards);
                        break;

                    case CallbackMessages.MSG_SIDE_SHOW_RECEIVED:

                        string side_amount = (string)messageFromJabber[1];
                        string side_tableJID = (string)messageFromJabber[2];
                        string side_playerId = (string)messageFromJabber[3];
                        string sideOpponentUserId = (string)messageFromJabber[4];
                        long reqRecvtime = (long)messageFromJabber[5];

                        HandleSideShowReceived(side_amount, side_tableJID, side_playerId, sideOpponentUserId, reqRecvtime);

                        break;

                    case CallbackMessages.MSG_SIDE_SHOW_REPLY_RECEIVED:

                        string sideShowReply_tableJID = (string)messageFromJabber[1];
                        string sideShowReply_playerId = (string)messageFromJabber[2];
                        string sideShowReply_reason = (string)messageFromJabber[3];
                        bool accepted = (bool)messageFromJabber[4];

                        HandleSideShowReplyReceived(sideShowReply_tableJID, sideShowReply_playerId, sideShowReply_reason,  accepted);

                        break;

                    case CallbackMessages.MSG_SIDE_SHOW_RESULT_RECEIVED:
                        NordaVelResultStruct nordaVelResultStruct = (NordaVelResultStruct)messageFromJabber[1];
                        HandleSideShowResultReceived(nordaVelResultStruct);
                        break;

                    case CallbackMessages.MSG_WINNER_RECEIVED:
                        NordaVelResultStruct nordaVelResultStructWinner = (NordaVelResultStruct)messageFromJabber[1];
                        HandleWinnerReceived(nordaVelResultStructWinner);
                        break;

                    case CallbackMessages.MSG_DEALER_MESSAGE_RECEIVED:
                        GameDealerInfo dealerInfo = (GameDealerInfo)messageFromJabber[1];
                        HandleDealerMessage(dealerInfo);
                        break;

                    case CallbackMessages.MSG_CHANGE_DEALER_RECEIVED:
                        GameDealerInfo dealerInfo2 = (GameDealerInfo)messageFromJabber[1];
                        HandleChangeDealerReceived(dealerInfo2);
                        break;

                    case CallbackMessages.MSG_TIP_DEALER_RECEIVED:
                        GameDealerInfo dealerInfo3 = (GameDealerInfo)messageFromJabber[1];
                        HandleTipDealerReceived(dealerInfo3);
                        break;

                    case CallbackMessages.MSG_PLAYER_TURN_UPDATE_RECEIVED:
                        NordaVelPlayerTurnStruct updateTurnData = (NordaVelPlayerTurnStruct)messageFromJabber[1];
                        HandlePlayerTurnUpdateReceived(updateTurnData);
                        break;

                    case CallbackMessages.MSG_TABLE_PLAYER_MONEY_UPDATE_RECEIVED:

                        string playerId_update = (string)messageFromJabber[1];
                        string playerBalance = (string)messageFromJabber[2];
                        string bonusbalance_ = (string)messageFromJabber[3];

                        HandleTablePlayerMoneyUpdateReceived(playerId_update, playerBalance, bonusbalance_);

                        break;

                    case CallbackMessages.MSG_LEADER_BOARD_FRIEND_INFO_SUCCESS:
                        #region FriendLeaderFlow
                        PlayerTableInfo invitationData = (PlayerTableInfo)messageFromJabber[1];
                        HandlePlayerLeaderBoardInfo(invitationData);

                        #endregion
                        break;

                    case CallbackMessages.MSG_DEALER_STORE_ITEMS_RETRIEVE_SUCCESS:
                        GameDealerStoreStruct gameDealerStoreStruct = (GameDealerStoreStruct)messageFromJabber[1];
                        HandleDealerStoreItemSuccess(gameDealerStoreStruct);
                        break;

                    case CallbackMessages.MSG_DEALER_STORE_HASH_SUCCESS:
                        string hashCode = (string)messageFromJabber[1];
                        HandleDealerStoreHash(hashCode);
                        break;

                    case CallbackMessages.MSG_CHAT_ACTION_ERROR:
                        GameChatActionStruct gameChatActionErrorStruct = (GameChatActionStruct)messageFromJabber[1];
                        HandleGameChatActionError(gameChatActionErrorStruct);
                        break;

                    case CallbackMessages.MSG_CHAT_ACTION_SUCCESS:
                        GameChatActionStruct gameChatActionStruct = (GameChatActionStruct)messageFromJabber[1];
                        HandleGameChatActionSuccess(gameChatActionStruct);
                        break;

                    case CallbackMessages.MSG_INVITATION_LIST_ERROR:
                        HandleInvitationListRetrieveError();
                        break;

                    case CallbackMessages.MSG_INVITATION_LIST_SUCCESS:
                        #region Invitation
                        List<GameInvitationData> invitationList = (List<GameInvitationData>)messageFromJabber[1];


                        foreach (GameInvitationData invitation in invitationList)
                        {
                            m_gameInvitationList.Add(invitation);
                        }

                        HandleInvitationListRetrieved(m_gameInvitationList);
						#endregion
                        break;

					case CallbackMessages.MSG_PLAYER_INFO_SUCCESS:
#region Get Player info success
						GetPlayerInfoTaskData playerInfoTaskData = (GetPlayerInfoTaskData)messageFromJabber[1];

						HandlePlayerInfoSuccess(playerInfoTaskData);
#endregion
						break;
					
					case CallbackMessages.MSG_PLAYER_INFO_ERROR:
#region Get Player info error
						GetPlayerInfoTaskData playerInfoTaskDataErr = (GetPlayerInfoTaskData)messageFromJabber[1];

						HandlePlayerInfoError(playerInfoTaskDataErr);
#endregion
						break;

					case CallbackMessages.MSG_CHEST_INFO_SUCCESS:
#region Get Chest info success
						ChestInfoTaskData chestInfoTaskData = (ChestInfoTaskData)messageFromJabber[1];
						HandleChestInfoSuccess(chestInfoTaskData);
#endregion
						break;
					
					case CallbackMessages.MSG_CHEST_INFO_ERROR:
#region Get Chest info Error
						string chestErr = (string)messageFromJabber[1];
						HandleChestInfoError(chestErr);
#endregion
						break;

					case CallbackMessages.MSG_OPEN_CHEST_SUCCESS:
						#region Open Chest Success
						OpenChestTaskData openChestTaskData = (OpenChestTaskData)messageFromJabber[1];
						HandleOpenChestSuccess(openChestTaskData);
						#endregion
						break;

						case CallbackMessages.MSG_OPEN_CHEST_ERROR:
						#region Open Chest Error
						string openChestErrReason = (string)messageFromJabber[1];
						bool isOpenChestActionError = (bool)messageFromJabber[2];
						HandleOpenChestError(openChestErrReason, isOpenChestActionError);
						#endregion
						break;

					case CallbackMessages.MSG_START_UNLOCK_SUCCESS:
						#region Start Unlock Success
						string startUnlockSucMessage = (string)messageFromJabber[1];
						HandleStartUnlockSuccess(startUnlockSucMessage);
						#endregion
						break;

						case CallbackMessages.MSG_START_UNLOCK_ERROR:
						#region Start Unlock Error
						string startUnlockErrorMessage = (string)messageFromJabber[1];
						HandleStartUnlockError(startUnlockErrorMessage);
						#endregion
						break;

					case CallbackMessages.MSG_LEADER_BOARD_SUCCESS:
#region Leaderboard content retrieved successfully
						LeaderboardItemInfoList leaderboardItemInfoList = (LeaderboardItemInfoList)messageFromJabber[1];

						HandleLeaderBoardSuccess(leaderboardItemInfoList);
	#endregion
						break;
					
					case CallbackMessages.MSG_LEADER_BOARD_ERROR:
#region Leaderboard content retrieve error
						string leaderBoardError = (string)messageFromJabber[1];

						HandleLeaderBoardError(leaderBoardError);
#endregion
						break;

					case CallbackMessages.MSG_ACHIEVEMENT_DATA_SUCCESS:
#region Achievement data success
						List<AcheivementDetailInfoStruct> achData= (List<AcheivementDetailInfoStruct>)messageFromJabber[1];

						HandleAchieveCompSuccess(achData);
#endregion
						break;

					case CallbackMessages.MSG_ACHIEVEMENT_DATA_ERROR:
#region Achievement data error
						string achieveErr= (string)messageFromJabber[1];

						HandleAchieveCompError(achieveErr);
#endregion
						break;
					
#region ACHEIVEMENT/QUEST
					case CallbackMessages.MSG_CLAIM_ACHIEVEMENT_SUCCESS:
					{
						string achieveCompId = (string)messageFromJabber[1];
						long progresPoints = (long)messageFromJabber[2];

						HandleClaimAchieveSuccess(achieveCompId, progresPoints);
					}
						break;

					case CallbackMessages.MSG_CLAIM_ACHIEVEMENT_ERROR:
					{
						string achieveCompError = (string)messageFromJabber[1];

						HandleClaimAchieveError(achieveCompError);
					}
						break;
#endregion

#region VIDEO_AD_CLAIM
					case CallbackMessages.MSG_CLAIM_VIDEO_AD_SUCCESS:
						#region claim video ad success
					{
						string videoAdMsg = (string)messageFromJabber[1];

						HandleClaimVideoAdSuccess(videoAdMsg);
					}

						#endregion
						break;

					case CallbackMessages.MSG_CLAIM_VIDEO_AD_ERROR:
						#region claim video ad error
					{
						string videoAdMsg = (string)messageFromJabber[1];

						HandleClaimVideoAdError(videoAdMsg);
					}

						#endregion
						break;
#endregion

					case CallbackMessages.MSG_LEVEL_LIST_SUCCESS:
						#region Table Level List Success
						List<NordaVelLevelStruct> lvlList = (List<NordaVelLevelStruct>)messageFromJabber[1];

						HandleTableLevelListSuccess(lvlList);

						#endregion
						break;

					case CallbackMessages.MSG_LEVEL_LIST_ERROR:
						#region Table Level List Error
						string lvlListError = (string)messageFromJabber[1];

						HandleTableLevelListError(lvlListError);

						#endregion
						break;

					case CallbackMessages.MSG_LEAVE_SUCCESS:
						#region Leave Table Success
					{
						PlayerLeaveStruct pls = (PlayerLeaveStruct)messageFromJabber[1];
						HandleLeaveTableSuccess(pls);
					}
						#endregion
						break;

					case CallbackMessages.MSG_LEAVE_ERROR:
						#region Leave Table error

					{
						string lveError = (string)messageFromJabber[1];
						HandleLeaveTableError(lveError);

					}
						#endregion
						break;

					case CallbackMessages.MSG_STAND_UP_SUCCESS:
						#region Stand up table success
					{
						string playerId = (string)messageFromJabber[1];
						bool myself_ = (bool)messageFromJabber[2];

						HandleStandUpSuccess(playerId, myself_);
					}
						#endregion
						break;

					case CallbackMessages.MSG_STAND_UP_ERROR:
						#region Stand up table error

					{
						string standUpE = (string)messageFromJabber[1];

						HandleStandUpError(standUpE);
					}
						#endregion
						break;

					case CallbackMessages.MSG_CARDS_SEE_ERROR:
						#region RequstID error
					{
						string requestID = (string)messageFromJabber[1];
						string reqResultType = (string)messageFromJabber[2];

						HandleCardsSeenError(requestID, reqResultType);
					}
						#endregion
						break;


					case CallbackMessages.MSG_CARDS_SEE_SUCCESS:
						#region RequstID success
					{
						string requestID = (string)messageFromJabber[1];

						HandleCardsSeenSuccess(requestID);
					}

						#endregion
						break;

					case CallbackMessages.MSG_CHOOSE_INDEX_ERROR:
						#region choose seat error
					{
						string tableJid = (string)messageFromJabber[1];
						string reason_ = (string)messageFromJabber[2];
						string errorCode_ = (string)messageFromJabber[3];

						HandleSelectDesiredSeatError(tableJid, reason_, errorCode_);
					}

						#endregion
						break;

					case CallbackMessages.MSG_CHOOSE_INDEX_SUCCESS:
						#region choose seat success
					{
						string tableJid = (string)messageFromJabber[1];
						string requestId_ = (string)messageFromJabber[2];

						HandleChooseIndexSuccess(tableJid, requestId_);
					}

						#endregion
						break;

					// server action, success ---------------->show,sideshow,sideShowreply
					case CallbackMessages.MSG_SHOW_SUCCESS:

						{
							string tableJid = (string)messageFromJabber[1];
							string requestId_ = (string)messageFromJabber[2];

							HandleShowSuccess(tableJid, requestId_);
						}

						break;

					case CallbackMessages.MSG_SHOW_ERROR:
						#region GameTable-Request Show Approve action Error
						{
							string jidTable = (string)messageFromJabber[1];
							string requestId_ = (string)messageFromJabber[2];
							string errMessg = (string)messageFromJabber[3];

							HandleShowError(jidTable, requestId_, errMessg);

						}

						#endregion
						break;

					case CallbackMessages.MSG_SIDE_SHOW_ERROR:
						#region sideshow error
						{
							string jidTable = (string)messageFromJabber[1];
							string message_ = (string)messageFromJabber[2];
							string reason_ = (string)messageFromJabber[3];

							HandleSideShowError(jidTable, message_, reason_);

						}

						#endregion
						break;

					case CallbackMessages.MSG_SIDE_SHOW_SUCCESS:
						#region Sideshow Success
						{
							string jidTable = (string)messageFromJabber[1];
							string id_ = (string)messageFromJabber[2];
							string msg_ = (string)messageFromJabber[3];
							string timestamp = (string)messageFromJabber[4];

							HandleSideShowSuccess(jidTable, id_, msg_, timestamp);


						}

						#endregion
						break;


					case CallbackMessages.MSG_SIDE_SHOW_REPLY_SUCCESS:
						#region SideshowReply
						{
							string jidTable = (string)messageFromJabber[1];
							string id_ = (string)messageFromJabber[2];
							string msg_ = (string)messageFromJabber[3];
							bool accepted_= (bool)messageFromJabber[4];

							HandleSideShowReplySuccess(jidTable, id_, msg_, accepted_);


						}

						#endregion
						break;

					case CallbackMessages.MSG_SIDE_SHOW_REPLY_ERROR:
						#region SidshowReplyError
						{
							string jidTable = (string)messageFromJabber[1];
							string msg_ = (string)messageFromJabber[2];

							HandleSideShowReplyError(jidTable, msg_);
						}
						#endregion
						break;

					case CallbackMessages.MSG_INAPP_PRODUCT_LIST:
						#region InApp products
						InAppProductStruct iaps = (InAppProductStruct) messageFromJabber[1];
						HandleInAppProducts(iaps);
						#endregion
						break;

					case CallbackMessages.MSG_BUY_GIFT_ERROR:
					{
						
					}
						break;

					case CallbackMessages.MSG_BUY_GIFT_SUCCESS:
						{
						string gameItemPurchaseSucMessage = (string)messageFromJabber[1];
						HandleBuyGiftSuccess(gameItemPurchaseSucMessage);
						}
						break;

					case CallbackMessages.MSG_RECEIVED_GIFT_ITEM_SUCCESS:
						#region Received gift item
					{
						string gameItemId = (string) messageFromJabber[1];
						string secretPayload = (string) messageFromJabber[2];
						int gemsCount = (int) messageFromJabber[3];
						
						HandleReceivedGift(gameItemId, secretPayload, gemsCount);

					}
						#endregion
						break;
					

					case CallbackMessages.MSG_THEME_STORE_HASH_SUCCESS:
						#region Theme store hash seussful
						{
							string hashCode_ = (string) messageFromJabber[1];
							HandleThemeStoreHashSuccess(hashCode_);
						}
						#endregion
						break;
					

					case CallbackMessages.MSG_THEME_STORE_HASH_ERROR:
						#region Theme store hash Error
					{
						string hashError = (string) messageFromJabber[1];
						HandleThemeStoreHashError(hashError);
					}

						#endregion
						break;

					case CallbackMessages.MSG_THEME_STORE_ITEMS_SUCCESS:
						#region Store items success
					{
						string requestid_ = (string)messageFromJabber[1];
						VirtualThemeStore virtualStore = (VirtualThemeStore) messageFromJabber[2];
						HandleThemeStoreItemsSuccess(requestid_, virtualStore);
					}
						#endregion
						break;

					case CallbackMessages.MSG_THEME_STORE_ITEMS_ERROR:
						#region Store items error
						{
							string requestid_ = (string)messageFromJabber[1];
							HandleThemeStoreItemsError(requestid_);
						}
						#endregion
						break;

					case CallbackMessages.MSG_BUY_THEME_SUCCESS:
						#region buy theme success
					{
						int balance_ = (int)messageFromJabber[1];
						string purchasedTheme_ = (string)messageFromJabber[2];
						string purchased_reqID_ = (string)messageFromJabber[3];
						string purchased_time_ = (string)messageFromJabber[4];
						HandleBuyThemeSuccess(balance_, purchasedTheme_, purchased_reqID_, purchased_time_);

					}


						#endregion
						break;

					case CallbackMessages.MSG_BUY_THEME_ERROR:
						#region buy theme error
					{
						string buyThemeError = (string)messageFromJabber[1];
						HandleBuyThemeError(buyThemeError);
					}


						#endregion
						break;

					case CallbackMessages.MSG_REPLY_INVITE_TO_PRIVATE_TABLE_SUCCESS:
						#region ReplyToInviteSuccess
					{
						InviteReply reply = (InviteReply)messageFromJabber[1];
						HandleReplyInviteSuccess(reply);
					}

						#endregion
						break;

					case CallbackMessages.MSG_REPLY_INVITE_TO_PRIVATE_TABLE_ERROR:
						#region ReplyToInviteError
						{
							string data = (string)messageFromJabber[2];
							HandleReplyInviteError(data);
						}

						#endregion
						break;

					case CallbackMessages.MSG_INVITE_TO_PRIVATE_TABLE_SUCCESS:
						#region Invite.success
						FireInvitePrivateTableSuccess();
						#endregion
						break;

					case CallbackMessages.MSG_INVITE_TO_PRIVATE_TABLE_ERROR:
						break;

					case CallbackMessages.MSG_SHOW_REPLY_RECEIVED:
						break;

					case CallbackMessages.MSG_SHOW_RESULT_RECEIVED:
						break;

					case CallbackMessages.MSG_LEADER_BOARD_FRIEND_INFO_ERROR:
						break;

					case CallbackMessages.MSG_DEALER_STORE_ITEMS_RETRIEVE_ERROR:
						break;

					case CallbackMessages.MSG_DEALER_STORE_HASH_ERROR:
						break;

					case CallbackMessages.MSG_PLAY_AGAIN_SUCCESS:
						Jid playAgainPlayerId = (Jid)messageFromJabber[1];
						HandlePlayAgainSuccess(playAgainPlayerId);
						break;

					case CallbackMessages.MSG_PLAY_AGAIN_ERROR:
						Jid playerId_1 = (Jid)messageFromJabber[1];
						string playAgainReason = (string)messageFromJabber[2];
						HandlePlayAgainError(playerId_1, playAgainReason);
						break;

					case CallbackMessages.REMATCH_CANCELLED:
						string rematchTableJid = (string)messageFromJabber[1];
						HandleRematchCancelled(rematchTableJid);
						break;

					case CallbackMessages.MSG_PLAY_AGAIN:
						#region Play Again received
					{
						Jid playerId_2 = (Jid)messageFromJabber[1];
						string tableJid_ = (string)messageFromJabber[2];

						HandlePlayAgainReceived(playerId_2, tableJid_);
					}


						#endregion
						break;

#region AvatarFlow

					case CallbackMessages.MSG_GET_PLAYER_SPAWN_ERROR:
						{
							PlayerSpawnErrorInfo spawnError = (PlayerSpawnErrorInfo) messageFromJabber[1];

							HandlePlayerSpawnError(spawnError);
						}

						break;
					
					case CallbackMessages.MSG_SET_CHARACTER_DEFAULT_ERROR:
						{
							string reqID = (string) messageFromJabber[1];
							string reason = (string) messageFromJabber[2];

							HandleSetCharacterToDefaultError(reqID,reason);
						}

						break;

					case CallbackMessages.MSG_SET_CHARACTER_DEFAULT_SUCCESS:

						{
							string reqID = (string)messageFromJabber[1];

							HandleSetCharacterToDefaultSuccess(reqID);
						}

						break;
					
					
					case CallbackMessages.MSG_GET_PLAYER_SAVE_ERROR:
						{
							PlayerSpawnErrorInfo saveError = (PlayerSpawnErrorInfo) messageFromJabber[1];
							HandlePlayerSaveError(saveError);
						}

						break;

					case CallbackMessages.MSG_GET_PLAYER_SAVE_SUCCESS:
						{
							SaveCharacterStruct playerSave = (SaveCharacterStruct) messageFromJabber[1];
							HandlePlayerSaveSuccess(playerSave);
						}

						break;

					case CallbackMessages.MSG_GOOGLE_ACCOUNT_SYNC_ERROR:
						{
							string error = (string)messageFromJabber[1];
							HandleGoogleAccountSyncError(error);
						}
						break;

                    case CallbackMessages.MSG_GOOGLE_ACCOUNT_SYNC_SUCCESS:
						{
							string payload = (string)messageFromJabber[1];
							HandleGoogleAccountSyncSuccess(payload);
						}
						break;

                    case CallbackMessages.MSG_GAMECENTER_ACCOUNT_SYNC_ERROR:
						{
                        string error = (string)messageFromJabber[1];

						HandleGoogleAccountSyncError(error);
						}
                        break;

                    case CallbackMessages.MSG_GAMECENTER_ACCOUNT_SYNC_SUCCESS:
						{
                        GameCenterResponseData gdata = (GameCenterResponseData)messageFromJabber[1];

                        HandleGoogleAccountSyncSuccess(gdata.userName);
						}

						break;
					
					case CallbackMessages.MSG_GET_PLAYER_SPAWN_SUCCESS:
						{
							PlayerSpawnInfo playerSpawn = (PlayerSpawnInfo) messageFromJabber[1];

							HandlePlayerSpawnSuccess(playerSpawn);
						}


						break;
#endregion

					case CallbackMessages.MSG_ASSO_FB_SUCCESS:
						{
							string id = (string) messageFromJabber[1];

							HandleAssoFBSuccess(id);
						}
						break;
					
					case CallbackMessages.MSG_ASSO_FB_ERROR:
						{
							string err = (string) messageFromJabber[1];
							HandleAssoFBError(err);
						}
						break;

					case CallbackMessages.MSG_GET_CHARACTER_DESTROYED_ERROR:
						{
							string HandleCharErr = (string)messageFromJabber[1];
							HandleCharacterDestroyError(HandleCharErr);

						}

						break;
					
					case CallbackMessages.MSG_GET_CHARACTER_DESTROYED_SUCCESS:
						{
							CharacterDestroyedInfo HandleChr = (CharacterDestroyedInfo)messageFromJabber[1];
							HandleCharacterDestroySuccess(HandleChr);
						}

						break;
#region ServerTime
					case CallbackMessages.MSG_GET_TIME_SYNC_ERROR:
						{
							string timeError = (string)messageFromJabber[1];

							HandleTimeSyncError(timeError);
						}

						break;
					
					case CallbackMessages.MSG_GET_TIME_SYNC_SUCCESS:
						{
							string timeSync = (string)messageFromJabber[1];

							HandleTimeSyncSuccess(timeSync);
						}

						break;

					case CallbackMessages.MSG_PLAYER_SPAWN_RECEIVED:
						{
							PlayerSpawnInfo handleVal = (PlayerSpawnInfo)messageFromJabber[1];

							HandlePlayerSpawnReceived(handleVal);
						}

						break;
					
					case CallbackMessages.MSG_PLAYER_SPELL_RECEIVED:
						{
							SpellReceivedInfoStruct handleVal = (SpellReceivedInfoStruct)messageFromJabber[1];

							HandlePlayerSpellReceived(handleVal);
						}

						break;
					
					case CallbackMessages.MSG_PLAYER_ARENA_CHANGED_RECEIVED:
						{
							ArenaChangedStruct handleVal = (ArenaChangedStruct)messageFromJabber[1];

							HandlePlayerArenaChangedReceived(handleVal);
						}

						break;
					
					case CallbackMessages.MSG_START_GAME_RECEIVED:
						{
							GameStartStruct handleVal = (GameStartStruct)messageFromJabber[1];

							HandleStartGameReceived(handleVal);
						}

						break;

					case CallbackMessages.MSG_TIME_SYNC_RECEIVED:
						{
							int handleVal = (int)messageFromJabber[1];

							HandleTimeSyncReceived(handleVal);
						}

						break;
#endregion

#region UPGRADE CARD
					
					case CallbackMessages.MSG_CARD_UPGRADE_RECEIVED:
						{
							UpgradeCardInfoStruct handleVal = (UpgradeCardInfoStruct) messageFromJabber[1];

							HandleCardInfoReceived(handleVal);
						}
						break;
					
					case CallbackMessages.MSG_CARD_UPGRADE_SUCCESS:
						{
							UpgradeCardInfoStruct handleVal = (UpgradeCardInfoStruct) messageFromJabber[1];
							HandleCardUpgradeSuccess(handleVal);
						}

						break;
					
					case CallbackMessages.MSG_CARD_UPGRADE_ERROR:
						{
							string reason = (string) messageFromJabber[1];
							bool nstLeveled = (bool) messageFromJabber[2];

							HandleCardUpgradeError(reason, nstLeveled);
						}

						break;
#endregion

					case CallbackMessages.MSG_BUY_SAVE_CHAR_SLOT_SUCCESS:
						{
							int balance = (int) messageFromJabber[1];
							HandleBuySaveCharSlotSuccess(balance);
						}

						break;
					
					case CallbackMessages.MSG_BUY_SAVE_CHAR_SLOT_ERROR:
					{
						string reason = (string) messageFromJabber[1];

						HandleBuySaveCharSlotError(reason);
					}

						break;
					
					case CallbackMessages.MSG_BUY_SPELL_SUCCESS:
					{
						int gems = (int) messageFromJabber[1];

						HandleBuySpellSuccess(gems);
					}

						break;
					
					
					case CallbackMessages.MSG_BUY_SPELL_ERROR:
					{
						string reason = (string) messageFromJabber[1];
						HandleBuySpellError(reason);
					}

						break;


					case CallbackMessages.MSG_GET_CHAR_SUCCESS:
						#region get chars success
					{
						List<NordaVelCharacterDetailsStruct> hChrLst = (List<NordaVelCharacterDetailsStruct>) messageFromJabber[1];
						string reqId_ = (string) messageFromJabber[2];
						HandleGetCharSuccess(hChrLst, reqId_);

					}

						#endregion
						break;
					
					
					case CallbackMessages.MSG_GET_CHAR_ERROR:
					{
						string errorMsg = (string) messageFromJabber[1];
						HandleGetCharError(errorMsg);
					}

						break;
					
					case CallbackMessages.MSG_GET_ARENA_SUCCESS:
					{
						List<GetArenaDetailStruct> arenaL = (List<GetArenaDetailStruct>) messageFromJabber[1];
						HandleGetArenaSuccess(arenaL);
					}

						break;
					
					case CallbackMessages.MSG_GET_ARENA_ERROR:
					{
						string errHandle = (string) messageFromJabber[1];
						HandleGetArenaError(errHandle);
					}

						break;
					
					case CallbackMessages.MSG_GET_TUTORIAL_END_SUCCESS:
					{
						string tutRes = (string) messageFromJabber[1];
						HandleGetTutorialEndSuccess(tutRes);
					}

						break;
					
					case CallbackMessages.MSG_GET_TUTORIAL_END_ERROR:
					{
						string err_tut = (string) messageFromJabber[1];
						HandleGetTutorialEndError(err_tut);
					}

						break;
					
					
					case CallbackMessages.MSG_GET_GAME_STUFF_SUCCESS:
						#region Get game_stuff-Success
					{
						GameStuffData data_ = (GameStuffData) messageFromJabber[1];
						HandleGetGameStuffSuccess(data_);
					}

					#endregion
						break;
					
					case CallbackMessages.MSG_GET_GAME_STUFF_ERROR:
						#region Get game-stuff-error
					{
						string get_error = (string) messageFromJabber[1];
						HandleGetGameStuffError(get_error);
					}

						#endregion
						break;
					
					
					
					
					case CallbackMessages.MSG_GET_GAME_MESSAGE_SUCCESS:
					{
						GetGameMessageStruct gms = (GetGameMessageStruct) messageFromJabber[1];
						HandleGetGameMessageSuccess(gms);
					}

						break;
					
					case CallbackMessages.MSG_GET_GAME_MESSAGE_ERROR:
					{
						string err_get_msg = (string) messageFromJabber[1];
						HandleGetGameMessageError(err_get_msg);
					}
						break;
					
					case CallbackMessages.MSG_GET_CANCEL_REMATCH_SUCCESS:
					{
						string canl_rem_msg = (string) messageFromJabber[1];
						HandleGetCancelRematchSuccess(canl_rem_msg);
					}

						break;
					
					case CallbackMessages.MSG_GET_CANCEL_REMATCH_ERROR:
					{
						string canl_rem_msg = (string) messageFromJabber[1];
						HandleGetCancelRematchError(canl_rem_msg);
					}

						break;
					
					case CallbackMessages.MSG_PURCHASE_CHARACTER_SUCCESS:
					{

						ConsumeCharacterProductStruct ccpStruct = (ConsumeCharacterProductStruct) messageFromJabber[1];
						HandleCharacterPurchaseSuccess(ccpStruct);

					//Handles characterUI to accept new character data
						int charValue = 0;
						int.TryParse(ccpStruct.id_, out charValue);
						NordaVel.Structs.NordaVelCharacterDetailsStruct charData = Analytics.MonoSingleton<CharacterUIManager>.Instance.GetcharcterDataObject(charValue); 

                       if(charData != null)
						{
							charData.m_currentXP = ccpStruct.current_Xp;
							charData.setCharUnlocked();
							Analytics.MonoSingleton<CharacterUIManager>.Instance.UpdateCharacterData(charData);
						}  

						if (CurrentUser != null)
						{
							CurrentUser.Gems = ccpStruct.gemsLong;
						}

						break;
					}
					case CallbackMessages.MSG_PURCHASE_CHARACTER_ERROR:
					{
						PurchaseCharacterErrorStruct ccpError = (PurchaseCharacterErrorStruct) messageFromJabber[1];
						HandleCharacterPurchaseError(ccpError);
					}

						break;
					
					case CallbackMessages.MSG_PURCHASE_COIN_SUCCESS:
					{
						PurchaseCoinFromGemsStruct pcfgs = (PurchaseCoinFromGemsStruct) messageFromJabber[1];
						HandleCoinPurchaseSuccess(pcfgs);
					}
						break;
					
					case CallbackMessages.MSG_PURCHASE_COIN_ERROR:
					{
						PurchaseCoinFromGemsStruct pcfgs = (PurchaseCoinFromGemsStruct) messageFromJabber[1];
						HandleCoinPurchaseError(pcfgs);
					}

						break;
					
					case CallbackMessages.MSG_WATCH_VEDIO_SUCCESS:
					{
						string reqID = (string) messageFromJabber[1];
						string timestamp = (string) messageFromJabber[2];

						HandleWatchVedioSuccess(reqID, timestamp);
					}

						break;
					
					
					case CallbackMessages.MSG_WATCH_VEDIO_ERROR:
					{
						string reqID = (string) messageFromJabber[1];

						HandleWatchVedioError(reqID);
					}

						break;
					
					
					case CallbackMessages.MSG_PURCHASE_CHEST_SUCCESS:
					{
						ConsumeChestProductStruct data = (ConsumeChestProductStruct) messageFromJabber[1];
						HandleChestPurchaseSuccess(data);
					}

						break;
					
					
					case CallbackMessages.MSG_PURCHASE_CHEST_ERROR:
					{
						string err = (string) messageFromJabber[1];
						bool gemsUsed_ = (bool) messageFromJabber[2];

						HandleChestPurchaseError(err, gemsUsed_);
					}

						break;
					
					case CallbackMessages.MSG_GAME_STUFF_RECEIVED:
#region Game stuff Received
					{
						GameStuffInfo gsInfo = (GameStuffInfo) messageFromJabber[1];

						HandleGameStuffReceived(gsInfo);
					}

						break;
#endregion
#region GameTutorials
					case CallbackMessages.MSG_SHOW_WELCOME_NOTE_TUTORIAL:
					{
						TutorialEventStruct tut_dial_data = (TutorialEventStruct) messageFromJabber[1];

						HandleWelcomeNoteTutorial(tut_dial_data);
					}

						break;
					
					case CallbackMessages.MSG_SHOW_TUTORIAL_AIM:
					{
						TutorialEventStruct tut_dial_data_aim = (TutorialEventStruct) messageFromJabber[1];

						HandleTutorialAim(tut_dial_data_aim);
					}

						break;
					
					case CallbackMessages.MSG_SHOW_TUTORIAL_OPEN_CARDS:
					{
						TutorialEventStruct tut_dial_data_open = (TutorialEventStruct) messageFromJabber[1];

						HandleTutorialOpenCard(tut_dial_data_open);
					}

						break;
					
					case CallbackMessages.MSG_SHOW_TUTORIAL_SELECT_CARDS:
					{
						TutorialEventStruct tut_dial_data_select = (TutorialEventStruct) messageFromJabber[1];
						HandleTutorialSelectCard(tut_dial_data_select);
					}

						break;
					
					case CallbackMessages.MSG_SHOW_TUTORIAL_SPELL:
					{
						TutorialEventStruct tut_dial_data_spell = (TutorialEventStruct) messageFromJabber[1];
						HandleTutorialSpellDeployLearn(tut_dial_data_spell);
					}

						break;
					
					case CallbackMessages.MSG_SHOW_TUTORIAL_END:
					{
						TutorialEventStruct tut_dial_data_spell = (TutorialEventStruct) messageFromJabber[1];
						HandleTutorialEnd(tut_dial_data_spell);
						break;
					}
#endregion
					case CallbackMessages.MSG_GET_TOURNAMENT_SUCCESS:
						{
							TournamentStruct ts = (TournamentStruct) messageFromJabber[1];

							HandleTournamentSuccessReceived(ts);
						}

						break;
					
					
					case CallbackMessages.MSG_GET_TOURNAMENT_ERROR:
					{
						string reason_ = (string) messageFromJabber[1];
						HandleTournamentErrorReceived(reason_);
					}

						break;

					default:
						break;
				}
			}
        }
    }
}
