/*
 * Collects app-wide settings as static members: identity strings, storage key names, server host
 * and port pairs, table dictionary keys, block and unblock texts, count thresholds and fixed Uris.
 * It also holds a few writable static strings that other code fills in. Const values are compiled
 * into each caller. Static readonly ones, such as the version, are computed once when the type
 * initialises.
 */
using System;
using NordaVel.Helpers;
using UnityEngine;

namespace NordaVel.Data
{
    /// <summary>
    /// All members are static, and the class carries no instance state.
    /// </summary>
    sealed class AppData
    {
        /// <summary>
        /// FACeBOOK
        /// </summary>
        internal const string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";

        #region KEEP CHANGING

        internal const string PLATFORM = "cardroyaleandroid";

        internal const string INSTALL_SOURCE = "PlayStore";

        #endregion

        internal const string inAppBase64Publickey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";
        
        internal const string APP_NAME = "Teen Patti Battle";
        internal const string RESOURCE = "CardRoyale";
        internal const string APP_WEBSITE = "www.game-portal.example";
        internal const string APP_SUPPORT_EMAIL = "support@game-company.example";

        internal static readonly string VERSION_KEY = "app_version";
        /// <summary>
        /// This is evaluated during type initialisation, so an exception from
        /// DeviceHelper.GetApplicationVersion would surface as a TypeInitializationException on the
        /// first access to a non-const member.
        /// </summary>
        internal static readonly string VERSION = DeviceHelper.GetApplicationVersion();

        /// <summary>
        /// This is built from APP_NAME at compile time, which is why it can stay const.
        /// </summary>
        internal const string CRASH_LOG_SUBJECT_STRING = APP_NAME + " auto-generated problem report &Mode=Debug\"";

        /// <summary>
        /// This must be static readonly rather than const because it includes VERSION, which is
        /// known only at run time.
        /// </summary>
        internal static readonly string FEEDBACK_SUBJECT_STRING = "Windows Phone 7(" + APP_NAME + ") Feed Version: " + VERSION;

        //storage keys
        internal const string FIRST_LOGIN_KEY = "first_login_key";
        internal const string INSTALL_REFERRER_KEY = "InstallionSource";
        /// <summary>
        /// This is a writable string that starts as the text false, not a bool, so any comparison
        /// against it is a string comparison.
        /// </summary>
        internal static string isFirstLogin = "false";
        internal const string TIME_STAMP = "Time_Since_Game_Launch(sec)";
        /// <summary>
        /// This starts empty and can be written from anywhere.
        /// </summary>
        public static string INSTALL_REFERRER = string.Empty;

        internal const string CRASH_LOGS_FILE_PATH = "CrashLog";
        internal const string CRASH_REPORT_SERVER = "crashwp@game-company.example";
        internal const string FEED_BACK_SERVER = "support@game-company.example";

        internal static readonly string MESSAGE = "message";
        internal const int MAX_EMAIL_MESSAGE_LENGTH = 32500;

        /// <summary>
        /// The custom format gives a four-digit year, month and day with no separators, then a
        /// literal T, then 24-hour hours, minutes and seconds.
        /// </summary>
        internal const string DATE_TIME_FORMAT = "yyyyMMddTHH:mm:ss";

        internal const int NUMBER_OF_GAMES_PLAYED_TO_SHOW_REVIEW_BOX = 15;
        internal const int NUMBER_OF_DAYS_TO_SHOW_REVIEW_BOX = 2;
        internal const int HASH_MAP_DATABASE_VERSION = 1;
        internal const int PDM_DATABASE_VERSION = 1;
        internal const int CHAT_DATABASE_VERSION = 1;

        /// <summary>
        /// These Uris are parsed as absolute during type initialisation, so an unparsable string
        /// here throws when the class first loads.
        /// </summary>
        internal static readonly Uri MAINTENANCE_CHECK_LINK = new Uri("http://sys.game-cdn.example/Carrom/scheduled_maintenance.php", UriKind.Absolute);
        /// <summary>
        /// string.Format appends PLATFORM as the client query value.
        /// </summary>
        internal static readonly Uri MAINTENANCE_LINK = new Uri(string.Format("http://sys.game-cdn.example/Carrom/scheduled_maintenance.php?client={0}", PLATFORM), UriKind.Absolute);
        internal static readonly Uri GAME_TUTORIAL_URL = new Uri("http://game-help.example/CarromTutorialAndroid.html", UriKind.Absolute);
        internal static readonly Uri TERMS_POLICIES_URL = new Uri("http://game-help.example/legalprivacy/", UriKind.Absolute);

        internal const string FLURRY_API_KEY_ANDROID = "YOUR_FLURRY_API_KEY_ANDROID";
        internal const string FLURRY_API_KEY_IOS = "YOUR_FLURRY_API_KEY_IOS";

        /// <summary>
        /// These public statics are null until other code assigns them.
        /// </summary>
        public static string AVATAR_DIRECTORY;
        public static string THEMES_DIRECTORY;
        public static string MESSAGE_DIRECTORY;
        internal const string THEMES_TYPE = "hdpi";

        public static  string TOURNAMENT_RULE;
        public static string ARENA_DIRECTORY;

        internal const string HOST_GUEST = "guest";
        internal const string HOST_GOOGLE = "google";
        internal const string HOST_IOS = "ios";
        /// <summary>
        /// This holds the same host as SERVER_LIVE.
        /// </summary>
        internal const string HOST_FACEBOOK = "cryl.game-net.example";
        internal const string SERVER_LIVE = "cryl.game-net.example";
        internal const string SERVER_LOCAL = "ts022.game-net.example";
        internal const ushort PORT_LIVE = 5222;
        /// <summary>
        /// The live and local servers use the same port.
        /// </summary>
        internal const ushort PORT_LOCAL = 5222;
        
        /// <summary>
        /// These are fixed key names used to store and read table data.
        /// </summary>
        internal const string TABLE_ID = "tableId";
        internal const string TABLE_NAME = "tableName";
        internal const string TABLE_MIN_BUY = "minBuy";
        internal const string TABLE_MAX_PLAYER = "maxPlayer";
        internal const string TABLE_PLAYER_INDEX = "PlayerIndex";
        internal const string TABLE_PLAYER_BUYIN = "PlayerBuyin";        

        internal const string ONLINE_STATUS = "online";
        internal const string OFLINE_STATUS = "offline";                
        internal const int NOTIFICATION_DISPLAY_TIME = 5000;
        internal const int TOAST_NOTIFICATION_DISPLAY_TIME = 1000;
        internal const int GAMES_UNTIL_PROMPT = 20;        

        /// <summary>
        /// These are the action words and their past forms, and the two messages below go with each
        /// change.
        /// </summary>
        internal const string UNBLOCK = "unblock";
        internal const string BLOCK = "block";
        internal const string BLOCKED = "blocked";
        internal const string UNBLOCKED = "unblocked";
        internal const string BLOCKED_MSG = "Now this player will not be able to send message to you.";
        internal const string UNBLOCKED_MSG = "Now this player can send message to you.";
        internal const bool PREVENT_SCREEN_LOCKING = true;
        
        internal const string DEALERS_IMAGE = "all_dealers_image.png";
        /// <summary>
        /// This is null until assigned, unlike DEALERS_IMAGE, which is a fixed file name.
        /// </summary>
        internal static string GIFTS_IMAGE;       
        internal const string APPLE_APP_ID = "YOUR_APPLE_APP_ID";
        internal const string ANDROID_APP_ID = "YOUR_ANDROID_APP_ID";

        //Apps Flyer
        internal const string APPSFLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";
    }
}
