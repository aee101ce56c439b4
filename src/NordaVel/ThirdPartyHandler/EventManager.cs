using System;
using UnityEngine;
using NordaVel.ThirdPartyHandler;

namespace NordaVel.ThirdPartyHandler
{
    /// <summary>
    /// Flags enum: each framework owns one bit, so several can be combined with bitwise OR; 0x0001
    /// | 0x0004 selects the first and third. A new member needs the next power of two, 0x0008.
    /// </summary>
    [Flags]
    public enum EEventFrameworks
    {
        eEventFrameworkFlurry = 0x0001,
        eEventFrameworkAppslfyer = 0x0002,
        eEventFrameworkCrashlytics = 0x0004
    }
    /// <summary>
    /// Members after the first take implicit sequential values, so inserting or reordering entries
    /// shifts the number of every later event.
    /// </summary>
    public enum EEvent
    {
        main_menu_start = 0,
        guest_login,
        google_login,
        app_first_launch,
        app_launch,

        //connection
        check_network_before_login,
        network_available_before_login,
        check_function_before_login,
        function_available_before_login,

        //google sign-in events
        google_auth_trigger,
        google_auth_trigger_manual,
        google_auth_success,
        google_auth_cancel,
        google_server_auth_failure,

        //game events 
        first_game_played,
        start_battle,
        start_challenge,
        cancel_challenge,
        whatsapp_challenge,
        fb_challenge,

        // chest related event
        open_free_chest,
        open_crown_chest,
        start_chest_unlock,
        open_win_chest,
        open_chest_with_diamond,
        open_other_chest_with_diamond,

        // shop event
        // chest related event 
        treasure_chest_clicked, 
        treasure_chest_buy, 

        // coin shop event  
        coins_clicked,                                    // when player click coin for buy coins
        /// <summary>
        /// The coin conversion events carry a boolean: true for free coins, false for an in-app
        /// purchase.
        /// </summary>
        coin_conversion_started,                          // Boolean : True for free coin ; False for IAP purchase
        coins_earned_success,                             // Boolean : True for free coin ; False for IAP purchase 
        coins_earned_fail,                                // Boolean : True for free coin ; False for IAP purchase

        // acoin store - IAP
        store_purchase_confirmed_by_server,
        store_purchase_failure,
        store_purchased_success,
        watch_video_clicked,                              // when player watch ad for coins
        watch_video_success,                              // when player successfully watches the video for ad coin
        watch_tapjoy,                                     // when player watch tapjoy
        tapjoy_purchase_success,                          // when player successfully watches the video for tapjoy coin

        // gameplay events
        character_upgrade_desired,
        character_upgrade_started,
        cards_not_selected,
        lane_not_touched,

        // shop buy
        purchase_save_char_slot,
        purchase_spell,         

        // after battle
        winner_rematch_clicked,
        winner_mainmenu_clicked,
  
        add_character_in_slot,  
        Tutorial_Launch,
        offer_clicked,
        offer_receieved,
        open_game_messages,
        open_battle_report,

        /// <summary>
        /// The tutorial round events run in order, so round n sits n-1 values after the first round
        /// event.
        /// </summary>
        Tutorial_1st_Round_Start, 
        Tutorial_2nd_Round_Start, 
        Tutorial_3rd_Round_Start, 
        Tutorial_4th_Round_Start, 
        Tutorial_5th_Round_Start, 
        Tutorial_6th_Round_Start, 
        Tutorial_7th_Round_Start, 
        Tutorial_8th_Round_Start, 
        Tutorial_9th_Round_Start,
        Tutorial_COLLECT_REWARD_CLICKED, 
        Tutorial_Finish,

        //card details events
        Card_Deck_Screen_Opens,
        Card_Deck_Screen_Clicks,
        Card_Class_Detail_Popup_Opens,
        Card_Class_Detail_Popup_Clicks,
        On_Default_Card_change,
        Card_Prefered_As_Default,
        
        Tournament_Popup_Open,
        Tournament_Popup_Clicks,
        Tournament_Challenge_Popup_Open,
        Start_Challenge_Battle,
        Claimed_Challenge_Reward,
        
        Tutorial_Deck_ClickDMIcon,
        Tutorial_Deck_Launch,
        Tutorial_Deck_ClickSeqButton,
        Tutorial_Deck_ClickChangeButton,
        Tutorial_Deck_SelectChar,
        Tutorial_Deck_Finish,

        deck_Tutorial_Msz_Ok,
        deck_Tutorial_Msz_Continue_Playing,
    };
}
