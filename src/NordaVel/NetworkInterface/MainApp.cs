/*
 * Holds a single scene-wide MonoBehaviour that owns the XMPP client settings, the login flows,
 * network-state handling and a large set of events that other parts of the game subscribe to.
 * Awake stores the instance in the static m_mainApp and creates the stores, lists and event queue.
 * Start then builds the connection settings once and starts the jabber client. The guest,
 * Facebook, Google and Game Center login methods each write credentials and an auth type into the
 * shared m_config. They then call DoLogin, which starts a login only when logged out, not already
 * logging in, and the network is available. Network notifications update the shared availability
 * flag, raise OnNetworkStateChange and log out when the connection is lost, and queued jabber
 * events are drained when the app resumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using libjingleCSharp.Source.engine;
using NordaVel.NetworkInterface;
using NordaVel.Helpers;
using NordaVel.Extensions;
using NordaVel.Game;
using NordaVel.Data;
using NordaVel.Structs;
using NordaVel.ThirdPartyHandler;
using SimpleJSON;
using libjingleCSharp.Source.talk_base.TalkEventArgs;

namespace NordaVel.NetworkInterface
{
	public sealed partial class MainApp : MonoBehaviour, INotifyPropertyChanged
	{
		/// <summary>
		/// Avatar name and image held between a guest login request and later use; doLoginAsGuest
		/// and updateUserAvtar replace it.
		/// </summary>
		private GuestAvatarData guestAvatarData_;
		// Connection //

		private XmppClientSettings m_config = null;
		private NordaVelJabber m_jabber;                                  // This is created in Start().

		private FriendStore m_friendStore;                            // Our friend store - also owned by this object

		private NordaVel.Data.CurrentUser m_currentUser;

		public static MainApp m_mainApp { get; private set; }                      // singleton of this mainapp

		public NordaVel.Structs.TournamentStruct tournamentInfo { get; private set; }

		public Tutorial m_tutorialManager { get; private set; }

		private List<NordaVel.Structs.AcheivementDetailInfoStruct> AchievemenatData;
		private List<NordaVel.Structs.GetArenaDetailStruct> arenaDetail;

		private PlayerInfoData tournamentInfoData_;
		/// <summary>
		/// Timer created by InitializeLoginTimer during Initialize; its use is outside the lines
		/// here.
		/// </summary>
		private TimerEx m_loginRetryTimer;

		private AppDelegate m_appDelegate;

		private List<NordaVel.Structs.GameInvitationData> m_gameInvitationList;
		private bool gotinvitationList_ = false;

		public GameFeatureData gameFeatureAllowed { get; set; }

		public PlayerInfoData TournamentInfoData
		{
			get
			{
				return tournamentInfoData_;
			}
			private set
			{
				tournamentInfoData_ = value;
			}
		}

		internal bool IsApplicationRunningInBackground { get; private set; }
		private bool isWaitingForNetwork_;
		/// <summary>
		/// Read and drained under a lock on the queue itself in OnApplicationPause, so other code
		/// touching it should lock the same object.
		/// </summary>
		private Queue<JabberEvent> m_jabberMessagesQueue; // Queue of jabber events that have to happen
		public InAppProductStruct inAppProductStruct { get; private set; }
		/// <summary>
		/// Map from SKU id to value, created with the object so it is never null.
		/// </summary>
		internal Dictionary<String, String> SKU_id_value_map = new Dictionary<string, string>();
		internal Inventory InAppInventory { get; set; }
		List<LeaderboardItemInfo> fbConnFrnd = null;
		internal VirtualGiftsStore GiftStore { get; private set; }
		internal List<GetPdmDataStruct> PdmList { get; private set; }
		internal VirtualThemeStore ThemeStore { get; private set; }
		internal List<Variation> Variations { get; private set; }
		internal List<NordaVelButtonsOrderStruct> ButtonOrder { get; private set; }
		internal int lastMszId { get; private set; }

		public event EventHandler<GenericEventArgs1<ChestInfoTaskData>> OnChestInfoSuccess;
		public event EventHandler<GenericEventArgs1<String>> OnChestInfoError;

		public event EventHandler<GenericEventArgs1<NordaVel.Structs.OpenChestTaskData>> OnOpenChestSuccess;
		public event EventHandler<GenericEventArgs1<String>> OnOpenChestError;

		public event EventHandler<GenericEventArgs1<String>> OnUnlockingChestSuccess;
		public event EventHandler<GenericEventArgs1<String>> OnUnlockingChestError;

		public event EventHandler<GenericEventArgs1<String>> OnOfferBuyReceive;
		public event EventHandler<GenericEventArgs1<PlayerAvatarData>> updateOppImgInMMScreen;
		public event EventHandler<GenericEventArgs1<String>> OnLeaderBoardError;
		public event EventHandler<GenericEventArgs1<List<Friend>>> OnLeaderBoardSuccess;

		public event EventHandler<GenericEventArgs1<String>> OnAchieveCompError;
		public event EventHandler<GenericEventArgs1<List<NordaVel.Structs.AcheivementDetailInfoStruct>>> OnAchieveCompSuccess;

		public event EventHandler<GenericEventArgs2<String, long>> OnClaimAchieveSuccess;
		public event EventHandler<GenericEventArgs1<String>> OnClaimAchieveError;

		public event EventHandler<GenericEventArgs1<List<CompleteAchievementInfoStruct>>> OnAchievementCompleteReceived;

		public event EventHandler<GenericEventArgs2<String, byte[]>> OnGetVcardSuccess;

		public event EventHandler<GenericEventArgs1<TableData>> OnCreatePrivateTableSuccess;
		public event EventHandler<GenericEventArgs1<String>> OnCreateTableError;

		public event EventHandler OnJoinPublicTableSuccess;
		public event EventHandler<GenericEventArgs3<String, bool, bool>> OnJoinPublicTableError;

		public event EventHandler<GenericEventArgs2<Jid, bool>> OnRejoinTableSuccess;
		public event EventHandler<GenericEventArgs1<String>> OnRejoinTableError;

		public event EventHandler OnInvitationListRetrieveSuccess;
		public event EventHandler OnInvitationListRetrieveError;

		public event EventHandler<GenericEventArgs1<Jid>> OnActiveTableRetrieveSuccess;
		public event EventHandler<GenericEventArgs1<String>> OnActiveTableRetrieveError;

		public event EventHandler OnFriendListRetrieved;

		public event EventHandler<GenericEventArgs1<XmppState>> OnJabberStateChange;
		public event EventHandler<GenericEventArgs1<GameStuffData>> OnGameStuffSuccess;
		public event EventHandler<GenericEventArgs1<String>> OnGameStuffError;
		public event EventHandler OnCancelRematchSuccess;
		public event EventHandler<GenericEventArgs1<String>> OnCancelRematchError;

		public event EventHandler OnInMaintainanceMode;
		public event EventHandler OnShowMainActivity;
		public event EventHandler OnShowLoginActivity;

		public event EventHandler OnProductsReceived;
		public event EventHandler<GenericEventArgs1<List<CardCharacter>>> OnCharUnlock;

		public event EventHandler<GenericEventArgs1<PlayerTableInfo>> OnLeaderBoardPlayerInfoRetrieved;

		public event EventHandler<GenericEventArgs1<AdminMessageStruct>> OnAdminMsgReceived;

		public event EventHandler<GenericEventArgs1<bool>> OnTournamentEnableChange;

		public event EventHandler<GenericEventArgs1<GameMessageStruct>> onChatDataBaseUpdated;
		public event EventHandler<GenericEventArgs1<bool>> OnNetworkStateChange;

		public event EventHandler<GenericEventArgs2<String,String>> OnJoinTournamentTableSuccess;
		public event EventHandler<GenericEventArgs1<String>> OnJoinTournamentTableError;

		public event EventHandler OnJoinVariationTableInfoSuccess;
		public event EventHandler<GenericEventArgs1<String>> OnJoinVariationTableInfoError;

		public event EventHandler<GenericEventArgs1<ConsumeCharacterProductStruct>> OnHandlePurchaseCharacterSuccess;
		public event EventHandler<GenericEventArgs1<PurchaseCharacterErrorStruct>> OnHandlePurchaseCharacterError;

		public event EventHandler<GenericEventArgs1<ConsumeChestProductStruct>> OnHandlePurchaseChestSuccess;
		public event EventHandler<GenericEventArgs2<String,bool>> OnHandlePurchaseChestError;

		public event EventHandler<GenericEventArgs1<PurchaseCoinFromGemsStruct>> OnHandlePurchaseCoinSuccess;
		public event EventHandler<GenericEventArgs1<PurchaseCoinFromGemsStruct>> OnHandlePurchaseCoinError;

		public event EventHandler<GenericEventArgs3<String,SeatInfoStruct,bool>> OnHandleTableSeatUpdateReceived;//table ID,SeatinfoStrcut , isCompleteTableInfoUpdate

		public event EventHandler<GenericEventArgs1<String>> OnShowWelcomeNoteTutorial;

		public event EventHandler OnHandleLeaveTableSuccess;
		public event EventHandler OnHandleCrownChestUpdate;

		public event EventHandler<GenericEventArgs1<String>> OnUnlockSuccess;
		public event EventHandler OnFbLoginResult;

		public event EventHandler getPrivateInviteSuccess;

		//fb connect module
		public event EventHandler<GenericEventArgs1<FriendInfo>> OnFriendPresence;
		public event EventHandler<GenericEventArgs1<int>> OnArenaImageDownload;
		public event EventHandler<GenericEventArgs1<int>> OnMsgImageDownload;
		public event EventHandler<GenericEventArgs1<int>> OnRuleImageDownload;
		public event EventHandler<GenericEventArgs1<List<GetArenaDetailStruct>>> OnGetArenaSuccess;

		private NordaVel.Helpers.DataBaseManager m_databaseManager;
		internal GameDealerStoreStruct m_dealersStore;
		internal ChestInfoTaskData m_chestInfo;
		internal string m_chestId;
		internal GameStuffData m_gameStuffData;
		public bool isActiveTableReceived;
		public GameObject dfpAdViewerObj;

        public Sprite rematchImage;
        internal GetGameMessageStruct m_gameMessageData;
		Jid tableReceivedId;
		public long temp_time_table;
		public long temp_time_start;
		private int temp_time_swtich_from_fastRejoin = 0;
		public bool isTournamentEnabled;
		public string tournamentDisableReason;
		public bool firstlaunchDone = false;
		public FBLoginStatus FbLogin = FBLoginStatus.FB_LOGGED_OUT;
		public int retryLoginCount;
		bool m_isLoggingIn;
		bool tokenSent = false;

		/// <summary>
		/// The runtime runs a static constructor once, before the first use of MainApp, so install
		/// tracking happens even before Awake.
		/// </summary>
		static MainApp ()
		{
			InstallNotify.TrackInstall ();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Unity calls Awake before Start, so the singleton and the stores exist before the network
		/// setup in Start runs.
		/// </summary>
		private void Awake ()
		{
			Initialize ();
		}

		/// <summary>
		/// Resets login, background and invitation flags and creates the stores, lists and queue
		/// that later methods use without null checks. It also creates the avatar directory if it
		/// is missing and subscribes OnGetVCard to VCardManager.OnGetVCard.
		/// </summary>
		private void Initialize ()
		{
			m_mainApp = this;

			m_isLoggingIn = false;
            rematchImage = null;
            firstlaunchDone = false;
			FbLogin = FBLoginStatus.FB_LOGGED_OUT;

			IsApplicationRunningInBackground = false;
			m_jabberMessagesQueue = new Queue<JabberEvent> ();
			gotinvitationList_ = false;

			m_appDelegate = new AppDelegate();
			CheckAndLockScreen ();
			m_databaseManager = new DataBaseManager ();
			m_friendStore = new FriendStore ();
			InitializeLoginTimer ();
			m_gameInvitationList = new List<GameInvitationData> ();

			PdmList = new List<GetPdmDataStruct> ();
			AchievemenatData = new List<AcheivementDetailInfoStruct>();
			arenaDetail = new List<GetArenaDetailStruct> ();
			 gameFeatureAllowed = new GameFeatureData ();
			if (!Directory.Exists (AppData.AVATAR_DIRECTORY))
				Directory.CreateDirectory (AppData.AVATAR_DIRECTORY);
			VCardManager.OnGetVCard += OnGetVCard;
			TournamentInfoData = new PlayerInfoData ();
			m_chestInfo = null;
			retryLoginCount = 0;
			m_gameStuffData = null;
		}

		/// <summary>
		/// Settings are built before InitJabber, so they exist when the client is set up. m_jabber
		/// is dereferenced by IsLoggedIn, GetJabberState and every login path, so none of them can
		/// be called before Start has run.
		/// </summary>
		internal void Start ()
		{
			InitNetworkConfiguration ();
			InitJabber ();
			tournamentDisableReason = string.Empty;
			isTournamentEnabled = false;
			RegisterForPushNotification ();
		}
	
		private void RegisterForPushNotification ()
		{
		}

		/// <summary>
		/// Unity passes true when the app goes to the background and false when it returns.
		/// </summary>
		private void OnApplicationPause (bool pauseStatus)
		{
			IsApplicationRunningInBackground = pauseStatus;
			// On resume, Update is called repeatedly while holding the queue lock until the queue
			// count reaches zero, so the loop ends only once Update has removed every waiting
			// event. After that an analytics session is started.
			if (!IsApplicationRunningInBackground) {
				// Process all stored jabber events
				lock (m_jabberMessagesQueue) {
					while (m_jabberMessagesQueue.Count > 0) {
						Update ();
					}
				}
				Analytics.MonoSingleton<Analytics.Flurry>.Instance.StartSession ("FLURRY_API_KEY", "FLURRY_SECONDARY_API_KEY");
			}
		}


		public NordaVel.Data.CurrentUser CurrentUser {
			get {
				return m_currentUser;
			}
			// Every assignment raises PropertyChanged with the name "CurrentUser", including the
			// one made inside DoLoginAsFacebook.
			protected internal set {
				m_currentUser = value;
				NotifyPropertyChanged ("CurrentUser");
			}
		}

		/// <summary>
		/// True only when the stream is open and the last login set AuthType to "guest"; a closed
		/// connection gives false even for a guest account.
		/// </summary>
		public bool isGuestLoggedIn ()
		{//return true if guest account
			if (IsLoggedIn () && m_config.AuthType.Equals ("guest")) {
				return true;
			}
			return false;
		}

		public NordaVel.Data.FriendStore FriendStore {
			get {
				return m_friendStore;
			}
		}

		/// <summary>
		/// Null whenever the stream is not open, so callers must handle null before and during
		/// login.
		/// </summary>
		public Jid MyId { get { return (!IsLoggedIn () ? null : m_jabber.GetMyJid ()); } }
		/// <summary>
		/// Uses a bare JID comparison, so two JIDs for the same account with different resources
		/// count as equal. A null argument or a logged-out state gives false.
		/// </summary>
		public bool IsMyId (Jid jid)
		{
			Jid myJid = MyId;
			return (jid != null && myJid != null && myJid.BareEquals (jid));
		}


		public bool IsLoggedIn ()
		{
			return m_jabber.GetJabberState () == XmppState.STATE_OPEN;
		}

		/// <summary>
		/// Any state other than OPEN, NONE or CLOSED counts as logging in. In NONE or CLOSED the
		/// answer depends on whether the configured host contains "guest", and an open stream gives
		/// false.
		/// </summary>
		public bool IsLoggingIn ()
		{
            XmppState state = m_jabber.GetJabberState();
            if (state != XmppState.STATE_OPEN)
            {
                if (state == XmppState.STATE_NONE || state == XmppState.STATE_CLOSED)
                {
                    return m_config.Host.Contains("guest");
                }
                return true;
            }
            return false;
        }
		public XmppState GetJabberState ()
		{
			return m_jabber.GetJabberState ();
		}
		private MainApp Dispatcher { get { return this; } }
		/// <summary>
		/// Runs only once, because a second call returns as soon as m_config exists. It sets port
		/// 5222, the standard XMPP client port, requires TLS, rejects bad certificates, and fixes
		/// the resource, platform, version and game name sent with the login.
		/// </summary>
		private void InitNetworkConfiguration ()
		{
			if (m_config != null) {
				return;
			}
            m_config = new XmppClientSettings();
            string hosturl = string.Empty;
			bool flurry = true;
			ushort port = 0;

			if (flurry) {
				hosturl = "chat.example";
				port = 5222;
			}
			else {
				hosturl = "fallback.example";
				port = 5222;
			}
			m_config.Server=TalkSocketAddress.CreateTalkSocketAddress(hosturl, port);
            m_config.Host = "chat.example";
            m_config.IgnoreBadCert = false;
            m_config.UseTLS = true;
            m_config.Resource = "CardRoyale";
            m_config.Platform = "cardroyaleandroid";
            m_config.Version = AppData.VERSION;
            m_config.Game = "Teen Patti Battle";
        }


		/// <summary>
		/// An empty or null name is replaced with "GUEST_" plus the node of the current user's JID;
		/// for a node "abc" the nick becomes "GUEST_abc". The name is stored on CurrentUser and
		/// sent as the own vCard with id FriendId@Host. CurrentUser must already be set.
		/// </summary>
		public void setVcardForIos( String name )
		{
			if (string.IsNullOrEmpty (name)) {
				name = "GUEST_" + CurrentUser.FriendJid.Node;
			}
			CurrentUser.FriendName = name;
			VCardInfoStrt mineInfo = new VCardInfoStrt ();
		    mineInfo.m_mine = true;
		    mineInfo.m_id = CurrentUser.FriendId + "@" + m_config.Host;
		    mineInfo.m_nick = name;
		    m_jabber.SetVCard (mineInfo);
		}

		// Determines if we are logged out.
		public bool isLoggedOut ()
		{
            XmppState state = m_jabber.GetJabberState();
            return state == XmppState.STATE_CLOSED || state == XmppState.STATE_NONE;
        }

		/// <summary>
		/// Logins the guest.
		/// </summary>
		/// <param name="name_">Name.</param>
		/// <param name="image">Image.</param>
		public void doLoginAsGuest (String name_, String image)
		{
			if (!isLoggedOut ()) {
				return;
			}

			if (!string.IsNullOrEmpty (AppSettings.Instance.GoogleAccountId)) {
				AppSettings.Instance.ClearGoogleLoginCredentials ();
			}
			if (string.IsNullOrEmpty (AppSettings.Instance.GuestId)) {
				AppSettings.Instance.GuestId = DeviceHelper.GetDeviceId ();
			}
			guestAvatarData_ = new GuestAvatarData(name_,image);
			doLoginAsGuest ();
		}
		/// <summary>
		/// Only replaces the stored avatar data; no login or vCard update follows.
		/// </summary>
		public void updateUserAvtar(String name,String image)
		{
			guestAvatarData_ = new GuestAvatarData(name,image);
		}

		//function to try login as guest in case first guest login fails
		private void doLoginAsGuest ()
		{
			if (!isLoggedOut ()) {
				return;
			}

			String deviceId = AppSettings.Instance.GuestId;
			if (!string.IsNullOrEmpty (deviceId)) {
				m_config.User = DeviceHelper.CalculateMD5Hash (deviceId);
				m_config.Pass = deviceId;
				m_config.Host = "chat.example";
				m_config.AuthType = "guest";
				Analytics.MonoSingleton<AnalyticsLogWriter>.Instance.LogGuestLoginEvent ();
				MainApplication.mApp.changeLoadingText ("Logging as guest");
				DoLogin ();
			}
		}

		/// <summary>
		/// Sets user and token from the saved Facebook account and replaces CurrentUser before
		/// DoLogin checks any state, so the property changes even if no login starts. Host and
		/// AuthType keep whatever values the previous login left.
		/// </summary>
		public void DoLoginAsFacebook ()
		{
			m_config.User = "fb_" + AppSettings.Instance.FacebookAccountId;
			m_config.Pass = AppSettings.Instance.FacebookAccessToken;
			CurrentUser = new CurrentUser (Gender.Unknown, string.Empty, AppSettings.Instance.FacebookAccountId, null);
			DoLogin ();
		}

		/// <summary>
		/// Clearing the guest id means a later guest login will take a fresh device id in
		/// doLoginAsGuest.
		/// </summary>
		public void DoLoginAsGoogle ()
		{
			AppSettings.Instance.GuestId = string.Empty;
			m_config.User = AppSettings.Instance.GoogleAccountId;
			m_config.Pass = AppSettings.Instance.GoogleAccessToken;
			m_config.Host = "chat.example";
			m_config.AuthType = "google";
			Analytics.MonoSingleton<AnalyticsLogWriter>.Instance.LogGoogleLoginEvent ();
			MainApplication.mApp.changeLoadingText ("Sign in with google");
			DoLogin ();
		}

		/// <summary>
		/// User and password are blanked, and authentication relies on the Game Center fields
		/// copied from AppSettings with AuthType "ios". The host is left as it was.
		/// </summary>
		public void DoLoginAsGameCenter ()
		{
			m_config.Pass = string.Empty;
			m_config.User = string.Empty;
			m_config.gcAuthDetail.publicUrl_=AppSettings.Instance.PublicUrl;
			m_config.gcAuthDetail.salt_=AppSettings.Instance.Salt;
			m_config.gcAuthDetail.signature_=AppSettings.Instance.Signature;

			m_config.gcAuthDetail.timeStamp_=AppSettings.Instance.TimeStamp;

			m_config.gcAuthDetail.PlayerIdGC_=AppSettings.Instance.GameCenterPlayerID;
			m_config.gcAuthDetail.bundleId_="com.melvizo.cardroyale";
			m_config.AuthType="ios";
            MainApplication.mApp.changeLoadingText ("Logging with game center");
			DoLogin ();
		}

		/// <summary>
		/// Every login method ends here. It returns without action if the client is not logged out
		/// or a login is already in progress. Without network it asks the main application to
		/// switch scenes instead of connecting. Otherwise m_isLoggingIn is set before handing off
		/// to the client; it is not cleared anywhere in these lines.
		/// </summary>
		public void DoLogin ()
		{
			if (!isLoggedOut () || m_isLoggingIn) {
				return;
			}
            bool called = DeviceNetworkInformation.IsNetworkAvailable;
            if (called)
            {
                m_isLoggingIn = true;
                m_jabber.DoLogin();
            }
            else
            {
                MainApplication.mApp.checkIfSwitchToMainScene(false, true);
            }
		}
		/// <summary>
		/// bool.Parse accepts only "true" or "false" (ignoring case and surrounding spaces) and
		/// throws FormatException for any other text.
		/// </summary>
		public void OnNetworkChange (String isNetworkAvail)
		{
			bool flag = bool.Parse (isNetworkAvail);
			// A repeated offline notice while already offline is ignored, but an online notice
			// always updates the flag and raises the event.
			if (DeviceNetworkInformation.IsNetworkAvailable == flag && flag == false)
				return;

				DeviceNetworkInformation.IsNetworkAvailable = flag;
			

			if(OnNetworkStateChange!=null)
				OnNetworkStateChange(this,new GenericEventArgs1<bool>(flag));

			// Losing the network while connected or connecting forces DoLogout(false).
			if (!flag && !isLoggedOut ()) {
				DoLogout (false);
			}
		}

		/// <summary>
		/// Only stores the flag; it is not read anywhere in these lines.
		/// </summary>
		public void setIsWaitingForNetwork(bool isWaitingForNetwork)
		{
			isWaitingForNetwork_ = isWaitingForNetwork;
		}
	}
}
