/*
 * Settings screen. Each time it is enabled it creates its own web view child, slides in from the
 * right, recolors its background and buttons, and refreshes the chat indicator and the version
 * text. Three toggles each flip a setting through AppSettings or MainApp and redraw an indicator
 * found by name. Logout clears guest or Facebook credentials depending on whether a guest id is
 * stored, then returns to the login panel. Disabling destroys the screen.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.UI;

using NordaVel.NetworkInterface;
using NordaVel.Data;
using NordaVel.Helpers;
using Analytics;
namespace NordaVel.UiScripts
{
    public class SettingsScreen : BaseUIPanel
    {
        public GameObject prefabWebview;
        private GameObject goWebview;
        public GameObject BG;
        
        public GameObject logoutButton;	
		public GameObject accountInfo;
		public GameObject accountID;
        public GameObject goVersionLabel;
        public GameObject buttonHolder;
        /// <summary>
        /// Resting position saved before the slide-in offset, so the tween can bring the panel back
        /// to it.
        /// </summary>
        private Vector3 origPos = Vector3.zero;

        /// <summary>
        /// Runs before Start on first show. Every page button uses goWebview, so the web view
        /// created here must exist before any of them is pressed.
        /// </summary>
        void OnEnable()
        {
            goWebview = GameObject.Instantiate(prefabWebview);
            goWebview.transform.SetParent(transform);
            goWebview.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            goWebview.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);

            StartCoroutine("PlayInitAnim");
            fixColorProfile();
            UpdateTableChatActiveStatus();
            goVersionLabel.GetComponent<Text>().text = "Version: " + DeviceHelper.GetApplicationVersion();
        }

        /// <summary>
        /// Closing destroys the whole screen, and the web view child made in OnEnable goes with it.
        /// </summary>
        void OnDisable()
        {
            Destroy(gameObject);
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Gives the background and every child of buttonHolder their default colors from
        /// ColorData.
        /// </summary>
        private void fixColorProfile()
        {
            ColorUtils.resetDefaultSpriteColor(BG, ColorData.SETTINGS_BG_COLOR);
            for (int i = 0, count = buttonHolder.transform.childCount; i < count; i++)
            {
                ColorUtils.resetDefaultButtonColor(buttonHolder.transform.GetChild(i).gameObject, ColorData.SETTINGS_ITEMBG_COLOR);
            }
        }

		/// <summary>
		/// Draws all three toggle indicators once; OnEnable redraws only the chat indicator.
		/// </summary>
		void Start ()
		{
            UpdatePushNotification();
            UpdateActivityNotificationMessage();
            UpdateTableChatActiveStatus();
		}

        /// <summary>
        /// Waits two frames before reading the position. It then moves the panel right by the
        /// background Image's flexibleWidth and tweens it back to origPos over 0.25 s. Once the
        /// slide has had its duration, the added tween component is removed.
        /// </summary>
        IEnumerator PlayInitAnim()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            accountID.GetComponent<Text>().text = "ACCOUNT ID";

            origPos = gameObject.transform.localPosition;
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x + BG.GetComponent<Image>().flexibleWidth, gameObject.transform.localPosition.y, 0);
            
            TweenPosition tp = gameObject.AddComponent<TweenPosition>();
            tp.from = gameObject.transform.localPosition;
            tp.to = origPos;
            tp.duration = 0.25f;
            tp.animationCurve = UnityEngine.AnimationCurve.EaseInOut(0, 0, 1, 1);
            tp.PlayForward();
            yield return new WaitForSeconds(tp.duration);
            Destroy(tp);
            
        }
		public void OnClosePressed ()
		{
			this.gameObject.SetActive (false);
		}

        public override void HandleBackButtonPressedEvent()
        {
            OnClosePressed();
        }

        /// <summary>
        /// A stored guest id selects the guest logout. Otherwise the Facebook logout runs. Both
        /// paths call DoLogout(true) and show the login panel.
        /// </summary>
        public void DoLogout()
        {
            if (!string.IsNullOrEmpty(AppSettings.Instance.GuestId))
            {
                AppSettings.Instance.clearGuestLoginCredentials();
                MainApp.m_mainApp.DoLogout(true);
                MainApplication.mApp.showLoginPanel();
            }
            else
                logoutFromFB();
        }

        private void logoutFromFB()
        {
            MonoSingleton<FacebookHandler>.Instance.DoLogout();
            AppSettings.Instance.clearFbLoginCredentials();
            MainApp.m_mainApp.DoLogout(true);
            MainApplication.mApp.showLoginPanel();
        }

        public void GameTutorial()
        {
            WebViewManager webView = goWebview.GetComponent<WebViewManager>();
            webView.Url="http://game-site.example/learn-teen-patti-3d/index.html";
            webView.openView();
            webView.setTitle("How To Play");
            goWebview.SetActive(true);
        }

        /// <summary>
        /// Hands off to the main menu's sound options, found by tag, then closes this screen.
        /// </summary>
        public void OnSoundSettingClicked()
        {
            MainMenuPanel temp = GameObject.FindGameObjectWithTag("MainMenuPanel").GetComponent<MainMenuPanel>();
            temp.SoundOptions();
            OnClosePressed();
        }

        /// <summary>
        /// Flips the chat flag locally, then redraws its indicator.
        /// </summary>
        public void TableChatActive()
        {
            AppSettings.Instance.isChatON = !AppSettings.Instance.isChatON;
            UpdateTableChatActiveStatus();
        }

        /// <summary>
        /// Indicator rule shared by the three Update methods: child 0 of the status object shows
        /// when the setting is off and hides when it is on, and the background takes the OFF or ON
        /// color. GameObject.Find returns only active objects, so each named status object must be
        /// active.
        /// </summary>
        public void UpdateTableChatActiveStatus()
        {
            if (AppSettings.Instance.isChatON)
            {
                GameObject.Find("ChatStatus").transform.GetChild(0).gameObject.SetActive(false);
                ColorUtils.resetDefaultSpriteColor(GameObject.Find("ChatStatus"), ColorData.SETTINGS_ON_BG_COLOR);
            }
            else
            {
                GameObject.Find("ChatStatus").transform.GetChild(0).gameObject.SetActive(true);
                ColorUtils.resetDefaultSpriteColor(GameObject.Find("ChatStatus"), ColorData.SETTINGS_OFF_BG_COLOR);
            }
        }

        /// <summary>
        /// Asks MainApp to store the negated value, then redraws from
        /// AppSettings.Instance.PushNotificationOn, so the indicator shows whatever that setting
        /// holds after the call.
        /// </summary>
        public void PushNotification()
        {
            MainApp.m_mainApp.ChangePushNotificationSetting (!AppSettings.Instance.PushNotificationOn);
            UpdatePushNotification();
        }

        void UpdatePushNotification()
        {
            if (AppSettings.Instance.PushNotificationOn)
            {
                GameObject.Find("NotificationStatus").transform.GetChild(0).gameObject.SetActive(false);
                ColorUtils.resetDefaultSpriteColor(GameObject.Find("NotificationStatus"), ColorData.SETTINGS_ON_BG_COLOR);
            }
            else
            {
                GameObject.Find("NotificationStatus").transform.GetChild(0).gameObject.SetActive(true);
                ColorUtils.resetDefaultSpriteColor(GameObject.Find("NotificationStatus"), ColorData.SETTINGS_OFF_BG_COLOR);
            }
        }

        public void ActivityNotificationMessage()
        {
            AppSettings.Instance.IsPlayerNotificationActivityEnabled = !AppSettings.Instance.IsPlayerNotificationActivityEnabled;
            UpdateActivityNotificationMessage();
        }

        void UpdateActivityNotificationMessage()
        {
            if (AppSettings.Instance.IsPlayerNotificationActivityEnabled)
            {
                GameObject.Find("ActivityStatus").transform.GetChild(0).gameObject.SetActive(false);
                ColorUtils.resetDefaultSpriteColor(GameObject.Find("ActivityStatus"), ColorData.SETTINGS_ON_BG_COLOR);
            }
            else
            {
                GameObject.Find("ActivityStatus").transform.GetChild(0).gameObject.SetActive(true);
                ColorUtils.resetDefaultSpriteColor(GameObject.Find("ActivityStatus"), ColorData.SETTINGS_OFF_BG_COLOR);
            }
        }
             
        /// <summary>
        /// Each page button reuses the single web view: it sets the URL, opens the view, sets the
        /// title and activates the view.
        /// </summary>
        public void AboutGame()
        {
            WebViewManager webView = goWebview.GetComponent<WebViewManager>();
            webView.Url="http://game-site.example/";
            webView.openView();
            webView.setTitle("About Game");
            goWebview.SetActive(true);
        }
		
		public void HelpAndSupport ()
		{
            WebViewManager webView = goWebview.GetComponent<WebViewManager>();
			webView.Url="http://www.game-site.example/support/index.html";
            webView.openView();
            webView.setTitle("Help And Support");
            goWebview.SetActive(true);
		}

        public void TermAndPolicies()
        {
            WebViewManager webView = goWebview.GetComponent<WebViewManager>();
            webView.Url = "http://game-site.example/legalprivacy/";
            webView.openView();
            webView.setTitle("Term And Policies");
            goWebview.SetActive(true);
        }
    }

}
