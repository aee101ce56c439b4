using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

using NordaVel.Utils;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;

/// <summary>
/// Persistent Google Play Games sign-in manager; its callbacks only set flags, and Update acts on
/// them on the main thread.
/// </summary>
public class GooglePlayGamesManager : MonoBehaviour {

    private static GooglePlayGamesManager googlePlayGamesManagerInstance = null;
    public event Action<string> playerFailedToAuthenticateEvent;
    public UnityEngine.UI.Image avtar;
    public bool authDone = false;
    public bool authFail = false;
    public bool authFailAgain = false;
    public bool authTry = false;
    string m_authCodeDetail;
    string m_goAcntId ;
    bool m_bAlreadyInit = false;

    /// <summary>
    /// Creates its own GameObject on first access and keeps it across scene loads, so every caller
    /// shares one instance.
    /// </summary>
    public static GooglePlayGamesManager Instance{

        get{
            if(googlePlayGamesManagerInstance == null){
                GameObject newObject = new GameObject();
                newObject.name = "GLM";
                googlePlayGamesManagerInstance = newObject.AddComponent<GooglePlayGamesManager>();
                DontDestroyOnLoad(newObject);
            }

            return googlePlayGamesManagerInstance;
        }
    }

    // Use this for initialization
    void Start () {

    }
    void OnEnable()
    {
        authDone = false;
        authFail = false;
        authFailAgain = false;
        authTry = false;
    }
    // Update is called once per frame
    void Update () {

        // The guest id is cleared before the Google credentials are stored so the account is no
        // longer treated as a guest.
        if (authDone)
        {
            AppSettings.Instance.GuestId = string.Empty;
            AppSettings.Instance.GoogleAccessToken = m_authCodeDetail;
            AppSettings.Instance.GoogleAccountId = m_goAcntId;
            // Now do some action - call someother func to update profile screen and game center enterance page.
            SelectAuthOrSyncingbasedOnCurrentLogin();
            authDone = false;
            authFail = false;
        }
        
        // authTry stops the retry from being started again on every frame while a retry is still
        // running.
        if (authFail && !authTry && !authFailAgain)
        {
            authTry = true;
            CheckAgainForAuthToken();
        }
	
        // After a second failure, a logged-out player falls back to a guest login and a logged-in
        // one just loses the waiting UI.
        if (authFailAgain)
        {
            // If failed again for while googleapi ,then following alert.
            if (MainApp.m_mainApp.isLoggedOut())
            {
                LoginhandleManager.Instance.LoginAsGuest();
            }
            else
            {
                MainApplication.mApp.hideWaitingForServerUI();
            }
            authFailAgain = false;
            authFail = false;
        }
    }

    private void SelectAuthOrSyncingbasedOnCurrentLogin()
    {
        if (MainApp.m_mainApp.isGuestLoggedIn())
        {
            // Android is googleSyncing
            LoginhandleManager.Instance.SyncWithServer();
        }
        else
        {
            //First Time syncing
            LoginhandleManager.Instance.DologinWithAuth();
        }
    }

    /// <summary>
    /// The platform is configured and activated once per app run, but a token is requested on every
    /// call.
    /// </summary>
    public void InitGoogleConfig()
    {
        if(!m_bAlreadyInit){
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder ()
                .AddOauthScope ("email")
                .AddOauthScope ("profile")
                .RequestEmail ()
                .RequestServerAuthCode (false)
                .Build ();
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;
            PlayGamesPlatform.Activate();
            m_bAlreadyInit = true;
        }
        GetGoogleAuthToken();
    }

    /*
	 * I don't know why but google api is giving authcode empty sometimes. and returning custom oauth2 error sometimes
	 */
    public void GetGoogleAuthToken()
    {
        // An already signed-in player gets a fresh code via GetAnotherServerAuthCode; otherwise it
        // signs in first and reads the cached code.
        if (PlayGamesPlatform.Instance.IsAuthenticated ())
        {
            GetAnotherServerAuthCode ();
        }
        else
        {
            // Calling Authenticate
            Social.localUser.Authenticate( (bool success) => {
                if (success) {
                    Analytics.MonoSingleton<NordaVel.ThirdPartyHandler.AnalyticsLogWriter>.Instance.LogGoogleAuthSuccessEvent();
                    GetServerAuthCode ();
                }
                else
                {
                    Analytics.MonoSingleton<NordaVel.ThirdPartyHandler.AnalyticsLogWriter>.Instance.LogGoogleAuthCancelEvent();
                    authTry = false;
                    authFailAgain = true;
                    if(playerFailedToAuthenticateEvent != null)
                        playerFailedToAuthenticateEvent("usercancelled");
                }
            });
        }
    }
    // The token will be picked up by GooglePlayGames.PlayGamesPlatform.GetServerAuthCode();
    // There are two methods to call GetServerAuthCode.
    public void GetServerAuthCode()
    {
        authTry = true;
        m_authCodeDetail = PlayGamesPlatform.Instance.GetServerAuthCode ();
        m_goAcntId = PlayGamesPlatform.Instance.GetUserId ();
        // An empty code on a successful sign-in sets authFail, and Update retries once through
        // CheckAgainForAuthToken.
        if(string.IsNullOrEmpty (m_authCodeDetail))
        {
            Debug.LogError ("GoogleApi return auth code. Account ID : " + m_goAcntId + " authenticated but empty authcode case. >>>>>>");
            authTry = false;
            authFail = true; // calling google google api to authendicate again.
        }
        else
        {
            Debug.LogError ("GoogleApi return auth code. Account ID : " + m_goAcntId);
            authTry = false;
            authDone = true;
        }
    }

    // The token will be picked up by GooglePlayGames.PlayGamesPlatform.GetAnotherServerAuthCode();
    private void GetAnotherServerAuthCode()
    {
        authTry = true;
        PlayGamesPlatform.Instance.GetAnotherServerAuthCode (true, (string authCode) => {
            string GoAccId = PlayGamesPlatform.Instance.GetUserId();
            m_goAcntId = GoAccId;
            m_authCodeDetail = authCode;
            if(!string.IsNullOrEmpty(authCode))
            {
                // If authcode is available dont setup anything just continue.
                authDone = true;
                authTry = false;
            }
            else
            {
                // If fail here ,either not connected to network oe auth of google has issue.
                // so call google api get authcode and authcode as it looks like token expired. 
                // There is some issue with the server, getting custom_oauth2_error . trying to check again.
                if(authFail)
                {
                    authTry = false;
                    authFailAgain = true;
                }
                else
                {
                    authTry = false; // sometime token missing case black coming becos of this 
                    authFail = true;
                }
            }
        
        });

    }
    public void CheckAgainForAuthToken()
    {
        GetAnotherServerAuthCode();
    }

    IEnumerator checkingAgain()
    {
        yield return new WaitForSeconds(3);
    }
    /// <summary>
    /// Signs in before every report; the progress value of 100 marks the achievement as fully
    /// unlocked.
    /// </summary>
    public void ReportGoogleAchievement(string achievementId){

        Social.localUser.Authenticate( (bool success) => {
            if (success) {
                Social.ReportProgress(achievementId, 100.0, (bool achievementSuccess) => {
                });
            }
        });
    }


    void LoginAsGuest()
    {
        LoginhandleManager.Instance.LoginAsGuest();
    }

}
