/*
 * Kinds of outgoing game event: seat choice, betting, seeing cards, show and side-show requests
 * and replies, leaving, dealer, chat, spell, save and rematch requests. SEND_NONE is 0 and each
 * later member is one higher in listed order, so inserting a member mid-list renumbers every
 * member after it.
 */
namespace NordaVel.Game {
    public enum OutgoingNetworkEventForGame
    {
        SEND_NONE,
        SEND_SEAT_INDEX,
        SEND_BET,
        SEND_SEE_CARDS,
        SEND_SIDESHOW_REPLY,
        SEND_SIDESHOW,
        SEND_SHOW_REPLY,
        SEND_SHOW,
        SEND_STANDUP,
        SEND_LEAVE,
        SEND_GET_PLAYER_INFO,
        SEND_PURCHASE_GIFT,
        SEND_CHANGE_DEALER,
        SEND_TIP_DEALER,
        SEND_GAME_CHAT_ACTION,
        SEND_SELECT_VARIATION,
        SEND_PLAYER_SPAWN,
        SEND_CHARACTER_SAVE,
        SEND_TIME_SYNC,
        SEND_CHARACTER_DESTROYED,
        SEND_BUY_SPELL,
        SEND_BUY_SAVE_CHAR_SLOT,
        SEND_PLAY_AGAIN,
        SEND_CANCEL_REMATCH
    }
}
