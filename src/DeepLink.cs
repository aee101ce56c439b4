/*
 * Reads a link URL handed over by the Android activity, stores it in
 * AppSettings.Instance.DeepLink, and, once a user is logged in, either turns it into an in-game
 * action or opens it with the system handler. Start and the resume path of OnApplicationPause
 * fetch the link through getDeepLinkQueryData. The resume path and the ProcessDeepLinkAction event
 * handler both pass the stored link to PerformDeepLinkOnUrl. That method checks the URL, splits
 * its query into DeepLinkStruct pairs with getQueryParameter, and hands them to DeepLinkAction,
 * which acts on the first key DeepLinkData accepts. It also fills $name$ placeholders in outgoing
 * URLs and shares through a WhatsApp call on the activity.
 */
using Analytics;
using NordaVel.Data;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One query parameter of a link: the text before the first '=' as key and the rest as value, with
/// the value left empty when there is no '='.
/// </summary>
public class DeepLinkStruct
{
    public string urlKey;

    public string urlValue;

    /// <summary>
    /// Index of the parameter among the '&amp;'-separated parts; it stays 0 when the query has no
    /// '&amp;'.
    /// </summary>
    public int pos;

    public DeepLinkStruct()
    {
        this.urlKey = string.Empty;
        this.urlValue = string.Empty;
        this.pos = 0;
    }
}

public class DeepLink : MonoSingleton<DeepLink>
{
    /// <summary>
    /// Reads the link the app was launched with once. DontDestroyOnLoad keeps this singleton, its
    /// stored link and its event subscription alive across scene loads.
    /// </summary>
    private void Start()
    {
        AppSettings.Instance.DeepLink = this.getDeepLinkQueryData(null);
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
    }

    private void OnEnable()
    {
        base.StartCoroutine(this.RegisterEvents());
    }

    /// <summary>
    /// Polls every 0.1 s until MainApp.m_mainApp is set, then subscribes to
    /// MainApplication.mApp.ProcessDeepLinkAction.
    /// </summary>
    private IEnumerator RegisterEvents()
    {
        while (MainApp.m_mainApp == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        MainApplication.mApp.ProcessDeepLinkAction += new EventHandler(this.OnActiveTableRetrieveSuccess);
        yield break;
    }

    private void OnDisable()
    {
        // Removing a fresh delegate works because delegate equality compares target and method, so
        // it matches the one added in RegisterEvents.
        MainApplication.mApp.ProcessDeepLinkAction -= new EventHandler(this.OnActiveTableRetrieveSuccess);
    }

    /// <summary>
    /// Wraps the whole stored link string as the key of a single DeepLinkStruct and dispatches it.
    /// </summary>
    private void OnOpenSceneSuccess(object sender, EventArgs e)
    {
        List<DeepLinkStruct> list = new List<DeepLinkStruct>();
        DeepLinkStruct deepLinkStruct = new DeepLinkStruct();
        deepLinkStruct.urlKey = AppSettings.Instance.DeepLink;
        list.Add(deepLinkStruct);
        this.DeepLinkAction(list);
    }

    /// <summary>
    /// On resume (pauseStatus false), re-reads the link from the activity so that a link delivered
    /// while paused is stored and performed at once.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            AppSettings.Instance.DeepLink = this.getDeepLinkQueryData(null);
            this.PerformDeepLinkOnUrl(AppSettings.Instance.DeepLink);
        }
    }

    /// <summary>
    /// With a null or empty argument, calls the current activity's Java methods "geturl" (the
    /// returned link) and then "removeurl". With a non-empty argument, the argument is returned
    /// after placeholder replacement by checkAndUpdate. Links read from the activity get no
    /// replacement.
    /// </summary>
    public string getDeepLinkQueryData(string urlfordeeplink)
    {
        string result = null;
        string text = null;
        if (string.IsNullOrEmpty(urlfordeeplink))
        {
            AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
            result = androidJavaObject.Call<string>("geturl", new object[0]);
            Debug.LogError("URLLINK Received Is-->" + result);
            text = androidJavaObject.Call<string>("removeurl", new object[0]);
        }
        else
        {
            result = urlfordeeplink;
            result = this.checkAndUpdate(result);
        }
        return result;
    }

    /// <summary>
    /// Replaces each $name$ placeholder with a runtime value: a fixed app name, the device id, the
    /// current user's friend id, the Facebook access token, the carrier, AppData.VERSION, the
    /// device name, the Android ID, the device model and a fixed store source. Replace swaps every
    /// occurrence, and each step works on the previous result. For example,
    /// "x?d=$DEVID$&amp;v=$appVersion$" becomes "x?d=&lt;device
    /// id&gt;&amp;v=&lt;AppData.VERSION&gt;".
    /// </summary>
    private string checkAndUpdate(string urlLinkNew)
    {
        if (urlLinkNew.Contains("$appName$"))
        {
            urlLinkNew = urlLinkNew.Replace("$appName$", "Teen Patti Battle");
        }
        if (urlLinkNew.Contains("$DEVID$"))
        {
            urlLinkNew = urlLinkNew.Replace("$DEVID$", DeviceHelper.GetDeviceId());
        }
        if (urlLinkNew.Contains("$FBID$"))
        {
            urlLinkNew = urlLinkNew.Replace("$FBID$", MainApp.m_mainApp.CurrentUser.FriendId);
        }
        if (urlLinkNew.Contains("$FBTOKEN$"))
        {
            urlLinkNew = urlLinkNew.Replace("$FBTOKEN$", AppSettings.Instance.FacebookAccessToken);
        }
        if (urlLinkNew.Contains("$operator$"))
        {
            urlLinkNew = urlLinkNew.Replace("$operator$", DeviceHelper.getCarrierName());
        }
        if (urlLinkNew.Contains("$appVersion$"))
        {
            urlLinkNew = urlLinkNew.Replace("$appVersion$", AppData.VERSION);
        }
        if (urlLinkNew.Contains("$deviceOem$"))
        {
            urlLinkNew = urlLinkNew.Replace("$deviceOem$", SystemInfo.deviceName);
        }
        if (urlLinkNew.Contains("$deviceId2$"))
        {
            urlLinkNew = urlLinkNew.Replace("$deviceId2$", this.uniQueID());
        }
        if (urlLinkNew.Contains("$deviceModel$"))
        {
            urlLinkNew = urlLinkNew.Replace("$deviceModel$", SystemInfo.deviceModel);
        }
        if (urlLinkNew.Contains("$source$"))
        {
            urlLinkNew = urlLinkNew.Replace("$source$", "PlayStore");
        }
        return urlLinkNew;
    }

    /// <summary>
    /// Reads Settings.Secure "android_id" over JNI, passing the activity's ContentResolver to the
    /// static getString.
    /// </summary>
    private string uniQueID()
    {
        string result = string.Empty;
        AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject androidJavaObject2 = androidJavaObject.Call<AndroidJavaObject>("getContentResolver", new object[0]);
        AndroidJavaClass androidJavaClass2 = new AndroidJavaClass("android.provider.Settings$Secure");
        result = androidJavaClass2.CallStatic<string>("getString", new object[]
        {
            androidJavaObject2,
            "android_id"
        });
        return result;
    }

    /// <summary>
    /// Replays whatever link is currently stored in AppSettings when ProcessDeepLinkAction fires.
    /// </summary>
    private void OnActiveTableRetrieveSuccess(object sender, EventArgs e)
    {
        this.PerformDeepLinkOnUrl(AppSettings.Instance.DeepLink);
    }

    /// <summary>
    /// Returns null for a null or empty link or one without '?'. Otherwise it splits the query into
    /// pairs. "...?open_shop=gems&amp;x" gives {open_shop, gems, pos 0} and {x, "", pos 1}.
    /// "...?a=b" gives {a, b}. "...?open_main_panel" gives one entry whose key is the whole query
    /// text.
    /// </summary>
    private List<DeepLinkStruct> getQueryParameter(string urlLink)
    {
        if (string.IsNullOrEmpty(urlLink))
        {
            return null;
        }
        List<DeepLinkStruct> list = new List<DeepLinkStruct>();
        DeepLinkStruct deepLinkStruct = new DeepLinkStruct();
        int num = 0;
        if (!urlLink.Contains("?"))
        {
            return null;
        }
        // Uri.Query keeps the leading '?' and excludes any fragment. The IndexOf and Substring
        // then strip the '?'.
        Uri uri = new Uri(urlLink);
        urlLink = uri.Query;
        num = urlLink.IndexOf("?");
        string text = urlLink.Substring(num + 1);
        deepLinkStruct.urlKey = text;
        list.Add(deepLinkStruct);
        if (text != null)
        {
            if (text.Contains("&"))
            {
                string[] array = text.Split(new char[]
                {
                    '&'
                });
                int num2 = array.Count<string>();
                int i = 0;
                // Drops the whole-query entry added above so that only the split parts remain.
                list.Clear();
                while (i < num2)
                {
                    string text2 = array[i];
                    DeepLinkStruct deepLinkStruct2 = new DeepLinkStruct();
                    deepLinkStruct2.pos = i;
                    if (array[i].Contains("="))
                    {
                        num = array[i].IndexOf("=");
                        // Remove(num) keeps the text before the first '=' and Substring keeps
                        // everything after it, so "u=a=b" yields key u and value "a=b".
                        string value = array[i].Remove(num);
                        string text3 = array[i].Substring(num + 1);
                        deepLinkStruct2.urlKey = value;
                        deepLinkStruct2.urlValue = text3;
                        list.Add(deepLinkStruct2);
                    }
                    else
                    {
                        deepLinkStruct2.urlKey = array[i];
                        list.Add(deepLinkStruct2);
                    }
                    i++;
                }
            }
            else if (text.Contains("="))
            {
                list.Clear();
                DeepLinkStruct deepLinkStruct3 = new DeepLinkStruct();
                num = text.IndexOf("=");
                string value2 = text.Remove(num);
                string text4 = text.Substring(num + 1);
                deepLinkStruct3.urlKey = value2;
                deepLinkStruct3.urlValue = text4;
                list.Add(deepLinkStruct3);
            }
        }
        return list;
    }

    /// <summary>
    /// Calls the activity's "shareOnWatsApp" Java method with the message and url. It returns false
    /// only when that call returns exactly "error".
    /// </summary>
    public bool inviteThroughWhatsapp(string message, string url)
    {
        string text = null;
        bool result = true;
        AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        text = androidJavaObject.Call<string>("shareOnWatsApp", new object[]
        {
            message,
            url
        });
        if (text.Equals("error"))
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Returns true without doing anything.
    /// </summary>
    public bool InviteThroughFacebook(string messageURL)
    {
        return true;
    }

    /// <summary>
    /// Accepts a fixed set of 23 action keys, including the shop tab names gems, chests and cards;
    /// any other string, null included, gives false.
    /// </summary>
    private bool matchUrlKey(string urlkey)
    {
        switch (urlkey)
        {
            case "open_shop":
                return true;
            case "open_main_panel":
                return true;
            case "open_card_deck":
                return true;
            case "gems":
                return true;
            case "chests":
                return true;
            case "cards":
                return true;
            case "open_sku":
                return true;
            case "open_offer_wall":
                return true;
            case "open_webview_inside":
                return true;
            case "open_webview_outside":
                return true;
            case "open_achievement":
                return true;
            case "open_leaderboard":
                return true;
            case "open_invite":
                return true;
            case "join_game":
                return true;
            case "play_game":
                return true;
            case "join_fb_game":
                return true;
            case "google_login":
                return true;
            case "fb_login":
                return true;
            case "open_game_messages":
                return true;
            case "open_offer_panel":
                return true;
            case "open_character_panel":
                return true;
            case "open_battle_report":
                return true;
            case "join_tournament":
                return true;
        }
        return false;
    }

    /// <summary>
    /// Does nothing for an empty link or when no user is logged in, so the stored link stays in
    /// AppSettings for a later event. Matching links are parsed and dispatched, and
    /// Application.OpenURL is the fallback when DeepLinkAction returns false. A matching link whose
    /// query cannot be parsed (null or empty list) is neither performed nor opened. Links that
    /// don't match are opened externally.
    /// </summary>
    public void PerformDeepLinkOnUrl(string deepLinkUrl)
    {
        if (string.IsNullOrEmpty(deepLinkUrl) || MainApp.m_mainApp == null || !MainApp.m_mainApp.IsLoggedIn())
        {
            return;
        }
        if (this.IsCardRoyaleDeepLinkURL(deepLinkUrl))
        {
            List<DeepLinkStruct> list = this.getQueryParameter(deepLinkUrl);
            if (list != null)
            {
                if (list.Count > 0)
                {
                    if (!this.DeepLinkAction(list))
                    {
                        Application.OpenURL(deepLinkUrl);
                    }
                }
            }
        }
        else
        {
            Application.OpenURL(deepLinkUrl);
        }
    }

    /// <summary>
    /// A plain substring test for the fixed in-game link host and path. It is not a host
    /// comparison, so the text can match anywhere in the URL.
    /// </summary>
    private bool IsCardRoyaleDeepLinkURL(string deepLinkUrl)
    {
        return deepLinkUrl.Contains("deeplink.cardgame.example/cardroyale");
    }

    /// <summary>
    /// Returns false when the user is logged out, the list is empty, or no key passes
    /// DeepLinkData.ISUrlKeyValid. Only the first accepted parameter's key and value choose the
    /// action. Every handled key returns true even when its value is missing, which stops the
    /// caller from opening the URL externally.
    /// </summary>
    private bool DeepLinkAction(List<DeepLinkStruct> queryParam)
    {
        if (!MainApp.m_mainApp.isLoggedOut())
        {
            if (queryParam == null || queryParam.Count == 0)
            {
                return false;
            }
            // Clears the stored link before dispatching so that a later resume or
            // ProcessDeepLinkAction event does not replay it. The clearing happens even when no
            // key turns out to be valid.
            AppSettings.Instance.DeepLink = string.Empty;
            string a = null;
            int i;
            for (i = 0; i < queryParam.Count; i++)
            {
                a = queryParam[i].urlKey;
                if (DeepLinkData.ISUrlKeyValid(a))
                {
                    break;
                }
            }
            // i reaches Count only when the loop finished without a break, meaning no key was
            // accepted.
            if (i >= queryParam.Count)
            {
                return false;
            }
            string text = null;
            if (!string.IsNullOrEmpty(queryParam[i].urlValue))
            {
                text = queryParam[i].urlValue;
            }
            // A non-empty value is treated as a product id and passed to purchaseProduct; with no
            // value nothing is bought.
            if (a.Equals("open_sku"))
            {
                if (!string.IsNullOrEmpty(text))
                {
                    InAppUIScript.Instance.purchaseProduct(text);
                }
                return true;
            }
            // Maps the value to a shop tab before opening the menu: gems is 0, cards 1, chests 3.
            // For example, open_shop=cards sets OpenMenu to 1. Any other value leaves OpenMenu
            // unchanged but still opens the menu, and no value opens nothing.
            if (a.Equals("open_shop"))
            {
                if (!string.IsNullOrEmpty(text))
                {
                    if (text.Equals("gems"))
                    {
                        AppSettings.Instance.OpenMenu = 0;
                    }
                    else if (text.Equals("cards"))
                    {
                        AppSettings.Instance.OpenMenu = 1;
                    }
                    else if (text.Equals("chests"))
                    {
                        AppSettings.Instance.OpenMenu = 3;
                    }
                    MainApplication.mApp.openMenu();
                }
                return true;
            }
            // Sets AppSettings.Instance.OpenMenu before calling openMenu, in the same pattern as
            // the shop tabs.
            if (a.Equals("open_main_panel"))
            {
                AppSettings.Instance.OpenMenu = 4;
                MainApplication.mApp.openMenu();
                return true;
            }
            if (a.Equals("open_card_deck"))
            {
                AppSettings.Instance.OpenMenu = 5;
                MainApplication.mApp.openMenu();
                return true;
            }
            if (a.Equals("open_achievement"))
            {
                MainApplication.mApp.openAchivement();
                return true;
            }
            if (a.Equals("open_leaderboard"))
            {
                MainApplication.mApp.openLeaderBoard();
                return true;
            }
            // The offer wall opens only when no value is given. With a value, the action does
            // nothing but still returns true.
            if (a.Equals("open_offer_wall"))
            {
                if (string.IsNullOrEmpty(text))
                {
                    MainApplication.mApp.openOffer();
                }
                return true;
            }
            // URL-decodes the value and shows it in the in-app web view behind a waiting
            // indicator. If any step throws, the indicator is hidden again and the exception is
            // swallowed.
            if (a.Equals("open_webview_inside"))
            {
                if (!string.IsNullOrEmpty(text))
                {
                    try
                    {
                        text = Util.DecodeUrl(text);
                        MainApplication.mApp.showWaitingForServerUI("Loading....");
                        WebViewManager webView = MainApplication.mApp.getWebView();
                        webView.gameObject.SetActive(true);
                        webView.Url = text;
                        webView.openView();
                        webView.setTitle(string.Empty);
                        webView.gameObject.SetActive(true);
                    }
                    catch (Exception)
                    {
                        MainApplication.mApp.hideWaitingForServerUI();
                    }
                }
                return true;
            }
            if (a.Equals("open_webview_outside"))
            {
                if (!string.IsNullOrEmpty(text))
                {
                    // The value is URL-decoded before it is handed to the system handler, so it
                    // can carry a full encoded URL inside the query.
                    text = Util.DecodeUrl(text);
                    Application.OpenURL(text);
                }
                return true;
            }
            // For join_game the value is passed through Util.Decrypt before it reaches the invite
            // dialog; join_fb_game below passes the raw value.
            if (a.Equals("join_game"))
            {
                if (!string.IsNullOrEmpty(text))
                {
                    text = Util.Decrypt(text);
                    MainApplication.mApp.showDialog("Friend Invite", "your friend has invited you for a game", DialogType.INVITE, text, null, null, null);
                }
                return true;
            }
            if (a.Equals("join_fb_game"))
            {
                if (!string.IsNullOrEmpty(text))
                {
                    MainApplication.mApp.showDialog("Friend Invite", "your friend has invited you for a game", DialogType.INVITE, text, null, null, null);
                }
                return true;
            }
            if (a.Equals("play_game"))
            {
                MainApplication.mApp.playGame();
                return true;
            }
            if (a.Equals("open_invite"))
            {
                MainApplication.mApp.chalangeFriend();
                return true;
            }
            if (a.Equals("google_login"))
            {
                MonoSingleton<LoginhandleManager>.Instance.loginWithPlatformSupport(true);
                return true;
            }
            if (a.Equals("fb_login"))
            {
                MainApplication.mApp.FBLoginDeepLink();
                return true;
            }
            if (a.Equals("open_game_messages"))
            {
                MainApplication.mApp.openGameMessage();
                return true;
            }
            if (a.Equals("open_offer_panel"))
            {
                AppSettings.Instance.OpenMenu = 2;
                MainApplication.mApp.openMenu();
                return true;
            }
            // Opens the character panel, then takes the first parameter whose key passes
            // DeepLinkData.ISKeyValid and parses its value as an int for openCharDeatil. For
            // example, an accepted "k=7" passes 7. If no key passes, 0 is passed.
            if (a.Equals("open_character_panel"))
            {
                AppSettings.Instance.OpenMenu = 6;
                MainApplication.mApp.openMenu();
                string a2 = null;
                int j = 0;
                int i2 = 0;
                while (j < queryParam.Count)
                {
                    a2 = queryParam[j].urlKey;
                    if (DeepLinkData.ISKeyValid(a2))
                    {
                        i2 = int.Parse(queryParam[j].urlValue);
                        break;
                    }
                    j++;
                }
                MainApplication.mApp.openCharDeatil(i2);
                return true;
            }
            if (a.Equals("open_battle_report"))
            {
                MainApplication.mApp.openBattleReport();
                return true;
            }
            if (a.Equals("join_tournament"))
            {
                MainApplication.mApp.joinTournamnet();
                return true;
            }
            // A key that ISUrlKeyValid accepts but no branch handles returns false, so
            // PerformDeepLinkOnUrl opens the link externally.
            return false;
        }
        return false;
    }
}
