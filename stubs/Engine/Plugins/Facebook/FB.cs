// Stands in for the Facebook SDK for Unity 7.x (Facebook.Unity). Login signs in the local test account named
// by EngineHost.Host.Account: user id = account (a bare id as the SDK gives; the game adds "fb_" for its XMPP
// user), token "fbtoken_" + account. With no account, login and dialogs are cancelled (Cancelled true, Error
// null). Dialogs log to Host.Log and, as the SDK's dialogs do, answer after the call has returned (on the next
// frame); Init and the Graph API answer at once. The Graph API serves /me/invitable_friends: the Facebook friends
// who don't play that EngineHost.Host.FacebookFriends names (none when unset); it refuses any other query. The
// game's WWW requests to graph.facebook.com come to Graph, which answers /me for a token this stand-in issued.
// A result's ToString() is its raw JSON, as callers parse it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using EngineHost;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public enum HttpMethod { GET }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IShareResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IAppInviteResult : IResult { }
    public interface IGraphResult : IResult { }

    class Result : ILoginResult, IShareResult, IAppRequestResult, IAppInviteResult, IGraphResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public AccessToken AccessToken { get; set; }

        // A dialog answered by the local account, or cancelled when there is none.
        internal static Result Dialog(string what, Dictionary<string, object> answer)
        {
            bool cancelled = string.IsNullOrEmpty(Host.Account);
            Host.Log.Add("Facebook " + what + (cancelled ? " cancelled" : ""));
            return new Result { Cancelled = cancelled, RawResult = Json.Serialize(cancelled ? new Dictionary<string, object> { { "cancelled", true } } : answer) };
        }
    }

    public class AccessToken
    {
        internal AccessToken(string tokenString, string userId) { TokenString = tokenString; UserId = userId; }
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
        public string UserId { get; private set; }
    }

    public static class Utilities
    {
        public static long TotalSeconds(DateTime dateTime) { return (long)(dateTime.ToUniversalTime() - DateTime.UnixEpoch).TotalSeconds; }
    }

    public static class FB
    {
        static int requestCount;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken token = string.IsNullOrEmpty(Host.Account) ? null : new AccessToken("fbtoken_" + Host.Account, Host.Account);
            Result result = Result.Dialog(("login " + token?.UserId).TrimEnd(), token == null ? null : new Dictionary<string, object> {
                { "access_token", token.TokenString }, { "user_id", token.UserId },
                { "granted_permissions", string.Join(",", permissions ?? Enumerable.Empty<string>()) } });
            Later(callback, result, token);
        }

        public static void LogOut() { AccessToken.CurrentAccessToken = null; }

        // GET /me/invitable_friends answers as the Graph API does, {"data":[{"id","name","picture":{"data":{"is_silhouette","url"}}}]},
        // with the friends Host.FacebookFriends names ("id:name,id:name"). Any other query is refused.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result r = new Result();
            if (query.Split('?')[0].Trim('/') != "me/invitable_friends" || !IsLoggedIn)
                r.Error = "Unsupported request: " + query;
            else
            {
                List<object> friends = new List<object>();
                foreach (string pair in (Host.FacebookFriends ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] f = pair.Split(':', 2);
                    Dictionary<string, object> picture = new Dictionary<string, object> { { "is_silhouette", false }, { "url", "https://graph.facebook.com/" + f[0] + "/picture" } };
                    friends.Add(new Dictionary<string, object> { { "id", f[0] }, { "name", f[1] }, { "picture", new Dictionary<string, object> { { "data", picture } } } });
                }
                r.RawResult = Json.Serialize(new Dictionary<string, object> { { "data", friends } });
            }
            if (callback != null) callback(r);
        }

        // GET /me as WWW asks it (graph.facebook.com/me?fields=third_party_id&access_token=...): for a token this
        // stand-in issued, {"id","third_party_id"} of its account; any other token or request is refused, as the
        // Graph API answers a bad token with 400.
        internal static byte[] Graph(Uri url)
        {
            string token = HttpUtility.ParseQueryString(url.Query)["access_token"] ?? "";
            string id = token.StartsWith("fbtoken_") ? token.Substring(8) : "";
            if (url.AbsolutePath.Trim('/') != "me" || id == "") throw new Exception("400 Bad Request");
            return Encoding.UTF8.GetBytes(Json.Serialize(new Dictionary<string, object> { { "id", id }, { "third_party_id", "tp_" + id } }));
        }

        // A dialog's answer (and a login's token) comes on the next frame, after the call has returned.
        static void Later<T>(FacebookDelegate<T> callback, Result r, AccessToken login = null) where T : IResult
        {
            UnityEngine.Runtime.NextFrame.Add(() => {
                if (login != null) AccessToken.CurrentAccessToken = r.AccessToken = login;
                if (callback != null) callback((T)(IResult)r);
            });
        }

        public static void ActivateApp() { Host.Log.Add("Facebook activate app"); }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "",
            Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Result r = Result.Dialog("feed share " + link, new Dictionary<string, object> { { "postId", "post_" + ++requestCount } });
            Later(callback, r);
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null,
            FacebookDelegate<IShareResult> callback = null)
        {
            Result r = Result.Dialog("share link " + contentURL, new Dictionary<string, object> { { "postId", "post_" + ++requestCount } });
            Later(callback, r);
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            List<string> recipients = to == null ? new List<string>() : to.ToList();
            Result r = Result.Dialog("app request to " + string.Join(",", recipients) + ": " + message,
                new Dictionary<string, object> { { "request", "request_" + ++requestCount }, { "to", recipients } });
            Later(callback, r);
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                Result r = Result.Dialog("app invite " + appLinkUrl, new Dictionary<string, object> { { "didComplete", true } });
                Later(callback, r);
            }
        }
    }
}
