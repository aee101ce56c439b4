/*
 * Holds the app's UI colour palette as static Unity Color values, grouped by screen: user profile,
 * gifts, game-screen turn buttons and amounts, settings, leaderboard, store, chat and tournament
 * leaderboard. Each channel is written as a 0–255 value divided by 255, which puts it in Unity's
 * 0–1 range. The fourth argument is alpha, so 0.8 or 0.9 gives a translucent panel. The fields are
 * static but not readonly, so an assignment at run time changes the colour for every later reader.
 */
using UnityEngine;

/// <summary>
/// All members are static, so callers read them through the type name, and sealed prevents
/// subclassing.
/// </summary>
sealed class ColorData
{
    //USER PROFILE
    internal static Color CIRCULAR_BUTTON = new Color(255.0f / 255.0f, 255.0f / 255.0f, 183.0f / 255.0f, 1.0f);

    /// <summary>
    /// Worked example: 121/255 ≈ 0.475, 8/255 ≈ 0.031 and 26/255 ≈ 0.102, with alpha 0.8 letting a
    /// fifth of what lies beneath show through.
    /// </summary>
    internal static Color USER_PROFILE_LEFT_BG = new Color(121.0f / 255.0f, 8.0f / 255.0f, 26.0f / 255.0f, 0.8f);
    /// <summary>
    /// This has the same value as the left background, so changing only one of them makes the two
    /// profile halves differ.
    /// </summary>
    internal static Color USER_PROFILE_RIGHT_BG = new Color(121.0f / 255.0f, 8.0f / 255.0f, 26.0f / 255.0f, 0.8f);    
    internal static Color USER_PROFILE_TEXT_COLOR1 = new Color(87.0f / 255.0f, 17.0f / 255.0f, 36.0f / 255.0f, 1.0f);

    //GIFTS
    internal static Color GIFTS_LEFT_BOTTOM_BG_COLOR = new Color(52.0f / 255.0f, 16.0f / 255.0f, 34.0f / 255.0f, 0.9f);
    /// <summary>
    /// The top-left gift panel is slightly darker than the bottom one (43,15,29 against 52,16,34),
    /// and both use 0.9 alpha.
    /// </summary>
    internal static Color GIFTS_LEFT_TOP_BG_COLOR = new Color(43.0f / 255.0f, 15.0f / 255.0f, 29.0f / 255.0f, 0.9f);

    /// <summary>
    /// This is identical to the left bottom colour.
    /// </summary>
    internal static Color GIFTS_RIGHT_BOTTOM_BG_COLOR = new Color(52.0f / 255.0f, 16.0f / 255.0f, 34.0f / 255.0f, 0.9f);
    /// <summary>
    /// This has the same RGB as the profile backgrounds but uses 0.9 alpha instead of 0.8.
    /// </summary>
    internal static Color GIFTS_RIGHT_BG_COLOR = new Color(121.0f / 255.0f, 8.0f / 255.0f, 26.0f / 255.0f, 0.9f);

    internal static Color GIFTS_ITEM_BG_COLOR = new Color(144.0f / 255.0f, 15.0f / 255.0f, 69.0f / 255.0f, 1.0f);

    internal static Color GIFTS_PRICE_TEXT_COLOR = new Color(52.0f / 255.0f, 17.0f / 255.0f, 16.0f / 255.0f, 1.0f);
    /// <summary>
    /// The same gold (246,211,106) is reused by the leaderboard invite, a store item, the store
    /// button and the chat button.
    /// </summary>
    internal static Color GIFTS_BUTTON_BG_COLOR = new Color(246.0f / 255.0f, 211.0f / 255.0f, 106.0f / 255.0f, 1.0f);

    //GAME SCREEN

    //Turn Button

    //PACK BUTTON
    internal static Color BTN_PACK_COLOR = new Color(236.0f / 255.0f, 64.0f / 255.0f, 122.0f / 255.0f, 1.0f);

    //BLINDCHAAL BUTTON
    internal static Color BTN_BLIND_COLOR = new Color(161.0f / 255.0f, 216.0f / 255.0f, 99.0f / 255.0f, 1.0f);
    /// <summary>
    /// Blind and chaal share one green (161,216,99) and one raise yellow (255,201,40), and the
    /// amount text colours further down repeat them, so each button matches its amount.
    /// </summary>
    internal static Color BTN_BLIND_RAISE_COLOR = new Color(255.0f / 255.0f, 201.0f / 255.0f, 40.0f / 255.0f, 1.0f);

    //CHAAL BUTTON
    internal static Color BTN_CHAAL_COLOR = new Color(161.0f / 255.0f, 216.0f / 255.0f, 99.0f / 255.0f, 1.0f);
    internal static Color BTN_CHAAL_RAISE_COLOR = new Color(255.0f / 255.0f, 201.0f / 255.0f, 40.0f / 255.0f, 1.0f);

    //SHOW TURN (MINE)
    internal static Color BTN_SHOW_COLOR = new Color(0.0f / 255.0f, 202.0f / 255.0f, 224.0f / 255.0f, 1.0f);

    //SIDE SHOW TURN (MINE)
    internal static Color BTN_SIDE_SHOW_COLOR = new Color(0.0f / 255.0f, 202.0f / 255.0f, 224.0f / 255.0f, 1.0f);

    //TURN BUTTON DEFAULT
    internal static Color BTN_TURN_DEFAULT_COLOR = Color.white;
    //TURN BUTTON DISABLE (OTHERS)
    internal static Color BTN_TURN_DISABLE_COLOR = new Color(120.0f / 255.0f, 120.0f / 255.0f, 120.0f / 255.0f, 1.0f);

    //RAISE ICON (DISABLE)
    internal static Color ICON_RAISE_DISABLE_COLOR = new Color(99.0f / 255.0f, 83.0f / 255.0f, 36.0f / 255.0f, 1.0f);
    //BLIND/CHAAL ICON (DISABLE)
    internal static Color ICON_BLIND_CHAAL_DISABLE_COLOR = new Color(70.0f / 255.0f, 84.0f / 255.0f, 54.0f / 255.0f, 1.0f);
    //SIDES SHOW ICON (DISABLE)
    internal static Color ICON_SIDES_SHOW_DISABLE_COLOR = new Color(26.0f / 255.0f, 87.0f / 255.0f, 94.0f / 255.0f, 1.0f);

    //NUMBER
    internal static Color TXT_BLIND_AMNT_COLOR = new Color(161.0f / 255.0f, 216.0f / 255.0f, 99.0f / 255.0f, 1.0f);
    /// <summary>
    /// This matches the raise button colours above.
    /// </summary>
    internal static Color TXT_RAISE_AMNT_COLOR = new Color(255.0f / 255.0f, 201.0f / 255.0f, 40.0f / 255.0f, 1.0f);
    /// <summary>
    /// Each disabled amount colour equals the matching disabled icon colour, so text and icon dim
    /// alike.
    /// </summary>
    internal static Color TXT_BLIND_AMNT_DISABLE_COLOR = new Color(70.0f / 255.0f, 84.0f / 255.0f, 54.0f / 255.0f, 1.0f);
    internal static Color TXT_RAISE_AMNT_DISABLE_COLOR = new Color(99.0f / 255.0f, 83.0f / 255.0f, 36.0f / 255.0f, 1.0f);

    /// <summary>
    /// Settings, leaderboard and store reuse the two background tones (52,16,34) and (120,14,32)
    /// found across the palette, and for some of them only the alpha differs.
    /// </summary>
    internal static Color SETTINGS_BG_COLOR = new Color(52.0f / 255.0f, 16.0f / 255.0f, 34.0f / 255.0f, 1.0f);
    internal static Color SETTINGS_ITEMBG_COLOR = new Color(120.0f / 255.0f, 14.0f / 255.0f, 32.0f / 255.0f, 1.0f);
    internal static Color SETTINGS_ON_BG_COLOR = new Color(255.0f / 255.0f, 223.0f / 255.0f, 111.0f / 255.0f, 1.0f);
    /// <summary>
    /// Color.red is full red (1,0,0,1), unlike the 0–255 derived values around it.
    /// </summary>
    internal static Color SETTINGS_OFF_BG_COLOR = Color.red;
    /// <summary>
    /// The slider fill, the slider text and the on state share one yellow (255,223,111).
    /// </summary>
    internal static Color SETTINGS_SLIDER_COLOR = new Color(255.0f / 255.0f, 223.0f / 255.0f, 111.0f / 255.0f, 1.0f);
    internal static Color SETTINGS_SLIDER_BG_COLOR = Color.black;
    internal static Color SETTINGS_SLIDER_TXT_COLOR = new Color(255.0f / 255.0f, 223.0f / 255.0f, 111.0f / 255.0f, 1.0f);

    internal static Color LEADERBOARD_TOP_BG = new Color(52.0f / 255.0f, 16.0f / 255.0f, 34.0f / 255.0f, 1.0f);
    internal static Color LEADERBOARD_CENTER_BG = new Color(120.0f / 255.0f, 14.0f / 255.0f, 32.0f / 255.0f, 0.9f);
    internal static Color LEADERBOARD_BOTTOM_BG = new Color(52.0f / 255.0f, 16.0f / 255.0f, 34.0f / 255.0f, 1.0f);
    internal static Color LEADERBOARD_ITEM_BG = new Color(120.0f / 255.0f, 14.0f / 255.0f, 32.0f / 255.0f, 0.9f);
    /// <summary>
    /// Alpha is given as the int 1, which converts to 1.0f.
    /// </summary>
    internal static Color LEADERBOARD_INVITE_BG = new Color(246.0f / 255.0f, 211.0f / 255.0f, 106.0f / 255.0f, 1);

    internal static Color STORE_LEFT_BG = new Color(52.0f / 255.0f, 16.0f / 255.0f, 34.0f / 255.0f, 1.0f);
    /// <summary>
    /// The green channel here is 13, not the 14 used by the other store and settings reds, so the
    /// two reds are close but not equal.
    /// </summary>
    internal static Color STORE_RIGHT_BG = new Color(121.0f / 255.0f, 13.0f / 255.0f, 32.0f / 255.0f, 1.0f);
    internal static Color STORE_BOTTOM_BG = new Color(120.0f / 255.0f, 14.0f / 255.0f, 32.0f / 255.0f, 0.9f);
    internal static Color STORE_ITEM_BG1 = new Color(120.0f / 255.0f, 14.0f / 255.0f, 32.0f / 255.0f, 0.9f);
    internal static Color STORE_ITEM_BG2 = new Color(246.0f / 255.0f, 211.0f / 255.0f, 106.0f / 255.0f, 1.0f);
    internal static Color STORE_ITEM_BG3 = new Color(120.0f / 255.0f, 14.0f / 255.0f, 32.0f / 255.0f, 0.9f);
    internal static Color STORE_BUTTON_COLOR = new Color(246.0f / 255.0f, 211.0f / 255.0f, 106.0f / 255.0f, 1.0f);

    /// <summary>
    /// The left and right chat panels swap the two palette background tones, (120,14,32) and
    /// (52,16,34), both at 0.9 alpha.
    /// </summary>
    internal static Color CHAT_LEFT_BG = new Color(120.0f / 255.0f, 14.0f / 255.0f, 32.0f / 255.0f, 0.9f);
    internal static Color CHAT_RIGHT_BG = new Color(52.0f / 255.0f, 16.0f / 255.0f, 34.0f / 255.0f, 0.9f);
    internal static Color CHAT_PDM_BG = new Color(120.0f / 255.0f, 14.0f / 255.0f, 32.0f / 255.0f, 1.0f);
    internal static Color CHAT_PDM_TEXT = new Color(255.0f / 255.0f, 255.0f / 255.0f, 183.0f / 255.0f, 1.0f);
    /// <summary>
    /// Own messages are dark text (51,16,16) on white, and other players' messages invert this to
    /// white text on the same dark tone.
    /// </summary>
    internal static Color CHAT_SELF_ITEM_BG = Color.white;
    internal static Color CHAT_SELF_ITEM_TEXT = new Color(51.0f / 255.0f, 16.0f / 255.0f, 16.0f / 255.0f, 1.0f);
    internal static Color CHAT_OTHER_ITEM_BG = new Color(51.0f / 255.0f, 16.0f / 255.0f, 16.0f / 255.0f, 1.0f);
    internal static Color CHAT_OTHER_ITEM_TEXT = Color.white;
    internal static Color CHAT_BUTTON_COLOR = new Color(246.0f / 255.0f, 211.0f / 255.0f, 106.0f / 255.0f, 1.0f);    

    //FIND TOURNAMENT
    internal static Color TOURNEY_LEADERBOARD_BG = new Color(20.0f / 255.0f, 0.0f, 0.0f, 0.8f);
    /// <summary>
    /// This is the same cream (255,255,183) as the circular button, the chat PDM text and the chips
    /// text.
    /// </summary>
    internal static Color TOURNEY_LEADERBOARD_TXT = new Color(255.0f / 255.0f, 255.0f / 255.0f, 183.0f / 255.0f, 1.0f);
    internal static Color TOURNEY_LEADERBOARD_TIMER_CIRCLE_BG = new Color(40.0f / 255.0f, 3.0f / 255.0f, 8.0f / 255.0f, 1);
    internal static Color TOURNEY_LEADERBOARD_TIMER_CIRCLE_FOREGROUND = new Color(245.0f / 255.0f, 178.0f / 255.0f, 25.0f / 255.0f, 1);
    internal static Color TOURNEY_LEADERBOARD_TIMER_BG = new Color(107.0f / 255.0f, 8.0f / 255.0f, 25.0f / 255.0f, 1);
    internal static Color TOURNEY_LEADERBOARD_ITEM_NAME_TXT = Color.white;
    internal static Color TOURNEY_LEADERBOARD_ITEM_CHIPS_TXT = new Color(255.0f / 255.0f, 255.0f / 255.0f, 183.0f / 255.0f, 1.0f);
    /// <summary>
    /// Rank text is plain black, while item names are white.
    /// </summary>
    internal static Color TOURNEY_LEADERBOARD_ITEM_RANK_TXT = Color.black;
    internal static Color TOURNEY_LEADERBOARD_ITEM_DIVIDER = new Color(150.0f / 255.0f, 11.0f / 255.0f, 34.0f / 255.0f, 1);
}
