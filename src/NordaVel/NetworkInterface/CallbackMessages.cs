/*
 * Identifiers for callback messages: login and connection state, table and game events named as
 * received, and paired success and error outcomes for requests such as joining tables, stores,
 * chests, bets, shows, purchases and account syncs. Values are implicit, counting up by one from
 * MSG_EXCEPTION at 0 in listed order. Any insertion, removal or reordering therefore changes the
 * number of every later member, which matters wherever these values are stored or compared as
 * integers.
 */
namespace NordaVel.NetworkInterface {
    /// <summary>
    /// Declared internal, so only code in the same assembly can name these members.
    /// </summary>
    internal enum CallbackMessages {
        /// <summary>
        /// Value 0, so an unassigned field or default(CallbackMessages) reads as MSG_EXCEPTION
        /// rather than as a neutral value.
        /// </summary>
        MSG_EXCEPTION,
        MSG_TRY_LOGIN,
        MSG_LOGGEDIN,
        MSG_STATE_CHANGE,
        MSG_LOGGEDOUT,
        MSG_MESSAGE_RECEIVED,
        MSG_FRIEND_LIST,
        MSG_FRIEND_VCARD,
        MSG_FRIEND_VCARD_ERROR,
        MSG_ADMIN_MESSAGE,
        MSG_ACTIVE_TABLES,
        MSG_ACTIVE_TABLES_ERROR,
        MSG_REJOIN_TABLE_SUCCESS,
        MSG_REJOIN_TABLE_ERROR,
        MSG_JOIN_TABLE_SUCCESS,
        MSG_JOIN_TABLE_ERROR,
        MSG_CANCEL_JOIN_TABLE_SUCCESS,
        MSG_CANCEL_JOIN_TABLE_ERROR,
        MSG_CREATE_TABLE_SUCCESS,
        MSG_CREATE_TABLE_ERROR,
        MSG_JOIN_TOURNAMENT_SUCCESS,
        MSG_JOIN_TOURNAMENT_ERROR,
        MSG_TOURNAMENT_INFO,
        MSG_GET_VARIATION_MODES_SUCCESS,
        MSG_GET_VARIATION_MODES_ERROR,
        MSG_JOIN_VARIATION_SUCCESS,
        MSG_JOIN_VARIATION_ERROR,
        MSG_SELECT_VARIATION_SUCCESS,
        MSG_SELECT_VARIATION_ERROR,
        MSG_CHOOSE_VARIATION_RECEIVED,
        MSG_BUTTON_ORDER_RECEIVED,
        MSG_VARIATION_SELECTION_RECEIVED,
        MSG_LEADER_PLAYER_RECEIVED,
        MSG_FRIEND_INVITATION_RECEIVED,
        MSG_FRIEND_INVITATION_CANCEL_RECEIVED,
        MSG_PLAYER_BET_RECEIVED,
        MSG_PLAYER_TURN_RECEIVED,
        MSG_UPDATE_LEADERBOARD_RECEIVED,
        MSG_MONEY_DISTRIBUTION_RECEIVED,
        MSG_PLAYER_MONEY_UPDATE_RECEIVED,
        MSG_OFFER_RECEIVED,
        MSG_ACHIEVEMENT_COMPLETE_RECEIVED,
        /// <summary>
        /// Has no MSG_ prefix; name-based lookups such as Enum.Parse must use this exact spelling.
        /// </summary>
        GAME_MESSAGE_RECEIVED,
        MSG_TABLE_INFORMATION_RECEIVED,
        MSG_TABLE_LEAVE_RECEIVED,
        MSG_TABLE_SEAT_UPDATE_RECEIVED,
        MSG_BOOT_RECEIVED,
        MSG_CARDS_SEEN_RECEIVED,
        MSG_SHOW_RECEIVED,
        MSG_SHOW_REPLY_RECEIVED,
        MSG_SHOW_RESULT_RECEIVED,
        MSG_SIDE_SHOW_RECEIVED,
        MSG_SIDE_SHOW_REPLY_RECEIVED,
        MSG_SIDE_SHOW_RESULT_RECEIVED,
        MSG_WINNER_RECEIVED,
        MSG_DEALER_MESSAGE_RECEIVED,
        MSG_CHANGE_DEALER_RECEIVED,
        MSG_TIP_DEALER_RECEIVED,
        MSG_DISTRIBUTE_CARDS_RECEIVED,
        MSG_BUY_GIFT_ERROR,
        MSG_BUY_GIFT_SUCCESS,
        MSG_RECEIVED_GIFT_ITEM_SUCCESS,
            /// <summary>
            /// Numbering runs straight on from MSG_RECEIVED_GIFT_ITEM_SUCCESS; the deeper
            /// indentation here and the blank lines further down do not split or restart the enum.
            /// </summary>
            MSG_PLAYER_TURN_UPDATE_RECEIVED,
            MSG_TABLE_PLAYER_MONEY_UPDATE_RECEIVED,
            MSG_THEME_STORE_HASH_SUCCESS,
            MSG_THEME_STORE_HASH_ERROR,
            MSG_THEME_STORE_ITEMS_SUCCESS,
            MSG_THEME_STORE_ITEMS_ERROR,
            MSG_BUY_THEME_SUCCESS,
            MSG_BUY_THEME_ERROR,
            MSG_LEADER_BOARD_FRIEND_INFO_SUCCESS,
            MSG_LEADER_BOARD_FRIEND_INFO_ERROR,
            MSG_DEALER_STORE_ITEMS_RETRIEVE_SUCCESS,
            MSG_DEALER_STORE_ITEMS_RETRIEVE_ERROR,
            MSG_DEALER_STORE_HASH_SUCCESS,
            MSG_DEALER_STORE_HASH_ERROR,
            MSG_CHAT_ACTION_ERROR,
            MSG_CHAT_ACTION_SUCCESS,
            MSG_CHANGE_DEALER_SUCCESS,
            MSG_CHANGE_DEALER_ERROR,
            MSG_TIP_DEALER_SUCCESS,
            MSG_TIP_DEALER_ERROR,
            /// <summary>
            /// Success and error pairs are not kept in one order: here ERROR comes first, while
            /// MSG_BUY_THEME_SUCCESS comes before its ERROR. One outcome of a pair cannot be
            /// reached from the other by a fixed plus or minus 1.
            /// </summary>
            MSG_INVITATION_LIST_ERROR,
            MSG_INVITATION_LIST_SUCCESS,
            MSG_PLAYER_INFO_SUCCESS,
            MSG_PLAYER_INFO_ERROR,
            MSG_CHEST_INFO_SUCCESS,
            MSG_CHEST_INFO_ERROR,
            MSG_OPEN_CHEST_SUCCESS,
            MSG_OPEN_CHEST_ERROR,
            MSG_START_UNLOCK_SUCCESS,
            MSG_START_UNLOCK_ERROR,
            MSG_LEADER_BOARD_ERROR,
            MSG_LEADER_BOARD_SUCCESS,
            MSG_ACHIEVEMENT_DATA_ERROR,
            MSG_ACHIEVEMENT_DATA_SUCCESS,
            MSG_CLAIM_ACHIEVEMENT_SUCCESS,
            MSG_CLAIM_ACHIEVEMENT_ERROR,
            MSG_CLAIM_VIDEO_AD_SUCCESS,
            MSG_CLAIM_VIDEO_AD_ERROR,
            MSG_LEVEL_LIST_SUCCESS,
            MSG_LEVEL_LIST_ERROR,
            MSG_INVITE_TO_PRIVATE_TABLE_SUCCESS,
            MSG_INVITE_TO_PRIVATE_TABLE_ERROR,
            MSG_BET_SUCCESS,
            MSG_BET_ERROR,
            MSG_LEAVE_SUCCESS,
            MSG_LEAVE_ERROR,
            MSG_STAND_UP_SUCCESS,
            MSG_STAND_UP_ERROR,
            MSG_REPLY_INVITE_TO_PRIVATE_TABLE_SUCCESS,
            MSG_REPLY_INVITE_TO_PRIVATE_TABLE_ERROR,
            MSG_CARDS_SEE_ERROR,
            MSG_CARDS_SEE_SUCCESS,
            MSG_CHOOSE_INDEX_ERROR,
            MSG_CHOOSE_INDEX_SUCCESS,
            MSG_SHOW_SUCCESS,
            MSG_SHOW_ERROR,
            MSG_SIDE_SHOW_ERROR,
            MSG_SIDE_SHOW_SUCCESS,
            MSG_SIDE_SHOW_REPLY_SUCCESS,
            MSG_SIDE_SHOW_REPLY_ERROR,
            MSG_INAPP_PRODUCT_LIST,
            MSG_GIFT_HASH_SUCCESS,
            MSG_GIFT_HASH_ERROR,
            MSG_GIFT_ITEMS_SUCCESS,
            MSG_GIFT_ITEMS_ERROR,
            MSG_SET_VCARD,
            MSG_PAYMENT_SUCCESS,
            MSG_PAYMENT_ERROR,
            MSG_PROMOTIONAL_GAMES_SUCCESS,
            MSG_PROMOTIONAL_GAMES_ERROR,
            MSG_GET_PDMS_LIST_SUCCESS,
            MSG_GET_PDMS_LIST_ERROR,
            MSG_GOOGLE_ACCOUNT_SYNC_SUCCESS,
            MSG_GOOGLE_ACCOUNT_SYNC_ERROR,
            MSG_GAMECENTER_ACCOUNT_SYNC_SUCCESS,
            MSG_GAMECENTER_ACCOUNT_SYNC_ERROR,
            MSG_ASSO_FB_SUCCESS,
            MSG_ASSO_FB_ERROR,

            /// <summary>
            /// These spawn, save, character-destroyed and time-sync pairs match by name
            /// SEND_PLAYER_SPAWN, SEND_CHARACTER_SAVE, SEND_CHARACTER_DESTROYED and SEND_TIME_SYNC
            /// in OutgoingNetworkEventForGame. The two enums are numbered independently, so their
            /// integer values do not line up and cannot be cast from one to the other.
            /// </summary>
            MSG_GET_PLAYER_SPAWN_ERROR,
            MSG_GET_PLAYER_SPAWN_SUCCESS,

            MSG_GET_PLAYER_SAVE_ERROR,
            MSG_GET_PLAYER_SAVE_SUCCESS,

            MSG_GET_CHARACTER_DESTROYED_ERROR,
            MSG_GET_CHARACTER_DESTROYED_SUCCESS,

            MSG_GET_TIME_SYNC_ERROR,
            MSG_GET_TIME_SYNC_SUCCESS,

            /// <summary>
            /// Named as received events, with no success or error partner, unlike the pairs around
            /// them.
            /// </summary>
            MSG_PLAYER_SPAWN_RECEIVED,
            MSG_PLAYER_SPELL_RECEIVED,

            MSG_PLAYER_ARENA_CHANGED_RECEIVED,
            MSG_START_GAME_RECEIVED,

            MSG_TIME_SYNC_RECEIVED,

            /// <summary>
            /// Card upgrade has three members in a row, a received event followed by its success
            /// and error outcomes.
            /// </summary>
            MSG_CARD_UPGRADE_RECEIVED,
            MSG_CARD_UPGRADE_SUCCESS,
            MSG_CARD_UPGRADE_ERROR,

            MSG_BUY_SPELL_SUCCESS,
            MSG_BUY_SPELL_ERROR,

            MSG_BUY_SAVE_CHAR_SLOT_SUCCESS,
            MSG_BUY_SAVE_CHAR_SLOT_ERROR,

            MSG_GAME_STUFF_RECEIVED,
            /// <summary>
            /// MSG_PLAY_AGAIN stands before its own success and error pair, so play-again takes
            /// three consecutive values.
            /// </summary>
            MSG_PLAY_AGAIN,
            MSG_PLAY_AGAIN_SUCCESS,
            MSG_PLAY_AGAIN_ERROR,

            MSG_WATCH_VEDIO_SUCCESS,
            MSG_WATCH_VEDIO_ERROR,

            MSG_GET_CHAR_SUCCESS,
            MSG_GET_CHAR_ERROR,

            MSG_GET_ARENA_SUCCESS,
            MSG_GET_ARENA_ERROR,

            MSG_GET_TUTORIAL_END_SUCCESS,
            MSG_GET_TUTORIAL_END_ERROR,

            MSG_GET_GAME_STUFF_SUCCESS,
            MSG_GET_GAME_STUFF_ERROR,

            MSG_GET_GAME_MESSAGE_SUCCESS,
            MSG_GET_GAME_MESSAGE_ERROR,

            MSG_GET_CANCEL_REMATCH_SUCCESS,
            MSG_GET_CANCEL_REMATCH_ERROR,
            /// <summary>
            /// Follows the cancel-rematch pair and, like GAME_MESSAGE_RECEIVED, has no MSG_ prefix.
            /// </summary>
            REMATCH_CANCELLED,

            MSG_PURCHASE_CHARACTER_SUCCESS,
            MSG_PURCHASE_CHARACTER_ERROR,

            MSG_PURCHASE_CHEST_ERROR,
            MSG_PURCHASE_CHEST_SUCCESS,

            MSG_PURCHASE_COIN_SUCCESS,
            MSG_PURCHASE_COIN_ERROR,

            //tutorial msgs
            MSG_SHOW_WELCOME_NOTE_TUTORIAL,
            /// <summary>
            /// The tutorial members are contiguous in listed order, from welcome note to end, so
            /// each step's successor has its value plus one.
            /// </summary>
            MSG_SHOW_TUTORIAL_AIM ,
            MSG_SHOW_TUTORIAL_OPEN_CARDS,
            MSG_SHOW_TUTORIAL_SELECT_CARDS,
            MSG_SHOW_TUTORIAL_SPELL,
            MSG_SHOW_TUTORIAL_END,

            /// <summary>
            /// Send-action and tournament outcomes follow the tutorial block, so inserting a
            /// tutorial step here would shift their values too.
            /// </summary>
            MSG_SEND_ACTION_SUCCESS,
            MSG_SEND_ACTION_ERROR,

            MSG_GET_TOURNAMENT_SUCCESS,
            MSG_GET_TOURNAMENT_ERROR,


				/// <summary>
				/// Last member and so the highest value; members added after it take new values
				/// without renumbering any earlier member.
				/// </summary>
				MSG_SET_CHARACTER_DEFAULT_SUCCESS,
				MSG_SET_CHARACTER_DEFAULT_ERROR
    }
}
