/*
 * Connects game code to the XMPP game server through the Jabber base class. Each public request
 * method packs its arguments into a GenericMessage and posts it to iMainThread_ under a
 * JabberMessageType ID; while that thread is null the call does nothing. OnMessage later runs on
 * that thread and casts msg.pdata back to the same generic shape. It then builds a task on
 * iXmppClient_, usually subscribes relay methods and the inherited onTimeout handler, configures
 * the request and starts it. InitListeners starts listener tasks for stanzas the server pushes
 * without a request. Relays re-raise each task callback as a public event with this class as
 * sender, and IDs with no case in the switch go to base.OnMessage.
 */
using UnityEngine;
using System.Collections.Generic;

using libjingleCSharp.Source.engine;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

using NordaVel.Tasks;
using NordaVel.Structs;

using libjingleCSharp.Source.GameCommonTasks;
using System;

namespace NordaVel.NetworkInterface
{
	/// <summary>
	/// Specialises Jabber for one game server. It fixes the server Jid, adds listeners for pushed
	/// game stanzas and adds request cases to OnMessage. The thread and client state (iMainThread_,
	/// iXmppClient_) and onTimeout come from the base class.
	/// </summary>
	internal class NordaVelJabber : Jabber
	{
		/// <summary>
		/// Built once when the type initialises and shared by every instance. The getGameServer
		/// override returns it, so each OnMessage case that calls getGameServer() addresses its
		/// request to this Jid.
		/// </summary>
		private static readonly Jid GAME_SERVER = new Jid("chat.gameserver.example");

		/// <summary>
		/// Only hands the settings to Jabber. Apart from the static GAME_SERVER and the event
		/// delegates, this class keeps no state of its own.
		/// </summary>
		public NordaVelJabber(libjingleCSharp.Source.XMPP.XmppClientSettings settings)
			: base(settings)
		{
		}

		/// <summary>
		/// Returns the same static Jid on every call. The few OnMessage cases that call
		/// base.getGameServer() bypass this override and get whatever Jabber's own implementation
		/// returns.
		/// </summary>
		protected override Jid getGameServer()
		{
			return GAME_SERVER;
		}


	
	 
		#region Events
	
		/// <summary>
		/// Raised by GetGiftsItemsError for the GetGiftStoreItemsTask built under
		/// MSG_GET_GIFTS_STORE_ITEMS. It is a plain EventHandler, so subscribers get the task's
		/// EventArgs without any typed error detail.
		/// </summary>
		public event EventHandler OnGetGiftsItemsError;

		/// <summary>
		/// Success side of the gifts-store items request. The VirtualGiftsStore and the string
		/// reach subscribers exactly as the task supplied them.
		/// </summary>
		public event EventHandler<GenericEventArgs2<VirtualGiftsStore, string>> OnGetGiftsItemsSuccess;

		/// <summary>
		/// Failure of the MSG_GET_GIFTS_STORE_HASH request. Like the items error, it carries only
		/// untyped EventArgs.
		/// </summary>
		public event EventHandler OnGetGiftsHashError;

		/// <summary>
		/// Carries the gifts-store hash string. A caller can pass that string to getGiftsStoreItems
		/// for the second step of the two-step gifts download.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnGetGiftsHashSuccess;

		/// <summary>
		/// The only outcome event for getInAppProductList; no matching error event is declared. The
		/// task's Timeout is still routed to onTimeout in MSG_GET_INAPP_PRODUCTS_LIST.
		/// </summary>
		public event EventHandler<GenericEventArgs1<InAppProductStruct>> OnGetInAppProductList;
	
		public event EventHandler<GenericEventArgs2<string, string>> OnSideShowReplyError;
		
		public event EventHandler<GenericEventArgs4<string, string, string, bool>> OnSideShowReplySuccess;
		
		public event EventHandler<GenericEventArgs3<string, string, string>> OnSideShowError;
		
		public event EventHandler<GenericEventArgs4<string, string, string, string>> OnSideShowSuccess;
		
		public event EventHandler<GenericEventArgs3<string, string, string>> OnShowError;
		
		public event EventHandler<GenericEventArgs2<string, string>> OnShowSuccess;

		/// <summary>
		/// Seat selection outcome from the SelectDesiredSeatTask started under
		/// MSG_SELECT_DESIRED_SEAT. The error carries three strings and the success (next event)
		/// carries two.
		/// </summary>
		public event EventHandler<GenericEventArgs3<string, string, string>> OnSelectDesiredSeatError;

		public event EventHandler<GenericEventArgs2<string, string>> OnSelectDesiredSeatSuccess;

		/// <summary>
		/// Outcome of SeeMyNordaVelCards, raised from the SeeMyCardsTask in MSG_SEE_NordaVel_CARDS.
		/// The error carries two strings and the success carries one.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string, string>> OnSeeMyCardsError;
		
		public event EventHandler<GenericEventArgs1<string>> OnSeeMyCardsSuccess;
		
		public event EventHandler<GenericEventArgs2<string, string>> OnReplyInviteToPrivateTableError;
		
		/// <summary>
		/// Success hands back an InviteReply, the same type replyInviteToPrivateTable posted, as
		/// supplied by ReplyInviteToPrivateTableTask.
		/// </summary>
		public event EventHandler<GenericEventArgs1<InviteReply>> OnReplyInviteToPrivateTableSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnPlayerStandUpFromTableError;

		/// <summary>
		/// Stand-up success carries a string and a bool from PlayerStandUpTableTask, while the
		/// error carries only a string.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string, bool>> OnPlayerStandUpFromTableSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnPlayerLeaveTableError;

		/// <summary>
		/// Leave-table success carries a PlayerLeaveStruct built by PlayerLeaveTableTask, started
		/// from LeaveNordaVelTable through MSG_LEAVE_TABLE.
		/// </summary>
		public event EventHandler<GenericEventArgs1<PlayerLeaveStruct>> OnPlayerLeaveTableSuccess;
		
		public event EventHandler<GenericEventArgs3<string, string, string>> OnPlayerBetSetError;

		public event EventHandler<GenericEventArgs2<string, string>> OnPlayerBetSetSuccess;
		
		/// <summary>
		/// Failure of a public-table join from JoinPublicTableTask. It has the same string, bool,
		/// bool shape as OnCreatePriveteTableError, so one handler method can serve both.
		/// </summary>
		public event EventHandler<GenericEventArgs3<string, bool, bool>> OnJoinError;

		public event EventHandler<GenericEventArgs1<string>> OnJoinSuccess;

		/// <summary>
		/// Outcome of CancelJoinPublicTable through MSG_CANCEL_JOIN_PUBLIC_TABLE. Both sides carry
		/// a single string.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnCancelJoinError;

		public event EventHandler<GenericEventArgs1<string>> OnCancelJoinSuccess;

		/// <summary>
		/// Outcome of InviteFriendToPrivateTable. Both the error and the success carry two strings
		/// from InviteFriendsToPrivateTableTask.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string, string>> OnInviteFriendsToPrivateTableError;
		
		public event EventHandler<GenericEventArgs2<string, string>> OnInviteFriendsToPrivateTableSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnLevelListError;
		
		public event EventHandler<GenericEventArgs1<List<NordaVelLevelStruct>>> OnLevelListSuccess;
		
		/// <summary>
		/// Raised for getLeaderBoard. In MSG_GET_LEADER_BOARD the task's own arguments are copied
		/// by lambdas into the GenericEventArgs1 types these events declare.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnGetLeaderBoardError;
		
		public event EventHandler<GenericEventArgs1<List<LeaderboardItemInfo>>> OnGetLeaderBoardSuccess;
		
		public event EventHandler<GenericEventArgs1<string>> OnGetAchievementDataError;
		
		/// <summary>
		/// Achievement list from GetAchievementNotifierTask, started through getAchievementData and
		/// MSG_GET_ACHIEVEMENT_DATA.
		/// </summary>
		public event EventHandler<GenericEventArgs1<List<AcheivementDetailInfoStruct>>> OnGetAchievementDataSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnClaimAchievementError;

		/// <summary>
		/// Claim success carries a string and a long taken from ClaimAchievementNotifierTask.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string, long>> OnClaimAchievementSuccess;

		/// <summary>
		/// Outcome of SendPacketForVideoComp through MSG_SEND_VIDEO_COMPLETED. This pair is
		/// separate from OnWatchVedioSuccess/Error, which answer setWatchVedioToServer.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnClaimVideoAdError;

		public event EventHandler<GenericEventArgs1<string>> OnClaimVideoAdSuccess;

		
		/// <summary>
		/// Both the error and the success carry GetPlayerInfoTaskData, so a failure handler
		/// receives the same data type as a success handler.
		/// </summary>
		public event EventHandler<GenericEventArgs1<GetPlayerInfoTaskData>> OnPlayerInfoError;
		
		public event EventHandler<GenericEventArgs1<GetPlayerInfoTaskData>> OnPlayerInfoSuccess;
		
		public event EventHandler<GenericEventArgs1<string>> OnChestInfoError;
		
		/// <summary>
		/// Chest information from GetChestInfoTask, which getChestInfo starts through
		/// MSG_GET_CHEST_INFO.
		/// </summary>
		public event EventHandler<GenericEventArgs1<ChestInfoTaskData>> OnChestInfoSuccess;
		
		/// <summary>
		/// Open-chest failure carries a string and a bool from OpenChestTask.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string, bool>> OnOpenChestError;
		
		/// <summary>
		/// Raised by two tasks: OpenChestTask from openChest, and PurchaseChestNotifierTask from
		/// setPurchaseChestToServer. Subscribers cannot tell from the event which request produced
		/// it.
		/// </summary>
		public event EventHandler<GenericEventArgs1<OpenChestTaskData>> OnOpenChestSuccess;
		
		public event EventHandler<GenericEventArgs1<string>> OnStartUnlockError;
		
		/// <summary>
		/// Unlock outcome from StartUnlockTask, which unlockChest starts through MSG_START_UNLOCK.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnStartUnlockSuccess;
		
		/// <summary>
		/// Invitation list from GetInvitationListTask, which getInvitationList starts through
		/// MSG_GET_INVITATIONLIST.
		/// </summary>
		public event EventHandler<GenericEventArgs1<List<GameInvitationData>>> OnGetInvitationListSuccess;
		
		public event EventHandler<GenericEventArgs1<string>> OnGetInvitationListError;

		/// <summary>
		/// Tip outcome for tipDealer. Both sides carry GameDealerInfo. Tips pushed by the server
		/// use OnTipDealerReceived instead.
		/// </summary>
		public event EventHandler<GenericEventArgs1<GameDealerInfo>> OnTipDealerError;
		
		public event EventHandler<GenericEventArgs1<GameDealerInfo>> OnTipDealerSuccess;
		
		/// <summary>
		/// Outcome of changeDealer from GameChangeDealerTask. The error carries three strings and
		/// the success carries two.
		/// </summary>
		public event EventHandler<GenericEventArgs3<string, string, string>> OnChangeDealerError;
		
		public event EventHandler<GenericEventArgs2<string, string>> OnChangeDealerSuccess;
		
		/// <summary>
		/// Chat-action outcome. Both sides carry the GameChatActionStruct produced by
		/// GameChatActionsTask.
		/// </summary>
		public event EventHandler<GenericEventArgs1<GameChatActionStruct>> OnChatActionError;
		
		public event EventHandler<GenericEventArgs1<GameChatActionStruct>> OnChatActionSuccess;
		
		/// <summary>
		/// First step of the dealer store: the hash request made by getDealerStoreHash.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnDealerStoreHashError;
		
		public event EventHandler<GenericEventArgs1<string>> OnDealerStoreHashSuccess;
		
		/// <summary>
		/// Second step: the items request made by getDealerStoreItems with a hash string.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnDealerStoreItemsRetrieveError;
		
		public event EventHandler<GenericEventArgs1<GameDealerStoreStruct>> OnDealerStoreItemsRetrieveSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnGetLeaderboardFriendInfoError;
		
		/// <summary>
		/// Friend table details from LeaderboardFriendInfoTask, started by
		/// getLeaderboardFriendTableInfo.
		/// </summary>
		public event EventHandler<GenericEventArgs1<PlayerTableInfo>> OnGetLeaderboardFriendInfoSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnBuyThemeError;
		
		/// <summary>
		/// Theme purchase success carries an int and three strings, passed through unchanged from
		/// ThemePurchaseTask.
		/// </summary>
		public event EventHandler<GenericEventArgs4<int,string, string, string>> OnBuyThemeSuccess;
		
		public event EventHandler<GenericEventArgs1<string>> OnThemeStoreItemsError;
		
		/// <summary>
		/// Theme store items arrive with the string first and the VirtualThemeStore second, copied
		/// by a lambda from the task's data1_ and data2_.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string, VirtualThemeStore>> OnThemeStoreItemsSuccess;
		
		public event EventHandler<GenericEventArgs1<string>> OnThemeStoreHashError;
		
		/// <summary>
		/// Theme store hash string, copied from the task's data_ by a lambda in
		/// MSG_GET_THEME_STORE_HASH.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnThemeStoreHashSuccess;
		
		/// <summary>
		/// Pushed by TablePlayerMoneyUpdateListenerTask, which InitListeners starts. No request
		/// method triggers it.
		/// </summary>
		public event EventHandler<GenericEventArgs3<string, string, string>> OnTablePlayerMoneyUpdateReceived;
		
		/// <summary>
		/// Pushed by TournamentInfoListenerTask, which InitListeners starts.
		/// </summary>
		public event EventHandler<GenericEventArgs1<TournamentInfoStruct>> OnTournamentInfoReceived;
		
		/// <summary>
		/// Pushed by PlayerTurnUpdateListenerTask. It is a separate stream from
		/// OnPlayerTurnReceived, although both carry NordaVelPlayerTurnStruct.
		/// </summary>
		public event EventHandler<GenericEventArgs1<NordaVelPlayerTurnStruct>> OnPlayerTurnUpdateReceived;

		/// <summary>
		/// Pushed by ReceiveGiftItemListenerTask with two strings and an int.
		/// </summary>
		public event EventHandler<GenericEventArgs3<string,string,int>> OnRecvGiftItemSuccess;

		/// <summary>
		/// Raised by BuyGiftItemResponseListenerTask from InitListeners, not by the BuyGiftItemTask
		/// that buyGiftItem starts. The purchase result therefore arrives through the listener.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnBuyGiftSuccess;

		/// <summary>
		/// Failure side of the same gift-purchase listener, carrying only untyped EventArgs.
		/// </summary>
		public event EventHandler OnBuyGiftError;
	
		
		public event EventHandler<GenericEventArgs2<string,string>> OnDistributeCardsReceived;
		
		public event EventHandler<GenericEventArgs1<GameDealerInfo>> OnTipDealerReceived;
		
		public event EventHandler<GenericEventArgs1<GameDealerInfo>> OnChangeDealerReceived;
		
		public event EventHandler<GenericEventArgs1<GameDealerInfo>> OnDealerMessageReceived;
		
		public event EventHandler<GenericEventArgs1<NordaVelResultStruct>> OnWinnerReceived;
		
		public event EventHandler<GenericEventArgs1<NordaVelResultStruct>> OnSideShowResultReceived;
		
		public event EventHandler<GenericEventArgs4<string, string ,string, bool>> OnSideShowReplyReceived;
		
		public event EventHandler<GenericEventArgs5<string, string, string, string, long>> OnSideShowReceived;
		
		public event EventHandler<GenericEventArgs1<NordaVelResultStruct>> OnShowResultReceived;
		
		public event EventHandler<GenericEventArgs4<string, string, string, bool>> OnShowReplyReceived;
		
		public event EventHandler<GenericEventArgs4<string, string, string, string>> OnShowReceived;
		
		public event EventHandler<GenericEventArgs7<string, string, List<string>, int, int, int, ShowSideShowState>> OnCardsSeenReceived;
		
		public event EventHandler<GenericEventArgs4<string, string, string, List<String>>> OnBootReceived;
		
		/// <summary>
		/// Raised by TableUpdateListenerTask, one listener that feeds both this event and
		/// OnTableLeaveReceived.
		/// </summary>
		public event EventHandler<GenericEventArgs3<string, SeatInfoStruct, bool>> OnTableSeatUpdateReceived;
		
		public event EventHandler<GenericEventArgs2<string, string>> OnTableLeaveReceived;
		
		/// <summary>
		/// Pushed by TableInformationListenerTask with a NordaVelTableInfoStruct.
		/// </summary>
		public event EventHandler<GenericEventArgs1<NordaVelTableInfoStruct>> OnTableInformationReceived;
		
		/// <summary>
		/// Pushed by PlayerUpdateMoneyListenerTask. Its relay also writes an error-level log line
		/// on every push.
		/// </summary>
		public event EventHandler<GenericEventArgs1<PlayerInfoData>> OnPlayerUpdateMoneyReceived;

		/// <summary>
		/// Pushed by OfferReceiveListener. Its relay logs each offer at error level before raising
		/// the event.
		/// </summary>
		public event EventHandler<GenericEventArgs1<OfferReceivedData>> OnOfferReceived;

		/// <summary>
		/// Pushed by AchievementDoneListenerTask with a list of completed achievements.
		/// </summary>
		public event EventHandler<GenericEventArgs1<List<CompleteAchievementInfoStruct>>> OnPlayerAchievementCompleteReceived;

		/// <summary>
		/// Pushed by PlayerTurnListenerTask. It is distinct from OnPlayerTurnUpdateReceived even
		/// though the payload type is the same.
		/// </summary>
		public event EventHandler<GenericEventArgs1<NordaVelPlayerTurnStruct>> OnPlayerTurnReceived;
		
		/// <summary>
		/// Pushed by RefreshLeaderBoardListenerTask with a single bool.
		/// </summary>
		public event EventHandler<GenericEventArgs1<bool>> OnUpdateLBReceived;
		
		/// <summary>
		/// Pushed by MoneyDistributionListenerTask.
		/// </summary>
		public event EventHandler<GenericEventArgs1<MoneyDistributionStruct>> OnMoneyDistributionReceived;
		
		public event EventHandler<GenericEventArgs1<NordaVelBetInfoStruct>> OnPlayerBetReceived;
		
		/// <summary>
		/// Pushed by LeaderPlayerListenerTask with two strings.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string, string>> OnLeaderPlayerReceived;

		/// <summary>
		/// Pushed by FriendInvitationListenerTask with four strings and a bool.
		/// </summary>
		public event EventHandler<GenericEventArgs5<string, string, string, string, bool>> OnFriendInvitationReceived;

		/// <summary>
		/// Pushed by InviteCancellReceivedListentask with one string.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnFriendInvitationCancelReceived;

		/// <summary>
		/// Private table creation from CreatePrivateNordaVelTableTask. Success returns a TableData,
		/// the type CreateNordaVelTable sent.
		/// </summary>
		public event EventHandler<GenericEventArgs1<TableData>> OnCreatePriveteTableSuccess;

		public event EventHandler<GenericEventArgs3<string, bool, bool>> OnCreatePriveteTableError;

		/// <summary>
		/// Google sync outcome from SyncGoogleTask, started by SyncWithGoogle. Both sides carry one
		/// string.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnSyncGoogleAccountSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnSyncGoogleAccountError;

		/// <summary>
		/// Game Center outcome from GameCenterCheckTask. Success carries GameCenterResponseData and
		/// the error carries a string.
		/// </summary>
		public event EventHandler<GenericEventArgs1<GameCenterResponseData>> OnSyncGameCenterAccountSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnSyncGameCenterAccountError;

		/// <summary>
		/// Facebook association outcome from AssociateFacebookNotifierTask, started by AssociateFB.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnAssoFBSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnAssoFBError;

		/// <summary>
		/// Tournament join outcome from JoinTournamentTask. Success carries two strings and the
		/// error carries one.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string,string>> OnJoinTournamentSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnJoinTournamentError;

		/// <summary>
		/// Variation list outcome from GetVariationModesTask, started by getVariationModes.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnGetVariationModeError;

		public event EventHandler<GenericEventArgs1<List<Variation>>> OnGetVariationModeSuccess;

		/// <summary>
		/// Pushed by ButtonsOrderListenerTask with a list of NordaVelButtonsOrderStruct.
		/// </summary>
		public event EventHandler<GenericEventArgs1<List<NordaVelButtonsOrderStruct>>> OnGetButtonsIndexReceived;

		public event EventHandler<GenericEventArgs1<SelectedVariation>> OnVariationModeSelectionReceived;

		public event EventHandler OnJoinVariationTableSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnJoinVariationTableError;

		public event EventHandler<GenericEventArgs1<string>> OnSelectVariationSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnSelectVariationError;

		public event EventHandler<GenericEventArgs1<ChooseVariationStruct>> OnChooseVariation;

		/// <summary>
		/// Has no On prefix, unlike the other events. It is raised by the relay named
		/// OnIncomingServerNotification, fed by ServerNotificationListenerTask.
		/// </summary>
		public event EventHandler<GenericEventArgs1<AdminMessageStruct>> IncomingServerNotification;

		/// <summary>
		/// Outcome of setPurchaseCharacterToServer from PurchaseCharacterNotifierTask. The error
		/// has its own struct type.
		/// </summary>
		public event EventHandler<GenericEventArgs1<ConsumeCharacterProductStruct>> OnPurchaseCharacterSuccess;
		
		public event EventHandler<GenericEventArgs1<PurchaseCharacterErrorStruct>> OnPurchaseCharacterError;

		
		/// <summary>
		/// Outcome of setPurchaseChestToServer. A successful chest purchase may also raise
		/// OnOpenChestSuccess through the same task.
		/// </summary>
		public event EventHandler<GenericEventArgs1<ConsumeChestProductStruct>> OnPurchaseChestSuccess;
		
		public event EventHandler<GenericEventArgs2<string, bool>> OnPurchaseChestError;

		/// <summary>
		/// Outcome of setConvertGemsToCoinsToServer. Both success and error carry
		/// PurchaseCoinFromGemsStruct.
		/// </summary>
		public event EventHandler<GenericEventArgs1<PurchaseCoinFromGemsStruct>> OnPurchaseCoinSuccess;
		
		public event EventHandler<GenericEventArgs1<PurchaseCoinFromGemsStruct>> OnPurchaseCoinError;

		/// <summary>
		/// Outcome of setWatchVedioToServer from VideoAdsNotifierTask. Success carries two strings
		/// and the error carries one.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string,string>> OnWatchVedioSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnWatchVedioError;

		/// <summary>
		/// Answer to sendSpawnPlayer from playerSpawnTask. Spawns from other players arrive through
		/// OnPlayerSpawnReceived instead.
		/// </summary>
		public event EventHandler<GenericEventArgs1<PlayerSpawnInfo>> OnPlayerSpawnSuccess;
		
		public event EventHandler<GenericEventArgs1<PlayerSpawnErrorInfo>> OnPlayerSpawnError;

		/// <summary>
		/// Answer to sendSavedCharacter or sendSaveCharacter. The error reuses
		/// PlayerSpawnErrorInfo, the same type as OnPlayerSpawnError.
		/// </summary>
		public event EventHandler<GenericEventArgs1<SaveCharacterStruct>> OnPlayerSaveSuccess;

		public event EventHandler<GenericEventArgs1<PlayerSpawnErrorInfo>> OnPlayerSaveError;


		/// <summary>
		/// Answer to sendCharacterDestroyed from SendPlayerDestroyedTask.
		/// </summary>
		public event EventHandler<GenericEventArgs1<CharacterDestroyedInfo>> OnCharacterDestroySuccess;

		public event EventHandler<GenericEventArgs1<string>> OnCharacterDestroyError;

		/// <summary>
		/// Pushed by PlayerSpawnListnerTask, which InitListeners starts. It shares PlayerSpawnInfo
		/// with OnPlayerSpawnSuccess.
		/// </summary>
		public event EventHandler<GenericEventArgs1<PlayerSpawnInfo>> OnPlayerSpawnReceived;

		/// <summary>
		/// Pushed by SpellReceivedListnerTask.
		/// </summary>
		public event EventHandler<GenericEventArgs1<SpellReceivedInfoStruct>> OnPlayerSpellReceived;

		/// <summary>
		/// Pushed by ArenaChangedListnerTask.
		/// </summary>
		public event EventHandler<GenericEventArgs1<ArenaChangedStruct>> OnPlayerArenaChangedReceived;

		/// <summary>
		/// Pushed by StartGameListnerTask with a GameStartStruct.
		/// </summary>
		public event EventHandler<GenericEventArgs1<GameStartStruct>> OnGameStartSpawnReceived;

		/// <summary>
		/// Pushed by TimeSyncListenerTask with an int. It is a different stream from
		/// OnTimeSyncSuccess, which answers setTimeSyncToServer.
		/// </summary>
		public event EventHandler<GenericEventArgs1<int>> OnTimeyncSpawnReceived;

		/// <summary>
		/// Pushed by GameStuffTask from InitListeners. getGameStuff answers on
		/// OnGetGameStuffSuccess instead.
		/// </summary>
		public event EventHandler<GenericEventArgs1<GameStuffInfo>> OnGameStuffReceived;

		/// <summary>
		/// Pushed by UpdateCardListener. It shares UpgradeCardInfoStruct with OnUpgradeCardSuccess,
		/// the answer to setUpgradeCharacterToServer.
		/// </summary>
		public event EventHandler<GenericEventArgs1<UpgradeCardInfoStruct>> OnCardUpgradeReceived;

		/// <summary>
		/// Answer to setTimeSyncToServer from SyncTimeTask, carrying a string.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnTimeSyncSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnTimeSyncError;

		public event EventHandler<GenericEventArgs1<UpgradeCardInfoStruct>> OnUpgradeCardSuccess;

		/// <summary>
		/// Upgrade failure carries a string and a bool from UpdateCardTask.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string,bool>> OnUpgradeCardError;

		/// <summary>
		/// Answer to setBuySpellToServer, carrying an int from BuySpellNotifierTask.
		/// </summary>
		public event EventHandler<GenericEventArgs1<int>> OnBuySpellSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnBuySpellError;

		/// <summary>
		/// Answer to setBuySaveCharSloToServer, carrying an int from BuySaveCharacterSlotTask.
		/// </summary>
		public event EventHandler<GenericEventArgs1<int>> OnBuySaveCharSlotSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnBuySaveCharSlotError;



		/// <summary>
		/// Answer to PlayAgain from PlayAgainTask, carrying the table Jid.
		/// </summary>
		public event EventHandler<GenericEventArgs1<Jid>> OnPlayAgainSuccess;

		public event EventHandler<GenericEventArgs2<Jid,string>> OnPlayAgainError;

		/// <summary>
		/// Raised by PlayAgainListenerTask when the server pushes a play-again stanza. It is
		/// separate from the success and error of this client's own PlayAgain request.
		/// </summary>
		public event EventHandler<GenericEventArgs2<Jid,string>> OnPlayAgain;


		/// <summary>
		/// Pushed by RematchInviteCancellReceivedListentask. The name starts with a lowercase on.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> onRematchCancelReceived;

		public event EventHandler<GenericEventArgs1<string>> OnGetCharacterError;
		
		/// <summary>
		/// Answer to getCharacterDetails. It carries a list of character details and a string from
		/// GetCharacterDetailsTask.
		/// </summary>
		public event EventHandler<GenericEventArgs2<List<NordaVelCharacterDetailsStruct>, string>> OnGetCharacterSuccess;
		
		public event EventHandler<GenericEventArgs1<string>> OnGetGameStuffError;

		/// <summary>
		/// Answer to getArenaDetails from GetArenaDetailTask.
		/// </summary>
		public event EventHandler<GenericEventArgs1<List<GetArenaDetailStruct>>> OnGetArenaDetailSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnGetArenaDetailError;

		/// <summary>
		/// Answer to getGameStuff from GetGetGameStuffTask's request path through
		/// MSG_GET_GAME_STUFF, carrying GameStuffData.
		/// </summary>
		public event EventHandler<GenericEventArgs1<GameStuffData>> OnGetGameStuffSuccess;

		/// <summary>
		/// Answer to getTutorialEnd from TutorialEndNotifire. Both sides carry one string.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnGetTutorialEndError;

		public event EventHandler<GenericEventArgs1<string>> OnGetTutorialEndSuccess;

		public event EventHandler<GenericEventArgs1<string>> OnGetGameMessageError;

		/// <summary>
		/// Answer to getGameMessage, carrying a GetGameMessageStruct.
		/// </summary>
		public event EventHandler<GenericEventArgs1<GetGameMessageStruct>> OnGetGameMessageSuccess;

		/// <summary>
		/// Answer to cancelRematch from the GetCancelRematch task.
		/// </summary>
		public event EventHandler<GenericEventArgs1<string>> OnCancelRematchError;

		public event EventHandler<GenericEventArgs1<string>> OnCancelRematchSuccess;

		/// <summary>
		/// Answer to sendCharacterSetToDefault from CharacterDeckSelectTask. The error carries two
		/// strings.
		/// </summary>
		public event EventHandler<GenericEventArgs2<string, string>> OnDefaultCharacterError;

		public event EventHandler<GenericEventArgs1<string>> OnDefaultCharacterSuccess;

		#endregion
		
		#region Public interface
		/// <summary>
		/// MSG_SYNC_GOOGLE unpacks the three strings in the order they are posted: authToken,
		/// platform, Version. SyncGoogleTask then receives the token first, the game server Jid
		/// second, and platform and version last.
		/// </summary>
		public void SyncWithGoogle(string authToken, string platform, string Version)
		{
			// Until the base class has a main thread, the request is dropped without an exception
			// or an event. A caller waiting on the matching event then hears nothing.
			if (iMainThread_ != null)
			{
				GenericMessage3<string,string,string> m = new GenericMessage3<string,string,string>(authToken,platform,Version);
				// Post returns at once; the task is only built later, when OnMessage handles this
				// ID on the main thread. The enum is cast to int for transport and cast back to
				// JabberMessageType in the switch.
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SYNC_GOOGLE, m);
			}
		} 
		
		/// <summary>
		/// All eight strings travel in one GenericMessage8 and are read back as Data to Data8 in
		/// this same order. gameCenterCheck receives the server Jid followed by them, with bundleID
		/// last, so reordering these parameters changes what the server receives.
		/// </summary>
		public void SyncWithGameCenter(string publicUrl, string timeStamp, string signature, string salt, string playerId, string platform, string Version, string bundleID)
		{
			if (iMainThread_ != null)
			{
				GenericMessage8<string, string, string, string, string, string, string, string> m = new GenericMessage8<string, string, string, string, string,string, string, string>(publicUrl, timeStamp, signature, 
				                                                                                                                                                                     salt, playerId, platform, Version, bundleID);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SYNC_GAMECENTER, m);
			}
		}
		
		/// <summary>
		/// The bool comes first in the message; MSG_ASSO_FB reads it as Data and passes it to
		/// AssociateFB ahead of the token.
		/// </summary>
		public void AssociateFB(bool isLogOut, string authToken, string platform, string Version)
		{
			if (iMainThread_ != null)
			{
				GenericMessage4<bool,string,string,string> m = new GenericMessage4<bool,string,string,string>(isLogOut,authToken,platform,Version);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_ASSO_FB, m);
			}
		}

		/// <summary>
		/// The TableData goes first and the platform and version follow. This is the reverse of
		/// JoinPublicTable, where the platform leads.
		/// </summary>
		public void CreateNordaVelTable(TableData data, string platform, string version)
		{
			if (iMainThread_ != null)
			{
				GenericMessage3<TableData,string,string> m = new GenericMessage3<TableData,string,string>(data, platform,version);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_CREATE_TABLE, m);
			}
		}

		/// <summary>
		/// Posts with a null payload. The MSG_GET_INVITATIONLIST case never reads pdata, so null is
		/// safe to send here.
		/// </summary>
		public void getInvitationList()
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_INVITATIONLIST, null);
			}
		}

		/// <summary>
		/// Posts no payload; the leaderboard request needs only the game server Jid, which
		/// OnMessage supplies.
		/// </summary>
		public void getLeaderBoard()
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_LEADER_BOARD, null);
			}
		}

		/// <summary>
		/// Posts no payload; the case logs the ID and addresses the achievement request to the game
		/// server.
		/// </summary>
		public void getAchievementData()
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_ACHIEVEMENT_DATA, null);
			}
		}

		/// <summary>
		/// All three strings are posted and unpacked, but ClaimAchievement receives only the server
		/// Jid and the id. The platform and version go no further than the case.
		/// </summary>
		public void getClaimAchievement(string id, string platform, string version)
		{
			if (iMainThread_ != null)
			{
				GenericMessage3<string, string, string> m = new GenericMessage3<string, string, string>(id, platform, version);
				iMainThread_.Post(this, (int)JabberMessageType.MSG_CLAIM_ACHIEVEMENT_TASK, m);
			}
		}

		/// <summary>
		/// Posts no payload; GetChestInfo is addressed to the game server.
		/// </summary>
		public void getChestInfo()
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_CHEST_INFO, null);
			}
		}

		public void unlockChest(string chest_id) 
		{
			if (iMainThread_ != null)
			{
				
				// Logs on the caller's thread before posting. The colour tags are Unity rich text
				// for the console.
				Debug.Log("<color=green>  gameJabber : unlockChest </color>"+chest_id);
				GenericMessage1<string> m = new GenericMessage1<string>(chest_id);
				iMainThread_.Post(this, (int)JabberMessageType.MSG_START_UNLOCK, m);
			}
		}

		/// <summary>
		/// Reports a finished video ad through MSG_SEND_VIDEO_COMPLETED, with the answer on
		/// OnClaimVideoAdSuccess/Error.
		/// </summary>
		public void SendPacketForVideoComp(AdEventType adEvent, string platform) 
		{
			if (iMainThread_ != null)
			{

				// ToString yields the enum member's name, or its number as text when the value has
				// no named member. The server therefore receives the member name rather than its
				// integer value.
				GenericMessage2<string ,string> m = new GenericMessage2<string,string>(adEvent.ToString(), platform);
				iMainThread_.Post(this, (int)JabberMessageType.MSG_SEND_VIDEO_COMPLETED, m);
			}
		}
		
		/// <summary>
		/// The chest id and the identifire string are passed in that order to
		/// OpenChestTask.GetOpenChest after the server Jid.
		/// </summary>
		public void openChest(string chest_id, string identifire) 
		{
			if (iMainThread_ != null)
			{
				Debug.Log("<color=green>  gameJabber : openChest </color>"+chest_id);
				GenericMessage2<string,string> m = new GenericMessage2<string,string>(chest_id, identifire);
				iMainThread_.Post(this, (int)JabberMessageType.MSG_OPEN_CHEST, m);
			}
		}

		/// <summary>
		/// In MSG_GET_PLAYER_INFO the Jid passed here as tableId becomes the task's recipient, and
		/// the player string becomes GetPlayerInfo's second argument.
		/// </summary>
		public void PlayerInfo(Jid tableId, string player)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<Jid, string> m = new GenericMessage2<Jid, string>(tableId, player);
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_PLAYER_INFO, m);
			}
		}

		/// <summary>
		/// The struct is passed whole to PurchaseCharacterNotifierTask, addressed to
		/// getGameServer().
		/// </summary>
		public void setPurchaseCharacterToServer(ConsumeCharacterProductStruct Info_)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<ConsumeCharacterProductStruct> m = new GenericMessage1<ConsumeCharacterProductStruct>(Info_);
				iMainThread_.Post(this, (int)JabberMessageType.MSG_SEND_CHARACTER_PURCHASE, m);
			}
		}
		/// <summary>
		/// Posted under MSG_SEND_CHOIN_PURCHASE; that case hands the struct to
		/// ConvertGemsToCoinsNotifierTask.sendPruchaseCoin.
		/// </summary>
		public void setConvertGemsToCoinsToServer(PurchaseCoinFromGemsStruct Info_)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<PurchaseCoinFromGemsStruct> m = new GenericMessage1<PurchaseCoinFromGemsStruct>(Info_);
				iMainThread_.Post(this, (int)JabberMessageType.MSG_SEND_CHOIN_PURCHASE, m);
			}
		}

		/// <summary>
		/// Both strings go to VideoAdsNotifierTask.sendVedioAdd after the server Jid, in the order
		/// given.
		/// </summary>
		public void setWatchVedioToServer(string plateform, string version)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<string,string> m = new GenericMessage2<string,string>(plateform, version);
				iMainThread_.Post(this, (int)JabberMessageType.MSG_WATCH_VEDIO, m);
			}
		}
		/// <summary>
		/// A successful purchase can produce both OnPurchaseChestSuccess and OnOpenChestSuccess,
		/// because the case also subscribes the chest-opening relay.
		/// </summary>
		public void setPurchaseChestToServer(ConsumeChestProductStruct Info_)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<ConsumeChestProductStruct> m = new GenericMessage1<ConsumeChestProductStruct>(Info_);
				iMainThread_.Post(this, (int)JabberMessageType.MSG_SEND_CHEST_PURCHASE, m);
			}
		}

		/// <summary>
		/// MSG_INVITE_FRIENDS reads the second string into a local named platformList and passes it
		/// to InviteFriend as frndList.
		/// </summary>
		public void InviteFriendToPrivateTable(string tableId, string frndList)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<string,string> m = new GenericMessage2<string,string>(tableId, frndList);
				iMainThread_.Post(this, (int)JabberMessageType.MSG_INVITE_FRIENDS, m);
			}
		}

		/// <summary>
		/// The platform goes first and the table data second. This order is the reverse of
		/// CreateNordaVelTable, and MSG_JOIN_PUBLIC_TABLE unpacks it in this order.
		/// </summary>
		public void JoinPublicTable(string platform, TableData tableData_)
		{
			if (iMainThread_ != null)
			{
				// The task receives the game server Jid first, then the platform, then tableData_.
				GenericMessage2<string,TableData> m = new GenericMessage2<string,TableData>(platform,tableData_);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_JOIN_PUBLIC_TABLE, m);
			}
		}

		/// <summary>
		/// The cancel string comes first and the platform second; the case passes both to the task
		/// after the server Jid.
		/// </summary>
		public void CancelJoinPublicTable(string cancel, string platform)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<string,string> m = new GenericMessage2<string,string>(cancel,platform);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_CANCEL_JOIN_PUBLIC_TABLE, m);
			}
		}

		/// <summary>
		/// The level and version are passed to JoinTournamentTable after the server Jid.
		/// </summary>
		public void JoinTournament(string level, string version)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<string,string> m = new GenericMessage2<string,string>(level, version);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_JOIN_TOURNAMENT, m);
			}
		}

		/// <summary>
		/// MSG_BET_SET matches no case in this class's OnMessage, so the default branch hands it to
		/// base.OnMessage.
		/// </summary>
		public void getPlayerBetset(string tableId, string bet)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<string,string> m = new GenericMessage2<string,string>(tableId, bet);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_BET_SET, m);
			}
		}

		/// <summary>
		/// Only the table id string is sent; PlayerLeaveTableTask.LeaveTable receives it with no
		/// server Jid.
		/// </summary>
		public void LeaveNordaVelTable(string tableId)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<string> m = new GenericMessage1<string>(tableId);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_LEAVE_TABLE, m);
			}
		}

		/// <summary>
		/// The message shape GenericMessage3&lt;string,bool,int&gt; must match the cast in
		/// MSG_STAND_UP exactly, or the cast there throws InvalidCastException on the main thread.
		/// </summary>
		public void PlayerStandupFromTable(string tableId, bool now, int set)
		{
			if (iMainThread_ != null)
			{
				GenericMessage3<string, bool,int> m = new GenericMessage3<string, bool,int>(tableId, now,set);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_STAND_UP, m);
			}
		}

		/// <summary>
		/// The InviteReply object is posted as is and handed to
		/// ReplyInviteToPrivateTableTask.ReplyInvite.
		/// </summary>
		public void replyInviteToPrivateTable(InviteReply inviteReply)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<InviteReply> m = new GenericMessage1<InviteReply>(inviteReply);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_REPLY_GAME_REQUEST, m);
			}
		}

		/// <summary>
		/// Posted under MSG_SEE_NordaVel_CARDS, whose case passes the table id to seeMyCards.
		/// </summary>
		public void SeeMyNordaVelCards(string tableId)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<string> m = new GenericMessage1<string>(tableId);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SEE_NordaVel_CARDS, m);
			}
		}

		/// <summary>
		/// The seat index travels as a string and reaches SelectDesiredSeat unconverted.
		/// </summary>
		public void SelectMySeat(string tableId, string index)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<string,string> m = new GenericMessage2<string,string>(tableId, index);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SELECT_DESIRED_SEAT, m);
			}
		}
		
		/// <summary>
		/// MSG_SHOW_NordaVel_CARDS matches no case in this class's switch, so base.OnMessage
		/// receives it.
		/// </summary>
		public void gameShow(string tableId, string bet)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<string,string> m = new GenericMessage2<string,string>(tableId, bet);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SHOW_NordaVel_CARDS, m);
			}
		}

		/// <summary>
		/// MSG_SIDESHOW_REPLY_NordaVel_CARDS also reaches base.OnMessage through the default
		/// branch.
		/// </summary>
		public void gameSideShowReply(ShowReplyData data) 
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<ShowReplyData> m = new GenericMessage1<ShowReplyData>(data);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SIDESHOW_REPLY_NordaVel_CARDS, m);
			}
		}
		
		/// <summary>
		/// MSG_SIDE_SHOW_NordaVel_CARDS is handled by base.OnMessage as well.
		/// </summary>
		public void gameSideShow(string tableId, string bet)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<string,string> m = new GenericMessage2<string,string>(tableId, bet);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SIDE_SHOW_NordaVel_CARDS, m);
			}
		}
		
		/// <summary>
		/// Posts the platform alone; the case adds the game server Jid.
		/// </summary>
		public void getInAppProductList(string platform)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<string> m = new GenericMessage1<string>(platform);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_GET_INAPP_PRODUCTS_LIST, m);
			}
		}

		/// <summary>
		/// First of the two gifts-store steps. Its hash answer arrives on OnGetGiftsHashSuccess.
		/// </summary>
		public void getGiftsStoreHash()
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this,(int)JabberMessageType.MSG_GET_GIFTS_STORE_HASH, null);
			}
		}

		/// <summary>
		/// The hash string is passed to getGiftsStoreItems together with the Jid from
		/// base.getGameServer().
		/// </summary>
		public void getGiftsStoreItems(string giftsHash)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<string> m = new GenericMessage1<string>(giftsHash);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_GET_GIFTS_STORE_ITEMS, m);
			}
		}

		/// <summary>
		/// The task this starts gets no handlers. The outcome arrives only through
		/// OnBuyGiftSuccess/Error, from the listener InitListeners started.
		/// </summary>
		public void buyGiftItem(SendGiftInfo sendGiftInfo)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<SendGiftInfo> m = new GenericMessage1<SendGiftInfo>(sendGiftInfo);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_BUY_GIFT, m);
			}
		}

		/// <summary>
		/// The version string is passed to getVariationList with the game server Jid.
		/// </summary>
		public void getVariationModes(string version)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<string> m = new GenericMessage1<string>(version);
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_VARIATION_LIST, m);
			}
		}

		/// <summary>
		/// MSG_JOIN_VARIATION_TABLE has no case here and is passed to base.OnMessage.
		/// </summary>
		public void joinVariationTable(string platform, string version)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<string, string> m = new GenericMessage2<string,string>(platform, version);
				iMainThread_.Post(this, (int) JabberMessageType.MSG_JOIN_VARIATION_TABLE, m);
			}
		}

		/// <summary>
		/// MSG_SELECT_VARIATION has no case here either; base.OnMessage receives all four strings.
		/// </summary>
		public void selectVariation(string tableId, string variation, string platform, string version)
		{
			if (iMainThread_ != null)
			{
				GenericMessage4<string, string, string, string> m = new GenericMessage4<string, string,string,string>(tableId, variation,platform, version);
				iMainThread_.Post(this, (int) JabberMessageType.MSG_SELECT_VARIATION, m);
			}
		}

		/// <summary>
		/// Posts MSG_GET_CARD_DETAILS; that case starts GetCharacterDetailsTask, whose answer is
		/// OnGetCharacterSuccess/Error.
		/// </summary>
		public void getCharacterDetails()
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_CARD_DETAILS, null);
			}
		}

		/// <summary>
		/// Request counterpart of the pushed OnGameStuffReceived; its answer is
		/// OnGetGameStuffSuccess/Error.
		/// </summary>
		public void getGameStuff()
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_GAME_STUFF, null);
			}
		}

		/// <summary>
		/// Posts no payload; GetGameMessageTask is addressed to the game server.
		/// </summary>
		public void getGameMessage()
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_GAME_MESSAGE, null);
			}
		}

		/// <summary>
		/// The table Jid is passed directly to CancelRematch; no server Jid is added.
		/// </summary>
		public void cancelRematch(Jid tableId)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<Jid> m = new GenericMessage1<Jid>(tableId);
				iMainThread_.Post(this, (int)JabberMessageType.MSG_CANCEL_REMATCH, m);
			}
		}

		/// <summary>
		/// Posts no payload; GetArenaDetailTask is addressed to the game server.
		/// </summary>
		public void getArenaDetails() 
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_ARENA_DETAILS, null);
			}
		}

		/// <summary>
		/// Posts no payload; TutorialEndNotifire is addressed to the game server.
		/// </summary>
		public void getTutorialEnd()
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this, (int)JabberMessageType.MSG_GET_TUTORIAL_END, null);
			}
		}

		/// <summary>
		/// Both values are strings; the tip amount is not parsed before TipDealer receives it.
		/// </summary>
		public void tipDealer(string tableId, string tipAmount)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<string,string> m = new GenericMessage2<string,string>(tableId, tipAmount);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_TIP_DEALER, m);
			}
		}

		/// <summary>
		/// The index stays a string here. MSG_CHANGE_DEALER converts it with Convert.ToInt32, so
		/// "3" becomes 3, null becomes 0, and a non-numeric string throws FormatException on the
		/// main thread.
		/// </summary>
		public void changeDealer(string tableId, string dealerCost, string index)
		{
			if (iMainThread_ != null)
			{
				GenericMessage3<string,string,string> m = new GenericMessage3<string,string,string>(tableId, dealerCost, index);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_CHANGE_DEALER, m);
			}
		}

		/// <summary>
		/// The three strings reach PerformAction in the same order: tableId, playerId, action.
		/// </summary>
		public void setGameChatAction(string tableId, string playerId, string action)
		{
			if (iMainThread_ != null)
			{
				GenericMessage3<string,string,string> m = new GenericMessage3<string,string,string>(tableId, playerId, action);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_GAME_CHAT_ACTION, m);
			}
		}

		/// <summary>
		/// First step of the dealer store; the hash answer arrives on OnDealerStoreHashSuccess.
		/// </summary>
		public void getDealerStoreHash()
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this,(int)JabberMessageType.MSG_DEALER_STORE_HASH, null);
			}
		}

		/// <summary>
		/// The hash string goes to getDealerStoreItems with the server Jid converted to a string by
		/// Str().
		/// </summary>
		public void getDealerStoreItems(string storeHash)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<string> m = new GenericMessage1<string>(storeHash);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_DEALER_STORE_ITEMS, m);
			}
		}

		/// <summary>
		/// The jabberId string is the task's first argument and the game server Jid the second.
		/// </summary>
		public void getLeaderboardFriendTableInfo(string jabberId)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<string> m = new GenericMessage1<string>(jabberId);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_FRIEND_TABLE_INFO, m);
			}
		}

		/// <summary>
		/// First step of the theme store; the hash reaches OnThemeStoreHashSuccess through a
		/// lambda.
		/// </summary>
		public void getThemeStoreHash()
		{
			if (iMainThread_ != null)
			{
				iMainThread_.Post(this,(int)JabberMessageType.MSG_GET_THEME_STORE_HASH, null);
			}
		}

		/// <summary>
		/// Sends the theme hash string with the game server Jid.
		/// </summary>
		public void getThemeStoreItems(string themeHash)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<string> m = new GenericMessage1<string>(themeHash);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_GET_THEME_STORE_ITEMS, m);
			}
		}

		/// <summary>
		/// The int index is carried unconverted in GenericMessage2&lt;string,int&gt; and passed to
		/// PurchaseTheme.
		/// </summary>
		public void purchaseTheme(string tableId, int index)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<string,int> m = new GenericMessage2<string,int>(tableId, index);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_PURCHASE_THEME, m);
			}
		}
		#endregion
		
		#region Listeneres

		/// <summary>
		/// The base class's own listeners start first. Then each game listener is bound to
		/// iXmppClient_, given its relay method and started. No task reference is kept in a field.
		/// </summary>
		protected override void InitListeners()
		{
			// Must run before the game listeners so the base class's listeners are registered as
			// well.
			base.InitListeners();

			// Starts the friend-invitation listener; each invitation reaches
			// OnFriendInvitationReceived.
			FriendInvitationListenerTask friendInvitationTask_ = new FriendInvitationListenerTask(iXmppClient_);
			friendInvitationTask_.OnFriendInvitationReceived += new EventHandler<GenericEventArgs5<string, string, string, string, bool>>(FriendInvitationReceived);
			friendInvitationTask_.Start();

			// Starts the listener for cancelled invites; each cancellation reaches
			// OnFriendInvitationCancelReceived.
			InviteCancellReceivedListentask inviteCancelTask_ = new InviteCancellReceivedListentask(iXmppClient_);
			inviteCancelTask_.onInviteCancellReceived += new EventHandler<GenericEventArgs1<string>>(FriendInvitationCancelReceived);
			inviteCancelTask_.Start();

			LeaderPlayerListenerTask leaderPlayerTask_ = new LeaderPlayerListenerTask(iXmppClient_);
			leaderPlayerTask_.OnLeaderPlayerReceived += new EventHandler<GenericEventArgs2<string, string>>(LeaderPlayerReceived);
			leaderPlayerTask_.Start();

			MoneyDistributionListenerTask moneyDistributionTask_ = new MoneyDistributionListenerTask(iXmppClient_);
			moneyDistributionTask_.OnMoneyDistributionReceived += new EventHandler<GenericEventArgs1<MoneyDistributionStruct>>(MoneyDistributionReceived);
			moneyDistributionTask_.Start();

			PlayerTurnListenerTask playerTurnTask_ = new PlayerTurnListenerTask(iXmppClient_);
			playerTurnTask_.OnPlayerTurnReceived += new EventHandler<GenericEventArgs1<NordaVelPlayerTurnStruct>>(PlayerTurnReceived);
			playerTurnTask_.Start();

			RefreshLeaderBoardListenerTask refreshBoardTask_ = new RefreshLeaderBoardListenerTask(iXmppClient_);
			refreshBoardTask_.OnUpdateLeaderBoardReceived += new EventHandler<GenericEventArgs1<bool>>(UpdateLBReceived);
			refreshBoardTask_.Start();

			PlayerUpdateMoneyListenerTask playerUpdateMoneyTask_ = new PlayerUpdateMoneyListenerTask(iXmppClient_);
			playerUpdateMoneyTask_.OnPlayerUpdateMoneyReceived += new EventHandler<GenericEventArgs1<PlayerInfoData>>(PlayerUpdateMoneyReceived);
			playerUpdateMoneyTask_.Start();

			// Offers pushed by the server reach OnOfferReceived through offerReceived.
			OfferReceiveListener MoneyRecievingTask = new OfferReceiveListener(iXmppClient_);
			MoneyRecievingTask.offerReceived += new EventHandler<GenericEventArgs1<OfferReceivedData>>(offerReceived);
			MoneyRecievingTask.Start();

			AchievementDoneListenerTask achievementCompleteTask_ = new AchievementDoneListenerTask(iXmppClient_);
			achievementCompleteTask_.OnPlayerAchievementCompReceived += new EventHandler <GenericEventArgs1<List<CompleteAchievementInfoStruct>>>(AchievementCompleteReceived);
			achievementCompleteTask_.Start();

			TableInformationListenerTask tableInfoTask_ = new TableInformationListenerTask(iXmppClient_);
			tableInfoTask_.OnTableInformationReceived += new EventHandler<GenericEventArgs1<NordaVelTableInfoStruct>>(TableInformationReceived);
			tableInfoTask_.Start();

			// One listener with two events: seat updates and table leaves each get their own
			// relay.
			TableUpdateListenerTask tableUpdateTask_ = new TableUpdateListenerTask(iXmppClient_);
			tableUpdateTask_.OnTableLeaveReceived += new EventHandler<GenericEventArgs2<string, string>>(TableLeaveReceived);
			tableUpdateTask_.OnTableSeatUpdateReceived += new EventHandler<GenericEventArgs3<string, SeatInfoStruct, bool>>(TableSeatUpdateReceived);
			tableUpdateTask_.Start();

			NordaVelWinnerListenerTask winnerTask_ = new NordaVelWinnerListenerTask(iXmppClient_);
			winnerTask_.OnWinnerReceived += new EventHandler<GenericEventArgs1<NordaVelResultStruct>>(WinnerReceived);
			winnerTask_.Start();

			// The gift purchase result comes through this listener, not through the
			// BuyGiftItemTask started in MSG_BUY_GIFT.
			BuyGiftItemResponseListenerTask bgiRLTask = new BuyGiftItemResponseListenerTask(iXmppClient_);
			bgiRLTask.OnBuyGiftError += new EventHandler(BuyGiftError);
			bgiRLTask.OnBuyGiftSuccess += new EventHandler<GenericEventArgs1<string>>(BuyGiftSuccess);
			bgiRLTask.Start();

			ReceiveGiftItemListenerTask receiveGiftTask_ = new ReceiveGiftItemListenerTask(iXmppClient_);
			receiveGiftTask_.OnRecvGiftItemSuccess += new EventHandler<GenericEventArgs3<string, string, int>>(RecvGiftItemSuccess);
			receiveGiftTask_.Start();

			// A second turn listener, separate from playerTurnTask_ above; its pushes go to
			// OnPlayerTurnUpdateReceived.
			PlayerTurnUpdateListenerTask playerTurnUpdateTask_ = new PlayerTurnUpdateListenerTask(iXmppClient_);
			playerTurnUpdateTask_.OnPlayerTurnUpdateReceived += new EventHandler<GenericEventArgs1<NordaVelPlayerTurnStruct>>(PlayerTurnUpdateReceived);
			playerTurnUpdateTask_.Start();

			TablePlayerMoneyUpdateListenerTask tableplayerMoneyTask_ = new TablePlayerMoneyUpdateListenerTask(iXmppClient_);
			tableplayerMoneyTask_.OnTablePlayerMoneyUpdateReceived += new EventHandler<GenericEventArgs3<string, string, string>>(TablePlayerMoneyUpdateReceived);
			tableplayerMoneyTask_.Start();

			TournamentInfoListenerTask tournamentInfoTask_ = new TournamentInfoListenerTask(iXmppClient_);
			tournamentInfoTask_.OnTournamentUpdateInfoReceived += new EventHandler<GenericEventArgs1<TournamentInfoStruct>>(TournamentInfoReceived);
			tournamentInfoTask_.Start();

			ButtonsOrderListenerTask buttonOrderTask_ = new ButtonsOrderListenerTask(iXmppClient_);
			buttonOrderTask_.OnGetButtonsIndexReceived += new EventHandler<GenericEventArgs1<List<NordaVelButtonsOrderStruct>>>(GetButtonsIndexReceived);
			buttonOrderTask_.Start();

			// Admin notifications are relayed to the IncomingServerNotification event.
			ServerNotificationListenerTask serverNotificationTask_ = new ServerNotificationListenerTask(iXmppClient_);
			serverNotificationTask_.IncomingServerNotification += new EventHandler<GenericEventArgs1<AdminMessageStruct>>(OnIncomingServerNotification);
			serverNotificationTask_.Start();

			RematchInviteCancellReceivedListentask RematchCancelTask_ = new RematchInviteCancellReceivedListentask(iXmppClient_);
			RematchCancelTask_.onRematchCancellReceived += new EventHandler<GenericEventArgs1<string>>(RematchCancellReceived);
			RematchCancelTask_.Start();

			PlayerSpawnListnerTask playerSpawnTask_ = new PlayerSpawnListnerTask(iXmppClient_);
			playerSpawnTask_.OnPlayerSpawnReceived += new EventHandler<GenericEventArgs1<PlayerSpawnInfo>>(PlayerSpawnReceived);
			playerSpawnTask_.Start();

			// Pushed time values reach OnTimeyncSpawnReceived through GameTimeSyncReceived.
			TimeSyncListenerTask syncTime_ = new TimeSyncListenerTask(iXmppClient_);
			syncTime_.OnTimeSyncReceived += new EventHandler<GenericEventArgs1<int>>(GameTimeSyncReceived);
			syncTime_.Start();

			StartGameListnerTask startGameTask_ = new StartGameListnerTask(iXmppClient_);
			startGameTask_.OnGameStartReceived += new EventHandler<GenericEventArgs1<GameStartStruct>>(GameStartSpawnReceived);
			startGameTask_.Start();

			// GameStuffTask is used here as a listener for pushed GameStuffInfo. The getGameStuff
			// request uses a different task, GetGameStuffTask.
			GameStuffTask gameStuff_ = new GameStuffTask(iXmppClient_);
			gameStuff_.OnGameStuffReceived += new EventHandler<GenericEventArgs1<GameStuffInfo>>(GameStuffReceived);
			gameStuff_.Start();

			UpdateCardListener cardSyncTask_ = new UpdateCardListener(iXmppClient_);
			cardSyncTask_.OnUpgradeCardReceived += new EventHandler<GenericEventArgs1<UpgradeCardInfoStruct>>(UpgradeCardReceived);
			cardSyncTask_.Start();

			SpellReceivedListnerTask spellReceivedTask_ = new SpellReceivedListnerTask(iXmppClient_);
			spellReceivedTask_.OnPlayerSpellReceived += new EventHandler<GenericEventArgs1<SpellReceivedInfoStruct>>(PlayerSpellReceived);
			spellReceivedTask_.Start();

			ArenaChangedListnerTask arenaChangedTask_ = new ArenaChangedListnerTask(iXmppClient_);
			arenaChangedTask_.OnPlayerArenaChangedReceived += new EventHandler<GenericEventArgs1<ArenaChangedStruct>>(ArenaChangedReceived);
			arenaChangedTask_.Start();

			// Play-again stanzas pushed by the server reach OnPlayAgain, separately from this
			// client's own PlayAgain request results.
			PlayAgainListenerTask playAgainTask_ = new PlayAgainListenerTask(iXmppClient_);
			playAgainTask_.OnPlayAgain += new EventHandler<GenericEventArgs2<Jid, string>>(PlayAgainReceived);
			playAgainTask_.Start();

		}

		/// <summary>
		/// Every relay below follows this shape. The event is copied to a local before the null
		/// check, so a handler removed between the check and the call cannot cause a
		/// NullReferenceException. The task's sender is replaced by this, and the args object
		/// passes through unchanged.
		/// </summary>
		private void GetLeaderboardFriendInfoError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnGetLeaderboardFriendInfoError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void GetLeaderboardFriendInfoSuccess(object sender, GenericEventArgs1<PlayerTableInfo> e)
		{
			EventHandler<GenericEventArgs1<PlayerTableInfo>> handler = OnGetLeaderboardFriendInfoSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void SyncGoogleAccountSuccess(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnSyncGoogleAccountSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void SyncGoogleAccountError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnSyncGoogleAccountError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void SyncGameCenterAccountSuccess(object sender, GenericEventArgs1<GameCenterResponseData> e)
		{
			EventHandler<GenericEventArgs1<GameCenterResponseData>> handler = OnSyncGameCenterAccountSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void SyncGameCenterAccountError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnSyncGameCenterAccountError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		/// <summary>
		/// Logs at error level on the success path; the log does not change whether or how the
		/// event is raised.
		/// </summary>
		private void AssociateFBSuccess(object sender, GenericEventArgs1<string> e)
		{

			Debug.LogError(" From OGJ : AssociateFBSuccess >>> ");
			EventHandler<GenericEventArgs1<string>> handler = OnAssoFBSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void AssociateFBError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnAssoFBError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Plain EventHandler: the EventArgs from GetGiftStoreItemsTask pass through with no typed
		/// payload.
		/// </summary>
		private void GetGiftsItemsError(object sender, System.EventArgs e)
		{
			EventHandler handler = OnGetGiftsItemsError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void GetGiftsItemsSuccess(object sender, GenericEventArgs2<VirtualGiftsStore, string> e)
		{
			EventHandler<GenericEventArgs2<VirtualGiftsStore, string>> handler = OnGetGiftsItemsSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void GetGiftsHashError(object sender, System.EventArgs e)
		{
			EventHandler handler = OnGetGiftsHashError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void GetGiftsHashSuccess(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1< string> > handler = OnGetGiftsHashSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void GetVariationModeError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnGetVariationModeError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void GetButtonsIndexReceived(object sender, GenericEventArgs1<List<NordaVelButtonsOrderStruct>> e)
		{
			EventHandler<GenericEventArgs1<List<NordaVelButtonsOrderStruct>>> handler = OnGetButtonsIndexReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// This relay is named like an event, while the event it raises,
		/// IncomingServerNotification, has no On prefix.
		/// </summary>
		private void OnIncomingServerNotification(object sender , GenericEventArgs1<AdminMessageStruct> e)
		{
			EventHandler<GenericEventArgs1<AdminMessageStruct>> handler = IncomingServerNotification;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Raised for server pushes from PlayAgainListenerTask, and not for the result of the
		/// PlayAgain request below.
		/// </summary>
		private void PlayAgainReceived(object sender, GenericEventArgs2<Jid,string> e)
		{
			EventHandler<GenericEventArgs2<Jid,string>> handler = OnPlayAgain;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// A public request method placed among the relays. It posts the table Jid under
		/// MSG_PLAY_AGAIN, whose results come back on OnPlayAgainSuccess/Error.
		/// </summary>
		public void PlayAgain(Jid tableId)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<Jid> m = new GenericMessage1<Jid>(tableId);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_PLAY_AGAIN, m);
			}
		}

		private void RematchCancellReceived(object sender, GenericEventArgs1<string> e)
		{

			EventHandler<GenericEventArgs1<string>> handler = onRematchCancelReceived;
			if (handler != null)
			{
				handler(this,e);
			}
		}
		
		private void PlayerSpawnReceived(object sender, GenericEventArgs1<PlayerSpawnInfo> e)
		{
			EventHandler<GenericEventArgs1<PlayerSpawnInfo>> handler = OnPlayerSpawnReceived;
			if (handler != null)
			{
				handler(this,e);
			}
		}
		
		private void PlayerSpellReceived(object sender, GenericEventArgs1<SpellReceivedInfoStruct> e)
		{
			EventHandler<GenericEventArgs1<SpellReceivedInfoStruct>> handler = OnPlayerSpellReceived;
			if (handler != null)
			{
				handler(this,e);
			}
		}

		private void ArenaChangedReceived(object sender, GenericEventArgs1<ArenaChangedStruct> e)
		{
			EventHandler<GenericEventArgs1<ArenaChangedStruct>> handler = OnPlayerArenaChangedReceived;
			if (handler != null)
			{
				handler(this,e);
			}
		}

		/// <summary>
		/// Forwards pushed time values to the event spelled OnTimeyncSpawnReceived.
		/// </summary>
		private void GameTimeSyncReceived(object sender, GenericEventArgs1<int> e)
		{
			EventHandler<GenericEventArgs1<int>> handler = OnTimeyncSpawnReceived;
			if (handler != null)
			{
				handler(this,e);
			}
		}

		private void GameStartSpawnReceived(object sender, GenericEventArgs1<GameStartStruct> e)
		{
			EventHandler<GenericEventArgs1<GameStartStruct>> handler = OnGameStartSpawnReceived;
			if (handler != null)
			{
				handler(this,e);
			}
		}
		private void GameStuffReceived(object sender,GenericEventArgs1<GameStuffInfo> e)
		{
			EventHandler<GenericEventArgs1<GameStuffInfo>> handler = OnGameStuffReceived;
			if (handler != null)
			{
				handler(this,e);
			}
		}

		private void UpgradeCardReceived(object sender, GenericEventArgs1<UpgradeCardInfoStruct> e)
		{
			EventHandler<GenericEventArgs1<UpgradeCardInfoStruct>> handler = OnCardUpgradeReceived;
			if (handler != null)
			{
				handler(this,e);
			}
		}
		private void CharacterDestroySuccess(object sender,GenericEventArgs1<CharacterDestroyedInfo> e)
		{
			EventHandler<GenericEventArgs1<CharacterDestroyedInfo>> handler = OnCharacterDestroySuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void CharacterDestroyError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnCharacterDestroyError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		private void PlayerSpawnSuccess(object sender,GenericEventArgs1<PlayerSpawnInfo> e)
		{
			EventHandler<GenericEventArgs1<PlayerSpawnInfo>> handler = OnPlayerSpawnSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
						
		}
		private void PlayerSpawnError(object sender,GenericEventArgs1<PlayerSpawnErrorInfo> e)
		{
			EventHandler<GenericEventArgs1<PlayerSpawnErrorInfo>> handler = OnPlayerSpawnError;
			if (handler != null)
			{
				handler(this, e);
			}
						
		}
		private void CharacterSetToDefaultError(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnDefaultCharacterError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void CharacterSetToDefaultSuccess(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnDefaultCharacterSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// The log reads spawnInfo_.spellType before posting, so a null spawnInfo_ throws here
		/// whenever a main thread exists. The table Jid and the info are then posted for
		/// playerSpawnTask.
		/// </summary>
		public void sendSpawnPlayer(Jid tableId,PlayerSpawnInfo spawnInfo_)
		{
			if (iMainThread_ != null)
			{
				Debug.Log("striker shot in jabber "+spawnInfo_.spellType);
				GenericMessage2<Jid,PlayerSpawnInfo> m = new GenericMessage2<Jid,PlayerSpawnInfo>(tableId,spawnInfo_);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SEND_PLAYER_SPAWN, m);
			}
		}

		/// <summary>
		/// The default-cards string goes to CharacterDeckSelectTask with the Jid from
		/// base.getGameServer().
		/// </summary>
		public void sendCharacterSetToDefault(string defaultCardsStr)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<string> m = new GenericMessage1<string>(defaultCardsStr);
				iMainThread_.Post(this, (int)JabberMessageType.MSG_SEND_CHARACTER_TO_DEFAULT, m);
			}
		}

		/// <summary>
		/// Posts under MSG_SAVE_CHARACTER, the same ID sendSaveCharacter uses. Both methods
		/// therefore lead to the same SaveCharacterTask path and results.
		/// </summary>
		public void sendSavedCharacter(Jid tableId,SaveCharacterStruct spawnInfo_)
		{
			if (iMainThread_ != null)
			{
				Debug.Log("striker shot in jabber "+spawnInfo_.spellType);
				GenericMessage2<Jid,SaveCharacterStruct> m = new GenericMessage2<Jid,SaveCharacterStruct>(tableId,spawnInfo_);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SAVE_CHARACTER, m);
			}
		}

		private void CharacterSaveSuccess(object sender,GenericEventArgs1<SaveCharacterStruct> e)
		{
			EventHandler<GenericEventArgs1<SaveCharacterStruct>> handler = OnPlayerSaveSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
			
		}
		private void CharacterSaveError(object sender,GenericEventArgs1<PlayerSpawnErrorInfo> e)
		{
			EventHandler<GenericEventArgs1<PlayerSpawnErrorInfo>> handler = OnPlayerSaveError;
			if (handler != null)
			{
				handler(this, e);
			}
			
		}

		/// <summary>
		/// Same ID and same message shape as sendSavedCharacter, and the same null precondition on
		/// spawnInfo_ through the log.
		/// </summary>
		public void sendSaveCharacter(Jid tableId,SaveCharacterStruct spawnInfo_)
		{
			if (iMainThread_ != null)
			{
				Debug.Log("striker shot in jabber "+spawnInfo_.spellType);
				GenericMessage2<Jid,SaveCharacterStruct> m = new GenericMessage2<Jid,SaveCharacterStruct>(tableId,spawnInfo_);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SAVE_CHARACTER, m);
			}
		}

		/// <summary>
		/// Both the table Jid and the info are posted, but MSG_SEND_CHARACTER_DESTROYED forwards
		/// only the info and addresses the task to the game server.
		/// </summary>
		public void sendCharacterDestroyed(Jid tableId,CharacterDestroyedInfo spawnInfo_)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<Jid, CharacterDestroyedInfo> m = new GenericMessage2<Jid, CharacterDestroyedInfo>(tableId, spawnInfo_);
				iMainThread_.Post (this, (int)JabberMessageType.MSG_SEND_CHARACTER_DESTROYED, m);
			}
		}

		/// <summary>
		/// The table Jid and the time string are passed unchanged to sendSyncTime; no server Jid is
		/// added.
		/// </summary>
		public void setTimeSyncToServer(Jid tableId,string time_)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<Jid,string> m = new GenericMessage2<Jid,string>(tableId,time_);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SEND_TIME_SYNC_SERVER, m);
			}
		}

		/// <summary>
		/// The character id goes to sendUpgradeCharacter with the game server Jid. Its result is
		/// OnUpgradeCardSuccess/Error.
		/// </summary>
		public void setUpgradeCharacterToServer(string characterId)
		{
			if (iMainThread_ != null)
			{
				GenericMessage1<string> m = new GenericMessage1<string>(characterId);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SEND_CHARACTER_UPGRADE, m);
			}
		}

		/// <summary>
		/// The table Jid and the diamonds count are passed to BuySaveCharacterSlotTask through a
		/// method named sendBuySpell.
		/// </summary>
		public void setBuySaveCharSloToServer(Jid tableId,int diamondSpent)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<Jid,int> m = new GenericMessage2<Jid,int>(tableId,diamondSpent);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SEND_BUY_SAVE_CHARACTER_SLOT, m);
			}
		}

		/// <summary>
		/// The table Jid and the diamonds count go to BuySpellNotifierTask.sendBuySpell.
		/// </summary>
		public void setBuySpellToServer(Jid tableId,int diamondSpent)
		{
			if (iMainThread_ != null)
			{
				GenericMessage2<Jid,int> m = new GenericMessage2<Jid,int>(tableId,diamondSpent);
				iMainThread_.Post(this,(int)JabberMessageType.MSG_SEND_BUY_SPELL, m);
			}
		}

		private void PlayAgainSuccess(object sender, GenericEventArgs1<Jid> e)
		{
			EventHandler<GenericEventArgs1<Jid>> handler = OnPlayAgainSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void PlayAgainError(object sender, GenericEventArgs2<Jid,string> e)
		{
			EventHandler<GenericEventArgs2<Jid,string>> handler = OnPlayAgainError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void SendSyncTimeSuccess(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnTimeSyncSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
			
		}
		private void SendSyncTimeError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnTimeSyncError;
			if (handler != null)
			{
				handler(this, e);
			}
			
		}
		/// <summary>
		/// Logs at error level on every upgrade success before relaying.
		/// </summary>
		private void SendUpgradeCardSuccess(object sender, GenericEventArgs1<UpgradeCardInfoStruct> e)
		{
			Debug.LogError("SendUpgradeCardSuccess ");
			EventHandler<GenericEventArgs1<UpgradeCardInfoStruct>> handler = OnUpgradeCardSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
			
		}
		private void SendUpgradeCardError(object sender, GenericEventArgs2<string,bool> e)
		{
			EventHandler<GenericEventArgs2<string,bool>> handler = OnUpgradeCardError;
			if (handler != null)
			{
				handler(this, e);
			}
			
		}
		private void SendBuySaveCharSlotSuccess(object sender, GenericEventArgs1<int> e)
		{
			EventHandler<GenericEventArgs1<int>> handler = OnBuySaveCharSlotSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
			
		}
		private void SendBuySaveCharSlotError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnBuySaveCharSlotError;
			if (handler != null)
			{
				handler(this, e);
			}
			
		}
		private void SendBuySpellSuccess(object sender, GenericEventArgs1<int> e)
		{
			EventHandler<GenericEventArgs1<int>> handler = OnBuySpellSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
			
		}
		
		private void SendBuySpellError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnBuySpellError;
			if (handler != null)
			{
				handler(this, e);
			}
			
		}


		private void SendPurchaseCoinSuccess(object sender, GenericEventArgs1<PurchaseCoinFromGemsStruct> e)
		{
			EventHandler<GenericEventArgs1<PurchaseCoinFromGemsStruct>> handler = OnPurchaseCoinSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
			
			
		}
		
		private void SendPurchaseCoinError(object sender, GenericEventArgs1<PurchaseCoinFromGemsStruct> e)
		{
			EventHandler<GenericEventArgs1<PurchaseCoinFromGemsStruct>> handler = OnPurchaseCoinError;
			if (handler != null)
			{
				handler(this, e);
			}
			
			
		}

		private void SendWatchVedioSuccess(object sender, GenericEventArgs2<string,string> e)
		{
			EventHandler<GenericEventArgs2<string,string>> handler = OnWatchVedioSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
			
			
		}
		
		private void SendWatchVedioError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnWatchVedioError;
			if (handler != null)
			{
				handler(this, e);
			}
			
			
		}
		
		private void SendPurchaseCharacterSuccess(object sender, GenericEventArgs1<ConsumeCharacterProductStruct> e)
		{
			EventHandler<GenericEventArgs1<ConsumeCharacterProductStruct>> handler = OnPurchaseCharacterSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
			
			
		}
		
		private void SendPurchaseCharacterError(object sender, GenericEventArgs1<PurchaseCharacterErrorStruct> e)
		{
			EventHandler<GenericEventArgs1<PurchaseCharacterErrorStruct>> handler = OnPurchaseCharacterError;
			if (handler != null)
			{
				handler(this, e);
			}
			
			
		}
		
		private void SendPurchaseChestSuccess(object sender, GenericEventArgs1<ConsumeChestProductStruct> e)
		{
			EventHandler<GenericEventArgs1<ConsumeChestProductStruct>> handler = OnPurchaseChestSuccess;
			if (handler != null)
			{
				handler(this, e);
			}


		}
		
		private void SendPurchaseChestError(object sender, GenericEventArgs2<string,bool> e)
		{
			EventHandler<GenericEventArgs2<string,bool>> handler = OnPurchaseChestError;
			if (handler != null)
			{
				handler(this, e);
			}


		}


		private void VariationModeSelectionReceived(object sender, GenericEventArgs1<SelectedVariation> e)
		{
			EventHandler<GenericEventArgs1<SelectedVariation>> handler = OnVariationModeSelectionReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void JoinVariationTableSuccess(object sender, System.EventArgs e)
		{
			EventHandler handler = OnJoinVariationTableSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void JoinVariationTableError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnJoinVariationTableError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void SelectVariationSuccess(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnSelectVariationSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void SelectVariationError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnSelectVariationError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void ChooseVariation(object sender, GenericEventArgs1<ChooseVariationStruct> e)
		{
			EventHandler<GenericEventArgs1<ChooseVariationStruct>> handler = OnChooseVariation;

			if (handler != null)
			{
				handler(this, e);
			}
		}
		private void GetVariationModeSuccess(object sender, GenericEventArgs1<List<Variation>> e)
		{
			EventHandler<GenericEventArgs1<List<Variation>>> handler = OnGetVariationModeSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void GetInAppProductList(object sender, GenericEventArgs1<InAppProductStruct> e)
		{
			EventHandler<GenericEventArgs1<InAppProductStruct>> handler = OnGetInAppProductList;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void SideShowReplyError(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnSideShowReplyError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void SideShowReplySuccess(object sender, GenericEventArgs4<string, string, string, bool> e)
		{
			EventHandler<GenericEventArgs4<string, string, string, bool>> handler = OnSideShowReplySuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void SideShowError(object sender, GenericEventArgs3<string, string, string> e)
		{
			EventHandler<GenericEventArgs3<string, string, string>> handler = OnSideShowError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void SideShowSuccess(object sender, GenericEventArgs4<string, string, string, string> e)
		{
			EventHandler<GenericEventArgs4<string, string, string, string>> handler = OnSideShowSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		private void ShowError(object sender, GenericEventArgs3<string, string, string> e)
		{
			EventHandler<GenericEventArgs3<string, string, string>> handler = OnShowError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		private void ShowSuccess(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnShowSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void SelectDesiredSeatError(object sender, GenericEventArgs3<string, string, string> e)
		{
			EventHandler<GenericEventArgs3<string, string, string>> handler = OnSelectDesiredSeatError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		private void SelectDesiredSeatSuccess(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnSelectDesiredSeatSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		private void SeeMyCardsError(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnSeeMyCardsError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		private void SeeMyCardsSuccess(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnSeeMyCardsSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		private void ReplyInviteToPrivateTableError(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnReplyInviteToPrivateTableError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		private void ReplyInviteToPrivateTableSuccess(object sender, GenericEventArgs1<InviteReply> e)
		{
			EventHandler<GenericEventArgs1< InviteReply> >handler = OnReplyInviteToPrivateTableSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void PlayerStandUpFromTableError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnPlayerStandUpFromTableError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void PlayerStandUpFromTableSuccess(object sender, GenericEventArgs2<string, bool> e)
		{
			EventHandler<GenericEventArgs2<string, bool>> handler = OnPlayerStandUpFromTableSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void PlayerLeaveTableError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnPlayerLeaveTableError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void PlayerLeaveTableSuccess(object sender, GenericEventArgs1<PlayerLeaveStruct> e)
		{
			EventHandler<GenericEventArgs1<PlayerLeaveStruct>> handler = OnPlayerLeaveTableSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void PlayerBetSetError(object sender, GenericEventArgs3<string, string, string> e)
		{
			EventHandler<GenericEventArgs3<string, string, string>> handler = OnPlayerBetSetError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		private void PlayerBetSetSuccess(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnPlayerBetSetSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		/// <summary>
		/// Both join relays log at error level whatever the outcome; control flow is the same as
		/// the other relays.
		/// </summary>
		private void JoinError(object sender, GenericEventArgs3<string, bool, bool> e)
		{
			Debug.LogError("JoinError");
			EventHandler<GenericEventArgs3<string, bool, bool>> handler = OnJoinError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void JoinSuccess(object sender, GenericEventArgs1<string> e)
		{
			Debug.LogError("JoinSuccess");
			EventHandler<GenericEventArgs1<string>> handler = OnJoinSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void CancelJoinError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnCancelJoinError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void CancelJoinSuccess(object sender, GenericEventArgs1<string> e)
		{
			Debug.LogError("CancelJoinSuccess");
			EventHandler<GenericEventArgs1<string>> handler = OnCancelJoinSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void JoinTournamentSuccess(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnJoinTournamentSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void JoinTournamentError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnJoinTournamentError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void InviteFriendsToPrivateTableError(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnInviteFriendsToPrivateTableError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void InviteFriendsToPrivateTableSuccess(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnInviteFriendsToPrivateTableSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void LevelListError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnLevelListError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void LevelListSuccess(object sender, GenericEventArgs1<List<NordaVelLevelStruct>> e)
		{
			EventHandler<GenericEventArgs1<List<NordaVelLevelStruct>>> handler = OnLevelListSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void GetCharacterError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnGetCharacterError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void GetCharacterSuccess(object sender, GenericEventArgs2<List<NordaVelCharacterDetailsStruct>,string> e)
		{
			EventHandler<GenericEventArgs2<List<NordaVelCharacterDetailsStruct>,string>> handler = OnGetCharacterSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void GetArenaDetailError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnGetArenaDetailError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void GetArenaDetailSuccess(object sender, GenericEventArgs1<List<GetArenaDetailStruct>> e)
		{
			EventHandler<GenericEventArgs1<List<GetArenaDetailStruct>>> handler = OnGetArenaDetailSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void GetTutorialEndError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnGetTutorialEndError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void GetTutorialEndSuccess(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnGetTutorialEndSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void GetGameStuffError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnGetGameStuffError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void GetGameStuffSuccess(object sender, GenericEventArgs1<GameStuffData> e)
		{
			EventHandler<GenericEventArgs1<GameStuffData>> handler = OnGetGameStuffSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void GetGameMessageError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnGetGameMessageError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void GetGameMessageSuccess(object sender, GenericEventArgs1<GetGameMessageStruct> e)
		{
			EventHandler<GenericEventArgs1<GetGameMessageStruct>> handler = OnGetGameMessageSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void GetCancleRematchError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnCancelRematchError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void GetCancleRematchSuccess(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnCancelRematchSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void GetLeaderBoardError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnGetLeaderBoardError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void GetLeaderBoardSuccess(object sender, GenericEventArgs1<List<LeaderboardItemInfo>> e)
		{
			EventHandler<GenericEventArgs1<List<LeaderboardItemInfo>>> handler = OnGetLeaderBoardSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void GetAchievementDataError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnGetAchievementDataError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void GetAchievementDataSuccess(object sender, GenericEventArgs1<List<AcheivementDetailInfoStruct>> e)
		{
			EventHandler <GenericEventArgs1<List<AcheivementDetailInfoStruct>>> handler = OnGetAchievementDataSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void ClaimAchievementError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnClaimAchievementError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	
		private void ClaimAchievementSuccess(object sender, GenericEventArgs2<string, long> e)
		{
			EventHandler<GenericEventArgs2<string, long>> handler = OnClaimAchievementSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void ClaimVideoAdError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnClaimVideoAdError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ClaimVideoAdSuccess(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnClaimVideoAdSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void PlayerInfoError(object sender, GenericEventArgs1<GetPlayerInfoTaskData> e)
		{
			EventHandler<GenericEventArgs1<GetPlayerInfoTaskData>> handler = OnPlayerInfoError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void PlayerInfoSuccess(object sender, GenericEventArgs1<GetPlayerInfoTaskData> e)
		{
			EventHandler<GenericEventArgs1<GetPlayerInfoTaskData>> handler = OnPlayerInfoSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ChestInfoError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnChestInfoError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ChestInfoSuccess(object sender, GenericEventArgs1<ChestInfoTaskData> e)
		{
			EventHandler<GenericEventArgs1<ChestInfoTaskData>> handler = OnChestInfoSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void OpenChestError(object sender, GenericEventArgs2<string, bool> e)
		{
			EventHandler<GenericEventArgs2<string, bool>> handler = OnOpenChestError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void OpenChestSuccess(object sender, GenericEventArgs1<OpenChestTaskData> e)
		{
			EventHandler<GenericEventArgs1<OpenChestTaskData>> handler = OnOpenChestSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void StartUnlockError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnStartUnlockError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		/// <summary>
		/// Logs in Unity rich-text green before raising OnStartUnlockSuccess.
		/// </summary>
		private void StartUnlockSuccess(object sender, GenericEventArgs1<string> e)
		{
			
			Debug.Log("<color=green>  jabber : StartUnlockSuccess  </color>   ");
			EventHandler<GenericEventArgs1<string>> handler = OnStartUnlockSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void GetInvitationListSuccess(object sender, GenericEventArgs1<List<GameInvitationData>> e)
		{
			EventHandler<GenericEventArgs1<List<GameInvitationData>>> handler = OnGetInvitationListSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void GetInvitationListError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnGetInvitationListError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void TipDealerError(object sender, GenericEventArgs1<GameDealerInfo> e)
		{
			EventHandler<GenericEventArgs1<GameDealerInfo>> handler = OnTipDealerError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void TipDealerSuccess(object sender, GenericEventArgs1<GameDealerInfo> e)
		{
			EventHandler<GenericEventArgs1<GameDealerInfo>> handler = OnTipDealerSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ChangeDealerError(object sender, GenericEventArgs3<string, string, string> e)
		{
			EventHandler<GenericEventArgs3<string, string, string>> handler = OnChangeDealerError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ChangeDealerSuccess(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnChangeDealerSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ChatActionError(object sender, GenericEventArgs1<GameChatActionStruct> e)
		{
			EventHandler<GenericEventArgs1<GameChatActionStruct>> handler = OnChatActionError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ChatActionSuccess(object sender, GenericEventArgs1<GameChatActionStruct> e)
		{
			EventHandler<GenericEventArgs1<GameChatActionStruct>> handler = OnChatActionSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void DealerStoreHashError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnDealerStoreHashError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void DealerStoreHashSuccess(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnDealerStoreHashSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void DealerStoreItemsRetrieveError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnDealerStoreItemsRetrieveError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void DealerStoreItemsRetrieveSuccess(object sender, GenericEventArgs1<GameDealerStoreStruct> e)
		{
			EventHandler<GenericEventArgs1<GameDealerStoreStruct>> handler = OnDealerStoreItemsRetrieveSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void BuyThemeError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnBuyThemeError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void BuyThemeSuccess(object sender, GenericEventArgs4<int, string, string, string> e)
		{
			EventHandler<GenericEventArgs4<int ,string, string, string>> handler = OnBuyThemeSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ThemeStoreItemsError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnThemeStoreItemsError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ThemeStoreItemsSuccess(object sender, GenericEventArgs2<string, VirtualThemeStore> e)
		{
			EventHandler<GenericEventArgs2<string, VirtualThemeStore>> handler = OnThemeStoreItemsSuccess;

			if (handler != null)
			{
				handler(this, e);
			}

		}
		
		private void ThemeStoreHashError(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnThemeStoreHashError;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ThemeStoreHashSuccess(object sender, GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnThemeStoreHashSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void TablePlayerMoneyUpdateReceived(object sender, GenericEventArgs3<string, string, string> e)
		{
			EventHandler<GenericEventArgs3<string, string, string>> handler = OnTablePlayerMoneyUpdateReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void TournamentInfoReceived(object sender, GenericEventArgs1<TournamentInfoStruct> e)
		{
			EventHandler<GenericEventArgs1<TournamentInfoStruct>> handler = OnTournamentInfoReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void PlayerTurnUpdateReceived(object sender, GenericEventArgs1<NordaVelPlayerTurnStruct> e)
		{
			EventHandler<GenericEventArgs1<NordaVelPlayerTurnStruct>> handler = OnPlayerTurnUpdateReceived;

			if (handler != null)
			{
				handler(this, e);
			}
			
		}

		private void RecvGiftItemSuccess(object sender , GenericEventArgs3<string, string, int> e)
		{
			EventHandler<GenericEventArgs3<string, string, int>> handler = OnRecvGiftItemSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
			
		}

		private void BuyGiftSuccess(object sender , GenericEventArgs1<string> e)
		{
			EventHandler<GenericEventArgs1<string>> handler = OnBuyGiftSuccess;
			if (handler != null)
			{
				handler(this, e);
			}
			
		}

		/// <summary>
		/// Plain EventHandler fed by BuyGiftItemResponseListenerTask; subscribers get no typed
		/// error data.
		/// </summary>
		private void BuyGiftError(object sender , System.EventArgs e)
		{
			EventHandler handler = OnBuyGiftError;
			if (handler != null)
			{
				handler(this, e);
			}
			
		}
	
		
		private void DistributeCardsReceived(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnDistributeCardsReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void TipDealerReceived(object sender, GenericEventArgs1<GameDealerInfo> e)
		{
			EventHandler<GenericEventArgs1<GameDealerInfo>> handler = OnTipDealerReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ChangeDealerReceived(object sender, GenericEventArgs1<GameDealerInfo> e)
		{
			EventHandler<GenericEventArgs1<GameDealerInfo>> handler = OnChangeDealerReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void DealerMessageReceived(object sender, GenericEventArgs1<GameDealerInfo> e)
		{
			EventHandler<GenericEventArgs1<GameDealerInfo>> handler = OnDealerMessageReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void WinnerReceived(object sender, GenericEventArgs1<NordaVelResultStruct> e)
		{
			EventHandler<GenericEventArgs1<NordaVelResultStruct>> handler = OnWinnerReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void SideShowResultReceived(object sender, GenericEventArgs1<NordaVelResultStruct> e)
		{
			EventHandler<GenericEventArgs1<NordaVelResultStruct>> handler = OnSideShowResultReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void SideShowReplyReceived(object sender, GenericEventArgs4<string, string, string, bool> e)
		{
			EventHandler<GenericEventArgs4<string, string, string, bool>> handler = OnSideShowReplyReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void SideShowReceived(object sender, GenericEventArgs5<string, string, string, string, long> e)
		{
			EventHandler<GenericEventArgs5<string, string, string, string, long>> handler = OnSideShowReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ShowResultReceived(object sender, GenericEventArgs1<NordaVelResultStruct> e)
		{
			EventHandler<GenericEventArgs1<NordaVelResultStruct>> handler = OnShowResultReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ShowReplyReceived(object sender, GenericEventArgs4<string, string, string, bool> e)
		{
			EventHandler<GenericEventArgs4<string, string, string, bool>> handler = OnShowReplyReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void ShowReceived(object sender, GenericEventArgs4<string, string, string, string> e)
		{
			EventHandler<GenericEventArgs4<string, string, string, string>> handler = OnShowReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void CardsSeenReceived(object sender, GenericEventArgs7<string, string, List<string>, int, int, int, ShowSideShowState> e)
		{
			EventHandler<GenericEventArgs7<string, string, List<string>, int, int, int, ShowSideShowState>> handler = OnCardsSeenReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void BootReceived(object sender, GenericEventArgs4<string, string, string, List<String>> e)
		{
			EventHandler<GenericEventArgs4<string, string, string, List<String>>> handler = OnBootReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void TableSeatUpdateReceived(object sender, GenericEventArgs3<string, SeatInfoStruct, bool> e)
		{
			EventHandler<GenericEventArgs3<string, SeatInfoStruct, bool>> handler = OnTableSeatUpdateReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void TableLeaveReceived(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnTableLeaveReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void TableInformationReceived(object sender, GenericEventArgs1<NordaVelTableInfoStruct> e)
		{
			EventHandler<GenericEventArgs1<NordaVelTableInfoStruct>> handler = OnTableInformationReceived;
			if (handler != null)
			{
				handler(this,e );
			}
		}
		
		/// <summary>
		/// Logs each pushed money update at error level before relaying.
		/// </summary>
		private void PlayerUpdateMoneyReceived(object sender, GenericEventArgs1<PlayerInfoData> e)
		{
			Debug.LogError("       PlayerUpdateMoneyReceived        ");
			EventHandler<GenericEventArgs1<PlayerInfoData>> handler = OnPlayerUpdateMoneyReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void offerReceived(object sender, GenericEventArgs1<OfferReceivedData> e)
		{
			Debug.LogError("       offerReceived        ");
			EventHandler<GenericEventArgs1<OfferReceivedData>> handler = OnOfferReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		/// <summary>
		/// Logs each completed-achievement push at error level before relaying.
		/// </summary>
		private void AchievementCompleteReceived(object sender, GenericEventArgs1<List<CompleteAchievementInfoStruct>> e)
		{
			//Achievements
			Debug.LogError("inside AchievementCompleteReceived >>>> ");
			EventHandler<GenericEventArgs1<List<CompleteAchievementInfoStruct>>> handler = OnPlayerAchievementCompleteReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void PlayerTurnReceived(object sender, GenericEventArgs1<NordaVelPlayerTurnStruct> e)
		{
			EventHandler<GenericEventArgs1<NordaVelPlayerTurnStruct>> handler = OnPlayerTurnReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void UpdateLBReceived(object sender, GenericEventArgs1<bool> e)
		{
			EventHandler<GenericEventArgs1<bool>> handler = OnUpdateLBReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void PlayerBetReceived(object sender, GenericEventArgs1<NordaVelBetInfoStruct> e)
		{
			EventHandler<GenericEventArgs1<NordaVelBetInfoStruct>> handler = OnPlayerBetReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		private void MoneyDistributionReceived(object sender, GenericEventArgs1<MoneyDistributionStruct> e)
		{
			EventHandler<GenericEventArgs1<MoneyDistributionStruct>> handler = OnMoneyDistributionReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void LeaderPlayerReceived(object sender, GenericEventArgs2<string, string> e)
		{
			EventHandler<GenericEventArgs2<string, string>> handler = OnLeaderPlayerReceived;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		private void FriendInvitationReceived(object sender ,GenericEventArgs5<string, string, string, string, bool> e) 
		{
			EventHandler<GenericEventArgs5<string, string, string, string, bool>> handler = OnFriendInvitationReceived;
			if (handler != null)
			{
				handler(this,e);
			}
		}

		private void FriendInvitationCancelReceived(object sender ,GenericEventArgs1<string> e) 
		{
			EventHandler<GenericEventArgs1<string>> handler = OnFriendInvitationCancelReceived;
			if (handler != null)
			{
				handler(this,e);
			}
		}

		private void CreatePriveteTableSuccess(object sender ,GenericEventArgs1<TableData> e) 
		{
			EventHandler<GenericEventArgs1<TableData>> handler = OnCreatePriveteTableSuccess;
			if (handler != null)
			{
				handler(this,e);
			}
		}
		
		private void CreatePriveteTableError(object sender ,GenericEventArgs3<string,bool,bool> e) 
		{
			EventHandler<GenericEventArgs3<string,bool,bool>> handler = OnCreatePriveteTableError;
			if (handler != null)
			{
				handler(this,e);
			}
		}

		/// <summary>
		/// Runs on the main thread for each posted message. The ID picks a case, pdata is cast to
		/// the generic shape its poster used, and a fresh task is built, subscribed, configured and
		/// started, with Start called last. A new task is created for every message. IDs with no
		/// case go to base.OnMessage.
		/// </summary>
		public override void OnMessage (libjingleCSharp.Source.talk_base.Message msg)
		{
			switch((JabberMessageType)msg.messageID)
			{
			// Reads no payload. The lambdas copy the task's data_ into the
			// GenericEventArgs1<string> that ThemeStoreHashSuccess and ThemeStoreHashError expect.
			case JabberMessageType.MSG_GET_THEME_STORE_HASH:
			{
				GetThemeStoreHashTask gethash = new GetThemeStoreHashTask(iXmppClient_);
				gethash.OnThemeStoreHashSuccess += (s, e) => ThemeStoreHashSuccess(s, new GenericEventArgs1<string>(e.data_));
				gethash.OnThemeStoreHashError += (s, e) => ThemeStoreHashError(s, new GenericEventArgs1<string>(e.data_));
				gethash.Timeout += new EventHandler(onTimeout);
				gethash.getThemeStoreHash(getGameServer());
				gethash.Start();
			}
			break;
			// The lambda copies data1_ and data2_ into a GenericEventArgs2<string,
			// VirtualThemeStore>, keeping the task's order of string first and store second.
			case JabberMessageType.MSG_GET_THEME_STORE_ITEMS:
			{
				GenericMessage1<string> m = (GenericMessage1<string> ) msg.pdata;
				GetThemeStoreItemsTask getItems = new GetThemeStoreItemsTask(iXmppClient_);
				getItems.OnThemeStoreItemsSuccess += (s, e) => ThemeStoreItemsSuccess(s, new GenericEventArgs2<string, VirtualThemeStore>(e.data1_, e.data2_));
				getItems.OnThemeStoreItemsError += (s, e) => ThemeStoreItemsError(s, new GenericEventArgs1<string>(e.data_));
				getItems.Timeout += new EventHandler(onTimeout);
				getItems.getThemeStoreItems(getGameServer(),m.Data);
				getItems.Start();
			}
			break;
			// Data is the string and Data2 the int index, exactly as purchaseTheme posted them.
			case JabberMessageType.MSG_PURCHASE_THEME:
			{
				GenericMessage2<string, int> m = (GenericMessage2<string, int>) msg.pdata;
				ThemePurchaseTask purchaseTheme = new ThemePurchaseTask(iXmppClient_);
				purchaseTheme.OnBuyThemeSuccess += new EventHandler<GenericEventArgs4<int ,string, string, string>>(BuyThemeSuccess);
				purchaseTheme.OnBuyThemeError += new EventHandler<GenericEventArgs1<string>>(BuyThemeError);
				purchaseTheme.Timeout += new EventHandler(onTimeout);
				purchaseTheme.PurchaseTheme(m.Data , m.Data2 );
				purchaseTheme.Start();
			}
				break;
			// The jabberId comes first and the server Jid second in getLeaderboardFriendInfo.
			case JabberMessageType.MSG_FRIEND_TABLE_INFO:
			{
				GenericMessage1<string> m = (GenericMessage1<string> ) msg.pdata;
				LeaderboardFriendInfoTask leaderboardFriendInfo = new LeaderboardFriendInfoTask(iXmppClient_);
				leaderboardFriendInfo.OnGetLeaderboardFriendInfoSuccess += new EventHandler<GenericEventArgs1<PlayerTableInfo>>(GetLeaderboardFriendInfoSuccess);
				leaderboardFriendInfo.OnGetLeaderboardFriendInfoError += new EventHandler<GenericEventArgs1<string>>(GetLeaderboardFriendInfoError);
				leaderboardFriendInfo.Timeout += new EventHandler(onTimeout);
				leaderboardFriendInfo.getLeaderboardFriendInfo(m.Data, getGameServer());
				leaderboardFriendInfo.Start();
			}
				break;
			// This task takes the server as a string, so getGameServer().Str() converts the Jid.
			case JabberMessageType.MSG_DEALER_STORE_ITEMS:
			{
				GenericMessage1<string> m =(GenericMessage1<string> ) msg.pdata;
				GetDealerStoreItemsTask dealerStoreTaskItems = new GetDealerStoreItemsTask(iXmppClient_);
				dealerStoreTaskItems.OnDealerStoreItemsRetrieveSuccess += new EventHandler<GenericEventArgs1<GameDealerStoreStruct>>(DealerStoreItemsRetrieveSuccess);
				dealerStoreTaskItems.OnDealerStoreItemsRetrieveError += new EventHandler<GenericEventArgs1<string>>(DealerStoreItemsRetrieveError);
				dealerStoreTaskItems.Timeout += new EventHandler(onTimeout);
				dealerStoreTaskItems.getDealerStoreItems(getGameServer().Str(), m.Data);
				dealerStoreTaskItems.Start();
			}
			break;
			// Also passes the server as a string via Str().
			case JabberMessageType.MSG_DEALER_STORE_HASH:
			{
				GetDealerStoreItemsHashTask dealerStoreTaskHash = new GetDealerStoreItemsHashTask(iXmppClient_);
				dealerStoreTaskHash.OnDealerStoreHashSuccess += new EventHandler<GenericEventArgs1<string>>(DealerStoreHashSuccess);
				dealerStoreTaskHash.OnDealerStoreHashError += new EventHandler<GenericEventArgs1<string>>(DealerStoreHashError);
				dealerStoreTaskHash.Timeout += new EventHandler(onTimeout);
				dealerStoreTaskHash.getDealerStoreItemsHash(getGameServer().Str());
				dealerStoreTaskHash.Start();
			}
			break;
			// Unpacks tableId, playerId and action in the posted order and passes them to
			// PerformAction unchanged.
			case JabberMessageType.MSG_GAME_CHAT_ACTION:
			{
				GenericMessage3<string,string,string> m = (GenericMessage3<string,string,string> ) msg.pdata;
				string tableId = m.Data;
				string playerId = m.Data2;
				string action = m.Data3;
				GameChatActionsTask chatActionTask = new GameChatActionsTask(iXmppClient_);
				chatActionTask.OnChatActionSuccess += new EventHandler<GenericEventArgs1<GameChatActionStruct>>(ChatActionSuccess);
				chatActionTask.OnChatActionError += new EventHandler<GenericEventArgs1<GameChatActionStruct>>(ChatActionError);
				chatActionTask.Timeout += new EventHandler(onTimeout);
				chatActionTask.PerformAction(tableId, playerId, action);
				chatActionTask.Start();
			}
			break;
			// Convert.ToInt32 turns the posted index string into an int: "2" gives 2 and null
			// gives 0. A non-numeric index throws FormatException here, before the task is
			// started.
			case JabberMessageType.MSG_CHANGE_DEALER:
			{
				GenericMessage3<string, string, string> m = (GenericMessage3<string, string, string>) msg.pdata;
				string tableId = m.Data;
				string amount = m.Data2;
				string index = m.Data3;
				GameChangeDealerTask changeDealerTask = new GameChangeDealerTask(iXmppClient_);
				changeDealerTask.OnChangeDealerSuccess += new EventHandler<GenericEventArgs2<string,string>>(ChangeDealerSuccess);
				changeDealerTask.OnChangeDealerError += new EventHandler<GenericEventArgs3<string,string,string>>(ChangeDealerError);
				changeDealerTask.Timeout += new EventHandler(onTimeout);
				changeDealerTask.ChangeDealer(tableId, amount, Convert.ToInt32(index));
				changeDealerTask.Start();
			}
			break;
			// Passes the table id and the tip amount as strings; the amount is not parsed here.
			case JabberMessageType.MSG_TIP_DEALER:
			{
				GenericMessage2<string, string> m = (GenericMessage2<string,string> ) msg.pdata;
				string tableId = m.Data;
				string amount = m.Data2;
				TipDealerTask tipDealerTask = new TipDealerTask(iXmppClient_);
				tipDealerTask.OnTipDealerSuccess += new EventHandler<GenericEventArgs1<GameDealerInfo>>(TipDealerSuccess);
				tipDealerTask.OnTipDealerError += new EventHandler<GenericEventArgs1<GameDealerInfo>>(TipDealerError);
				tipDealerTask.Timeout += new EventHandler(onTimeout);
				tipDealerTask.TipDealer(tableId,amount);
				tipDealerTask.Start();
			}
			break;
			// The message is TableData, platform, version; the task receives data, the server Jid,
			// platform and version in that order.
			case JabberMessageType.MSG_CREATE_TABLE :
			{
				GenericMessage3<TableData, string, string> m = (GenericMessage3<TableData, string, string>)msg.pdata;
				Jid to = getGameServer();
				string platform = m.Data2;
				string version = m.Data3;

				TableData data = m.Data;
				CreatePrivateNordaVelTableTask createPriveteGame = new CreatePrivateNordaVelTableTask(iXmppClient_);
				createPriveteGame.Timeout += new EventHandler(onTimeout);
				createPriveteGame.onCreatePriveteTableSuccess += new EventHandler<GenericEventArgs1<TableData>>(CreatePriveteTableSuccess);
				createPriveteGame.onCreatePriveteTableError += new EventHandler<GenericEventArgs3<string,bool,bool>>(CreatePriveteTableError);
				createPriveteGame.Timeout += new EventHandler(onTimeout);
				createPriveteGame.CreatePrivateNordaVelTable(data, to, platform,version);
				createPriveteGame.Start();
			}
			break;

			// The token is Data and goes to SyncWithGoogle ahead of the server Jid.
			case JabberMessageType.MSG_SYNC_GOOGLE:
			{
				GenericMessage3<string, string, string> m = (GenericMessage3<string, string, string>)msg.pdata;
				Jid to = getGameServer();
				string token = m.Data;
				string platform = m.Data2;
				string Version = m.Data3;

				SyncGoogleTask syncGoogle_ = new SyncGoogleTask(iXmppClient_);
				syncGoogle_.Timeout += new EventHandler(onTimeout);
				syncGoogle_.onSyncGoogleTaskSuccess += new EventHandler<GenericEventArgs1<string>>(SyncGoogleAccountSuccess);
				syncGoogle_.onSyncGoogleTaskError += new EventHandler<GenericEventArgs1<string>>(SyncGoogleAccountError);
				syncGoogle_.Timeout += new EventHandler(onTimeout);
				syncGoogle_.SyncWithGoogle(token, to, platform,Version);
				syncGoogle_.Start();
			}
			break;
			// Data to Data8 map in posting order to publicUrl, timeStamp, signature, salt,
			// playerId, platform, Version and bundleId. gameCenterCheck takes the server Jid
			// first, then these eight.
			case JabberMessageType.MSG_SYNC_GAMECENTER:
			{
				GenericMessage8<string , string, string, string, string, string, string, string> m = (GenericMessage8<string, string, string, string,string, string, string, string>)msg.pdata;
				Jid to = getGameServer();
				string publicUrl = m.Data;
				string timeStamp = m.Data2;
				string signature = m.Data3;
				string salt = m.Data4;
				string playerId = m.Data5;
				string platform = m.Data6;
				string Version = m.Data7;
				string bundleId = m.Data8;

				GameCenterCheckTask GameCenter = new GameCenterCheckTask(iXmppClient_);
				GameCenter.Timeout += new EventHandler(onTimeout);
				GameCenter.OnGameCenterSuccess += new EventHandler<GenericEventArgs1<GameCenterResponseData>>(SyncGameCenterAccountSuccess);
				GameCenter.OnGameCenterError += new EventHandler<GenericEventArgs1<string>>(SyncGameCenterAccountError);
				GameCenter.Timeout += new EventHandler(onTimeout);
				GameCenter.gameCenterCheck(to,publicUrl, timeStamp, signature, salt, playerId, platform, Version,bundleId);
				GameCenter.Start();
			}
			break;
			// The bool isLogOut leads the message and is passed first to AssociateFB, before the
			// token and the Jid.
			case JabberMessageType.MSG_ASSO_FB:
			{
				GenericMessage4<bool, string, string, string> m = (GenericMessage4<bool,string, string, string>)msg.pdata;
				Jid to = getGameServer();
				bool isLogOut = m.Data;
				string fbToken = m.Data2;
				string platform = m.Data3;
				string Version = m.Data4;

				AssociateFacebookNotifierTask AssocFacebook = new AssociateFacebookNotifierTask(iXmppClient_);
				AssocFacebook.Timeout += new EventHandler(onTimeout);
				AssocFacebook.onAssociateFacebookNotifierTaskSuccess += new EventHandler<GenericEventArgs1<string>>(AssociateFBSuccess);
				AssocFacebook.onAssociateFacebookNotifierTaskError += new EventHandler<GenericEventArgs1<string>>(AssociateFBError);
				AssocFacebook.Timeout += new EventHandler(onTimeout);
				AssocFacebook.AssociateFB(isLogOut, fbToken, to, platform , Version);
				AssocFacebook.Start();
			}
			break;
			// Reads no payload; GetInvitationList is addressed to the game server.
			case JabberMessageType.MSG_GET_INVITATIONLIST :
			{
				Jid to = getGameServer();

				GetInvitationListTask invitationlist = new GetInvitationListTask(iXmppClient_);
				invitationlist.OnGetInvitationListSuccess += new EventHandler<GenericEventArgs1<List<GameInvitationData>>>(GetInvitationListSuccess);
				invitationlist.OnGetInvitationListError += new EventHandler<GenericEventArgs1<string>>(GetInvitationListError);
				invitationlist.Timeout += new EventHandler(onTimeout);
				invitationlist.GetInvitationList(to);
				invitationlist.Start();
			}
			break;
			// The Jid in Data becomes the recipient, and the string in Data2, stored in tableId_,
			// goes to GetPlayerInfo as its second argument.
			case JabberMessageType.MSG_GET_PLAYER_INFO :
			{
				GenericMessage2<Jid, string> m = (GenericMessage2<Jid, string>) msg.pdata;
				Jid to = m.Data;
				string tableId_ = m.Data2;

				GetPlayerInfoTask GetPlayer = new GetPlayerInfoTask(iXmppClient_);
				GetPlayer.OnPlayerInfoSuccess += new EventHandler<GenericEventArgs1<GetPlayerInfoTaskData>>(PlayerInfoSuccess);
				GetPlayer.OnPlayerInfoError += new EventHandler<GenericEventArgs1<GetPlayerInfoTaskData>>(PlayerInfoError);
				GetPlayer.Timeout += new EventHandler(onTimeout);
				GetPlayer.GetPlayerInfo(to, tableId_);
				GetPlayer.Start();
			}
			break;
			
			case JabberMessageType.MSG_GET_CHEST_INFO :
			{
				Jid to = getGameServer();

				GetChestInfoTask chestInfo = new GetChestInfoTask(iXmppClient_);
				chestInfo.OnChestInfoSuccess += new EventHandler<GenericEventArgs1<ChestInfoTaskData>>(ChestInfoSuccess);
				chestInfo.OnChestInfoError += new EventHandler<GenericEventArgs1<string>>(ChestInfoError);
				chestInfo.Timeout += new EventHandler(onTimeout);
				chestInfo.GetChestInfo(to);
				chestInfo.Start();
			}
			break;
			
			//------------------------------------opening chest
			
			case JabberMessageType.MSG_OPEN_CHEST :
			{
				Debug.Log("<color=green>  gameJabber : MSG_OPEN_CHEST </color>");
				GenericMessage2<string,string> m = (GenericMessage2<string,string>) msg.pdata;
				Jid to = getGameServer();
				string chest_Id =  m.Data;
				string identifire  = m.Data2;
				
				OpenChestTask openChest = new OpenChestTask(iXmppClient_);
				openChest.OnOpenChestSuccess += new EventHandler<GenericEventArgs1<OpenChestTaskData>>(OpenChestSuccess);
				openChest.OnOpenChestError += new EventHandler<GenericEventArgs2<string, bool>>(OpenChestError);
				openChest.Timeout += new EventHandler(onTimeout);
				openChest.GetOpenChest(to, chest_Id,identifire);
				openChest.Start();
			}
			break;
			
			//-------------------------------------unlock chest
			case JabberMessageType.MSG_START_UNLOCK :
			{
				Debug.Log("<color=green>  gameJabber : MSG_START_UNLOCK </color>");
				GenericMessage1<string> m = (GenericMessage1<string>) msg.pdata;
				Jid to = getGameServer();
				string chest_Id =  m.Data;
				
				StartUnlockTask startUnlock = new StartUnlockTask(iXmppClient_);
				startUnlock.OnStartUnlockSuccess += new EventHandler<GenericEventArgs1<string>>(StartUnlockSuccess);
				startUnlock.OnStartUnlockError += new EventHandler<GenericEventArgs1<string>>(StartUnlockError);
				startUnlock.Timeout += new EventHandler(onTimeout);
				startUnlock.GetStartUnlock(to, chest_Id);
				startUnlock.Start();
			}
			break;
			
			// The lambdas copy each event's data_ into the GenericEventArgs1 types the leaderboard
			// relays take.
			case JabberMessageType.MSG_GET_LEADER_BOARD :
			{
				Jid to = getGameServer();
				GetNordaVelLeaderBoardTask GetLeaderBoard = new GetNordaVelLeaderBoardTask(iXmppClient_);
				GetLeaderBoard.Timeout += new EventHandler(onTimeout);
				GetLeaderBoard.OnGetLeaderBoardSuccess += (s, e) => GetLeaderBoardSuccess(s, new GenericEventArgs1<List<LeaderboardItemInfo>>(e.data_));
				GetLeaderBoard.OnGetLeaderBoardError += (s, e) => GetLeaderBoardError(s, new GenericEventArgs1<string>(e.data_));
				GetLeaderBoard.GetLeaderBoard(to);
				GetLeaderBoard.Start();
			}
			break;

			// Platform and version are unpacked but not forwarded; ClaimAchievement receives the
			// server Jid and the id only.
			case JabberMessageType.MSG_CLAIM_ACHIEVEMENT_TASK :
			{
				Debug.LogError ("MSG_CLAIM_ACHIEVEMENT_TASK");
				GenericMessage3<string, string, string> m = (GenericMessage3<string, string,string>) msg.pdata;
				string id = m.Data;
				string platform = m.Data2;
				string version = m.Data3;
				Jid to = getGameServer();
				
				ClaimAchievementNotifierTask ClaimAchievements = new ClaimAchievementNotifierTask(iXmppClient_);
				ClaimAchievements.Timeout += new EventHandler(onTimeout);
				ClaimAchievements.OnClaimAchievementsSuccess += new EventHandler<GenericEventArgs2<string, long>>(ClaimAchievementSuccess);
				ClaimAchievements.OnClaimAchievementsError += new EventHandler<GenericEventArgs1<string>>(ClaimAchievementError);
				ClaimAchievements.ClaimAchievement(to, id);
				ClaimAchievements.Start();
			}
			break;

			// claimVideo is the enum name SendPacketForVideoComp produced with ToString. It goes
			// to ClaimVideoAds with the platform.
			case JabberMessageType.MSG_SEND_VIDEO_COMPLETED :
			{
				Debug.LogError ("MSG_SEND_VIDEO_COMPLETED");
				GenericMessage2<string, string> m = (GenericMessage2<string, string>) msg.pdata;
				string claimVideo = m.Data;
				string platform = m.Data2;
				Jid to = getGameServer();
				
				VideoAdSeenNotifierTask SeenVideoAds = new VideoAdSeenNotifierTask(iXmppClient_);
				SeenVideoAds.Timeout += new EventHandler(onTimeout);
				SeenVideoAds.OnClaimVideoAdsSuccess += new EventHandler<GenericEventArgs1<string>>(ClaimVideoAdSuccess);
				SeenVideoAds.OnClaimVideoAdsError += new EventHandler<GenericEventArgs1<string>>(ClaimVideoAdError);
				SeenVideoAds.ClaimVideoAds(to, claimVideo, platform);
				SeenVideoAds.Start();
			}
			break;
			// Reads no payload; the achievement list request is addressed to the game server.
			case JabberMessageType.MSG_GET_ACHIEVEMENT_DATA :
			{
				Debug.LogError ("MSG_GET_ACHIEVEMENT_DATA");
				Jid to = getGameServer();
				GetAchievementNotifierTask GetAchievementData = new GetAchievementNotifierTask(iXmppClient_);
				GetAchievementData.Timeout += new EventHandler(onTimeout);
				GetAchievementData.OnGetAchievementsDataSuccess += new EventHandler<GenericEventArgs1<List<AcheivementDetailInfoStruct>>>(GetAchievementDataSuccess);
				GetAchievementData.OnGetAchievementsDataError += new EventHandler<GenericEventArgs1<string>>(GetAchievementDataError);
				GetAchievementData.GetAchievementDetail(to);
				GetAchievementData.Start();
			}
			break;

			// Request path for game stuff through GetGameStuffTask. The pushed stream from the
			// GameStuffTask listener is separate.
			case JabberMessageType.MSG_GET_GAME_STUFF :
			{
				Jid to = getGameServer();
				GetGameStuffTask GetGameStuff = new GetGameStuffTask(iXmppClient_);
				GetGameStuff.OnGameStuffSuccess += new EventHandler<GenericEventArgs1<GameStuffData>>(GetGameStuffSuccess);
				GetGameStuff.OnGameStuffError += new EventHandler<GenericEventArgs1<string>>(GetGameStuffError);
				GetGameStuff.Timeout += new EventHandler(onTimeout);
				GetGameStuff.GetGameStuff(to);
				GetGameStuff.Start();
			}
			break;
			// Reads no payload; GetGameMessage is addressed to the game server.
			case JabberMessageType.MSG_GET_GAME_MESSAGE :
			{
				Jid to = getGameServer();
				GetGameMessageTask GetGameMessageProgress = new GetGameMessageTask(iXmppClient_);
				GetGameMessageProgress.OnGameMessageSuccess += new EventHandler<GenericEventArgs1<GetGameMessageStruct>>(GetGameMessageSuccess);
				GetGameMessageProgress.OnGameMessageError += new EventHandler<GenericEventArgs1<string>>(GetGameMessageError);
				GetGameMessageProgress.Timeout += new EventHandler(onTimeout);
				GetGameMessageProgress.GetGameMessage(to);
				GetGameMessageProgress.Start();
			}
			break;

			// The posted table Jid goes straight to CancelRematch. The local shares its name with
			// the task type, which C# allows.
			case JabberMessageType.MSG_CANCEL_REMATCH :
			{
				GenericMessage1<Jid> m = (GenericMessage1<Jid>) msg.pdata;
				Jid tableId = m.Data;
				GetCancelRematch GetCancelRematch = new GetCancelRematch(iXmppClient_);
				GetCancelRematch.OnCancelRematchSuccess += new EventHandler<GenericEventArgs1<string>>(GetCancleRematchSuccess);
				GetCancelRematch.OnCancelRematchError += new EventHandler<GenericEventArgs1<string>>(GetCancleRematchError);
				GetCancelRematch.Timeout += new EventHandler(onTimeout);
				GetCancelRematch.CancelRematch(tableId);
				GetCancelRematch.Start();
			}
			break;
			
			// Starts the character-details request; the answer reaches OnGetCharacterSuccess with
			// a list and a string.
			case JabberMessageType.MSG_GET_CARD_DETAILS :
			{
				Jid to = getGameServer();
				GetCharacterDetailsTask GetCharacterDetails = new GetCharacterDetailsTask(iXmppClient_);
				GetCharacterDetails.OnGetCharacterSuccess += new EventHandler<GenericEventArgs2<List<NordaVelCharacterDetailsStruct> ,string>>(GetCharacterSuccess);
				GetCharacterDetails.OnGetCharacterError += new EventHandler<GenericEventArgs1<string>>(GetCharacterError);
				GetCharacterDetails.Timeout += new EventHandler(onTimeout);
				GetCharacterDetails.GetNordaVelCharacterDetails(to);
				GetCharacterDetails.Start();
			}
			break;

			// Reads no payload; GetArenaDetail is addressed to the game server.
			case JabberMessageType.MSG_GET_ARENA_DETAILS :
			{
				Jid to = getGameServer();
				GetArenaDetailTask GetArenaDetail = new GetArenaDetailTask(iXmppClient_);
				GetArenaDetail.OnArenaDetailSuccess += new EventHandler<GenericEventArgs1<List<GetArenaDetailStruct> >>(GetArenaDetailSuccess);
				GetArenaDetail.OnArenaDetailError += new EventHandler<GenericEventArgs1<string>>(GetArenaDetailError);
				GetArenaDetail.Timeout += new EventHandler(onTimeout);
				GetArenaDetail.GetArenaDetail(to);
				GetArenaDetail.Start();
			}
			break;
			// Reads no payload; TutorialEndNotifire is addressed to the game server.
			case JabberMessageType.MSG_GET_TUTORIAL_END :
			{
				Jid to = getGameServer();
				TutorialEndNotifire GetTutorialEnd = new TutorialEndNotifire(iXmppClient_);
				GetTutorialEnd.OnToutorialEndSuccess += new EventHandler<GenericEventArgs1<string>>(GetTutorialEndSuccess);
				GetTutorialEnd.OnToutorialEndError += new EventHandler<GenericEventArgs1<string>>(GetTutorialEndError);
				GetTutorialEnd.Timeout += new EventHandler(onTimeout);
				GetTutorialEnd.GetTutorialEnd(to);
				GetTutorialEnd.Start();
			}
			break;
			// The second string, from InviteFriendToPrivateTable's frndList, is stored as
			// platformList and passed to InviteFriend.
			case JabberMessageType.MSG_INVITE_FRIENDS :
			{
				GenericMessage2<string, string> m = (GenericMessage2<string, string>) msg.pdata;
				string tableId = m.Data;
				string platformList = m.Data2;
				
				InviteFriendsToPrivateTableTask inviteFriends = new InviteFriendsToPrivateTableTask(iXmppClient_);
				inviteFriends.OnInviteFriendsToPrivateTableSuccess += new EventHandler<GenericEventArgs2<string, string>>(InviteFriendsToPrivateTableSuccess);
				inviteFriends.OnInviteFriendsToPrivateTableError += new EventHandler<GenericEventArgs2<string, string>>(InviteFriendsToPrivateTableError);
				inviteFriends.Timeout += new EventHandler(onTimeout);
				inviteFriends.InviteFriend(tableId, platformList);
				inviteFriends.Start();
			}
			break;
			
			// The platform is Data and the TableData is Data2, the reverse of MSG_CREATE_TABLE.
			// The cast must stay GenericMessage2<string,TableData> to match JoinPublicTable.
			case JabberMessageType.MSG_JOIN_PUBLIC_TABLE :
			{
				GenericMessage2<string, TableData> m = (GenericMessage2<string,TableData>) msg.pdata;
				string platform = m.Data;
				TableData tableData_ = m.Data2;
				Jid to = getGameServer();
				
				JoinPublicTableTask JoinPublicTable = new JoinPublicTableTask(iXmppClient_);
				JoinPublicTable.OnJoinSuccess += new EventHandler<GenericEventArgs1<string>>(JoinSuccess);
				JoinPublicTable.OnJoinError += new EventHandler<GenericEventArgs3<string,bool,bool>>(JoinError);
				JoinPublicTable.Timeout += new EventHandler(onTimeout);
				JoinPublicTable.JoinPublicTable(to, platform , tableData_);
				JoinPublicTable.Start();
			}
			break;
			
			// The cancel string and platform are passed after the server Jid in the posted order.
			case JabberMessageType.MSG_CANCEL_JOIN_PUBLIC_TABLE :
			{
				GenericMessage2<string, string> m = (GenericMessage2<string, string>) msg.pdata;
				string cancel = m.Data;
				string platform = m.Data2;
				Jid to = getGameServer();
				
				CancelJoinPublicTableTask CancelJoinPublicTable = new CancelJoinPublicTableTask(iXmppClient_);
				CancelJoinPublicTable.OnCancelJoinSuccess += new EventHandler<GenericEventArgs1<string>>(CancelJoinSuccess);
				CancelJoinPublicTable.OnCancelJoinError += new EventHandler<GenericEventArgs1<string>>(CancelJoinError);
				CancelJoinPublicTable.Timeout += new EventHandler(onTimeout);
				CancelJoinPublicTable.CancelJoinPublicTable(to, cancel,platform);
				CancelJoinPublicTable.Start();
			}
			break;
			
			// The level and version go to JoinTournamentTable after the server Jid.
			case JabberMessageType.MSG_JOIN_TOURNAMENT :
			{
				GenericMessage2<string, string> m = (GenericMessage2<string, string>) msg.pdata;
				string level = m.Data;
				string Version = m.Data2;
				Jid to = getGameServer();

				JoinTournamentTask JoinTournament = new JoinTournamentTask(iXmppClient_);
				JoinTournament.OnJoinTournamentSuccess += new EventHandler<GenericEventArgs2<string, string>>(JoinTournamentSuccess);
				JoinTournament.OnJoinTournamentError += new EventHandler<GenericEventArgs1<string>>(JoinTournamentError);
				JoinTournament.Timeout += new EventHandler(onTimeout);
				JoinTournament.JoinTournamentTable(to, level, Version);
				JoinTournament.Start();
			}
			break;
			
			// Only the table id is passed; LeaveTable gets no server Jid.
			case JabberMessageType.MSG_LEAVE_TABLE :
			{
				GenericMessage1<string> m = (GenericMessage1<string>)msg.pdata;
				string tableId = m.Data;
				
				PlayerLeaveTableTask playerLeaveTask = new PlayerLeaveTableTask(iXmppClient_);
				playerLeaveTask.OnPlayerLeaveTableSuccess += new EventHandler<GenericEventArgs1<PlayerLeaveStruct>>(PlayerLeaveTableSuccess);
				playerLeaveTask.OnPlayerLeaveTableError += new EventHandler<GenericEventArgs1<string>>(PlayerLeaveTableError);
				playerLeaveTask.Timeout += new EventHandler(onTimeout);
				playerLeaveTask.LeaveTable(tableId);
				playerLeaveTask.Start();
			}
			break;
			
			// The cast to GenericMessage3<string,bool,int> matches PlayerStandupFromTable. now and
			// set reach StandUpFromTable unchanged.
			case JabberMessageType.MSG_STAND_UP :
			{
				GenericMessage3<string, bool, int> m = (GenericMessage3<string ,bool,int>)msg.pdata;
				string tableId = m.Data;
				bool now = m.Data2;
				int set = m.Data3;
			
				PlayerStandUpTableTask playerStandUpTableTask = new PlayerStandUpTableTask(iXmppClient_);
				playerStandUpTableTask.OnPlayerStandUpFromTableSuccess += new EventHandler<GenericEventArgs2<string, bool>>(PlayerStandUpFromTableSuccess);
				playerStandUpTableTask.OnPlayerStandUpFromTableError += new EventHandler<GenericEventArgs1<string>>(PlayerStandUpFromTableError);
				playerStandUpTableTask.Timeout += new EventHandler(onTimeout);
				playerStandUpTableTask.StandUpFromTable(tableId, now,set);
				playerStandUpTableTask.Start();
			}
			break;
			
			// The InviteReply object is passed through unchanged to ReplyInvite.
			case JabberMessageType.MSG_REPLY_GAME_REQUEST :
			{
				GenericMessage1<InviteReply> m = (GenericMessage1<InviteReply>)msg.pdata;
				InviteReply inviteReply = m.Data;
				
				ReplyInviteToPrivateTableTask ReplyInviteToPrivateTask = new ReplyInviteToPrivateTableTask(iXmppClient_);
				ReplyInviteToPrivateTask.OnReplyInviteToPrivateTableSuccess += new EventHandler<GenericEventArgs1<InviteReply>>(ReplyInviteToPrivateTableSuccess);
				ReplyInviteToPrivateTask.OnReplyInviteToPrivateTableError += new EventHandler<GenericEventArgs2<string,string>>(ReplyInviteToPrivateTableError);
				ReplyInviteToPrivateTask.Timeout += new EventHandler(onTimeout);
				ReplyInviteToPrivateTask.ReplyInvite(inviteReply);
				ReplyInviteToPrivateTask.Start();
			}
			break;
			
			// Passes the table id to seeMyCards; Timeout is subscribed before the result handlers
			// here, which does not affect behaviour because Start comes last.
			case JabberMessageType.MSG_SEE_NordaVel_CARDS :
			{
				GenericMessage1<string> m = (GenericMessage1<string>)msg.pdata;
				string tableId = m.Data;
				
				SeeMyCardsTask SeeNordaVelCardsTask = new SeeMyCardsTask(iXmppClient_);
				SeeNordaVelCardsTask.Timeout += new EventHandler(onTimeout);
				SeeNordaVelCardsTask.OnSeeMyCardsSuccess += new EventHandler<GenericEventArgs1<string>>(SeeMyCardsSuccess);
				SeeNordaVelCardsTask.OnSeeMyCardsError += new EventHandler<GenericEventArgs2<string,string>>(SeeMyCardsError);
				SeeNordaVelCardsTask.seeMyCards(tableId);
				SeeNordaVelCardsTask.Start();
			}
			break;
			
			// The seat index remains a string when passed to SelectDesiredSeat.
			case JabberMessageType.MSG_SELECT_DESIRED_SEAT :
			{
				GenericMessage2<string, string> m = (GenericMessage2<string, string>) msg.pdata;
				string tableId = m.Data;
				string desiredIndex = m.Data2;
				
				SelectDesiredSeatTask SelectDesiredSeat = new SelectDesiredSeatTask(iXmppClient_);
				SelectDesiredSeat.OnSelectDesiredSeatSuccess += new EventHandler<GenericEventArgs2<string, string>>(SelectDesiredSeatSuccess);
				SelectDesiredSeat.OnSelectDesiredSeatError += new EventHandler<GenericEventArgs3<string, string, string>>(SelectDesiredSeatError);
				SelectDesiredSeat.Timeout += new EventHandler(onTimeout);
				SelectDesiredSeat.SelectDesiredSeat(tableId, desiredIndex);
				SelectDesiredSeat.Start();
			}
			break;
			
			// Only the success relay and Timeout are attached; GetInAppProductListTask has no
			// error handler wired here.
			case JabberMessageType.MSG_GET_INAPP_PRODUCTS_LIST :
			{
				GenericMessage1<string> m = (GenericMessage1<string>) msg.pdata;
				Jid to = getGameServer();
				string platform = m.Data;
				
				GetInAppProductListTask getProductList = new GetInAppProductListTask(iXmppClient_);
				getProductList.OnGetInAppProductList += new EventHandler<GenericEventArgs1<InAppProductStruct>>(GetInAppProductList);
				getProductList.Timeout += new EventHandler(onTimeout);
				getProductList.getProductList(to, platform);
				getProductList.Start();
			}
			break;		

			// Uses base.getGameServer(), Jabber's implementation, instead of the override that
			// returns GAME_SERVER.
			case JabberMessageType.MSG_GET_GIFTS_STORE_HASH :
			{
				Jid to = base.getGameServer();
				
				GetGiftsStoreHashTask getGiftsHash = new GetGiftsStoreHashTask(iXmppClient_);
				getGiftsHash.OnGetGiftsHashSuccess += new EventHandler<GenericEventArgs1<string>>(GetGiftsHashSuccess);
				getGiftsHash.OnGetGiftsHashError += new EventHandler((GetGiftsHashError));
				getGiftsHash.Timeout += new EventHandler(onTimeout);
				getGiftsHash.GetGiftsStoreHash(to);
				getGiftsHash.Start();
			}
			break;
			
			// Also addresses the request through base.getGameServer() rather than the override.
			case JabberMessageType.MSG_GET_GIFTS_STORE_ITEMS :
			{
				GenericMessage1<string> m = (GenericMessage1<string>)msg.pdata;
				Jid to = base.getGameServer();
				string giftsHash = m.Data;
				
				GetGiftStoreItemsTask getGiftsItems = new GetGiftStoreItemsTask(iXmppClient_);
				getGiftsItems.OnGetGiftsItemsSuccess += new EventHandler<GenericEventArgs2<VirtualGiftsStore, string>>(GetGiftsItemsSuccess);
				getGiftsItems.OnGetGiftsItemsError += new EventHandler((GetGiftsItemsError));
				getGiftsItems.Timeout += new EventHandler(onTimeout);
				getGiftsItems.getGiftsStoreItems(to, giftsHash);
				getGiftsItems.Start();
			}
			break;
			
			// No handler and no Timeout are attached to this task. The gift purchase outcome comes
			// only through BuyGiftItemResponseListenerTask from InitListeners.
			case JabberMessageType.MSG_BUY_GIFT :
			{
				GenericMessage1<SendGiftInfo> m = (GenericMessage1<SendGiftInfo>) msg.pdata;
				Jid to = base.getGameServer();
				SendGiftInfo sendGiftInfo = m.Data;
				BuyGiftItemTask buyGiftItem = new BuyGiftItemTask(iXmppClient_);
				buyGiftItem.BuyGiftItem(to, sendGiftInfo);
				buyGiftItem.Start();
			}
			break;
			
			// getVariationList is called before the handlers are attached. They are still in place
			// before Start, the last call.
			case JabberMessageType.MSG_GET_VARIATION_LIST :
			{
				GenericMessage1<string> m = (GenericMessage1<string>) msg.pdata;
				Jid to = getGameServer();
				string version = m.Data;
				GetVariationModesTask getVariationTask = new GetVariationModesTask(iXmppClient_);
				getVariationTask.getVariationList(to, version);
				getVariationTask.Timeout += new EventHandler(onTimeout);
				getVariationTask.OnGetVariationModeError += new EventHandler<GenericEventArgs1<string>>(GetVariationModeError);
				getVariationTask.OnGetVariationModeSuccess += new EventHandler<GenericEventArgs1<List<Variation>>>(GetVariationModeSuccess);
				getVariationTask.Start();
			}
			break;
			
			// Passes the posted table Jid to PlayAgain. Results go to OnPlayAgainSuccess/Error,
			// not to the pushed OnPlayAgain.
			case JabberMessageType.MSG_PLAY_AGAIN :
				{
					GenericMessage1<Jid> m = (GenericMessage1<Jid>)msg.pdata;
					Jid tableId = m.Data;

					PlayAgainTask playAgainTask = new PlayAgainTask(iXmppClient_);
					playAgainTask.Timeout += new EventHandler(onTimeout);
					playAgainTask.OnPlayAgainSuccess += new EventHandler<GenericEventArgs1<Jid>>(PlayAgainSuccess);
					playAgainTask.OnPlayAgainError += new EventHandler<GenericEventArgs2<Jid,string>>(PlayAgainError);
					playAgainTask.PlayAgain(tableId);
					playAgainTask.Start();
				}
				break;

			// Forwards the table Jid and PlayerSpawnInfo to sendPlayerSpawn with no server Jid.
			// The task type name starts with a lowercase letter.
			case JabberMessageType.MSG_SEND_PLAYER_SPAWN :
			{
				GenericMessage2<Jid,PlayerSpawnInfo> m = (GenericMessage2<Jid,PlayerSpawnInfo>) msg.pdata;
				playerSpawnTask spawnDataTask = new playerSpawnTask(iXmppClient_);
				spawnDataTask.Timeout += new EventHandler(onTimeout);
				spawnDataTask.OnPlayerSpawnSuccess += new EventHandler<GenericEventArgs1<PlayerSpawnInfo>>(PlayerSpawnSuccess);
				spawnDataTask.OnPlayerSpawnError += new EventHandler<GenericEventArgs1<PlayerSpawnErrorInfo>>(PlayerSpawnError);
				spawnDataTask.sendPlayerSpawn(m.Data,m.Data2);
				spawnDataTask.Start();
			}
			break;

			// Addresses the request through base.getGameServer() and passes the default-cards
			// string.
			case JabberMessageType.MSG_SEND_CHARACTER_TO_DEFAULT :
			{
				GenericMessage1<string> m = (GenericMessage1<string>) msg.pdata;
				Jid to = base.getGameServer();
				CharacterDeckSelectTask cd = new CharacterDeckSelectTask(iXmppClient_);
				cd.Timeout += new EventHandler(onTimeout);
				cd.OnCharacterSetToDefaultSuccess += new EventHandler<GenericEventArgs1<string>>(CharacterSetToDefaultSuccess);
				cd.OnCharacterSetToDefaultError += new EventHandler<GenericEventArgs2<string,string>>(CharacterSetToDefaultError);
				cd.sendCharacterToDefault(to, m.Data);
				cd.Start();
			}
			break;

			// Serves both sendSavedCharacter and sendSaveCharacter. SaveCharacterTask's method is
			// named sendPlayerSpawn and receives the table Jid and the SaveCharacterStruct.
			case JabberMessageType.MSG_SAVE_CHARACTER :
			{
				GenericMessage2<Jid,SaveCharacterStruct> m = (GenericMessage2<Jid,SaveCharacterStruct>) msg.pdata;
				SaveCharacterTask SavedCtask = new SaveCharacterTask(iXmppClient_);
				SavedCtask.Timeout += new EventHandler(onTimeout);
				SavedCtask.OnPlayerSavedSuccess += new EventHandler<GenericEventArgs1<SaveCharacterStruct>>(CharacterSaveSuccess);
				SavedCtask.OnPlayerSavedError += new EventHandler<GenericEventArgs1<PlayerSpawnErrorInfo>>(CharacterSaveError);
				SavedCtask.sendPlayerSpawn(m.Data,m.Data2);
				SavedCtask.Start();
			}
			break;
			// Only m.Data2, the destroyed-character info, is forwarded. The recipient is the game
			// server, not the table Jid in m.Data.
			case JabberMessageType.MSG_SEND_CHARACTER_DESTROYED :
			{
				GenericMessage2<Jid,CharacterDestroyedInfo> m = (GenericMessage2<Jid,CharacterDestroyedInfo>) msg.pdata;
				Jid to = getGameServer();
				SendPlayerDestroyedTask spawnDataTask = new SendPlayerDestroyedTask(iXmppClient_);
				spawnDataTask.Timeout += new EventHandler(onTimeout);
				spawnDataTask.OnSendPlayerDestroyedSuccess += new EventHandler<GenericEventArgs1<CharacterDestroyedInfo>>(CharacterDestroySuccess);
				spawnDataTask.OnSendPlayerDestroyedError += new EventHandler<GenericEventArgs1<string>>(CharacterDestroyError);
				spawnDataTask.sendSendPlayerDestroyed(to, m.Data2);
				spawnDataTask.Start();
			}
			break;
			
			// The table Jid and the time string are passed to sendSyncTime unchanged.
			case JabberMessageType.MSG_SEND_TIME_SYNC_SERVER :
			{
				GenericMessage2<Jid,string> m = (GenericMessage2<Jid,string>) msg.pdata;
				SyncTimeTask timeTask = new SyncTimeTask(iXmppClient_);
				timeTask.Timeout += new EventHandler(onTimeout);
				timeTask.OnSyncTimeSuccess += new EventHandler<GenericEventArgs1<string>>(SendSyncTimeSuccess);
				timeTask.OnSyncTimeError += new EventHandler<GenericEventArgs1<string>>(SendSyncTimeError);
				timeTask.sendSyncTime(m.Data,m.Data2);
				timeTask.Start();
			}
			break;
			//-------------------- for upgrade cards
			
			case JabberMessageType.MSG_SEND_CHARACTER_UPGRADE :
			{
				GenericMessage1<string> m = (GenericMessage1<string>) msg.pdata;
				Jid to = getGameServer();

				UpdateCardTask upGradeTask = new UpdateCardTask(iXmppClient_);
				upGradeTask.Timeout += new EventHandler(onTimeout);
				upGradeTask.OnUpgradeCardSuccess += new EventHandler<GenericEventArgs1<UpgradeCardInfoStruct>>(SendUpgradeCardSuccess);
				upGradeTask.OnUpgradeCardError += new EventHandler<GenericEventArgs2<string,bool>>(SendUpgradeCardError);
				upGradeTask.sendUpgradeCharacter(to, m.Data);
				upGradeTask.Start();
			}
			break;
			//------------------ buy spell chance
			
			case JabberMessageType.MSG_SEND_BUY_SPELL :
			{
				GenericMessage2<Jid,int> m = (GenericMessage2<Jid,int>) msg.pdata;
				BuySpellNotifierTask buyspellTask = new BuySpellNotifierTask(iXmppClient_);
				buyspellTask.Timeout += new EventHandler(onTimeout);
				buyspellTask.OnBuySpellSuccess += new EventHandler<GenericEventArgs1<int>>(SendBuySpellSuccess);
				buyspellTask.OnBuySpellError += new EventHandler<GenericEventArgs1<string>>(SendBuySpellError);
				buyspellTask.sendBuySpell(m.Data,m.Data2);
				buyspellTask.Start();
			}
			break;
			// buy save character slot
			
			
			case JabberMessageType.MSG_SEND_BUY_SAVE_CHARACTER_SLOT :
			{
				Debug.LogError("MSG_SEND_BUY_SAVE_CHARACTER_SLOT");
				GenericMessage2<Jid,int> m = (GenericMessage2<Jid,int>) msg.pdata;
				BuySaveCharacterSlotTask buySaveCharTask = new BuySaveCharacterSlotTask(iXmppClient_);
				buySaveCharTask.Timeout += new EventHandler(onTimeout);
				buySaveCharTask.OnBuySaveCharSlotSuccess += new EventHandler<GenericEventArgs1<int>>(SendBuySaveCharSlotSuccess);
				buySaveCharTask.OnBuySaveCharSlotError += new EventHandler<GenericEventArgs1<string>>(SendBuySaveCharSlotError);
				buySaveCharTask.sendBuySpell(m.Data,m.Data2);
				buySaveCharTask.Start();
			}
			break;
					//----chest purchase by gems
			
			case JabberMessageType.MSG_SEND_CHEST_PURCHASE :
			{
				GenericMessage1<ConsumeChestProductStruct> m = (GenericMessage1<ConsumeChestProductStruct>) msg.pdata;
				PurchaseChestNotifierTask purchaseChestTask = new PurchaseChestNotifierTask(iXmppClient_);
				purchaseChestTask.Timeout += new EventHandler(onTimeout);
				purchaseChestTask.OnPurchaseChestSuccess += new EventHandler<GenericEventArgs1<ConsumeChestProductStruct>>(SendPurchaseChestSuccess);
				purchaseChestTask.OnPurchaseChestError += new EventHandler<GenericEventArgs2<string,bool>>(SendPurchaseChestError);
				purchaseChestTask.OnOpenChestSuccess += new EventHandler<GenericEventArgs1<OpenChestTaskData>>(OpenChestSuccess);
				purchaseChestTask.sendPruchaseChest(getGameServer(),m.Data);
				purchaseChestTask.Start();
			}
			break;

			//------------- character purchase by gems

			case JabberMessageType.MSG_SEND_CHARACTER_PURCHASE :
			{
				GenericMessage1<ConsumeCharacterProductStruct> m = (GenericMessage1<ConsumeCharacterProductStruct>) msg.pdata;
				PurchaseCharacterNotifierTask purchaseCharacterTask = new PurchaseCharacterNotifierTask(iXmppClient_);
				purchaseCharacterTask.Timeout += new EventHandler(onTimeout);
				purchaseCharacterTask.OnPurchaseCharacterSuccess += new EventHandler<GenericEventArgs1<ConsumeCharacterProductStruct>>(SendPurchaseCharacterSuccess);
				purchaseCharacterTask.OnPurchaseCharacterError += new EventHandler<GenericEventArgs1<PurchaseCharacterErrorStruct>>(SendPurchaseCharacterError);
				purchaseCharacterTask.sendPruchaseCharacter(getGameServer(),m.Data);
				purchaseCharacterTask.Start();
			}
			break;
			
			//------------- coin purchase
			
			case JabberMessageType.MSG_SEND_CHOIN_PURCHASE :
			{
				Debug.LogError ("MSG_SEND_CHOIN_PURCHASE");
				GenericMessage1<PurchaseCoinFromGemsStruct> m = (GenericMessage1<PurchaseCoinFromGemsStruct>) msg.pdata;
				ConvertGemsToCoinsNotifierTask purchaseCoinTask = new ConvertGemsToCoinsNotifierTask(iXmppClient_);
				purchaseCoinTask.Timeout += new EventHandler(onTimeout);
				purchaseCoinTask.OnPurchaseCoinSuccess += new EventHandler<GenericEventArgs1<PurchaseCoinFromGemsStruct>>(SendPurchaseCoinSuccess);
				purchaseCoinTask.OnPurchaseCoinError += new EventHandler<GenericEventArgs1<PurchaseCoinFromGemsStruct>>(SendPurchaseCoinError);
				purchaseCoinTask.sendPruchaseCoin(getGameServer(),m.Data);
				purchaseCoinTask.Start();
			}
			break;

			//---------------video add
			
			case JabberMessageType.MSG_WATCH_VEDIO :
			{

				Debug.LogError ("MSG_WATCH_VEDIO");
				GenericMessage2<string , string> m = (GenericMessage2<string, string>) msg.pdata;
				VideoAdsNotifierTask vedioaddTask = new VideoAdsNotifierTask(iXmppClient_);
				vedioaddTask.Timeout += new EventHandler(onTimeout);
				vedioaddTask.OnWatchVedioSuccess += new EventHandler<GenericEventArgs2<string,string>>(SendWatchVedioSuccess);
				vedioaddTask.OnWatchVedioError += new EventHandler<GenericEventArgs1<string>>(SendWatchVedioError);
				vedioaddTask.sendVedioAdd(getGameServer() , m.Data , m.Data2);
				vedioaddTask.Start();
			}
			break;

			// IDs this class does not handle, including show, side-show, bet and variation-table
			// messages, go on to the base class's OnMessage.
			default :
				base.OnMessage(msg);
				break;
			}
		}

		#endregion
	}
}
