/*
 * Handles the client side of login, logout and lobby traffic on the XMPP connection. Handlers here
 * take results from m_jabber, update the current user, the friend store and cached lobby data, and
 * raise change events for the UI. HandleLoggedIn builds CurrentUser, then getFeedFromServer sends
 * the batch of post-login requests whose replies arrive in the other handlers. HandleLoggedOut
 * resets that shared state and uses the error to choose a login, retry or main page. Outgoing game
 * actions pass straight to m_jabber, and avatar files live under AppData.AVATAR_DIRECTORY, named
 * by an account-type prefix plus the jabber id.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.engine;

using NordaVel.Game;
using NordaVel.Data;
using NordaVel.Helpers;
using NordaVel.Extensions;
using NordaVel.Structs;
using NordaVel.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Analytics;
using System.IO;
using NordaVel;

namespace NordaVel.NetworkInterface
{
	public sealed partial class MainApp : MonoBehaviour, INotifyPropertyChanged
	{
		/// <summary>
		/// Expects a "name:value" string such as "android.permission.WRITE_EXTERNAL_STORAGE:true".
		/// Text without a colon makes permission[1] throw IndexOutOfRangeException, and a value
		/// other than true or false makes bool.Parse throw FormatException.
		/// </summary>
		public void OnGetPermissionResult(string permissionResult)
		{
			if (!string.IsNullOrEmpty(permissionResult))
			{
				// Split cuts at every colon, but only the first two parts are read.
				String[] permission = permissionResult.Split(':');
				String permissionString = permission[0];
				String permissionValue = permission[1];
				bool value = bool.Parse(permissionValue);

				switch (permissionString)
				{
					case "android.permission.WRITE_EXTERNAL_STORAGE":

						break;
				}
			}
		}
		
		


		/// <summary>
		/// Sends the stored Google access token to the server with the fixed client tag and the app
		/// version.
		/// </summary>
		public void GoogleSyncWithServer()
		{
			m_jabber.SyncWithGoogle(AppSettings.Instance.GoogleAccessToken, "cardroyaleandroid" , AppData.VERSION);
		}

		public void GameCenterSyncWithServer()
		{
			string bundleid = "com.melvizo.cardroyale";
			
			// Passes the Game Center identity proof held in AppSettings (public key URL,
			// timestamp, signature, salt, player id) along with the client tag, version and bundle
			// id.
			m_jabber.SyncWithGameCenter(AppSettings.Instance.PublicUrl, AppSettings.Instance.TimeStamp, AppSettings.Instance.Signature,
			                            AppSettings.Instance.Salt, AppSettings.Instance.GameCenterPlayerID, "cardroyaleandroid", AppData.VERSION, bundleid);
		}
		
		public void FbSyncWithServer(Boolean isLogOut = false)
		{
			// isLogOut defaults to false and is forwarded unchanged next to the stored Facebook
			// token.
			m_jabber.AssociateFB(isLogOut, AppSettings.Instance.FacebookAccessToken, "cardroyaleandroid", AppData.VERSION);
		}
		

		/// <summary>
		/// Returns true when scene 0 is active, when no view controller exists, or when the
		/// controller's game is in tutorial state. Any other case returns false, for example scene
		/// 2 with a controller whose game_ is null.
		/// </summary>
		public Boolean shouldSwtichToMainScene(){
			if (SceneManager.GetActiveScene().buildIndex != 0) {
				//check for the tutorial mode
				if(NordaVelViewController.getInstance() != null && 
				   NordaVelViewController.getInstance().game_ != null && 
				   NordaVelViewController.getInstance().game_.getGameState() == NordaVelState.GAMESTATE_TUTORIAL){
					return true;
				}else if(NordaVelViewController.getInstance() == null){
					return true;
				}
				return false;
			}
			return true;
		}

		#region Handlers
		
		private void HandleLoggedIn(Jid FullJid)
		{

			// A login counts as a guest login whenever a GuestId is stored.
			var isGuestLoggedIn = false;

			if (!string.IsNullOrEmpty(AppSettings.Instance.GuestId))
			{
				isGuestLoggedIn = true;
			}
			
			// The password is only tracked for non-guest logins; guests send null.
			InstallNotify.TrackLogInInfo(FullJid.BareJid.Node, isGuestLoggedIn ? null : m_config.Pass);
			
			try
			{
				// Resets the retry count, the logging-in flag and the fast-rejoin counter, which
				// HandleLoggedOut raises by 2 on each retry-page logout.
				retryLoginCount = 0;
				m_isLoggingIn = false;
				temp_time_swtich_from_fastRejoin = 0;

				m_tutorialManager = new Tutorial();
				
				
				string JID;
				
				// The user id is the node part of the bare JID, so "abc@host/res" yields "abc".
				// The full JID string is stored separately on CurrentUser.
				string bareJid = FullJid.BareJid.Node;
				
				JID = FullJid.BareJid.Node;

				string name = Analytics.MonoSingleton<LoginhandleManager>.Instance.getUserName(bareJid.ToString());
				CurrentUser = new CurrentUser(Gender.Unknown, name, JID, FullJid.Str());
				// getFeedFromServer reads CurrentUser, so it must run after CurrentUser is
				// assigned above.
				MainApplication.mApp.hideWaitingForServerUI();
				getFeedFromServer();
				
				NumberFormatter.SetLocale();


			}
			catch (Exception e)
			{
				// Any exception here is logged and swallowed, and the steps after the throwing one
				// are skipped.
				Debug.LogError("exception caught " + e);
			}
		}


		public void getFeedFromServer()
		{
			MainApplication.mApp.changeLoadingText("Fetching data");

			// A Facebook login check runs only when a token is stored but the session is not
			// marked logged in.
			if(!string.IsNullOrEmpty(AppSettings.Instance.FacebookAccessToken) && !isFbLoggedIn()){
				Analytics.MonoSingleton<FacebookHandler>.Instance.checkForFacebookLogin();
			}
			
			// Clears cached vCards so the friend list that follows fetches them again.
			VCardManager.Clear();
			SetPushToken();
			
			string FirstLoggedInTime = AppSettings.Instance.FirstLoggedInTime;
			// Written once, from local time in the form yyyyMMddTHH:mm:ss; later logins keep the
			// first value.
			if (string.IsNullOrEmpty(FirstLoggedInTime))
			{
				AppSettings.Instance.FirstLoggedInTime = DateTime.Now.ToString("yyyyMMddTHH:mm:ss");
			}
			
			// A guest with no Google account id or no signature is named "Guest_" plus FriendId,
			// for example "Guest_123".
			if(!string.IsNullOrEmpty(AppSettings.Instance.GuestId)){
				//guest login
				if (string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId)
				    || string.IsNullOrEmpty(AppSettings.Instance.Signature))
				{
					CurrentUser.FriendName = "Guest_" + CurrentUser.FriendId;
				}
			}
			
			//Server request post login
			getGameStuff();
			// Each request is sent without waiting for the others, and each reply comes back
			// through its own handler, such as HandlePdmsList or HandleActiveTableRetrieved.
			getGameMessage();
			getArenaDetails();
			getCharacterDetails();
			GetPdmsList();
			GetActiveTables();
			OnGetAchievementData();
			getChestInfo();
			GetInAppProductList();
			GetTournamentList();

			NumberFormatter.SetLocale();
		}
		
		
		
		/// <summary>
		/// Coroutine that fills a dictionary with Latitude, Longitude, Altitude, Accuracy and
		/// IsLatestData. When the user has location disabled, it copies the last cached fix with
		/// IsLatestData "false" and returns without starting the service.
		/// </summary>
		IEnumerator trackUserLocation()
		{
			Dictionary<string, string> location = new Dictionary<string, string>();
			
			if (!Input.location.isEnabledByUser)
			{
				location.Add("Latitude", Input.location.lastData.latitude.ToString());
				location.Add("Longitude", Input.location.lastData.longitude.ToString());
				location.Add("Altitude", Input.location.lastData.altitude.ToString());
				location.Add("Accuracy", Input.location.lastData.horizontalAccuracy.ToString());
				
				location.Add("IsLatestData", "false");
				
				yield break;
			}
			
			//Start service before querying location
			Input.location.Start(1, 1); //preferred accuracy at 1M, 1 meter to trigger the location updates
			
			// Polls once per second while the service is initializing, for at most thirty polls.
			int maxWait = 30;
			while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0) 
			{
				yield return new WaitForSeconds(1);
				maxWait--;
			}
			// The counter reaches zero only after all thirty one-second waits. Every field is then
			// set to "TimedOut".
			if (maxWait < 1) 
			{
				location.Add("Latitude", "TimedOut");
				location.Add("Longitude", "TimedOut");
				location.Add("Altitude", "TimedOut");
				location.Add("Accuracy", "TimedOut");
				
				location.Add("IsLatestData", "false");
				
				yield break;
			}
			
			// When the service reports Failed, every field is set to "Failed".
			if (Input.location.status == LocationServiceStatus.Failed) 
			{
				location.Add("Latitude", "Failed");
				location.Add("Longitude", "Failed");
				location.Add("Altitude", "Failed");
				location.Add("Accuracy", "Failed");
				
				location.Add("IsLatestData", "false");
				
				yield break;
			} 
			else 
			{
				// On the success path the fresh fix is stored with IsLatestData "true", and Stop
				// then releases the location service.
				location.Add("Latitude", Input.location.lastData.latitude.ToString());
				location.Add("Longitude", Input.location.lastData.longitude.ToString());
				location.Add("Altitude", Input.location.lastData.altitude.ToString());
				location.Add("Accuracy", Input.location.lastData.horizontalAccuracy.ToString());
				
				location.Add("IsLatestData", "true");
				// Access granted and location value could be retrieved
			}
			Input.location.Stop();
		}
		
		void getDealerStoreHash()
		{
			m_jabber.getDealerStoreHash();
		}
		
		
		/// <summary>
		/// These send methods forward game actions to m_jabber unchanged. tableId names the table
		/// for the actions that belong to one table.
		/// </summary>
		public void sendPlayerSpawnData(Jid tableId, PlayerSpawnInfo spawnInfo_)
		{
			m_jabber.sendSpawnPlayer(tableId, spawnInfo_);
		}
		
		public void sendCharacterSetToDefault(string defaultCharStr)
		{
			m_jabber.sendCharacterSetToDefault(defaultCharStr);
		}
		
		public void sendCharacterSavedData(Jid tableId, SaveCharacterStruct spawnInfo_)
		{
			m_jabber.sendSavedCharacter(tableId, spawnInfo_);
		}

		public void sendTimeSyncData(Jid tableId,string timeDiffInfo_)
		{
			m_jabber.setTimeSyncToServer(tableId, timeDiffInfo_);
		}
		/// <summary>
		/// Upgrades are keyed only by character id, with no table.
		/// </summary>
		public void sendUpgradeCharacterData(string characterId)
		{
			m_jabber.setUpgradeCharacterToServer(characterId);
		}
		public void sendBuySpell(Jid tableId,int diamondCost)
		{
			// diamondCost is forwarded as given, and the server call decides the charge.
			m_jabber.setBuySpellToServer(tableId, diamondCost);
		}
		public void sendBuySaveCharSlot(Jid tableId,int diamondCost)
		{
			m_jabber.setBuySaveCharSloToServer(tableId, diamondCost);
		}
		

		public void sendCharacterDestroyedData(Jid tableId, CharacterDestroyedInfo destroyedInfo_)
		{
			m_jabber.sendCharacterDestroyed(tableId, destroyedInfo_);
		}
		
		private void HandleStateChange()
		{
			// Reads the current state back from m_jabber and passes it to the change event.
			FireOnJabberStateChange(m_jabber.GetJabberState());
		}
		
		private void HandleMessageReceived(Jid fromJid, string message, bool delayed , string delay, MessageReceivedType type)
		{
			// The delayed flag is forwarded, but the delay text is not.
			m_appDelegate.OnMessageReceived(fromJid, message, type,delayed);
		}

		private void HandleLoggedOut(XmppError error,int subcode, bool checkMantainance)
		{
			// Drops all session caches (stores, PDM list, invitations, achievements, arena, chest
			// and game-stuff data) before a page is chosen. A later login therefore starts from
			// empty data.
			m_isLoggingIn = false;
			tableReceivedId = null;
			isActiveTableReceived = false;
			ThemeStore = null;
			GiftStore = null;
			DestroyGifts();
			DestroyDealers();
			PdmList.Clear();
			OpenIABTest openIABObj = null;
			// In-app purchase events are unregistered only when the purchase object and its
			// OpenIABTest component both exist.
			if (MainApplication.mApp != null && MainApplication.mApp.inAppObj != null)
			{
				openIABObj = MainApplication.mApp.inAppObj.GetComponent<OpenIABTest>();
			}
			
			if (openIABObj != null)
			{
				openIABObj.unRegisterAllEvents();
			}
			
			CharacterUIManager cUIMgr = Analytics.MonoSingleton<CharacterUIManager>.Instance;
			if (cUIMgr != null)
			{
				cUIMgr.clearAll();
			}
			
			MainApplication.mApp.hideWaitingForServerUI();
			
			if (inAppProductStruct != null)
			{
				inAppProductStruct.ClearAll();
			}
			
			VCardManager.Clear();
			m_gameInvitationList.Clear();
			AchievemenatData.Clear();
			arenaDetail.Clear();
			gotinvitationList_ = false;
			m_chestInfo = null;
			m_gameStuffData = null;
			FriendStore.ClearStore();
			
			
			// Stays NONE unless one of the branches below picks a page. With NONE, no page call is
			// made.
			var showPage = SHOW_PAGE.NONE;
			
			// When m_jabber's dologout_ flag is set, the XMPP error decides the page. The flag is
			// cleared first, so the next disconnect is read on its own terms.
			if (m_jabber.dologout_ == true)
			{
				m_jabber.SetDoLogout(false);
				if (error == XmppError.ERROR_UNAUTHORIZED)
				{
					// The subcode is logged as the error id, the login page is chosen and the
					// Facebook status is reset.
					Analytics.Flurry.Instance.LogError(subcode.ToString(), "XmppError.ERROR_UNAUTHORIZED", this);

					showPage = SHOW_PAGE.LOGIN_PAGE;


					FbLogin = FBLoginStatus.FB_LOGGED_OUT;
					
				}
				else if (error == XmppError.ERROR_TLS)
				{
					Analytics.Flurry.Instance.LogError(subcode.ToString(), "TLS could not be negotiated", this);
					showPage = SHOW_PAGE.LOGIN_PAGE;
				}
				else if (error == XmppError.ERROR_STREAM)
				{
					// Stream subcode 100 is the case logged as a login from another location.
					// Guests are logged out through DoLogout(true), while others are signed out of
					// Google and lose their stored Google credentials. Facebook credentials are
					// cleared when Facebook was logged in, the login panel is saved for the next
					// load, and the retry page is chosen.
					if (subcode == 100)
					{
						Analytics.Flurry.Instance.LogError(subcode.ToString(), "User Logged-in from other location", this);
						
						PlayerPrefs.SetInt(Const.LOAD_PANEL, Const.PANEL_LOGIN);
						
						if (!string.IsNullOrEmpty(AppSettings.Instance.GuestId))
						{
							m_mainApp.DoLogout(true);
							
						}
						else
						{
							Analytics.MonoSingleton<LoginhandleManager>.Instance.LogoutFromGPGM();
							AppSettings.Instance.ClearGoogleLoginCredentials();
						}

						if (FbLogin == FBLoginStatus.FB_LOGGED_IN)
						{
							Analytics.MonoSingleton<FacebookHandler>.Instance.DoLogout();
							AppSettings.Instance.clearFbLoginCredentials();
							FbLogin = FBLoginStatus.FB_LOGGED_OUT;
						}						
						
						showPage = SHOW_PAGE.RETRY_LOGIN_PAGE;

					}
					else
					{
						// Other stream subcodes show the login page but leave the Facebook status
						// as it was.
						showPage = SHOW_PAGE.LOGIN_PAGE;
					}
				}
				else if (error == XmppError.ERROR_VERSION)
				{
					Analytics.Flurry.Instance.LogError(subcode.ToString(), "version of Jabber running on the remote sever is not supported.", this);
					showPage = SHOW_PAGE.LOGIN_PAGE;

					FbLogin = FBLoginStatus.FB_LOGGED_OUT;
				}
				else
				{
					FbLogin = FBLoginStatus.FB_LOGGED_OUT;
					showPage = SHOW_PAGE.LOGIN_PAGE;
				}
			}
			else
			{
				// Without the flag, the retry timer is stopped and network availability picks the
				// page: the login page when online, the main page when offline. The Facebook
				// status is reset in both cases.
				if (m_loginRetryTimer.IsStarted)
				{
					m_loginRetryTimer.Stop();
				}
				var isNetworkAvailable = DeviceNetworkInformation.IsNetworkAvailable;
				
					if (isNetworkAvailable)
					{
						FbLogin = FBLoginStatus.FB_LOGGED_OUT;
						showPage = SHOW_PAGE.LOGIN_PAGE;
					}
					else
					{
						FbLogin = FBLoginStatus.FB_LOGGED_OUT;
						showPage = SHOW_PAGE.MAIN_PAGE;
					}
			}
			
			if (showPage == SHOW_PAGE.RETRY_LOGIN_PAGE)
			{
				// Each retry-page logout adds 2 to the fast-rejoin counter, and HandleLoggedIn
				// resets it to 0.
				temp_time_swtich_from_fastRejoin = temp_time_swtich_from_fastRejoin + 2;
				NordaVelViewController ogvc = NordaVelViewController.getInstance();
				// When a view controller exists, it handles the page itself; true marks the retry
				// case. Only without a controller is the page shown from here.
				if (ogvc != null)
				{
						ogvc.HandleLoggedOut(true);
				}else{
						ShowRetryLoginPage();
				}
			}
			else if (showPage == SHOW_PAGE.MAIN_PAGE)
			{
				NordaVelViewController ogvc = NordaVelViewController.getInstance();
				if (ogvc != null)
				{
					// The main and login cases both call the controller with false, so they differ
					// only when no controller exists.
					ogvc.HandleLoggedOut(false);
				}else{
					ShowMainPage();
				}
			}
			else if (showPage == SHOW_PAGE.LOGIN_PAGE)
			{
				NordaVelViewController ogvc = NordaVelViewController.getInstance();
				if (ogvc != null)
				{
					ogvc.HandleLoggedOut(false);
				}else{
					ShowLoginPage();
				}


			}
			
			
			// The CurrentUser object is kept but its name, money, level and JID are wiped;
			// FriendId is left as it was.
			if (CurrentUser != null)
			{
				CurrentUser.FriendName = null;
				CurrentUser.Money = 0;
				CurrentUser.Level = 0;
				CurrentUser.FriendJid = null;
			}
			// Forces a collection after the stores and caches above have been released.
			GC.Collect();
		}
		
		
		

		
		/// <summary>
		/// Merges a batch of FriendInfo into the friend store, keyed by fbId_. The entry matching
		/// the current user's FriendId updates m_currentUser instead. Each entry then either
		/// fetches its avatar or loads a cached copy from disk. ended marks the final batch.
		/// </summary>
		private void HandleFriendList(List<FriendInfo> frndList, bool ended)
		{
			
			// CurrentUser must already exist, because its FriendId is read before the loop.
			string CurrentuserID = CurrentUser.FriendId;
			
			foreach (FriendInfo friend in frndList)
			{
				
				bool isCurrentUser = false;
				
				Friend Frnd=null;
				
				string CurrentFriendId = friend.fbId_;

				var CurrentFriendFacebookId = friend.facebookId_;
				
				var CurrentFriendVcardhashId = friend.vcardhash_;
				
				var CurrentFriendName = friend.name_;
				var CurrentFriendJabberId = friend.jabberId_;
				
				var CurrentFriendStatus = friend.Status;
				
				var CurrentFriendGender = friend.Gender;
				
				var CurrentFriendMoney = friend.Money;
				
				
				// Entries without an fbId_ are skipped entirely, avatar included.
				if (string.IsNullOrEmpty(CurrentFriendId))
				{
					continue;
				}
				
				if (CurrentFriendId.Equals(CurrentuserID)	)
				{
					isCurrentUser = true;
					
					m_currentUser.SetJid(CurrentFriendJabberId);
					m_currentUser.SetGender(CurrentFriendGender);
					
					m_currentUser.FriendName = CurrentFriendName;
					m_currentUser.setStatus(CurrentFriendStatus);
					m_currentUser.Hash = CurrentFriendVcardhashId;
					// The vCard hash is stored as both Hash and ImageUrl for the current user.
					m_currentUser.ImageUrl = CurrentFriendVcardhashId;
				}
				else
				{
					Frnd = m_friendStore.GetFriend(CurrentFriendId);
					
					if (Frnd == null)
					{
						// New friends get their status set directly, so no presence notification
						// is shown for them. Only existing friends go through
						// HandleFriendPresence.
						Frnd = new Friend(CurrentFriendGender, CurrentFriendName, CurrentFriendId, CurrentFriendJabberId);
						if (!string.IsNullOrEmpty(CurrentFriendFacebookId))
						{
							Frnd.FacebookId = CurrentFriendFacebookId;
						}
						m_friendStore.AddFriend(Frnd);
						Frnd.setStatus(CurrentFriendStatus);
					}
					else
					{
						Frnd.FriendName = CurrentFriendName;
						Frnd.SetGender(CurrentFriendGender);
						if (!string.IsNullOrEmpty(CurrentFriendFacebookId))
						{
							Frnd.FacebookId = CurrentFriendFacebookId;
						}
						
						Frnd.SetJid(CurrentFriendJabberId);
						// HandleFriendPresence finds this friend again by fbId_ and shows a
						// notification only if the status changed.
						HandleFriendPresence(friend);
						
					}
					// Hash is refreshed for both new and existing friends.
					Frnd.Hash = CurrentFriendVcardhashId;
				}
				
				
				string fileName;
				
				if (isPicNeededDownload(CurrentFriendJabberId, CurrentFriendVcardhashId))
				{
					if (!string.IsNullOrEmpty(CurrentFriendVcardhashId))
					{
						string prefix = string.Empty;

						if (isCurrentUser)
						{
							if (isFbLoggedIn())
							{								
								prefix = "fb_";
							}
							else if (!string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId))
							{
								prefix = "go_";
							}
							else
							{
								prefix = "guest_";
							}
						}
						
						fileName = AppData.AVATAR_DIRECTORY + "//" + prefix + CurrentFriendJabberId + ".png";
						
						// The containment check means a jabber id with parent-directory parts
						// cannot place the file outside the avatar directory. Such entries are
						// skipped.
						if (IsPathInsideDirectory(AppData.AVATAR_DIRECTORY, fileName))
						{
							// The vCard hash is passed as the download URL as well as the hash.
							downloadFacebookPicFromURL(CurrentFriendVcardhashId, new Jid(CurrentFriendJabberId), fileName, CurrentFriendVcardhashId, true, true);
						}
					}
					else
					{
						// Without a hash, the avatar is requested as a vCard, and only when a
						// jabber id is present to build the Jid from.
						if (isCurrentUser)
						{
							Jid jid = string.IsNullOrEmpty(CurrentFriendJabberId) ? null : new Jid(CurrentFriendJabberId);
							if (jid != null)
								VCardManager.GetVCard(jid.Str(), CurrentFriendVcardhashId, jid.Domain, isCurrentUser);
						}
						else
						{
							Jid jid = string.IsNullOrEmpty(CurrentFriendJabberId) ? null : new Jid(CurrentFriendJabberId);
							if (jid != null)
								VCardManager.GetVCard(jid.Str(), CurrentFriendVcardhashId, jid.Domain, isCurrentUser);
						}
					}
				}
				else
				{
					// Uses the same prefix rule as the download path, so the cached file name
					// matches the one written on download.
					string prefix = string.Empty;

					if (isCurrentUser)
					{
						if (isFbLoggedIn())
						{
							prefix = "fb_";
						}
						else if (!string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId))
						{
							prefix = "go_";
						}
						else
						{
							prefix = "guest_";
						}
					}

					fileName = AppData.AVATAR_DIRECTORY + "//" + prefix + CurrentFriendJabberId + ".png";

					// Reads the file only when it exists inside the avatar directory. The current
					// user's image also refreshes the application tile.
					if (!string.IsNullOrEmpty(fileName) && IsPathInsideDirectory(AppData.AVATAR_DIRECTORY, fileName) && System.IO.File.Exists(fileName))
					{
						byte[] FriendVCardImageProfile = System.IO.File.ReadAllBytes(fileName);
						if (FriendVCardImageProfile != null)
						{
							if (isCurrentUser)
							{
								m_currentUser.AvatarImage = FriendVCardImageProfile;
								UpdateApplicationTile();
							}
							else
							{
								if (Frnd != null)
								{
									Frnd.AvatarImage = FriendVCardImageProfile;
								}
							}
						}
					}
				}
			}
			
			// The retrieved event fires once, for the batch flagged as ended, not for each partial
			// list.
			if (ended)
			{
				FireOnFriendListRetrieved();
			}

			try
			{
				if (m_currentUser != null)
				{
					if (m_currentUser.FriendJid != null)
					{
						if (m_currentUser.FriendJid.Node != null)
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}

			
		}
		

		private bool updateImage()
		{
			return true;
		}
		
		/// <summary>
		/// Resolves both paths to absolute form and checks with an ordinal prefix match. The base
		/// gets exactly one trailing separator, so "av" does not match "av2/x". An empty base means
		/// the current directory, and any exception from GetFullPath returns false.
		/// </summary>
		private static bool IsPathInsideDirectory(string baseDirectory, string path)
		{
			try
			{
				string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory)
					.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				string fullPath = Path.GetFullPath(path);
				// Example: base "/d/av" and path "/d/av/../x.png" resolve to "/d/av/" and
				// "/d/x.png", so the result is false. A path equal to the base itself is also
				// false.
				return fullPath.StartsWith(basePath, StringComparison.Ordinal);
			}
			catch (Exception)
			{
				return false;
			}
		}
		
		
		private void updateUserGuestAvtar(){
			if (guestAvatarData_ != null)
			{ 
				// Loads the guest avatar file into CurrentUser whenever guest avatar data is set.
				CurrentUser.AvatarImage = System.IO.File.ReadAllBytes(guestAvatarData_.getFileName());
			}
		}	
		
		
		/// <summary>
		/// this will be generally used for updating status.
		/// </summary>
		/// <param name="info"></param>
		private void HandleFriendPresence(FriendInfo info)
		{
			
			if (info == null)
			{
				return;
			}

			// Looks the friend up by fbId_. Unknown ids skip the status and sort steps, but still
			// raise the event below.
			Friend friend = m_friendStore.GetFriend(info.fbId_);
			
			if (friend != null)
			{
				bool statusUpdated = friend.setStatus(info.Status);
				if (statusUpdated == true) //notify only if there is a status change
				{
					var status = friend.getStatus();
					// An empty status is shown as "offline", so the message reads "<name> is
					// offline".
					if(string.IsNullOrEmpty(status))
					{
						status = "offline"; 
					}
					string notificationMsg = info.name_ + " is " + status;
					
					MainApplication.mApp.showNotification(notificationMsg, true,NotificationType.GENERAL);
					
				}
				// The list is re-sorted on every presence for a known friend, changed or not.
				m_friendStore.SortFriendList();
			}
			
			if (OnFriendPresence != null)
			{
				OnFriendPresence(this, new TalkEventArgs.GenericEventArgs1<FriendInfo>(info));
			}
		}
		
		
		
		
		private void HandlePlayerLeaderBoardInfo(PlayerTableInfo tableInfo)
		{
			IList<Friend> frndList = FriendStore.RealBuddyList;
			
			// Matches m_player against each friend's full JID string. The first match receives the
			// info, with the message replaced when that friend is offline.
			foreach (Friend frnd in frndList)
			{
				if (tableInfo.m_player.Equals(frnd.FriendJid.Str()))
				{
					if (!frnd.IsOnline) 
					{
						tableInfo.m_message = "Friend Is Offline";
					}
					frnd.PlayerTableInfo = tableInfo;
					break;
				}
			}
			// Subscribers are notified whether or not a friend matched.
			if (OnLeaderBoardPlayerInfoRetrieved != null)
			{
				OnLeaderBoardPlayerInfoRetrieved(this, new TalkEventArgs.GenericEventArgs1<PlayerTableInfo>(tableInfo));
			}
		}
		
		
		private void HandleSetVCard(VCardInfoStrt vcard)
		{
			byte[] imageBytes = null;
			
			var fileName = vcard.m_imagePath;
			
			if (File.Exists(fileName))
			{
				imageBytes = File.ReadAllBytes(fileName);
			}
			
			// Only the nick and the image path are kept, as the guest name and guest image path in
			// AppSettings.
			AppSettings.Instance.GuestName = vcard.m_nick;
			AppSettings.Instance.GuestImagePath = vcard.m_imagePath;
		}
		
		
		
		
		//function to update image data  with .png extension
		private void HandleFriendVCard(string fbId, string hash, string fileName, byte[] imageBytes)
		{

			// id is the node part of fbId, used below for the friend-store lookup.
			var id = new Jid(fbId).Node.ToString();
			// VCardManager is notified before the early return, so it hears about every reply,
			// including those without image bytes.
			VCardManager.OnVcardRetrieved(fbId);
			
			if (string.IsNullOrEmpty(fbId) || imageBytes == null)
			{
				return;
			}
			try
			{
				var friendExists = m_friendStore.GetFriend(id) != null;
				
				// The image is written to disk, and its hash recorded, only for friends still in
				// the store or for the current user.
				if (friendExists || fbId.Equals(CurrentUser.FriendJid.Str())) //avoids the download pic for friends..who is no more in your friendlist..
				{
					System.IO.File.WriteAllBytes(fileName, imageBytes);
					
					var timeTicks = DateTime.Now + string.Empty;
					var tempHash = string.Empty;
					
					// The hash key uses the same account prefix as the avatar file name for the
					// current user, for example "fb_abc@host"; friends use fbId as is.
					if (fbId.Equals(CurrentUser.FriendJid.Str()))
					{
						if (isFbLoggedIn())
						{							
							tempHash = "fb_" + fbId;
						}
						else if (!string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId))
						{
							tempHash = "go_" + fbId;
						}
						else
						{
							tempHash = "guest_" + fbId;
						}
					}
					else
					{
						tempHash = fbId;
					}
					AppSettings.Instance.SetBuddyHash(tempHash, hash);
				}
			}
			catch (Exception)
			{
			}
			
			// Whatever happened to the disk write, the bytes are still assigned in memory below.
			var id1 = CurrentUser.FriendId;
			
			Jid connectedFbId = null;
			
			byte[] bytes = null;
			
			bytes = imageBytes;
			
			// The current user matches by FriendId or by full JID string. A friend is looked up by
			// id first, then by node.
			if (fbId.Equals(id1) || fbId.Equals(CurrentUser.FriendJid.Str()))
			{
				if (m_currentUser != null)
				{
					m_currentUser.AvatarImage = bytes;
					connectedFbId = MyId;
				}
				UpdateApplicationTile();
			}
			else
			{
				Friend friend = m_friendStore.GetFriend(fbId);
				
				if (friend == null)
				{
					friend = m_friendStore.getFriendByNode(fbId);
				}
				
				if (friend != null)
				{
					friend.AvatarImage = bytes;
					connectedFbId = friend.FriendJid;
					foreach (var invitation in m_gameInvitationList)
					{
						if (connectedFbId != null && invitation.Sender.BareEquals(connectedFbId))
						{
							break;
						}
					}
				}
			}
			
			// The delegate and the success event are told about every reply that got this far,
			// even when no friend matched.
			getAppDelegate().onPlayerImage(fbId, bytes, fileName);
			
			FireOnVcardSuccess(fbId, bytes);
		}
		
		private void HandleFriendVCardError(string fbId, string hash, string fileName)
		{
			// On error, only VCardManager is informed; no file or user state changes.
			VCardManager.OnVcardRetrieveError(fbId);
		}
		
		
		
		
		#region AdminMsgRelated Methods
		
		private void HandleAdminMessage(AdminMessageStruct msg)
		{
			if (OnAdminMsgReceived != null)
			{
				// Forwards the admin message to subscribers unchanged.
				OnAdminMsgReceived(this, new TalkEventArgs.GenericEventArgs1<AdminMessageStruct>(msg));
			}
		}
		
		#endregion
		
		#region Active Tables
		
		private void HandleActiveTableRetrieveError(string error)
		{
			FireOnActiveTableRetrieveError(error);
		}
		
		#endregion
		
		#region PromotionGame Methods
		
		private void HandlePromotionGamesSuccess(List<PromotionalGame> games)
		{
			// The list goes to the delegate first, then the images are fetched.
			m_appDelegate.onPromotionalGamesList(games);
			if (games.Count >= 0)
			{
				dowloadPromoImages(games);
			}
		}
		
		private void dowloadPromoImages(List<PromotionalGame> games)
		{
			foreach(var game in games)
			{
				// The image file is named after game.Name. Names that resolve outside
				// persistentDataPath are skipped.
				string imagePath = Application.persistentDataPath + "/" + game.Name + ".png";
				if (!IsPathInsideDirectory(Application.persistentDataPath, imagePath))
				{
					continue;
				}
				// Only missing images are downloaded; an existing file is never refreshed here.
				if (!File.Exists(imagePath))
				{
					StartCoroutine(downloadAndSavePromoImage(game));
				}
			}
		}
		
		/// <summary>
		/// Waits for the request to finish. On error nothing is written, and on success the path is
		/// checked again before the write.
		/// </summary>
		IEnumerator downloadAndSavePromoImage(PromotionalGame game)
		{
			WWW www = new WWW(game.ImageUrl);
			yield return www;
			
			if (www.error != null)
			{
			}
			else
			{
				byte[] imageBytes = www.bytes;
				
				string imagePath = Application.persistentDataPath + "/" + game.Name + ".png";
				if (IsPathInsideDirectory(Application.persistentDataPath, imagePath))
				{
					System.IO.File.WriteAllBytes(imagePath, imageBytes);
				}
			}
			
			// The request is disposed whether it succeeded or failed, then unused assets are
			// released.
			www.Dispose();
			www = null;
			
			Resources.UnloadUnusedAssets();
		}
		
		private void HandlePromotionGamesError(string error)
		{
			m_appDelegate.onPromotionalGamesListError(error);
		}

		#endregion
		
		private void HandlePdmsList(List<GetPdmDataStruct> pdms)
		{
			// Rebuilds the list from scratch. Each item's freq is replaced by the value
			// AppSettings holds for its Id.
			PdmList.Clear();

			foreach(GetPdmDataStruct item in pdms)
			{
				item.freq =  AppSettings.Instance.GetCurrentfrequency(item.Id);
				PdmList.Add(item);
			}
		}
		
		private void HandlePdmsListError(string error)
		{
			// An error empties the list, so no stale entries remain.
			PdmList.Clear();
		}
		
		
		

		private void HandleActiveTableRetrieved(Jid tableId)
		{
			// The stored DeepLink is cleared only for a non-null table once game-stuff data has
			// loaded. The success event fires in every case, including a null id.
			if (tableId != null && m_gameStuffData != null)
			{
				AppSettings.Instance.DeepLink = string.Empty;
			}
			FireOnActiveTableRetrieveSuccess(tableId);
		}
		
		private void HandlePlayerMoneyUpdate(PlayerInfoData infoData)
		{
			// The delegate sees the update before any local state changes.
			m_appDelegate.OnPlayerUpdateMoneyReceived(infoData);

			// The previous enable flag is read before TournamentInfoData is replaced, so the
			// change event fires when the flag changes.
			bool tournamentEnableStatus = TournamentInfoData.enableTournament;

			TournamentInfoData = infoData;

			bool isTournamentStatusChanged = tournamentEnableStatus != TournamentInfoData.enableTournament;
			
			if (isTournamentStatusChanged)
			{
				FireOnTournamentEnableChangeEvent(TournamentInfoData.enableTournament);
			}

			// Variation modes are requested from the server only when the update enables them.
			if (infoData.IsVariationEnabled) {
				m_jabber.getVariationModes(AppData.VERSION);
			}
			
			// The crown chest's current count is overwritten, as a string, only when chest data is
			// loaded and crownWon is positive.
			if (m_chestInfo != null && m_chestInfo.m_crownChestData != null && infoData.crownWon > 0)
			{
				m_chestInfo.m_crownChestData.current = infoData.crownWon.ToString();
				FireCrownChestUpdate();
			}

			tournamentDisableReason = infoData.tournamentDisableReason;
			isTournamentEnabled =  infoData.isTournamentEnabled;
			
			// The enable flag and the disable reason are copied into the tournament info when it
			// exists.
			if (tournamentInfo != null)
			{
				tournamentInfo.isTournamentEnable = isTournamentEnabled;
				tournamentInfo.tournamentDisableReason=tournamentDisableReason;
			}
			
			// Reports loading progress with the value 10.
			MainApplication.mApp.updateDataLoading(10f);			
		}
		
		private void HandleOfferReceived(OfferReceivedData offerData)
		{
			OpenChestTaskData chestData = null;
			// When an offer carries no chest, an empty offer-type chest is made so the result path
			// below still runs.
			if (offerData.chestData == null)
			{
				chestData = new OpenChestTaskData();
				
				chestData.chestBoxType = EChestType.eChestTypeOffer;
			}
			else
			{
				chestData = offerData.chestData;
			}

			chestData.slotType = ESlotType.eSlotTypeOffer;
			chestData.usergems = CurrentUser.Gems;
			
			long gems = 0; 
			long gemsGained = 0;

			// Gem counts are strings: offer gems "50" plus chest gemsGained "20" gives "70".
			// Non-numeric text makes Convert.ToInt64 throw FormatException.
			if (!string.IsNullOrEmpty(offerData.gems))
			{
				gems = Convert.ToInt64(offerData.gems);
			}
			
			if (!string.IsNullOrEmpty(chestData.gemsGained))
			{
				gemsGained = Convert.ToInt64(chestData.gemsGained);
			}

			gemsGained = gemsGained + gems;

			chestData.gemsGained = gemsGained.ToString();

			chestData.charactor = offerData.charList;

			ProcessOpenCharResult(chestData);

			// The offer event fires only for consumed offers, with the product id.
			if (offerData.isConsumed)
			{
				fireOnReceiveOffer(offerData.productId);
			}
		}
		
		private void HandleAchivementCompUpdate(List<CompleteAchievementInfoStruct> infoData)
		{
			
			// Each completed entry fires its Google achievement. Every AchievemenatData entry with
			// a matching id is set to "unlocked", since the loop does not stop at the first match.
			foreach (CompleteAchievementInfoStruct completeStruct in infoData)
			{
				Analytics.MonoSingleton<LoginhandleManager>.Instance.FireGoogleAchievement(completeStruct.googleHash, true);
				
				for (int loop = 0; loop < AchievemenatData.Count; loop++) {
					if(AchievemenatData[loop].id.Equals(completeStruct.id))
					{
						AchievemenatData[loop].status = "unlocked";
					}

				}

			}
			
			// One event carries the whole list after all the updates.
			FireOnAchievementCompleteReceived(infoData);
		}
		
		void FireCrownChestUpdate()
		{
			if (OnHandleCrownChestUpdate != null)
			{
				// Raised with null event arguments; subscribers read chest data themselves.
				OnHandleCrownChestUpdate(this, null);
			}
		}
		
		#region JoinTable Handler
		
		private void HandleJoinTableSuccess(string tableId)
		{
		}
		
		private void HandleJoinTableError(string error,bool showInAppDialog, bool showVideoAds)
		{
			// Both flags are forwarded so listeners can decide on a purchase dialog or video ads.
			FireOnJoinPublicTableError(error,showInAppDialog, showVideoAds);
		}
		
		private void HandleCancelJoinTableSuccess(string cancel)
		{
			// Hides the matchmaking screen only when one exists.
			if(MainApplication.mApp.getMatchMakingScreen() != null)
			{
				MainApplication.mApp.getMatchMakingScreen().gameObject.SetActive(false);
			}
		}
		
		private void HandleCancelJoinTableError(string error)
		{
			// The cancel error text is shown to the user as a general notification.
			MainApplication.mApp.showNotification(error,true,NotificationType.GENERAL);
		}
		#endregion

		#endregion
	}
}
