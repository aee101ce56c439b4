// Stands in for the Google Play Games plug-in 0.9.x (GooglePlayGames, .BasicApi, .Native.PInvoke) and the
// Com.Google.Android.Gms types that src/Com names. Sign-in signs in the local test account named by
// EngineHost.Host.Account: user id "g_" + account, display name = account, server auth code "gauth_" + account
// (given only when the configuration requests it). With no account, authentication fails. Callbacks run at once
// on the calling (main) thread. The interfaces and enums the plug-in shares with src/ are src/GooglePlayGames.
using System;
using EngineHost;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        PlayGamesClientConfiguration(Builder builder) { IsRequestingAuthCode = builder.requestAuthCode; }

        public bool IsRequestingAuthCode { get; private set; }

        public class Builder
        {
            internal bool requestAuthCode;

            // Scopes and e-mail only widen what a real auth code grants; the stand-in's code is the same.
            public Builder AddOauthScope(string scope) { return this; }
            public Builder RequestEmail() { return this; }
            public Builder RequestServerAuthCode(bool forceRefresh) { requestAuthCode = true; return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(this); }
        }
    }

    public class PlayerStats { }

    public enum CommonStatusCodes { SuccessCached = -1, Success = 0 }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration { }
}

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        readonly PlayGamesPlatform mPlatform;
        internal PlayGamesLocalUser(PlayGamesPlatform platform) { mPlatform = platform; }

        public void Authenticate(Action<bool> callback) { mPlatform.Authenticate(callback); }
        public void Authenticate(Action<bool, string> callback) { mPlatform.Authenticate(ok => callback(ok, ok ? null : "Authentication failed")); }
        public bool authenticated { get { return mPlatform.IsAuthenticated(); } }
        public string id { get { return mPlatform.GetUserId(); } }
        public string userName { get { return mPlatform.GetUserDisplayName(); } }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesClientConfiguration sConfig = PlayGamesClientConfiguration.DefaultConfiguration;
        static PlayGamesPlatform sInstance;

        readonly PlayGamesClientConfiguration mConfig;
        readonly PlayGamesLocalUser mLocalUser;
        string mAccount; // the signed-in account, null when signed out

        PlayGamesPlatform(PlayGamesClientConfiguration config) { mConfig = config; mLocalUser = new PlayGamesLocalUser(this); }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return sInstance ?? (sInstance = new PlayGamesPlatform(sConfig)); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            sConfig = configuration;
            if (sInstance == null) sInstance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return mLocalUser; } }

        public void Authenticate(Action<bool> callback)
        {
            mAccount = string.IsNullOrEmpty(Host.Account) ? null : Host.Account;
            Host.Log.Add(mAccount == null ? "Google Play Games sign-in failed" : "Google Play Games sign-in " + GetUserId());
            if (callback != null) callback(mAccount != null);
        }

        public bool IsAuthenticated() { return mAccount != null; }

        public string GetUserId() { return mAccount == null ? null : "g_" + mAccount; }

        public string GetUserDisplayName() { return mAccount ?? string.Empty; }

        public string GetServerAuthCode() { return mAccount != null && mConfig.IsRequestingAuthCode ? "gauth_" + mAccount : null; }

        public void GetAnotherServerAuthCode(bool reAuthenticateIfNeeded, Action<string> callback)
        {
            if (mAccount == null && reAuthenticateIfNeeded) Authenticate(null);
            callback(mAccount == null ? null : "gauth_" + mAccount);
        }

        public void SignOut()
        {
            if (mAccount != null) Host.Log.Add("Google Play Games sign-out " + GetUserId());
            mAccount = null;
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (mAccount != null) Host.Log.Add("Google Play Games achievement " + achievementID + " " + progress);
            if (callback != null) callback(mAccount != null);
        }
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status { }
    public class PendingResult<R> { }
    public class GoogleApiClient { }
}

namespace Com.Google.Android.Gms.Games.Stats
{
    public class Stats_LoadPlayerStatsResultObject { }
}
