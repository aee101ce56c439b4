/*
 * Drives a settings panel. On enable it copies the stored music, sound-effect and
 * push-notification flags from AppSettings into the UI toggles, and it sets a Connected or
 * Disconnected label for each of the two sign-in buttons. The toggle callbacks write the user's
 * changes back into AppSettings. While the panel is enabled it listens for the FB login result so
 * the FB label refreshes when a login finishes. Sign-in clicks choose between logout and login
 * from the current state, and the help, how-to-play and terms actions open a mailto URL or a web
 * view. Disabling the panel also closes it through the shared sub-screen popup handler.
 */
using UnityEngine;
using UnityEngine.UI;
using NordaVel.NetworkInterface;
using NordaVel.Data;
using NordaVel.Helpers;
using Analytics;
using NordaVel.ThirdPartyHandler;

public class SettingScreenScript : MonoBehaviour
{
    public GameObject MusicButton, PushUpdateButton, SfxButton, GoogleSignIn;
    public Text GoogleBtnText;
    public GameObject FBSignInBtn;
    public Text FbBtnText;
    public GameObject GoogleSignInBtn;

    public GameObject LanguageButton, ChangeNameButton, CreditsButton;
    public Text appVersion;
    public Text userId;

    void Start()
    {
        appVersion.text = "Version : " + DeviceHelper.GetApplicationVersion();
    }

    void OnEnable()
    {
        // Paired with the removal in OnDisable, so the label refresh only runs while the panel is
        // shown.
        MainApp.m_mainApp.OnFbLoginResult += ResetFBBtn;
        // The label gets a fixed value on every enable; the method's default argument applies only
        // to calls that omit it.
        SetLanguage("Hindi");


        // Setting Toggle.isOn raises a toggle's onValueChanged event when the stored value differs
        // from what the toggle currently shows.
        updateButtons();
    }
    void OnDisable()
    {
        MainApp.m_mainApp.OnFbLoginResult -= ResetFBBtn;
        // Any way of hiding the panel, not only the cross button, also runs the sub-screen popup
        // close.
        OnCrossButtonClicked();
    }

    void updateButtons()
    {
        SetPushNotificationButton(AppSettings.Instance.PushNotificationOn);
        SetMusicButton(AppSettings.Instance.IsGameSoundEnabled);
        SetSfxButton(AppSettings.Instance.IsGameEffectSoundsEnabled);

        setGoogleSignInButton();
        SetFacbookButton();
    }

    /// <summary>
    /// Walks only the direct children of LanguageButton and writes the language name into every
    /// child tagged "TypeText". A null LanguageButton makes this a no-op.
    /// </summary>
    void SetLanguage(string Language = "English")
    {
        if(LanguageButton != null)
        {
            foreach(Transform child in LanguageButton.transform)
            {
                if (child.tag.Equals("TypeText"))
                {
                    child.GetComponent<Text>().text = Language;
                }
            }
        }
    }

    /// <summary>
    /// Has the EventHandler shape that OnFbLoginResult expects; the sender and args are ignored and
    /// only the FB label is recomputed.
    /// </summary>
    public void ResetFBBtn(object sender, System.EventArgs e)
    {
        SetFacbookButton();
    }

    void SetMusicButton(bool toggleOn)
    {
        MusicButton.GetComponent<Toggle>().isOn = toggleOn;
        
    }

    

    void SetPushNotificationButton(bool toggleOn)
    {
        PushUpdateButton.GetComponent<Toggle>().isOn = toggleOn;
       
    }
    void SetSfxButton(bool toggleOn)
    {
        SfxButton.GetComponent<Toggle>().isOn = toggleOn;
        
    }

    

    public void OnCrossButtonClicked()
    {
        SubScreenPopUps.Instance.OnCrossClicked();
    }

    /// <summary>
    /// Writes "On" or "Off" into the passed Text, based on MusicButton's isOn at the moment of the
    /// call.
    /// </summary>
    public void OnMusicButtonClicked(Text text_)
    {
        setButtonsText(MusicButton, text_);
    }

    /// <summary>
    /// Turning music off stops all music through the AudioManager, and turning it on resumes it, so
    /// the stored flag and playback stay in step.
    /// </summary>
    public void OnMusicToggleChanged(bool value_)
    {
        AppSettings.Instance.IsGameSoundEnabled = value_;
        if (!AppSettings.Instance.IsGameSoundEnabled)
        {
            AudioManager.getInstance().stopAllMusic();
        }
        else
        {
            AudioManager.getInstance().resumeMusic();
        }
    }
    public void OnSfxButtonClicked(Text text_)
    {
        setButtonsText(SfxButton, text_);
    }
    public void OnSfxToggleChanged(bool value_)
    {
        AppSettings.Instance.IsGameEffectSoundsEnabled = value_;
    }
    public void OnPushUpdateButtonClicked(Text text_)
    {
        setButtonsText(PushUpdateButton, text_);
    }
    public void OnPushUpdateToggleChanged(bool value_)
    {
        AppSettings.Instance.PushNotificationOn = value_;
    }
    /// <summary>
    /// A stored Google account id makes this button a logout. An active FB session is logged out
    /// and its stored credentials are cleared first, then the Google logout runs. With no id it
    /// starts a platform login instead. In both cases firstlaunchDone is reset to false.
    /// </summary>
    public void OnGoogleSignInButtonClicked()
    {
        if (!string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId))
        {
            if (MainApp.m_mainApp.isFbLoggedIn())
            {
                MonoSingleton<FacebookHandler>.Instance.DoLogout();
                AppSettings.Instance.clearFbLoginCredentials();
            }
            MainApp.m_mainApp.handleGoogleLogout(true);
        }
        else
        {
            MonoSingleton<LoginhandleManager>.Instance.loginWithPlatformSupport(true);
        }
        MainApp.m_mainApp.firstlaunchDone = false;
    }



    /// <summary>
    /// Connection is judged only by whether a Google account id is stored, not by asking for a live
    /// session.
    /// </summary>
    void setGoogleSignInButton()
    {
        if (!string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId))
        {
            GoogleBtnText.text = "Connected";
        }
        else
        {
            GoogleBtnText.text = "Disconnected";
        }
    }

    /// <summary>
    /// btn must carry a Toggle component, which is read for its current isOn.
    /// </summary>
    void setButtonsText(GameObject btn, Text text_)
    {
        if (btn.GetComponent<Toggle>().isOn)
        {
            text_.text = "On";
        }
        else
        {
            text_.text = "Off";
        }
    }

    public void OnLinkDeviceClicked()
    {
    }

    public void OnLanguageClicked()
    {

    }
    public void OnChangeNameClicked()
    {

    }
    public void OnCreditsClicked()
    {

    }

    /// <summary>
    /// When logged in, the logout is followed by AssociateFb(true). Otherwise a login starts, and
    /// the label is updated later through ResetFBBtn when OnFbLoginResult fires.
    /// </summary>
    public void OnFacebookClicked()
    {
        if (MainApp.m_mainApp.isFbLoggedIn())
        {
            MonoSingleton<FacebookHandler>.Instance.DoLogout();
            MainApplication.mApp.AssociateFb(true);
        }
        else
        {
            MonoSingleton<FacebookHandler>.Instance.DoLogin();
        }
    }



    void SetFacbookButton()
    {
        if (MainApp.m_mainApp.isFbLoggedIn())
        {
            FbBtnText.text = "Connected";
        }
        else
        {
            FbBtnText.text = "Disconnected";
        }
    }

    public void OnHelpAndSupportClicked()
    {
      SendEmail();
    }

    string MyEscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    /// <summary>
    /// Builds a mailto URL whose subject and body are escaped separately. The body carries the
    /// current user's JID node and the app version between marker lines.
    /// </summary>
    void SendEmail()
    {
        string email = "support@cardgame-help.example";
        string subject = MyEscapeURL("Card Royale Support");

        // CurrentUser and its FriendJid are dereferenced directly, so this needs a current user to
        // be set.
        libjingleCSharp.Source.XMPP.Jid friendJID = MainApp.m_mainApp.CurrentUser.FriendJid;
        string jid_ = friendJID.Node;

        string version_ = AppData.VERSION;
        string body = MyEscapeURL("********** DO NOT DELETE ************* " + "\r\n User id : " + jid_ + "\r\n Version : " + DeviceHelper.GetApplicationVersion() + "\r\n ******************************************** \r\n\r\n\r\n");

        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    public void OnPrivacyClicked()
    {
       
    }

    public void HowToPlay()
    {
        // The URL is assigned before openView, the title after it, and the view's object is
        // activated last.
        WebViewManager wvm = MainApplication.mApp.getWebView();
        wvm.Url = "http://cardgame-help.example/learn/index.html";
        wvm.openView();
        wvm.setTitle("How To Play");
        wvm.gameObject.SetActive(true);

    }

    /// <summary>
    /// Follows the same steps as HowToPlay, with a waiting indicator shown first.
    /// </summary>
    public void TermAndPolicies()
    {
        MainApplication.mApp.showWaitingForServerUI("Loading....");
        WebViewManager wvm = MainApplication.mApp.getWebView();
        wvm.Url = "http://cardgame-help.example/legalprivacy/";
        wvm.openView();
        wvm.setTitle("Term And Policies");
        wvm.gameObject.SetActive(true);
    }
}
