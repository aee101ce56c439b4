/*
 * Connects the XMPP client and the tutorial manager to MainApp's handler methods. InitJabber
 * creates a single NordaVelJabber from m_config and subscribes MainApp handlers to its events, so
 * server replies and server pushes come back into MainApp only through these callbacks. The events
 * cover login, table play, chests, purchases, achievements, characters and tournaments.
 * InitTutorialJabberEvent routes tutorial manager events into some of the same handlers used in
 * live play, plus handlers for tutorial-only steps. An event raised before its subscription here
 * reaches no MainApp handler.
 */
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Structs;
using libjingleCSharp.Source.engine;

namespace NordaVel.NetworkInterface
{
    // XMPP related services
    public sealed partial class MainApp
    {
        /// <summary>
        /// Builds the client and attaches every handler in one pass. The early return makes repeat
        /// calls do nothing: a second call keeps the first client and its subscriptions instead of
        /// creating another.
        /// </summary>
        private void InitJabber()
        {
            // Without this check, a second call would replace m_jabber with a new client, and the
            // old client would still hold subscriptions to these handlers.
            if(m_jabber != null)
                return;

            // The client is stored in the field before any += below, so all subscriptions target
            // this one instance.
            m_jabber = new NordaVelJabber(m_config);
            // Connection lifecycle events, followed by server pushes such as chat messages, friend
            // lists, vCard results, money, offers, achievements and notifications.
            m_jabber.LoggedIn += OnLoggedIn;
            m_jabber.LoggedOut += OnLoggedOut;
            m_jabber.StateChange += OnStateChange;
            m_jabber.MessageRecieved += OnMessageRecieved;
            m_jabber.FriendsList += OnFriendsList;
            m_jabber.VCardUpdated += OnVCardUpdated;
            m_jabber.VCardError += OnVCardError;
            m_jabber.OnPlayerUpdateMoneyReceived += OnPlayerUpdateMoneyReceived;
            m_jabber.OnOfferReceived += OnOfferReceived;
            m_jabber.OnPlayerAchievementCompleteReceived += OnAchievementCompletedReceived;
            m_jabber.IncomingServerNotification += OnIncomingServerNotification;
            //Login
            m_jabber.OnActiveTableRetrieved += OnActiveTableRetrieved;
            // Most features below follow a pattern: a Success handler and an Error handler for the
            // reply to one request. The same MainApp method can be found by that pair of names.
            m_jabber.OnActiveTableRetrieveError += OnActiveTableRetrievError;
            // The rejoin replies follow the active-table lookup in this group.
            m_jabber.OnRejoinTableSuccess += RejoinTableSuccess;
            m_jabber.OnRejoinTableError += RejoinTableError;
            //Prometional Games
            m_jabber.OnPromotionalGamesSuccess += OnPromotionalGamesSuccess;
            // Promotional games reply pair.
            m_jabber.OnPromotionalGamesError += OnPromotionalGamesError;
            //Pdms
            m_jabber.OnGetPdmsListSuccess += OnGetPdmsListSuccess;
            // Reply pair for the Pdms list request.
            m_jabber.OnGetPdmsListError += OnGetPdmsListError;
            //VCard
            m_jabber.VCardSet += OnVCardSet;
            //Invitation
            m_jabber.OnGetInvitationListSuccess += OnGetInvitationListSuccess;
            // Reply pair for the invitation list request.
            m_jabber.OnGetInvitationListError += OnGetInvitationListError;
            //Inapp
            m_jabber.OnGetInAppProductList += OnGetInAppProductList;
            // Product list result, then the outcome of submitting a payment receipt.
            m_jabber.OnPaymentReceiptSuccess += OnPaymentReceiptSuccess;
            m_jabber.OnPaymentReceiptError += OnPaymentReceiptError;
            //Friend
            m_jabber.OnInviteFriendsToPrivateTableError += OnInviteFriendsToPrivateTableError;
            // The first two events reply to invites this client sends; the last two are
            // invitations and cancellations pushed by the server.
            m_jabber.OnInviteFriendsToPrivateTableSuccess += OnInviteFriendsToPrivateTableSuccess;
            m_jabber.OnFriendInvitationReceived += OnFriendInvitationReceived; 
            m_jabber.OnFriendInvitationCancelReceived += OnFriendInvitationCancelReceived;
            //PrivateTable
            m_jabber.OnReplyInviteToPrivateTableError += OnReplyInviteToPrivateTableError;
            // Answers to private table invitations, and leave-table replies.
            m_jabber.OnReplyInviteToPrivateTableSuccess += OnReplyInviteToPrivateTableSuccess;
            m_jabber.OnPlayerLeaveTableError += OnPlayerLeaveTableError;
            m_jabber.OnPlayerLeaveTableSuccess += OnPlayerLeaveTableSuccess;
            //LeaderBoard
            m_jabber.OnGetLeaderBoardError += OnGetLeaderBoardError;
            // Leaderboard reply pair.
            m_jabber.OnGetLeaderBoardSuccess += OnGetLeaderBoardSuccess;
            //Acheivement
            m_jabber.OnClaimAchievementError += OnClaimAchievementError;
            // Claim replies for achievements and video ads, then the achievement data query.
            m_jabber.OnClaimAchievementSuccess += OnClaimAchievementSuccess;
            m_jabber.OnClaimVideoAdError += OnClaimVideoAdError;
            m_jabber.OnClaimVideoAdSuccess += OnClaimVideoAdSuccess;
            m_jabber.OnGetAchievementDataError += OnGetAchievementDataError;
            m_jabber.OnGetAchievementDataSuccess += OnGetAchievementDataSuccess; 
            //Player
            m_jabber.OnPlayerInfoError += OnPlayerInfoError;
            // Player info reply pair.
            m_jabber.OnPlayerInfoSuccess += OnPlayerInfoSuccess;
            //Chest
            m_jabber.OnChestInfoError += OnGetChestInfoError;
            // Chest info, opening and unlock-start each get their own Success/Error pair.
            m_jabber.OnChestInfoSuccess += OnGetChestInfoSuccess;
            m_jabber.OnOpenChestError += OnOpenChestGetError;
            m_jabber.OnOpenChestSuccess += OnOpenChestGetSuccess;
            m_jabber.OnStartUnlockError += OnStartUnlockError;
            m_jabber.OnStartUnlockSuccess += OnStartUnlockSuccess;
            //ChatBox
            m_jabber.OnChatActionError += OnChatActionError;
            // Chat action reply pair.
            m_jabber.OnChatActionSuccess += OnChatActionSuccess;
            //Events
            m_jabber.OnTablePlayerMoneyUpdateReceived += OnTablePlayerMoneyUpdateReceived;
            m_jabber.OnPlayerTurnUpdateReceived += OnPlayerTurnUpdateReceived;
            m_jabber.OnWinnerReceived += OnWinnerReceived;
            m_jabber.OnTableSeatUpdateReceived += OnTableSeatUpdateReceived;
            m_jabber.OnTableLeaveReceived += OnTableLeaveReceived;
            m_jabber.OnTableInformationReceived += OnTableInformationReceived;
            m_jabber.OnPlayerTurnReceived += OnPlayerTurnReceived;
            m_jabber.OnUpdateLBReceived += OnUpdateLBReceived;
            m_jabber.OnMoneyDistributionReceived += OnMoneyDistributionReceived;
            m_jabber.OnPlayerBetReceived += OnPlayerBetReceived;
            m_jabber.OnLeaderPlayerReceived +=OnLeaderPlayerReceived;
            // Join, cancel-join and private-table creation replies, registered after the table
            // pushes.
            m_jabber.OnJoinSuccess += OnJoinTableSuccess;
            m_jabber.OnJoinError += OnJoinError;
            m_jabber.OnCancelJoinSuccess += OnCancelJoinTableSuccess;
            m_jabber.OnCancelJoinError += OnCancelJoinError;
            m_jabber.OnCreatePriveteTableSuccess += OnCreatePriveteTableSuccess;
            m_jabber.OnCreatePriveteTableError += OnCreatePriveteTableError;
            //Tournament
            m_jabber.OnJoinTournamentSuccess += OnJoinTournamentSuccess;
            m_jabber.OnJoinTournamentError += OnJoinTournamentError;
            // Tournament info is a push; the join events just above it are replies.
            m_jabber.OnTournamentInfoReceived += OnTournamentInfoReceived;
            
            // Single handler for the buttons index result.
            m_jabber.OnGetButtonsIndexReceived += OnGetButtonsIndexReceived;
             
            // Replies for linking the account to Google and to Game Center, one pair each.
            m_jabber.OnSyncGoogleAccountSuccess += OnSyncGoogleSuccess;
            m_jabber.OnSyncGoogleAccountError += OnSyncGoogleError;
            m_jabber.OnSyncGameCenterAccountSuccess += OnSyncGameCenterSuccess;
            m_jabber.OnSyncGameCenterAccountError += OnSyncGameCenterError;
             
            // Reply pair for the account association request.
            m_jabber.OnAssoFBSuccess += OnAssoFBSuccess;
            m_jabber.OnAssoFBError += OnAssoFBError;
             
            m_jabber.OnPlayerSpawnError += OnPlayerSpawnError;
            // Spawn, save and destroy replies for characters come before the spawn push.
            m_jabber.OnPlayerSpawnSuccess += OnPlayerSpawnSuccess;
            m_jabber.OnPlayerSaveError += OnPlayerSaveError;
            m_jabber.OnPlayerSaveSuccess += OnPlayerSaveSuccess;
            m_jabber.OnCharacterDestroyError += OnCharacterDestroyError;
            m_jabber.OnCharacterDestroySuccess += OnCharacterDestroySuccess;
            m_jabber.OnPlayerSpawnReceived += OnPlayerSpawnReceived;
            // These handler names differ from their event names (OnGameStartStruct,
            // OnTimeSyncReceived), so searching for one name will not find the other.
            m_jabber.OnGameStartSpawnReceived += OnGameStartStruct;
            m_jabber.OnTimeyncSpawnReceived += OnTimeSyncReceived;
            // Card upgrade and game stuff pushes, then the upgrade reply pair.
            m_jabber.OnCardUpgradeReceived += OnUpgradeCardReceived;
            m_jabber.OnGameStuffReceived += OnGameStuffReceived;
            m_jabber.OnUpgradeCardSuccess += OnUpgradeCardSuccess;
            m_jabber.OnUpgradeCardError += OnUpgradeCardError;
            // The time sync reply pair is separate from the pushed time sync event above.
            m_jabber.OnTimeSyncError += OnTimeSyncError;
            m_jabber.OnTimeSyncSuccess += OnTimeSyncSuccess;

            // Pushed spell event, then the reply pair for buying a spell.
            m_jabber.OnPlayerSpellReceived += OnPlayerSpellReceived;
            m_jabber.OnBuySpellError += OnBuySpellError;
            m_jabber.OnBuySpellSuccess += OnBuySpellSuccess;

            // Reply pair for buying a save slot for a character.
            m_jabber.OnBuySaveCharSlotError += OnBuySaveCharSlotError;
            m_jabber.OnBuySaveCharSlotSuccess += OnBuySaveCharSlotSuccess;


            // Replies to this client's play-again request.
            m_jabber.OnPlayAgainSuccess += OnPlayAgainSuccess;
            m_jabber.OnPlayAgainError += OnPlayAgainError;

            // OnPlayAgain is a push, unlike the reply pair above it. The rematch-cancel event's
            // lowercase name is used as declared.
            m_jabber.OnPlayAgain += OnPlayAgain;
            m_jabber.onRematchCancelReceived += OnRematchCancellReceived;
            // From here, handlers use a Get… or no prefix instead of On… for request replies.
            m_jabber.OnGetCharacterSuccess += GetCharacterSuccess;
            m_jabber.OnGetCharacterError += GetCharacterError;

            // Arena detail reply pair.
            m_jabber.OnGetArenaDetailSuccess += GetArenaDetailSuccess;
            m_jabber.OnGetArenaDetailError += GetArenaDetailError;

            // Tutorial end reply pair.
            m_jabber.OnGetTutorialEndSuccess += GetTutorialEndSuccess;
            m_jabber.OnGetTutorialEndError += GetTutorialEndError;

            // Game stuff reply pair, separate from the pushed OnGameStuffReceived above.
            m_jabber.OnGetGameStuffSuccess += GetGameStuffSuccess;
            m_jabber.OnGetGameStuffError += GetGameStuffError;

            // Game message reply pair.
            m_jabber.OnGetGameMessageSuccess += GetGameMessageSuccess;
            m_jabber.OnGetGameMessageError += GetGameMessageError;

            // Replies for cancelling a rematch, separate from the pushed rematch cancel.
            m_jabber.OnCancelRematchSuccess += GetCancelRematchSuccess;
            m_jabber.OnCancelRematchError += GetCancelRematchError;

            // Character, chest and coin purchases each have their own reply pair.
            m_jabber.OnPurchaseCharacterSuccess += GetPurchaseCharacterSuccess;
            m_jabber.OnPurchaseCharacterError += GetPurchaseCharacterError;

            m_jabber.OnPurchaseChestSuccess += GetPurchaseChestSuccess;
            m_jabber.OnPurchaseChestError += GetPurchaseChestError;

            m_jabber.OnPurchaseCoinSuccess += GetPurchaseCoinSuccess;
            m_jabber.OnPurchaseCoinError += GetPurchaseCoinError;


            // Video reply pair, the arena change push, then the tournament reply pair.
            m_jabber.OnWatchVedioSuccess += GetWatchVedioSuccess;
            m_jabber.OnWatchVedioError += GetWatchVedioError;
            m_jabber.OnPlayerArenaChangedReceived += PlayerArenaChangedReceived;
            m_jabber.OnGetTournamentError += TournamentErrorReceived;
            m_jabber.OnGetTournamentSuccess += TournamentSuccessReceived;

            // Reply pair for setting the default character.
            m_jabber.OnDefaultCharacterError += OnCharacterSetToDefaultError;
            m_jabber.OnDefaultCharacterSuccess += OnCharacterSetToDefaultSuccess;

        }
        /// <summary>
        /// Attaches handlers to m_tutorialManager. Unlike InitJabber, it has no null check or early
        /// return. Each call adds one more subscription per event, so calling it twice makes each
        /// handler run twice per event.
        /// </summary>
        public void InitTutorialJabberEvent()
        {
            // The tutorial's table information goes to the same handler as the live XMPP event, so
            // tutorial tables take the same display path.
            m_tutorialManager.OnTableInformationReceivedTutorial += OnTableInformationReceived;
            // These steps go to tutorial-only handlers that have no XMPP counterpart.
            m_tutorialManager.OnShowWelcomeNoteTutorial += ShowWelcomeNoteTutorial;
            m_tutorialManager.OnShowGameAimTutorial += ShowGameAimTutorial;
            m_tutorialManager.OnShowOpenCardTutorial += ShowTutorialOpenCard;
            m_tutorialManager.OnShowSelectCardTutorial += ShowTutorialSelectCard;
            m_tutorialManager.OnShowSpellDeployementTutorial += ShowSpellDeployementTutorial;
            // The tutorial-end handler is separate from the server's tutorial-end reply handled by
            // GetTutorialEndSuccess.
            m_tutorialManager.OnEndTutorial += EndTutorial;
            // Tutorial character spawns and spells reuse the live OnPlayerSpawnReceived and
            // OnPlayerSpellReceived, so both sources share one code path.
            m_tutorialManager.OnCharacterSpawnedTutorial += OnPlayerSpawnReceived;
            m_tutorialManager.OnCharacterSpellReceivedTutorial += OnPlayerSpellReceived;
        }
    }
}
