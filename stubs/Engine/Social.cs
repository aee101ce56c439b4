// Stands in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms); a plug-in sets Social.Active.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        // Before a plug-in activates, no social service is signed in.
        sealed class None : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser { get { return this; } }
            public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(false); }
            public void Authenticate(Action<bool> callback) { callback?.Invoke(false); }
            public void Authenticate(Action<bool, string> callback) { callback?.Invoke(false, "No social platform"); }
            public bool authenticated { get { return false; } }
            public string userName { get { return ""; } }
            public string id { get { return "0"; } }
        }

        /// <summary>
        /// In Unity the default platform depends on the build target. Here every call fails or
        /// reports signed out until a plug-in sets Active.
        /// </summary>
        public static ISocialPlatform Active { get; set; } = new None();
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
    }
}
