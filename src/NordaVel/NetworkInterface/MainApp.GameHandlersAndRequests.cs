/*
 * Server responses for game, store, tutorial, tournament and social features are turned into UI
 * updates, local caches and events here, and user actions are forwarded as requests over the XMPP
 * client held in m_jabber. Each Handle* method receives a parsed server result; it either stores
 * it in shared fields (arenaDetail, m_gameStuffData, m_gameMessageData, tournamentInfo) or hands
 * it on to m_appDelegate, UI singletons or a Fire* event. Image lists from arenas, game messages
 * and tournament rules are cached as PNG files and fetched by coroutines, so only missing files
 * cost a download. Request methods mostly call one m_jabber method; purchase requests also show a
 * waiting overlay, which the matching purchase handlers hide when the reply arrives.
 */
namespace NordaVel.NetworkInterface
{
    using Analytics;
    using Facebook.MiniJSON;
    using Facebook.Unity;
    using libjingleCSharp.Source.talk_base;
    using libjingleCSharp.Source.talk_base.TalkEventArgs;
    using libjingleCSharp.Source.XMPP;
    using NordaVel;
    using NordaVel.Data;
    using NordaVel.Extensions;
    using NordaVel.Game;
    using NordaVel.Helpers;
    using NordaVel.Structs;
    using NordaVel.Utils;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Security.Cryptography.X509Certificates;
    using System.Timers;
    using UnityEngine;

    public sealed partial class MainApp : MonoBehaviour, INotifyPropertyChanged
    {
        /// <summary>
        /// Stamps temp_time_start before the delegate runs, so anything it triggers can measure
        /// elapsed time from the moment the start message arrived. The value is
        /// Facebook.Unity.Utilities.TotalSeconds of the local clock multiplied by 1000, so it is in
        /// milliseconds.
        /// </summary>
        private void HandleStartGameReceived(GameStartStruct startInfo_)
        {
            temp_time_start = Facebook.Unity.Utilities.TotalSeconds(System.DateTime.Now) * 1000;
            m_appDelegate.OnStartGameReceived(startInfo_);
        }

        /// <summary>
        /// Resets temp_time_start in the same way as a game start, so the synced value passed on
        /// and the local reference time are taken together.
        /// </summary>
        private void HandleTimeSyncReceived(int startInfo_)
        {
            temp_time_start = Facebook.Unity.Utilities.TotalSeconds(System.DateTime.Now) * 1000;
            m_appDelegate.HandleTimeSyncReceived(startInfo_);
        }
        private void HandleCardInfoReceived(UpgradeCardInfoStruct cardInfo_)
        {

        }
        /// <summary>
        /// The server reply carries the new gem balance, so the user's gems are replaced outright
        /// rather than reduced locally, and the character screen is refreshed from the same data.
        /// </summary>
        private void HandleCardUpgradeSuccess(UpgradeCardInfoStruct cardInfo_)
        {
            CurrentUser.Gems = cardInfo_.m_gems;
            MonoSingleton<CharacterUIManager>.Instance.UpdateCharacterData(cardInfo_);
        }
        /// <summary>
        /// A gem shortage opens the buy-gems dialog; any other error is shown as a general
        /// notification. In both cases the upgrade popup is closed afterwards.
        /// </summary>
        private void HandleCardUpgradeError(string errorStr_, bool isBuyGems_)
        {
            if (isBuyGems_)
            {
                MainApplication.mApp.showDialog("Buy Gems", "Buy more gems from shop to upgrade your character.", DialogType.GEMS_BUY, null, null, null, null);
            }
            else
            {
                MainApplication.mApp.showNotification(errorStr_, true, NotificationType.GENERAL);
            }
            SubScreenPopUps.Instance.OnCrossClicked();
        }
        private void HandleGameStuffReceived(GameStuffInfo gameStuffInfo_)
        {
        }
        private void HandleBuySaveCharSlotSuccess(int diamond)
        {
            m_appDelegate.OnBuySaveCharSlotSuccess(diamond);

        }
        private void HandleBuySaveCharSlotError(string diamond)
        {
            m_appDelegate.OnBuySaveCharSlotError(diamond);
        }
        private void HandleBuySpellSuccess(int diamond)
        {
            m_appDelegate.OnBuySpellSuccess(diamond);
        }
        private void HandleBuySpellError(string diamond)
        {
            m_appDelegate.OnBuySpellError(diamond);
        }
        /// <summary>
        /// Hands the character list and asset bundle URL to the character UI, then advances the
        /// loading progress by 10.
        /// </summary>
        private void HandleGetCharSuccess(List<NordaVelCharacterDetailsStruct> data, string bundleUrl_)
        {
            MonoSingleton<CharacterUIManager>.Instance.SetCharacterDetails(data, bundleUrl_);
            MainApplication.mApp.updateDataLoading(10);
        }
        private void HandleGetCharError(string message)
        {
            handleDataLoading();
        }

        /// <summary>
        /// Keeps the arena list in arenaDetail, queues downloads for any arena images not already
        /// on disk, then raises the arena success event. Listeners therefore see the list before
        /// the images finish downloading.
        /// </summary>
        private void HandleGetArenaSuccess(List<GetArenaDetailStruct> data) 
        {
            arenaDetail = data;
            downLoadNewArenaimage(arenaDetail);
            fireOnGetArenaSuccess(data);
        }
        private void HandleGetTutorialEndSuccess(string successInfo) 
        {
        }
        private void HandleGetTutorialEndError(string errorInfo) 
        {
        }
        /// <summary>
        /// Each arena image is cached under the arena directory as its arena id plus ".png". When
        /// that file exists, no request is made, so a changed image URL for an existing id is not
        /// fetched again.
        /// </summary>
        private void downLoadNewArenaimage(List<GetArenaDetailStruct> arenaList)
        {
            if (!Directory.Exists(AppData.ARENA_DIRECTORY))
            {
                Directory.CreateDirectory(AppData.ARENA_DIRECTORY);
            }

            foreach (GetArenaDetailStruct arenaData in arenaList)
            {
                string fileName = AppData.ARENA_DIRECTORY + "//" + arenaData.id + ".png";
                if (!File.Exists(fileName))
                {
                    StartCoroutine(downloadArena(fileName, arenaData.imgUrl, arenaData.id));
                }
            }
        }
        /// <summary>
        /// Runs as a coroutine. It writes the file and raises OnArenaImageDownload with the arena
        /// id only when the request finished without an error. The WWW object is disposed on both
        /// paths.
        /// </summary>
        private IEnumerator downloadArena(string filePath, string imgUrl, int arenaId_)
        {
            WWW www = new WWW(imgUrl);
            yield return www;
            if (www.error == null && filePath != null)
            {
                File.WriteAllBytes(filePath, www.bytes);
                fireOnArenaDownload(arenaId_);
            }
            www.Dispose();
        }
        /// <summary>
        /// Copies the delegate to a local first so that a listener removed between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        private void fireOnArenaDownload(int arenaId_)
        {
            EventHandler<GenericEventArgs1<int>> handler = OnArenaImageDownload;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<int>(arenaId_));
            }
        }
        private void HandleGetArenaError(string message)
        {

        }
        /// <summary>
        /// Stores the game data, advances loading by 10 and hands the tutorial events to the
        /// tutorial manager before deciding the deep link. A pending table id always wins and
        /// clears the deep link. When no deep link is stored and no table id is pending, the
        /// server's start deep link is used. An existing deep link with no table id is left
        /// unchanged.
        /// </summary>
        private void HandleGetGameStuffSuccess(GameStuffData data)
        {
            m_gameStuffData = data;
            MainApplication.mApp.updateDataLoading(10);
            m_tutorialManager.setTutorialEvents(data.tutorialData);

            if (string.IsNullOrEmpty(AppSettings.Instance.DeepLink) && tableReceivedId == null)
            {
                AppSettings.Instance.DeepLink = data.appStartDeepLink;
            }
            else if (tableReceivedId != null)
            {
                AppSettings.Instance.DeepLink = string.Empty;
            }

            fireOnGetGameStuffSuccess(data);
        }

        private void HandleGetGameStuffError(string message)
        {
            fireOnGetGameStuffError(message);
        }

        /// <summary>
        /// Finds the highest message id and saves it in lastMszId before starting the image
        /// downloads. For ids 4, 9 and 7 it stores 9. An empty list, or one whose ids are all 0 or
        /// below, stores 0 because the search starts from 0.
        /// </summary>
        private void HandleGetGameMessageSuccess(GetGameMessageStruct data)
        {
            int tempLastMsgId = 0;
            m_gameMessageData = data;
            foreach (GetGameMsg iterator in m_gameMessageData.getGameMsz)
            {
                if(iterator.id > tempLastMsgId)
                {
                    tempLastMsgId = iterator.id;
                }
            }
            lastMszId = tempLastMsgId;
            downloadGameMessageImages(m_gameMessageData.getGameMsz);
        }

        /// <summary>
        /// The counter i is the message's position in the full list, not its id. It counts messages
        /// whose images are already cached, so the number passed to the download event still
        /// matches the list index.
        /// </summary>
        private void downloadGameMessageImages(List<GetGameMsg> msgList)
        {
            int i = 0;
            if (!Directory.Exists(AppData.MESSAGE_DIRECTORY))
            {
                Directory.CreateDirectory(AppData.MESSAGE_DIRECTORY);
            }

            // Images are stored by message id, while listeners are told the list index.
            foreach (GetGameMsg msgData in msgList)
            {
                string fileName = AppData.MESSAGE_DIRECTORY + "//" + msgData.id.ToString() + ".png";
                if (!File.Exists(fileName))
                {
                    StartCoroutine(downloadMsgImg(fileName, msgData.imageUrl, i));
                }
                i++;
            }
        }
        /// <summary>
        /// Raises OnMsgImageDownload with the list position only after the file has been written.
        /// Failed requests are dropped without a retry.
        /// </summary>
        private IEnumerator downloadMsgImg(string filePath, string imgUrl, int msgNo)
        {
            WWW www = new WWW(imgUrl);
            yield return www;
            if (www.error == null && filePath != null)
            {
                File.WriteAllBytes(filePath, www.bytes);
                fireOnGameMsgDownload(msgNo);
            }
            www.Dispose();
        }

        private void fireOnGameMsgDownload(int msgNo)
        {
            EventHandler<GenericEventArgs1<int>> handler = OnMsgImageDownload;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<int>(msgNo));
            }
        }

        /// <summary>
        /// Works the same way as the message images: files are named by rule id in the tournament
        /// rule directory, and the event carries the rule's index in the list.
        /// </summary>
        private void downloadTournamentRuleImages(List<RuleStruct> ruleList)
        {
            int i = 0;
            if (!Directory.Exists(AppData.TOURNAMENT_RULE))
            {
                Directory.CreateDirectory(AppData.TOURNAMENT_RULE);
            }

            foreach (RuleStruct msgData in ruleList)
            {
                string fileName = AppData.TOURNAMENT_RULE + "//" + msgData.id.ToString() + ".png";
                if (!File.Exists(fileName))
                {
                    StartCoroutine(downloadRuleImg(fileName, msgData.imgUrl, i));
                }
                i++;
            }
        }
        /// <summary>
        /// Coroutine that writes the rule image and raises OnRuleImageDownload with the rule index
        /// on success. The WWW object is disposed in every case.
        /// </summary>
        private IEnumerator downloadRuleImg(string filePath, string imgUrl, int ruleNo)
        {
            WWW www = new WWW(imgUrl);
            yield return www;
            if (www.error == null && filePath != null)
            {
                File.WriteAllBytes(filePath, www.bytes);
                fireOnRuleImgDownload(ruleNo);
            }
            www.Dispose();
        }

        private void fireOnRuleImgDownload(int ruleNo)
        {
            EventHandler<GenericEventArgs1<int>> handler = OnRuleImageDownload;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<int>(ruleNo));
            }
        }

        private void HandleGetGameMessageError(string message)
        {
        }

        /// <summary>
        /// The enable flag and disable reason in the server reply are overwritten with the values
        /// MainApp already holds. Every non-null tournament then has its rule images cached.
        /// Loading advances by 10 whether this or the error handler runs, so a failed tournament
        /// request still lets loading move forward.
        /// </summary>
        private void HandleTournamentSuccessReceived(TournamentStruct info_)
        {
            tournamentInfo = info_;
            tournamentInfo.isTournamentEnable = isTournamentEnabled;
            tournamentInfo.tournamentDisableReason = tournamentDisableReason;
            foreach (TournamentStruct iterator in tournamentInfo)
            {
                if(iterator!=null)
                downloadTournamentRuleImages(iterator.ruleList);
            }
            MainApplication.mApp.updateDataLoading(10);
        }

        private void HandleTournamentErrorReceived(string error_)
        {
            MainApplication.mApp.updateDataLoading(10);
        }
        /// <summary>
        /// The waiting overlay was shown by SendCharacterPurchase, so it is hidden here before
        /// listeners react to the result.
        /// </summary>
        private void HandleCharacterPurchaseSuccess(ConsumeCharacterProductStruct info_)
        {
            MainApplication.mApp.hideWaitingForServerUI();
            FireOnPurchaseCharacterSuccess(info_);
        }

        private void HandleCharacterPurchaseError(PurchaseCharacterErrorStruct errorInfo_)
        {
            MainApplication.mApp.hideWaitingForServerUI();
            FireOnPurchaseCharacterError(errorInfo_);
        }

        /// <summary>
        /// Closes the overlay opened by SendConvertGemsPurchase, then passes the result to coin
        /// purchase listeners.
        /// </summary>
        private void HandleCoinPurchaseSuccess(PurchaseCoinFromGemsStruct info_)
        {
            MainApplication.mApp.hideWaitingForServerUI();
            FireOnPurchaseCoinSuccess(info_);
        }
        /// <summary>
        /// Closes the overlay in the same way on failure, then passes the error details on.
        /// </summary>
        private void HandleCoinPurchaseError(PurchaseCoinFromGemsStruct info)
        {
            MainApplication.mApp.hideWaitingForServerUI();
            FireOnPurchaseCoinError(info);
        }
        
        /// <summary>
        /// On watch vedio sucess.
        /// </summary>
        private void HandleWatchVedioSuccess(string plateform, string version)
        {

        }

        /// <summary>
        /// Hides the overlay and shows the server's message as a general notification.
        /// </summary>
        private void HandleWatchVedioError(string message)
        {
            MainApplication.mApp.hideWaitingForServerUI();
            MainApplication.mApp.showNotification(message, true, NotificationType.GENERAL);
        }

       
        /// <summary>
        /// Updates the cached gem count only when a user is set, so a reply that arrives without a
        /// user does not throw. It then notifies listeners and requests the in-app product list
        /// again.
        /// </summary>
        private void HandleChestPurchaseSuccess(ConsumeChestProductStruct info_)
        {
            if (CurrentUser != null)
            {
                CurrentUser.Gems = info_.gemsLong;
            }
            FireOnPurchaseChestSuccess(info_);
            GetInAppProductList();
        }

        /// <summary>
        /// buyState is passed unchanged to listeners, which decide how to react to it.
        /// </summary>
        private void HandleChestPurchaseError(string message,bool buyState)
        {
            MainApplication.mApp.hideWaitingForServerUI();
            FireOnPurchaseChestError(message, buyState);
        }


        /// <summary>
        /// Each tutorial step handler below forwards its event to the matching m_appDelegate method
        /// without changing it.
        /// </summary>
        private void HandleWelcomeNoteTutorial(TutorialEventStruct message_)
        {
            m_appDelegate.OnShowWelcomNoteTutorial(message_);
        }

        private void HandleTutorialAim(TutorialEventStruct message_)
        {
            m_appDelegate.OnShowTutorialAim(message_);
        }

        private void HandleTutorialOpenCard(TutorialEventStruct message_)
        {
            m_appDelegate.OnShowTutorialOpenCard(message_);
        }

        private void HandleTutorialSelectCard(TutorialEventStruct message_)
        {
            m_appDelegate.OnShowTutorialSelectCard(message_);
        }

        private void HandleTutorialSpellDeployLearn(TutorialEventStruct message_)
        {
            m_appDelegate.OnShowTutorialSpellLearn(message_);
        }

        private void HandleTutorialEnd(TutorialEventStruct message_)
        {
            m_appDelegate.OnShowTutorialEnd(message_);
        }

        /// <summary>
        /// Sends the tutorial-end request to the server through notifyTutorialEnd.
        /// </summary>
        public void endTutorial()
        {
            notifyTutorialEnd();
        }

        private void HandleReplyInviteError(string error_)
        {
            MainApplication.mApp.hideWaitingForServerUI();
            MainApplication.mApp.showNotification(error_, true, NotificationType.GENERAL);

        }
        /// <summary>
        /// Only an accepted invite moves the view. The player id in the reply is passed to the
        /// center panel as its scene target.
        /// </summary>
        private void HandleReplyInviteSuccess(InviteReply inviteReply)
        {
            MainApplication.mApp.hideWaitingForServerUI();
            if (inviteReply.isAccept)
            {
                MainApplication.mApp.hideWaitingForServerUI();
                MainApplication.mApp.centerPanel.changeScene(inviteReply.playerId);
            }

        }

        /// <summary>
        /// Raises getPrivateInviteSuccess with empty arguments, using the local-copy pattern so a
        /// listener removed mid-call does not cause a null invocation.
        /// </summary>
        private void FireInvitePrivateTableSuccess()
        {
            EventHandler handler = getPrivateInviteSuccess;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }

        }

        #region Private releationship
        /// <summary>
        /// Nothing happens until the theme store has loaded. An unparsable cost leaves themeCost at
        /// 0, which skips the purchase callback but still updates the theme. Only the first theme
        /// whose index matches is updated. Its URL gets an hdpi zip suffix, so "base" becomes
        /// "base_hdpi.zip", and the inner break together with the outer return ends the search.
        /// </summary>
        private void HandleBuyThemeSuccess(int index, string themeUrl, string themeCostStr, string themeHash)
        {
            if (ThemeStore == null)
            {
                return;
            }
            long themeCost = 0;
            long.TryParse(themeCostStr, out themeCost);
            bool ThemeLoaded = false;
            foreach (VirtualThemeCategory vThemeCategory in ThemeStore.m_themeCategories)
			{
				foreach (VirtualTheme vtheme in vThemeCategory.m_virtualThemes)
				{
                    if (vtheme.ThemeIndex == index)
                    {
                        vtheme.ThemeUrl = string.Format("{0}_{1}.zip", themeUrl, "hdpi");
                        vtheme.ThemeHash = themeHash;
                        if (themeCost > 0)
                        {
                            m_appDelegate.onPurchaseThemeSuccess(themeCost);
                        }
                        ThemeLoaded = true;
                        break;
                    }
				} 
                if(ThemeLoaded)
                    return;
            }


        }
        private void HandleBuyThemeError(string error)
        {
            Util.showAlertDialog("Theme purchase error: " + error);
        }
        #endregion

        /// <summary>
        /// logout is passed through as the first argument; the second argument to m_jabber.DoLogout
        /// is always false from here.
        /// </summary>
        internal void DoLogout(bool logout)
        {
            Debug.LogError("DoLogout");
            m_jabber.DoLogout(logout,false);
        }

        /// <summary>
        /// Empty or null messages are dropped before reaching the XMPP client.
        /// </summary>
        internal void SendChatMessage(Jid jid, string msg)
        {
            if (string.IsNullOrEmpty(msg))
                return;
            m_jabber.SendMessage(jid, msg);
        }

        internal void StartFacebookLoggingIn(string accessToken, string expirationTime)
        {

        }

        /// <summary>
        /// Saves the setting first, because SetPushToken reads it to decide which token to send.
        /// </summary>
        internal void ChangePushNotificationSetting(bool on)
        {
            AppSettings.Instance.PushNotificationOn = on;
            SetPushToken();
        }
        /// <summary>
        /// An empty token is sent when push is off, and the stored token when it is on. Nothing is
        /// sent until the user is logged in, so this must be called again after login for the
        /// server to receive the token.
        /// </summary>
        public void SetPushToken()
        {
            string token = string.Empty;
            bool pushNotificationOn = AppSettings.Instance.PushNotificationOn;
            if (pushNotificationOn)
            {
                token = AppSettings.Instance.PushToken;
            }
            if (!IsLoggedIn())
                return;
            m_jabber.SetPushToken(token);
        }

        /// <summary>
        /// Sets up the retry timer to call TryLogin every 2000 ms once started. IsRetryingLogin
        /// reports whether it is running.
        /// </summary>
        private void InitializeLoginTimer()
        {
            m_loginRetryTimer = new TimerEx();
            m_loginRetryTimer.Elapsed += TryLogin;
            m_loginRetryTimer.Interval = 2 * 1000;
        }

        private void CheckAndLockScreen()
        {
        }

        /// <summary>
        /// Does not log in from the timer callback. It queues a MSG_TRY_LOGIN message through
        /// Dispatcher.BeginInvoke, wrapped in an extra object array, for the message handler to
        /// process.
        /// </summary>
        private void TryLogin(object sender, System.Timers.ElapsedEventArgs e)
        {
            object[] data = { CallbackMessages.MSG_TRY_LOGIN };
            Dispatcher.BeginInvoke(new object[] { data });
        }

        internal void ShowRetryLoginPage()
        {
            string title = "Sign In Issue";
            string message = "You have been logout, because your account has been signed in from another location. Do you want to retry login or exit ?";
            MainApplication.mApp.showDialog(title, message, DialogType.LOGIN_EXIT, null, null, null, null);
        }

        /// <summary>
        /// A failed server ping shows the no-network dialog and stops here. Otherwise it switches
        /// to the main scene only when shouldSwtichToMainScene allows it. ShowMainPage below
        /// follows the same steps.
        /// </summary>
        internal void ShowLoginPage()
        {
            if (ShowNetworkInCaseOfTaskTimeout())
            {
                return;
            }
            if (shouldSwtichToMainScene())
                MainApplication.mApp.checkIfSwitchToMainScene(false,true);
        }

        internal void ShowMainPage()
        {
            if (ShowNetworkInCaseOfTaskTimeout())
            {
                return;
            }

            if (shouldSwtichToMainScene())
                MainApplication.mApp.checkIfSwitchToMainScene(false,true);
        }

        /// <summary>
        /// If the ping back to the server failed, show that the network is not available.
        /// </summary>
        private bool ShowNetworkInCaseOfTaskTimeout()
        {
            if (m_jabber.pingMeBackFail_)
            {
                MainApplication.mApp.showDialog("No Network Connection", "Internet Is Not Available.", DialogType.NO_INTERNET, null, null, null, null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// A request for the current user's own card is handled apart from others. With Facebook
        /// login, the image is fetched from the Hash value used as a URL and saved with an "fb_"
        /// prefix, then the method returns. With a Google account, the "go_" prefix is set and the
        /// request falls through to the normal XMPP vCard fetch. Other users get no prefix.
        /// </summary>
        private void OnGetVCard(object sender, GenericEventArgs1<VCardGetData> e)
        {
            // need to distinguish vCard request for the current user himself
            VCardGetData dataObject = e.data_;
            string userVCardFileNamePrefix = string.Empty;
            if (dataObject.UserId.Equals(CurrentUser.FriendJid.Str()))
            {
                if (isFbLoggedIn())
                {
                    userVCardFileNamePrefix = "fb_";
                    string fileName = AppData.AVATAR_DIRECTORY + "//" + userVCardFileNamePrefix + dataObject.UserId + ".png";
                    OnDownloadSelfVCard(dataObject.UserId, dataObject.Hash, fileName);
                    return;
                } 
                else if (!String.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId))
                {
                    userVCardFileNamePrefix = "go_";
                }
            }
            // download any other user's vCard
            string file = AppData.AVATAR_DIRECTORY + "//" + userVCardFileNamePrefix + dataObject.UserId + ".png";
            m_jabber.GetVCard(dataObject.UserId, file, dataObject.Hash, dataObject.Domain);
        }

        /// <summary>
        /// A non-empty url is downloaded into fileName. An empty one means there is no picture to
        /// fetch, so VCardManager is told the card was retrieved anyway.
        /// </summary>
        public void OnDownloadSelfVCard(string userId, string url, string fileName)
        {
            if (!String.IsNullOrEmpty(url))
            {
                Jid jid = new Jid(userId);
                downloadFacebookPicFromURL(url, jid, fileName,"hash",true, true);
            }
            else
            {
                Jid jid = new Jid(userId);
                VCardManager.OnVcardRetrieved(jid.Str());
            }
        }

        /// <summary>
        /// The first three characters of fbId are removed to get the Facebook id, so the input must
        /// be at least three characters long. It requests a 200x200 Graph API picture. On failure
        /// it waits three seconds and starts itself again, with no limit on attempts, until a
        /// request succeeds.
        /// </summary>
        public IEnumerator downloadFacebookPic(string fbId, string fileName, string hash)
        {
            string id = fbId.Substring(3);
            string link = "https://graph.facebook.com/v2.2/" + id + "/picture?width=200&height=200";
            WWW pic = new WWW(link);
            yield return pic;

            if (pic.error == null)
            {
                HandleFriendVCard(fbId, hash, fileName, pic.bytes);
                pic.Dispose();
                pic = null;
                Resources.UnloadUnusedAssets();
            }
            else
            {
                pic.Dispose();
                pic = null;
                Resources.UnloadUnusedAssets();
                yield return new WaitForSeconds(3.0f);
                StartCoroutine(downloadFacebookPic(fbId, fileName, hash));
            }
        }

        private void OnFacebookLogginInError()
        {
        }

        /// <summary>
        /// Unsubscribes first so the WebClient does not call this handler again if it is reused.
        /// Every path reports a logout with ERROR_NONE and -1. Only an exact, case-sensitive "true"
        /// result also sets dologout_ before the logout and raises the maintenance event
        /// afterwards. A failed request is treated like "not in maintenance".
        /// </summary>
        private void OnMaintainanceModeChecked(object sender, DownloadStringCompletedEventArgs e)
        {
            (sender as WebClient).DownloadStringCompleted -= OnMaintainanceModeChecked;
            if (e.Error == null)
            {
                if (e.Result.Equals("true"))
                {
                    m_jabber.dologout_ = true;
                    LoggedOutEventArgs args = new LoggedOutEventArgs(XmppError.ERROR_NONE, -1, false);
                    OnLoggedOut(this, args);
                    FireOnInMaintainanceMode();
                }
                else
                {
                    LoggedOutEventArgs args = new LoggedOutEventArgs(XmppError.ERROR_NONE, -1, false);
                    OnLoggedOut(this, args);
                }
            }
            else
            {
                LoggedOutEventArgs args = new LoggedOutEventArgs(XmppError.ERROR_NONE, -1, false);
                OnLoggedOut(this, args);
            }
        }

        internal bool IsRetryingLogin()
        {
            return m_loginRetryTimer.IsStarted;
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The theme and gift store methods below are thin request wrappers. Their results arrive
        /// later through the handlers, such as HandleBuyThemeSuccess.
        /// </summary>
        public void GetThemeStoreHash()
        {
            m_jabber.getThemeStoreHash();
        }

        public void GetThemeStoreItems(string themeHash)
        {
            m_jabber.getThemeStoreItems(themeHash);
        }

        public void PurchaseTheme(string tableId, int index)
        {
            m_jabber.purchaseTheme(tableId, index);
        }

        public void getGiftsStoreHash()
        {
            m_jabber.getGiftsStoreHash();
        }

        public void getGiftsStoreItems(string giftsHash)
        {
            m_jabber.getGiftsStoreItems(giftsHash);
        }

        public void buyGiftItem(SendGiftInfo sendGiftInfo)
        {
            m_jabber.buyGiftItem(sendGiftInfo);
        }

        public bool isFbLoggedIn()
        {
            if (FBLoginStatus.FB_LOGGED_IN == FbLogin)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The request is sent first and the overlay shown after. HandleCharacterPurchaseSuccess or
        /// HandleCharacterPurchaseError hides it again.
        /// </summary>
        public void SendCharacterPurchase(ConsumeCharacterProductStruct info_)
        {
            m_jabber.setPurchaseCharacterToServer(info_);
            MainApplication.mApp.showWaitingForServerUI("Waiting For Server");
        }

        public void SendConvertGemsPurchase(PurchaseCoinFromGemsStruct info_)
        {
            m_jabber.setConvertGemsToCoinsToServer(info_);
            MainApplication.mApp.showWaitingForServerUI("Waiting For Server");
        }

        public void SendWatchVedio(string PlateForm, string Version)
        {
            m_jabber.setWatchVedioToServer(PlateForm,Version);
        }

        /// <summary>
        /// true clears the guest id and logs out. false drops the stored Google credentials, signs
        /// out of Google Play Games and reloads the feed, keeping the current session.
        /// </summary>
        public void handleSwitchAccountCase(bool UserResponse)
        {
            if (UserResponse)
            {
                AppSettings.Instance.GuestId = string.Empty;
                DoLogout(false);
            }
            else
            {
                AppSettings.Instance.GoogleAccessToken = string.Empty;
                AppSettings.Instance.GoogleAccountId = string.Empty;
                MonoSingleton<LoginhandleManager>.Instance.LogoutFromGPGM();
                getFeedFromServer();
            }
        }


        /// <summary>
        /// Does nothing unless isLogOut is true. Facebook is marked logged out and signed out if
        /// its SDK session is active, Google Play Games is signed out and the XMPP session ends.
        /// The stored Google credentials are cleared only after DoLogout has been called.
        /// </summary>
        public void handleGoogleLogout(bool isLogOut)
        {
            if (isLogOut)
            {
                FbLogin = FBLoginStatus.FB_LOGGED_OUT;
                if (FB.IsLoggedIn)
                {
                    FB.LogOut();
                }
                MonoSingleton<LoginhandleManager>.Instance.LogoutFromGPGM();
                DoLogout(false);
                AppSettings.Instance.GoogleAccessToken = string.Empty;
                AppSettings.Instance.GoogleAccountId = string.Empty;
            }
        }

        public void handleDataLoading()
        {
        }

        /// <summary>
        /// Shows the waiting overlay after sending the request. HandleChestPurchaseError hides it
        /// on failure.
        /// </summary>
        public void SendChestPurchase(ConsumeChestProductStruct info_)
        {
            m_jabber.setPurchaseChestToServer(info_);
            MainApplication.mApp.showWaitingForServerUI("Waiting For Server");
        }

        public void sendConsumeProductToServer()
        {
        }

        /// <summary>
        /// Android and Windows Phone receipts are sent as the Base64 of their UTF-8 bytes, so "ab"
        /// becomes "YWI=". iOS sends an empty signature. The package name and the "v3" flag are
        /// fixed values added to the device id and receipt details.
        /// </summary>
        internal void SendPaymentReceiptToServer(string productId, string receipt, string signature)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player)
            {
                var textBytes = System.Text.Encoding.UTF8.GetBytes(receipt);
                receipt = System.Convert.ToBase64String(textBytes);
            }
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                signature = string.Empty;
            }
            string packageNameArr = "cardroyaleandroid";
            string testFlag = "v3";
            string deviceId = DeviceHelper.GetDeviceId();
            m_jabber.SendPaymentReceiptToServer(deviceId, packageNameArr, productId, receipt, testFlag, signature);
        }

        /// <summary>
        /// Only an online friend is asked about on the server. For anyone else, a table info
        /// holding just the player id is passed straight to HandlePlayerLeaderBoardInfo, so callers
        /// get a reply on both paths.
        /// </summary>
        public void getLeaderboardFriendTableInfo(string jabberId)
        {
            Friend friend = FriendStore.GetFriendByJabberId(jabberId);
            if (friend != null && friend.IsOnline)
            {
                m_jabber.getLeaderboardFriendTableInfo(jabberId);
            }
            else
            {
                PlayerTableInfo tableInfo = new PlayerTableInfo();
                tableInfo.m_player = jabberId;
                HandlePlayerLeaderBoardInfo(tableInfo);
            }
        }

        internal void RejoinTable(Jid tableId, bool join)
        {
            m_jabber.RejoinActiveTable(tableId, join,"cardroyaleandroid");
        }

        internal void GetActiveTables()
        {
            m_jabber.GetActiveTable();
        }

        public void InviteFriendToPrivateTable(string tableId, string frndList)
        {
            m_jabber.InviteFriendToPrivateTable(tableId, frndList);
        }

        /// <summary>
        /// Reads the avatar saved under the plain id, with no "fb_" or "go_" prefix. It returns
        /// null when that file does not exist.
        /// </summary>
        public byte[] GetPlayerVCard(string id)
        {
            string filePath = AppData.AVATAR_DIRECTORY + "//" + id + ".png";
            byte[] vcardByte = null;
            if (File.Exists(filePath))
            {
                vcardByte = File.ReadAllBytes(filePath);
            }
            return vcardByte;
        }

        /// <summary>
        /// The leaderboard is fetched from the server at most once per 30 minutes. Within that
        /// window, the cached fbConnFrnd entries are copied into a new list and passed to
        /// HandleLeaderBoardSuccess. Forcing a refresh sets CreatedAt to DateTime.MinValue, so the
        /// elapsed time is far over 30 minutes and the server is always asked. For example, a
        /// CreatedAt 10 minutes ago reuses the cache.
        /// </summary>
        public void getLeaderBoard(bool isForceRef = false)
        {
            if (isForceRef)
            {
                FriendStore.CreatedAt = DateTime.MinValue;
            }
            if ((DateTime.Now - FriendStore.CreatedAt) > new TimeSpan(0, 30, 0))
            {
                m_jabber.getLeaderBoard();
            }
            else
            {
                LeaderboardItemInfoList list = new LeaderboardItemInfoList();

                foreach (LeaderboardItemInfo iterator in fbConnFrnd)
                {
                    list.Add(iterator);
                }
                HandleLeaderBoardSuccess(list);
            }
        }

        public void SendPacketForVideo(AdEventType adEvent)
        {
            string packageName = "cardroyaleandroid";
            m_jabber.SendPacketForVideoComp(adEvent, packageName);
        }

        public void OnGetAchievementData()
        {
            m_jabber.getAchievementData();
        }
        public void OnClaimAchievmant(string id)
        {
            m_jabber.getClaimAchievement(id, "cardroyaleandroid", AppData.VERSION);
        }

        public void getChestInfo()
        {
            m_jabber.getChestInfo();
        }

        /// <summary>
        /// Fills in the default character string before sending, so the server creates the table
        /// with the player's chosen character. The overlay is shown first.
        /// </summary>
        public void CreateNordaVelPrivateTable(TableData data)
        {
            MainApplication.mApp.showWaitingForServerUI("Waiting For Server");
            data.defaultCharStr = MonoSingleton<CharacterUIManager>.Instance.getDefalutCharacterString();
            m_jabber.CreateNordaVelTable(data,"cardroyaleandroid", AppData.VERSION);
        }

        public void getCharacterDetails()
        {
            m_jabber.getCharacterDetails();
        }

        public void getGameStuff()
        {
            m_jabber.getGameStuff();
        }

        public void getGameMessage()
        {
            m_jabber.getGameMessage();
        }

        public void getArenaDetails()
        {
            m_jabber.getArenaDetails();
        }

        public void notifyTutorialEnd()
        {
            m_jabber.getTutorialEnd();
        }

        /// <summary>
        /// Sends the invitation-list request only while gotinvitationList_ is false, then sets the
        /// flag. The return value tells the caller whether a request was actually sent.
        /// </summary>
        public bool GetGameInvitationsList()
        {
            bool gameInviteApiFired = false;

            if (!gotinvitationList_)
            {
                m_jabber.getInvitationList();
                gotinvitationList_ = true;
                gameInviteApiFired = true;
            }

            return gameInviteApiFired;
        }

        internal void JoinVariationTable()
        {
            m_jabber.joinVariationTable("cardroyaleandroid", AppData.VERSION);
        }

        internal void SelectVariation(string tableId, string variation)
        {
            m_jabber.selectVariation(tableId, variation, "cardroyaleandroid","2.58");
        }

        internal void CancelJoinTable()
        {
            m_jabber.CancelJoinPublicTable("cancel","cardroyaleandroid");
        }

        /// <summary>
        /// A null tableId is passed on as is. The request is sent before the scene switch. The game
        /// controller and the matchmaking controller are marked DontDestroyOnLoad so they survive
        /// the scene change, and matchmaking is then disabled.
        /// </summary>
        internal void joinTable(string tableId = null,bool IsTournament_ = false)
        {
            TableData data = new TableData();
            data.isTournament = IsTournament_;
            data.defaultCharStr = MonoSingleton<CharacterUIManager>.Instance.getDefalutCharacterString();
            data.tableId_ = tableId;
            m_jabber.JoinPublicTable("cardroyaleandroid", data);
            MainApplication.mApp.switchToRoyaleScene();
            DontDestroyOnLoad(GameObject.FindGameObjectWithTag(Const.TAG_GAME_CONTROLLER));
            DontDestroyOnLoad(MainApplication.mApp.matchMakingcontroller.gameObject);
            MainApplication.mApp.matchMakingcontroller.enableMatchMaking(false);
        }

        internal void JoinTournamentTable(string tournamentId_)
        {
            m_jabber.JoinTournament(tournamentId_,AppData.VERSION);
        }

        internal AppDelegate getAppDelegate()
        {
            return m_appDelegate;
        }

        /// <summary>
        /// True only when the gift store exists and holds at least one virtual item.
        /// </summary>
        public bool IsVirtualGiftsAvailable()
        {
            if (GiftStore != null && GiftStore.getVirtualItemsStore().Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Compares against the bare JID string of the current user. It returns false when no user
        /// or JID is set.
        /// </summary>
        internal bool isCurrentUser(string jid)
        {
            return m_currentUser != null && m_currentUser.FriendJid != null && m_currentUser.FriendJid.BareJid.Str().Equals(jid);
        }

        /// <summary>
        /// Attaches the default character string to the reply, as joinTable and
        /// CreateNordaVelPrivateTable do, before it is sent.
        /// </summary>
        internal void replyInviteToPrivateTable(InviteReply inviteReply)
        {
            inviteReply.defaultCharStr = MonoSingleton<CharacterUIManager>.Instance.getDefalutCharacterString();
            m_jabber.replyInviteToPrivateTable(inviteReply);
        }

        internal void leaveTable(string tableId)
        {
            m_jabber.LeaveNordaVelTable(tableId);
        }

        internal void playerStandupFromTable(string tableId, bool now, int set)
        {
            m_jabber.PlayerStandupFromTable(tableId, now, set);
        }

        internal void selectMySeatIndex(string tableId, string index)
        {
            m_jabber.SelectMySeat(tableId, index);
        }

        internal void seeMyNordaVelCards(string tableId)
        {
            m_jabber.SeeMyNordaVelCards(tableId);
        }

        internal void sideShowReply(ShowReplyData showReplyData)
        {
            m_jabber.gameSideShowReply(showReplyData);
        }

        internal void sideShow(string tableId, string bet)
        {
            m_jabber.gameSideShow(tableId, bet);
        }
        internal void gameShow(string tableId, string bet)
        {
            m_jabber.gameShow(tableId, bet);
        }

        /// <summary>
        /// OnUnlockSuccess fires right after the request is sent, with the chest id, without
        /// waiting for a server reply.
        /// </summary>
        internal void UnlockChest(string chestId)
        {
            m_jabber.unlockChest(chestId);

            EventHandler<GenericEventArgs1<string>> handler = OnUnlockSuccess;
            if (handler != null)
            {
                handler(this, new GenericEventArgs1<string>(chestId));
            }
        }

        internal void cancelRematch(string tableId)
        {
            m_jabber.cancelRematch(new Jid(tableId));
        }

        internal void openChest(string chestId, string identifire)
        {
            m_jabber.openChest(chestId, identifire);
        }

        internal void PlayerInfo(Jid tableId, string player)
        {
            m_jabber.PlayerInfo(tableId, player);
        }

        internal void PlayerBetset(string tableId, string bet)
        {
            m_jabber.getPlayerBetset(tableId, bet);
        }

        /// <summary>
        /// The seat index is converted to its decimal string for the request.
        /// </summary>
        internal void changeDealer(string tableId, string dealerCost, int index)
        {
            m_jabber.changeDealer(tableId, dealerCost, index.ToString());
        }

        internal void tipDealer(string tableId, string tipAmount)
        {
            m_jabber.tipDealer(tableId, tipAmount);
        }

        internal void setGameChatAction(string tableId, string playerId, string action)
        {
            m_jabber.setGameChatAction(tableId, playerId,action);
        }
    }
}
