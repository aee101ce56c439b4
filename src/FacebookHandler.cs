/*
 * Manages Facebook sign-in, the invitable-friends list, profile picture caching, sharing and
 * invites through the Facebook Unity SDK. A login starts at DoLogin or after FB.Init reports back
 * in OnInitComplete, and goes through LoginCallback to processLogin. processLogin stores the token
 * and user id in AppSettings, tells the app to associate the account, then asks for invitable
 * friends, which resultCallBack turns into Friend objects and raises as an event.
 * checkForFacebookLogin checks a stored token against the Graph API on its own, and
 * DownloadFacebookPic keeps the user's picture on disk with a timestamped sidecar file.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity;
using SimpleJSON;
using System.Collections.Generic;
using NordaVel.Data; 
using NordaVel.Helpers;
using System;
using NordaVel.Utils;
using System.IO;
using Analytics;
using libjingleCSharp.Source.talk_base;

public class FacebookHandler : MonoSingleton<FacebookHandler> {

    /// <summary>
    /// Stays null until resultCallBack receives the first successful friends response.
    /// </summary>
    public List<NordaVel.Data.Friend> m_invitableFriends;
    protected string lastResponse = string.Empty;
    protected string status = "Ready";
    protected Texture2D lastResponseTexture;
    /// <summary>
    /// Raised by resultCallBack with the same list that is stored in m_invitableFriends.
    /// </summary>
    public event EventHandler<TalkEventArgs.GenericEventArgs1<List<NordaVel.Data.Friend>>> OnNonplayingPlayerInfoReceieved;    
    public GameObject UIFBProfilePic;
    /// <summary>
    /// Static, so it is shared by every instance. It turns true once a friends list has been
    /// parsed.
    /// </summary>
    public static bool isResponseAvaialable = false;

    /// <summary>
    /// Guards checkForFacebookLogin against starting a second check while one is running; the
    /// coroutine clears it once the web request finishes.
    /// </summary>
    public bool IsCheckingWithFacebook { get; private set; }

    /// <summary>
    /// Set by SetInit, OnInitComplete and OnEmptyInitComplete. DoFBInit reads it to skip a second
    /// FB.Init.
    /// </summary>
    private bool m_bIsInitComplete;
    private static InitDelegate ud;

    void Awake()
    {
        m_bIsInitComplete = false;
        m_invitableFriends = null;
    }

    // is called on start 
    private void OnEnable()
    {
        m_bIsInitComplete = false;
        IsCheckingWithFacebook = false; 
    }

    public void SetInit()
    {
        m_bIsInitComplete = true;
    }
    /// <summary>
    /// If the SDK is already initialized, any existing session is logged out before the login
    /// dialog opens. Otherwise FB.Init runs first, and OnInitComplete continues the login.
    /// </summary>
    public void DoLogin()
    {
        if (FB.IsInitialized)
        {
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            CallFBLogin();
        }
        else
        {
            FB.Init(OnInitComplete, OnHideUnity, null);
        }
    }
    public List<NordaVel.Data.Friend> invitableFriends
    {
        get
        {
            return m_invitableFriends;
        }
    }
    /// <summary>
    /// Callback for the FB.Init call in DoLogin. A session restored by the SDK goes straight to
    /// processLogin, so no dialog is shown.
    /// </summary>
    public void OnInitComplete()
    {
        m_bIsInitComplete = true;
        MainApplication.mApp.showWaitingForServerUI("Waiting For Server");
        if (!FB.IsLoggedIn)
        {
            CallFBLogin();
        }
        else
        {
            processLogin();
        }
    }

    private void CallFBLogin()
    {
        // The "user_friends" permission is what lets processLogin request the friends list.
        FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, LoginCallback);
    }


    /// <summary>
    /// Hides the waiting UI shown in OnInitComplete. An error shows a notification. No error but no
    /// session means the user cancelled, and in both of these cases the login panel comes back.
    /// </summary>
    private void LoginCallback(ILoginResult result)
    {
        MainApplication.mApp.hideWaitingForServerUI();
        if (result.Error != null)
        {
            MainApplication.mApp.showNotification(result.Error);
            activateFbButton();
        }
        else if (FB.IsLoggedIn)
        {
            AppSettings.Instance.FacebookAccessToken = result.AccessToken.TokenString;
            processLogin();
        }
        else
        {
            activateFbButton();
        }
    }
    private void activateFbButton()
    {
        if (MainApplication.mApp.getMatchMakingScreen() != null)
        {
            MainApplication.mApp.getMatchMakingScreen().fbInviteScreen.LoginPannel.SetActive(true);
        }
    }
    /// <summary>
    /// Reads from AccessToken.CurrentAccessToken rather than from a result object, so it also works
    /// for a session the SDK restored in OnInitComplete. The friends request at the end answers in
    /// resultCallBack.
    /// </summary>
    private void processLogin()
    {
        AppSettings.Instance.FacebookAccessToken = AccessToken.CurrentAccessToken.TokenString;
        AppSettings.Instance.FacebookAccountId = AccessToken.CurrentAccessToken.UserId;
        NordaVel.NetworkInterface.MainApp.m_mainApp.SetLoggingInAsFacebook();
        MainApplication app = GameObject.FindGameObjectWithTag(Const.TAG_GAME_CONTROLLER).GetComponent<MainApplication>();
        app.AssociateFb();
        FB.API("/me/invitable_friends?fields=id,name,picture", HttpMethod.GET, resultCallBack);
    }


    /// <summary>
    /// Stops game time while Facebook UI hides the game and resumes it when the game is shown
    /// again.
    /// </summary>
    public void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }
    /// <summary>
    /// All three of token, third-party id and account id must be non-empty; the third-party id is
    /// only stored by checkFacebookLogin.
    /// </summary>
    public bool IsFacebookAccountValid()
    {
        string accessToken = AppSettings.Instance.FacebookAccessToken;
        if (string.IsNullOrEmpty(accessToken) || string.IsNullOrEmpty(AppSettings.Instance.FacebookThirdPartyId) || string.IsNullOrEmpty(AppSettings.Instance.FacebookAccountId))
        {
            return false;
        }
        return true;
    }
    public void checkForFacebookLogin()
    {
        if (IsCheckingWithFacebook)
            return;

        IsCheckingWithFacebook = true;

        // FB.Init is started without a callback, and the coroutine does not wait for it, because
        // it calls the Graph API directly with the stored token.
        if (!FB.IsInitialized)
        {
            FB.Init();
        }
        StartCoroutine(checkFacebookLogin());
    }

    public IEnumerator DownloadFacebookPic(string userId,string path,string oHash)
    {
        string fbId = userId;

        // Replace changes every "png" in the path, not only the extension.
        string txtPath = "file://" + path.Replace("png", "txt");
        bool needTosave = false;
        string link = "file://" + path;
        string latestHash = string.Empty;
        string oldHash = string.Empty;

        if (!System.IO.File.Exists(path) || !System.IO.File.Exists(path.Replace("png", "txt")))
        {
            needTosave = true;
            // With redirect=false the endpoint returns JSON that describes the picture, and the
            // code takes the URL at position [0][2].
            link = "https://graph.facebook.com/v2.1/" + fbId + "/picture?width=200&height=200&redirect=false";
            WWW firstDownload = new WWW(link);
            yield return firstDownload;
            if (firstDownload.error == null)
            {   
                JSONNode first = JSONNode.Parse(firstDownload.text);
                link = (string)first[0][2];
                latestHash = link;
            }
            firstDownload.Dispose ();
            firstDownload = null;
        }
        else
        {
            string oldHashLocation = txtPath;
            WWW oldhashData = new WWW(oldHashLocation);
            yield return oldhashData;
            bool timeExpired = true;

            if (oldhashData.error == null)
            {
                JSONNode oldHashValue = JSONNode.Parse(oldhashData.text);
                // Positions 1 and 2 match the "hash" and "time" keys in the order the JSON below
                // writes them.
                oldHash = (string)oldHashValue [1];

                DateTime oldHashTime = System.Convert.ToDateTime ((string)oldHashValue[2]);
                TimeSpan span = System.DateTime.Now.Subtract (oldHashTime);

                if (span.Days < 2)
                {
                    timeExpired = false;
                }
					
                if (oldHash == string.Empty)
                {
                    timeExpired = true;
                }
            }

            if (timeExpired)
            {
                string currentLocation = "https://graph.facebook.com/v2.1/" + fbId + "/picture?width=200&height=200&redirect=false";
                WWW hashData = new WWW(currentLocation);
                yield return hashData;
                if (hashData.error == null)
                {
                    JSONNode second = JSONNode.Parse(hashData.text);
                    latestHash = (string)second[0][2];
                    // The PNG is downloaded and rewritten only when the picture URL changed;
                    // otherwise link stays the local file.
                    if (latestHash != oldHash)
                    {
                        needTosave = true;
                        link = latestHash;
                    }
                }
                hashData.Dispose ();
                hashData = null;
            }
            else
                latestHash = oldHash;
            
                
            oldhashData.Dispose ();
            oldhashData = null;
        }
        WWW pic = new WWW(link);
        yield return pic;
        if (pic.error == null)
        {

            // The sidecar is rewritten after every successful load with the current time, which
            // restarts the 2-day window.
            string json = "{\n" +
                          "\"fbid\" : \"" + fbId + "\",\n" +
                          "\"hash\" : \"" + latestHash + "\",\n" + 
                          "\"time\" : \"" + System.DateTime.Now.ToString() + "\"\n" +
                         "}";

            System.IO.File.WriteAllText (AppData.AVATAR_DIRECTORY  +"/"+ userId + ".txt" , json);
            if (needTosave)
            {
                System.IO.File.WriteAllBytes(path, pic.bytes);
            }

            UnityEngine.UI.Image fbPic = UIFBProfilePic.GetComponent <UnityEngine.UI.Image>();
            // The sprite uses the 128x128 region at the texture's origin.
            fbPic.sprite = Sprite.Create(pic.textureNonReadable, new Rect(0, 0, 128, 128), new Vector2());
        }
        pic.Dispose ();
        pic = null;
    }
    void GetPicture(IResult result)
    {
        if (result.Error == null)
        {
            UnityEngine.UI.Image fbPic = UIFBProfilePic.GetComponent <UnityEngine.UI.Image>();
        }

    }

    /// <summary>
    /// Asks the Graph API for the id and third_party_id of the stored token. A failed request while
    /// online clears the saved Facebook credentials and shows the login panel. Offline, it shows a
    /// waiting panel and keeps the credentials.
    /// </summary>
    IEnumerator checkFacebookLogin()
    {
        string accessToken = AppSettings.Instance.FacebookAccessToken;
        string url = "https://graph.facebook.com/me";
        url += "?fields=third_party_id";
        url += "&access_token=" + accessToken;
        WWW www = new WWW(url);
        yield return www;
        // Cleared before the result is handled, so a new check may start from any branch below.
        IsCheckingWithFacebook = false;
        if (www.error != null)
        {
            if (Util.IsNetworkAvailable())
            {
                AppSettings.Instance.clearFbLoginCredentials();
                MainApplication.mApp.showLoginPanel();
            }
            else
            {
                MainApplication.mApp.showLoadingPanel("Waiting For Network");
            }
        }
        else
        {
            var str = www.text;
            var resultDnc = Facebook.MiniJSON.Json.Deserialize(str) as IDictionary;

            // A missing key or a non-dictionary response throws here, and the catch falls back to
            // the login panel.
            try
            {
                string id = resultDnc["id"] as string;
                string thirdPartyId = resultDnc["third_party_id"] as string;
                if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(thirdPartyId))
                {
                    AppSettings.Instance.FacebookAccountId = id;
                    AppSettings.Instance.FacebookThirdPartyId = thirdPartyId;
                    // Both ids must be present before a server sync is started.
                    NordaVel.NetworkInterface.MainApp.m_mainApp.FbSyncWithServer();
                }
                else
                {
                    MainApplication.mApp.showLoginPanel();
                }
            }
            catch (System.Exception)
            {
                MainApplication.mApp.showLoginPanel();
            }
        }
    }

    /// <summary>
    /// On resume, reports app activation to Facebook, initializing the SDK first if needed.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        // Check the pauseStatus to see if we are in the foreground
        // or background
        if (!pauseStatus)
        {
            //app resume
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                //Handle FB.Init
                FB.Init(() =>
                {
                    FB.ActivateApp();
                });
            }
        }
    }
    public void DoLogout()
    {
        FB.LogOut();
    }

    /// <summary>
    /// Handles the invitable_friends response requested in processLogin. Fields are read by
    /// position in the order id, name, picture. ToString returns quoted JSON text, so quotes become
    /// spaces and are trimmed, e.g. "\"Ann\"" becomes "Ann".
    /// </summary>
    public void resultCallBack(IResult result)
    {
        if (result.Error == null)
        {
            JSONNode data = JSON.Parse(result.RawResult)[0];
            int lengthOfData = data.Count;
            List<NordaVel.Data.Friend> imageURls = new List<NordaVel.Data.Friend>();
            imageURls.Clear();

            for (int i = 0; i < lengthOfData; i++)
            {
                JSONNode tempNode = data[i];
                string toId = tempNode[0].ToString();
                string toName = tempNode[1].ToString();
                toId = toId.Replace('"', ' ').Trim();
                toName = toName.Replace('"', ' ').Trim();
                // The picture field is re-parsed, and its first child holds the URLs.
                JSONNode dataNode = JSON.Parse(tempNode[2].ToString())[0];
                string profileURL = dataNode[0].ToString(); //  normal profile pic 
                string thumbNailURL = dataNode[1].ToString();// thumbnail , very small profile pic 
                thumbNailURL = thumbNailURL.Replace('"', ' ').Trim();

                // friends gender is unknown
                NordaVel.Data.Friend frnd = new NordaVel.Data.Friend(libjingleCSharp.Source.engine.Gender.Unknown, toName, toId, string.Empty);
                frnd.ImageUrl = thumbNailURL;// download image with this link

                imageURls.Add(frnd);
            }
            // Replaces any earlier list as a whole, so subscribers get one consistent list.
            m_invitableFriends = imageURls;
            isResponseAvaialable = true;
            if (OnNonplayingPlayerInfoReceieved != null)
            {
                OnNonplayingPlayerInfoReceieved(this, new TalkEventArgs.GenericEventArgs1<List<NordaVel.Data.Friend>>(m_invitableFriends));
            }

        }

    }


    public void ShareFeed(string toId, Uri Link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
    {
        FB.FeedShare(toId, Link, linkName, linkCaption, linkDescription, picture, mediaSource, callback);
    }

    public void ShareLink(System.Uri uriToBePosted, string slTitle, string slDescription, System.Uri photoUriToBePosted)
    {
        FB.ShareLink(uriToBePosted, slTitle, slDescription, photoUriToBePosted, ShareCallback);
    }

    private void ShareCallback(IShareResult result)
    {
    }

    /// <summary>
    /// Records only a status text and the last response text; a null result returns early without
    /// touching status.
    /// </summary>
    public void handleResult(IResult result)
    {
        if (result == null)
        {
            this.lastResponse = "Null Response\n";
            return;
        }

        this.lastResponseTexture = null;

        // Some platforms return the empty string instead of null.
        if (!string.IsNullOrEmpty(result.Error))
        {
            this.status = "Error - Check log for details";
            this.lastResponse = "Error Response:\n" + result.Error;
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            this.status = "Success - Check log for details";
            this.lastResponse = "Success Response:\n" + result.RawResult;
        }
        else
        {
            this.lastResponse = "Empty Response\n";
        }
    }

    public void onChallengeClicked()
    {
        FB.Mobile.AppInvite(
            new Uri("https://fb.me/APP_LINK_ID"),
            new Uri("http://i.imgur.com/zkYlB.jpg"),
            appRequestCallback);
    }

    /// <summary>
    /// Only logs, telling a cancelled invite from a sent one by which key the response contains.
    /// </summary>
    private void appRequestCallback(IResult result)
    {
        Util.Log("appRequestCallback");
        if (result != null)
        {
            var responseObject =
                Facebook.MiniJSON.Json.Deserialize(
                    result.RawResult) as Dictionary<string, object>;
            object obj = 0;
            if (responseObject != null && responseObject.TryGetValue("cancelled", out obj))
            {
                Util.Log("Request cancelled");
            }
            else if (responseObject != null && responseObject.TryGetValue("request", out obj))
            {
                Util.Log("Request sent");
            }
        }
    }

    /// <summary>
    /// A no-op once any init path has set m_bIsInitComplete.
    /// </summary>
    public void DoFBInit()
    {
        if (!m_bIsInitComplete)
        {
			FB.Init(() => OnEmptyInitComplete (),null);
        }
    }

    public void OnEmptyInitComplete()
    {
        m_bIsInitComplete = true;
    }

}
