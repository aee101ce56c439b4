using UnityEngine;
using System.Collections.Generic;
using Analytics;

using NordaVel.NetworkInterface;
using NordaVel.Utils;

using NordaVel.Helpers;
using System;

#if UNITY_ANDROID
using GooglePlayGames;
using GooglePlayGames.BasicApi;


using libjingleCSharp.Source.talk_base;
#endif


public class LoginhandleManager : MonoSingleton<LoginhandleManager> {

    public event EventHandler OnAvatarImageUpdate;

    bool m_bIfAppFirstLogin;

    void Awake()
    {
        m_bIfAppFirstLogin = true;
    }

    // Use this for initialization
    void Start () {
        GooglePlayGamesManager.Instance.playerFailedToAuthenticateEvent += OnPlayerAuthentiacteFail;
    }

    void OnDestroy()
    {
        GooglePlayGamesManager.Instance.playerFailedToAuthenticateEvent -= OnPlayerAuthentiacteFail;
    }
    void OnPlayerAuthentiacteFail(string errorStr)
    {
        LogoutFromGPGM();

        if(!errorStr.Equals("usercancelled"))
        {
            List<DialogButtonType> buttons = new List<DialogButtonType>();
            buttons.Add (DialogButtonType.LOGIN_AS_GUEST);
            buttons.Add (DialogButtonType.RETRY);
            MainApplication.mApp.showDialog ("Login as Guest", " Unable to comunicate with google server ! Do you want to retry ?",
                                             DialogType.GENERAL, null, null, null, buttons);
        }
        else
        {
            GPGLoginCancelCase();
        }
    }

    public void GPGLoginCancelCase()
    {
        AppSettings.Instance.ClearGoogleLoginCredentials();
        if (MainApp.m_mainApp.isLoggedOut())
        {
            Instance.LoginAsGuest();
        }
        else
        {
            MainApplication.mApp.hideWaitingForServerUI();
        }
    }
    public  void loginWithPlatformSupport(bool isSync = false)
    {
        // Checking Internet that is must
        Analytics.MonoSingleton<NordaVel.ThirdPartyHandler.AnalyticsLogWriter>.Instance.LogCheckNetworkBeforeLoginEvent();

        if (!DeviceNetworkInformation.IsNetworkAvailable || !Util.IsNetworkAvailable())
        {
            MainApplication.mApp.showDialog("No Network Connection",
                                             "Internet Is Not Available.",
                                             DialogType.NO_INTERNET);
           
           return;
        }

        Analytics.MonoSingleton<NordaVel.ThirdPartyHandler.AnalyticsLogWriter>.Instance.LogNetworkAvailableBeforeLoginEvent();

        string imagePath = RandomImageGenerator();
        string name = "Guest_" + AppSettings.Instance.GuestId;
        Debug.LogError("Inside loginWithPlatformSupport : GuestId : " + AppSettings.Instance.GuestId + " isSync : " + isSync);

        if (!string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId) || isSync)
        {
            if(isSync)
            {
                Analytics.MonoSingleton<NordaVel.ThirdPartyHandler.AnalyticsLogWriter>.Instance.LogGoogleAuthTriggerManualEvent();
            }
            else
            {
                Analytics.MonoSingleton<NordaVel.ThirdPartyHandler.AnalyticsLogWriter>.Instance.LogGoogleAuthTriggerEvent();
            }

            GooglePlayGamesManager.Instance.InitGoogleConfig (); 
        }
        else
        {
            MainApp.m_mainApp.doLoginAsGuest(name, imagePath);
        }
    }

    public string getUserName(string Jid)
    {
        if(string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId))
        {
            string Userid = "Guest_" + Jid;
            return Userid;
        }
        else
        {
            string name = PlayGamesPlatform.Instance.GetUserDisplayName();
            return name;
        }

    }

    public void LogoutFromGPGM()
    {
        PlayGamesPlatform.Instance.SignOut ();
    }

    public  void FireGoogleAchievement(string achievementId, bool showLocally = false)
    {
        if (!MainApp.m_mainApp.isGuestLoggedIn())
        {
            GooglePlayGamesManager.Instance.ReportGoogleAchievement(achievementId);
        }
    }

    private string RandomImageGenerator()
    {
        string imagePath = Application.persistentDataPath + "/player_avatar.png";
        if (!System.IO.File.Exists(imagePath))
        {
            System.Random ran = new System.Random();
            string imageRanIndex = ran.Next(2, 10).ToString();
            string randomImagePath = "guest_avatar_" + imageRanIndex;
            Texture2D texture = Resources.Load<Texture2D>(randomImagePath);
            byte[] _bytes = texture.EncodeToPNG();
            ImageHelper.saveAvatarImage(imagePath, _bytes);
        }
        return imagePath;

    }
    public void DologinWithAuth() {
        MainApp.m_mainApp.DoLoginAsGoogle ();
    }
        

    public void UpdateUserAvatarData()
    {
        string userName = getUserName ("123345");
        string imagePath = Application.persistentDataPath + "/player_avatar.png";
        MainApp.m_mainApp.updateUserAvtar (userName,imagePath);
        if(null != OnAvatarImageUpdate)
        {
            OnAvatarImageUpdate(this,EventArgs.Empty);
        }
    }
    public void SyncWithServer(){
        MainApp.m_mainApp.GoogleSyncWithServer ();
    }

    public void updateUserAccount(){
        MainApp.m_mainApp.getFeedFromServer ();
    }

    public void LoginAsGuest()
    {
        AppSettings.Instance.ClearGoogleLoginCredentials();
        AppSettings.Instance.GuestId =  DeviceHelper.GetDeviceId ();
        string imagePath = RandomImageGenerator ();
        string name = "Guest_" + AppSettings.Instance.GuestId;
        MainApp.m_mainApp.doLoginAsGuest (name, imagePath);
    }

    public void updteIosProfilePic(string name)
    {
        MainApp.m_mainApp.setVcardForIos(name);
    }

    public void getdetailfromGamecenter()
    {
        if(string.IsNullOrEmpty(AppSettings.Instance.Signature))
        {
            string imagePath = RandomImageGenerator ();
            MainApp.m_mainApp.setVcardForIos(String.Empty);
        }
    }
}
