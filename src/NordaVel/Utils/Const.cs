/*
 * Gathers shared names and numbers as static readonly fields: tag and game object names, dealer
 * animation names, bet-info and panel codes, wait lengths and rich-text tutorial messages. Because
 * the fields are static readonly rather than const, callers read their values from this class at
 * run time instead of copying them in when they compile. The tutorial strings are built from
 * TUTORIAL_HIGHLIGHT_FONT_COLOR during static initialization, which runs in declaration order.
 */
namespace NordaVel.Utils
{
    /// <summary>
    /// This constants avaiable to all
    /// Anyverious can add as a common point to store the const values
    /// </summary>
    public class Const
    {

        /// <summary>
        /// These strings only work where they match the button names or tags in the scene exactly,
        /// capitalisation included.
        /// </summary>
        public static readonly string TAG_BTN_PLAYNOW = "Btn_PlayNow";
        public static readonly string TAG_BTN_PRIVATE_TABLE = "Btn_PrivateTable";
        public static readonly string TAG_BTN_RUPEES = "Btn_Rupees";

        public static readonly string TAG_BTN_LOGIN_VIA_FB = "Btn_login_via_FB";
        public static readonly string TAG_BTN_LOGIN_AS_GUEST = "Btn_login_as_guest";
        public static readonly string TAG_BTN_BACK_MENU = "Back_Menu";

        /// <summary>
        /// Name of the game objects in teenpatti scene
        /// </summary>
        public static readonly string GO_BTN_BACK = "Btn_back";
        /// <summary>
        /// Names here mix casing styles, for example Btn_stand_up against LeaderBoard_Btn, so each
        /// must be copied exactly rather than derived from a pattern.
        /// </summary>
        public static readonly string GO_BTN_STANDUP = "Btn_stand_up";
        public static readonly string GO_BTN_CLOSE_MENU = "Btn_close_menu";
        public static readonly string GO_BTN_STANDUP_NEXTROUND = "Btn_standup_nextround";
        public static readonly string GO_BTN_STANDUP_NEXTROUND_CHECKED = "Btn_standup_nextround_checked";
        public static readonly string GO_BTN_CHAT_BUBBLE = "ChatBubble_btn";
        public static readonly string GO_BTN_LEADER_BOARD = "LeaderBoard_Btn";
        public static readonly string GO_NGUI_ROOT = "NguiRoot";
        public static readonly string GO_MENU_BUTTONS = "MenuButtons";


        //sideshow tags
        public static readonly string TAG_BTN_SIDESHOW_ACCEPT = "Btn_Accept";
        public static readonly string TAG_BTN_SIDESHOW_DENY = "Btn_Deny";

        //tags
        public static readonly string TAG_GAME_VIEW_CONTROLLER = "GameViewController";
        public static readonly string TAG_AUDIO_CONTROLLER = "AudioManager";
        public static readonly string TAG_GAME_CONTROLLER = "GameController";
        public static readonly string TAG_ANCHOR = "Anchor";
        public static readonly string TAG_SEAT_1 = "Seat1";
        public static readonly string TAG_SEAT_2 = "Seat2";
        public static readonly string TAG_SEAT_3 = "Seat3";
        public static readonly string TAG_SEAT_4 = "Seat4";
        public static readonly string TAG_SEAT_5 = "Seat5";
        /// <summary>
        /// Holds the prefix shared by the five seat tags, so TAG_SEAT_ + 3 gives the same text as
        /// TAG_SEAT_3.
        /// </summary>
        public static readonly string TAG_SEAT_ = "Seat";
        public static readonly string TAG_NordaVel_TABLE = "NordaVelTable";
        /// <summary>
        /// TAG_DEALER and GO_DEALER below both hold the text Dealer, but they are separate fields,
        /// so changing one does not change the other.
        /// </summary>
        public static readonly string TAG_DEALER = "Dealer";
        public static readonly string TAG_NOTIFICATION = "Notification";
        public static readonly string TAG_ALERT_DIALOG = "AlertDialog";

        //game objects names

        public static readonly string GO_PANEL_LOGINPAGE = "panel_LoginPage";
        public static readonly string GO_PANEL_MAIN = "Panel_Main";
        public static readonly string GO_PLAYER = "Player";
        public static readonly string GO_DEALER_ICON_POS = "DealerIconPos";
        public static readonly string GO_DEALER_ICON = "DealerIcon";
        public static readonly string GO_CHIPS_POS = "ChipsPos";
        /// <summary>
        /// GO_CHIPS_POS is ChipsPos while the pot position is PosPotMoney, so the two do not follow
        /// one naming pattern.
        /// </summary>
        public static readonly string GO_CHIPS = "Chips";
        public static readonly string GO_CHIPS_POS_POT = "PosPotMoney";
        /// <summary>
        /// Does not equal CHIPS_STACK, which holds ChipsStack, so the two are not interchangeable.
        /// </summary>
        public static readonly string GO_PLAYER_CHIPS_STACK = "Player_Stack";
        public static readonly string GO_PLAYER_CARDS = "PlayerCards";
        public static readonly string GO_PLAYER_CARDS_POS = "PlayerCardsPos";
        public static readonly string GO_HAND_CARD = "HandCard";
        public static readonly string GO_SCREEN_MANAGER = "ScreenManager";
        public static readonly string GO_DIALOGS = "Dialogs";
        /// <summary>
        /// Differs from TAG_NOTIFICATION only by a trailing s, so the two are not interchangeable.
        /// </summary>
        public static readonly string GO_NOTIFICATION = "Notifications";
        public static readonly string GO_USER_AVATAR = "Avtar_User";
        public static readonly string GO_USER_NAME = "Name_User";
        public static readonly string GO_USER_CHIPS = "Chips_User";
        public static readonly string GO_TROPHY = "Leader_Trophy";
        public static readonly string GO_DEALER = "Dealer";
        public static readonly string GO_FLOATER = "Floater";
        public static readonly string GO_INVITE_FRIEND = "InviteFriend";
        public static readonly string GO_CHAT_DIALOG = "ChatDialog";
        public static readonly string GO_UNREAD_MSG_DIALOG = "UnreadChatMsgDialog";
        public static readonly string GO_PRIVATE_CHAT_DIALOG = "PrivateChat";
        public static readonly string GO_PFX_DEALER_TIP = "PFX_Dealer_Tip";
        public static readonly string GO_PFX_DEALER_MONEY_TO_PLAYER = "PFX_DealerMoneyToPlayer";
        public static readonly string GO_TIP_DEALER_FLOATER = "TipDealerFloater";
        public static readonly string GO_BG_WAITING = "Waiting_bg";
        public static readonly string PREFAB_SCENE_LOADING = "LoadingPanel";


        // moving bet info - types
        public static readonly int BET_INFO_BLIND = 0;
        /// <summary>
        /// Codes are not in declaration order: blind 0, raise 1, chaal 2, show 4 and side show 5,
        /// with no entry using 3. Both raise entries share 1, so a code alone does not tell blind
        /// raise from chaal raise.
        /// </summary>
        public static readonly int BET_INFO_CHAAL = 2;
        public static readonly int BET_INFO_BLIND_RAISE = 1;
        public static readonly int BET_INFO_CHAAL_RAISE = 1;
        public static readonly int BET_INFO_SHOW = 4;
        public static readonly int BET_INFO_SHIDE_SHOW = 5;

        //moving BetInfo Objects
        public static readonly string GO_BET_INFO = "BetInfo";

        //gift
        public static readonly string GIFT_DEFAULT_ICON = "gift_default_icon";

        //playerChipsStack
        public static readonly string CHIPS_STACK = "ChipsStack";

        public static readonly int NUM_OF_CHAR = 8;

        //number
        public static readonly int AVTAR_HEIGHT = 50;
        public static readonly int AVTAR_WEIGHT = 50;

        // dealer
        public static readonly string DEALER_ANIM_LOOK_RIGHT = "LookRight";
        public static readonly string DEALER_ANIM_LOOK_LEFT = "LookLeft";
        public static readonly string DEALER_ANIM_IDLE = "Idle";
        public static readonly string DEALER_ANIM_CLAP = "Clap";
        public static readonly string DEALER_ANIM_THANKS_TIP = "ThanksTip";
        /// <summary>
        /// The dealing names differ only by the suffix L1, L2, R1, R2 or Main, giving five distinct
        /// names.
        /// </summary>
        public static readonly string DEALER_ANIM_DEALING_CARD_L1 = "DealingCardsL1";
        public static readonly string DEALER_ANIM_DEALING_CARD_L2 = "DealingCardsL2";
        public static readonly string DEALER_ANIM_DEALING_CARD_R1 = "DealingCardsR1";
        public static readonly string DEALER_ANIM_DEALING_CARD_R2 = "DealingCardsR2";
        public static readonly string DEALER_ANIM_DEALING_CARD_MAIN = "DealingCardsMain";

        public static readonly string LOAD_PANEL = "load_level";

        //panel
        public static readonly int PANEL_MAIN = 1;
        public static readonly int PANEL_GUEST = 2;
        public static readonly int PANEL_LOGIN = 3;
        public static readonly int PANEL_LOADING = 4;
        /// <summary>
        /// PANEL_NONE is -1, so it can never equal one of the positive panel codes 1 to 4.
        /// </summary>
        public static readonly int PANEL_NONE = -1;


        //wait
        public static readonly float POINT_ZERO_FIVE_SECOND = 0.05f;
        /// <summary>
        /// Each wait value is in seconds, as its name spells out; for example, POINT_EIGHT_SECOND
        /// is 0.8f. Floats fit APIs such as WaitForSeconds that take seconds as a float.
        /// </summary>
        public static readonly float POINT_ONE_SECOND = 0.1f;
        public static readonly float POINT_TWO_SECOND = 0.2f;
        public static readonly float POINT_THREE_SECOND = 0.3f;
        public static readonly float POINT_FIVE_SECOND = 0.5f;
        public static readonly float POINT_EIGHT_SECOND = 0.8f;
        public static readonly float ONE_SECOND = 1f;
        public static readonly float TWO_SECOND = 2f;
        public static readonly float THREE_SECOND = 3f;

        public static readonly int TABLE_TIMEOUT = 120; // in seconds

        public static readonly string TABLE_PUBLIC = "Public";
        public static readonly string TABLE_TOURNAMENT = "Tournament";

        /// <summary>
        /// Holds a bare name with no folder or extension.
        /// </summary>
        public static readonly string defaultImagePath = "default_player_avatar";

        /// <summary>
        /// Name of the game objects in teenpatti scene
        /// </summary>
        public static readonly string TAG_INAPP_PREFAB = "InAPPBilling";
        public static readonly string TAG_FACEBOOK_PREFAB = "facebook";

        /// <summary>
        /// Must come before every tutorial string, because static initializers run in declaration
        /// order. A message declared above this field would read null, and its tags would lose the
        /// color name.
        /// </summary>
        public static readonly string TUTORIAL_HIGHLIGHT_FONT_COLOR = "magenta";
        /// <summary>
        /// Each message wraps highlighted words in rich-text color tags, so with magenta the
        /// welcome text contains &lt;color=magenta&gt;GEMS&lt;/color&gt;. A UI text needs rich text
        /// enabled to show the color instead of the raw tags.
        /// </summary>
        public static readonly string TUTORIAL_WELCOM_MESSAGE = "Welcome to Teen Patti Battle ."
        + " I am your Guru and on completing this tranning I will pay you in <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">GEMS</color>!";

        public static readonly string TUTORIAL_BRING_CARD_TO_LIFE = "Lets start by bringing your <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">CARDS</color> to life on battlefield.";

        public static readonly string TUTORIAL_SELECT_CARD = "Select <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">THREE CARDS</color> and <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">DEPLOY</color> them onto the lane.";

        public static readonly string TUTORIAL_HOW_TO_SCORE = "This is a multiplayer game and objective of this game is to out score your opponent and win battle.";

        public static readonly string TUTORIAL_FIRST_POINT_SCORE = "Superb! You just <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">SCORED</color> your <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">FIRST POINT</color>.";

        public static readonly string TUTORIAL_GREAT_BATTLE_MESSAGE = "Great battles are <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">WON</color> by great warriors. You need to bring your <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">STRONGEST CARDS</color> to <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">LIFE</color>.";

        public static readonly string TUTORIAL_SHOW_CARD_RANKING_MESSAGE = "Click here to know more about card combination and <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">RANKING</color>.";

        public static readonly string TUTORIAL_SHOW_SPELL_MESSAGE = "Lets now use <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">SPECIAL SPELLS.</color>. Special spells increase your chances of <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + "> WINNING</color>.";

        public static readonly string TUTORIAL_COLLECT_GEMS_FOR_SPELL_MESSAGE = "Use these Gems to buy your<color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + "> FIRST SPELL</color>.";

        public static readonly string TUTORIAL_BUY_SPELL_MESSAGE = "Click here to buy <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">SPECIAL SPELL</color>.";

        /// <summary>
        /// Like TUTORIAL_SPELL_INFO_BTN and TUTORIAL_HOW_TO_SCORE, this message carries no color
        /// tags and shows as plain text.
        /// </summary>
        public static readonly string TUTORIAL_BUY_SPELL_INFO = "You got SHIELD spell. Use SHIELD power to BLOCK opponent from entering the castle.";

        public static readonly string TUTORIAL_STOP_OPPONENT_MESSAGE = "Superb! You just <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">STOPPED</color> your opponent from entering your Castle.";

        public static readonly string TUTORIAL_SPELL_INFO_BTN = "You can also get spells by bringing high ranking card combination warrior to life.";

        public static readonly string TUTORIAL_END = "Congratulation warrior . Your <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">TRANNING</color> is <color=" + TUTORIAL_HIGHLIGHT_FONT_COLOR + ">COMPLETE</color> now. Go ahead an win battles.";

        /// <summary>
        /// Lower-case with a trailing underscore, unlike the other names here, so it must be copied
        /// exactly as written.
        /// </summary>
        public static readonly string SEPERATOR_DECK_SAVE = "deckis_";
    }
}
