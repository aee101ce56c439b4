// Account jobs: Google sign-in and link, the switch-account dialog, Google disconnect,
// Facebook connect (kept across a restart) and disconnect, a cancelled Facebook login from the invite list,
// retry after a replaced connection, a failed Google sign-in, the push setting.
using System;
using System.IO;
using EngineHost;
using GooglePlayGames;
using libjingleCSharp.Source.XMPP;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.UiScripts.GameScreens;
using Xunit;

public class AccountTests
{
	static MainApp App => MainApp.m_mainApp;
	static string Node => App.CurrentUser?.FriendJid?.Node;
	static bool Menu => !App.isLoggedOut() && GameInitializer.Instance && GameInitializer.Instance.mainPanel.activeInHierarchy;
	static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 6);

	/// <summary>
	/// The fixture on a device where nobody is signed in to Google or Facebook yet (the plug-ins outlive a test),
	/// with the network off while it ends: its logout would otherwise log in again, and that login's replies
	/// would reach a torn-down engine.
	/// </summary>
	class NewDevice : Game, IDisposable
	{
		public NewDevice()
		{
			PlayGamesPlatform.Instance.SignOut();
			Facebook.Unity.FB.LogOut();
		}

		void IDisposable.Dispose()
		{
			Host.NetworkAvailable = false;
			Dispose();
			Host.NetworkAvailable = true;
		}

		/// <summary>Starts the game again on a device (by default this one, with its data).</summary>
		public void Restart(string device = null)
		{
			((IDisposable)this).Dispose();
			device ??= Device;
			Start(device, Path.Combine(Path.GetTempPath(), "game-tests", device));
		}
	}

	/// <summary>Waits for the main menu of the given account.</summary>
	static void MenuOf(string node) => Game.Until(() => Node == node && Menu, 30);

	[Fact]
	public void GoogleLinksTheGuestDisconnectsAndSignsInAgain()
	{
		using var game = new NewDevice();
		string guest = Node, google = "g_" + (Host.Account = Unique("alice"));
		GameServer.Player player = game.Player;

		Game.Tap("MenuPanel", "OnGoogleLoginBtnClick");
		MenuOf(google);
		Assert.Equal(google, player.Google);
		Game.Until(() => Host.Screen().Contains("NameText  \"" + Host.Account + " ( Lvl 1 )\""));

		Game.Tap("MenuPanel", "OnSettingButtonClicked");
		Assert.Contains("GoogleBtnText  \"Connected\"", Host.Screen());
		Game.Tap("SettingScreen", "OnGoogleSignInButtonClicked");
		MenuOf(guest);
		Assert.Same(player, game.Player);
		Game.Tap("MenuPanel", "OnSettingButtonClicked");
		Assert.Contains("GoogleBtnText  \"Disconnected\"", Host.Screen());

		// Signing in again with the Google account this player already has: no switch dialog, the same player.
		Game.Tap("MenuPanel", "OnGoogleLoginBtnClick");
		MenuOf(google);
		Assert.Equal(google, player.Google);
		Assert.Same(player, Game.Server.Players[guest]);
		Assert.DoesNotContain("Switch Account", Host.Screen());
	}

	[Fact]
	public void AGoogleAccountWithAPlayerOffersToSwitchOrStayAGuest()
	{
		using var game = new NewDevice();
		string google = "g_" + (Host.Account = Unique("bob"));
		GameServer.Player owner = game.Player;
		Game.Tap("MenuPanel", "OnGoogleLoginBtnClick");
		MenuOf(google);

		game.Restart("other-" + game.Device);
		string guest = Node;
		Game.Tap("MenuPanel", "OnGoogleLoginBtnClick");
		Game.Until(() => Host.Screen().Contains("HeadingText  \"Switch Account\""));
		Game.Tap("DialogManager", "OnCancelPressed");
		Host.RunFor(1);
		Assert.True(Node == guest && Menu && string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId), Host.Screen());
		Assert.Null(game.Player.Google);

		Game.Tap("MenuPanel", "OnGoogleLoginBtnClick");
		Game.Until(() => Host.Screen().Contains("HeadingText  \"Switch Account\""));
		Game.Tap("DialogManager", "OnOkPressed");
		MenuOf(google);
		Assert.Equal(google, owner.Google);
		Assert.Null(Game.Server.Players[guest].Google);
	}

	[Fact]
	public void FacebookConnectsKeepsTheConnectionAcrossARestartAndDisconnectsInSettings()
	{
		using var game = new NewDevice();
		Host.Account = Unique("carol");
		Host.RunFor(0.5);
		Game.Tap("MenuPanel", "OnSettingButtonClicked");
		Assert.Contains("FbBtnText  \"Disconnected\"", Host.Screen());
		Game.Tap("SettingScreen", "OnFacebookClicked");
		Game.Until(() => Host.Screen().Contains("FbBtnText  \"Connected\""));
		Assert.Equal("fb_" + Host.Account, game.Player.Facebook);
		Assert.Equal(Host.Account, AppSettings.Instance.FacebookAccountId);

		// The next start checks the stored token with the Graph API and links the account again.
		game.Player.Facebook = null;
		game.Restart();
		Game.Until(() => game.Player.Facebook == "fb_" + Host.Account);
		Host.RunFor(0.5);
		Game.Tap("MenuPanel", "OnSettingButtonClicked");
		Assert.Contains("FbBtnText  \"Connected\"", Host.Screen());
		Assert.Equal("fbtoken_" + Host.Account, AppSettings.Instance.FacebookAccessToken);

		Game.Tap("SettingScreen", "OnFacebookClicked");
		Game.Until(() => Host.Screen().Contains("FbBtnText  \"Disconnected\""));
		Assert.Null(game.Player.Facebook);

		// A token Facebook did not issue is refused at the start and cleared.
		AppSettings.Instance.FacebookAccessToken = "not-issued";
		game.Restart();
		Game.Until(() => AppSettings.Instance.FacebookAccessToken == "");
		Assert.Null(game.Player.Facebook);
	}

	[Fact]
	public void ACancelledFacebookLoginFromTheInviteListOffersTheLoginAgain()
	{
		using var game = new NewDevice();
		Host.Account = null;
		Game.Tap("MenuPanel", "onChallangeClicked");
		Game.Until(() => Host.Screen().Contains("headingText  \"Invite friends\""));
		Game.Tap("matchMakingScript", "onFbClicked");
		Game.Tap("inviteScreenObj", "OnFBLoginBtnClick");
		Game.Until(() => Host.Find<InviteFriendNewUI>().LoginPannel.activeSelf);

		Host.Account = Unique("erin");
		Game.Tap("inviteScreenObj", "OnFBLoginBtnClick");
		Game.Until(() => App.isFbLoggedIn());
		Assert.False(Host.Find<InviteFriendNewUI>().LoginPannel.activeSelf);
	}

	[Fact]
	public void ASecondLoginElsewhereAsksToRetryAndRetryLogsInAgain()
	{
		using var game = new NewDevice();
		string guest = Node;
		Host.Account = null;
		var elsewhere = new libjingleCSharp.Source.engine.Jabber(new XmppClientSettings {
			Server = libjingleCSharp.Source.talk_base.TalkSocketAddress.CreateTalkSocketAddress("chat.example", 5222),
			Host = "chat.example", UseTLS = true, Resource = "CardRoyale", User = guest, Pass = game.Device, AuthType = "guest" });
		elsewhere.DoLogin();
		Game.Until(() => Host.Screen().Contains("HeadingText  \"Sign In Issue\""));
		Assert.True(App.isLoggedOut());

		Game.Tap("DialogManager", "onRetryLoginClicked");
		MenuOf(guest);
		Assert.DoesNotContain("Sign In Issue", Host.Screen());
		Assert.Equal(XmppState.STATE_CLOSED, elsewhere.GetJabberState());
	}

	[Fact]
	public void AFailedGoogleSignInContinuesAsAGuestAndCanBeRetried()
	{
		using var game = new NewDevice();
		string guest = Node;
		Host.Account = null;
		Game.Tap("MenuPanel", "OnGoogleLoginBtnClick");
		Host.RunFor(1);
		Assert.True(Node == guest && Menu && string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId), Host.Screen());
		Assert.DoesNotContain("waitingParentObj", Host.Screen());

		string google = "g_" + (Host.Account = Unique("dave"));
		Game.Tap("MenuPanel", "OnGoogleLoginBtnClick");
		MenuOf(google);

		// The next start finds no signed-in Google account on the device and goes on as the guest.
		PlayGamesPlatform.Instance.SignOut();
		Host.Account = null;
		game.Restart();
		MenuOf(guest);
		Assert.True(string.IsNullOrEmpty(AppSettings.Instance.GoogleAccountId));
	}

	[Fact]
	public void ThePushSettingIsStoredAndTheNextLoginSendsItsToken()
	{
		using var game = new NewDevice();
		Game.Tap("GameController", "SetPushToken", "push-" + game.Device);
		Game.Until(() => game.Player.DeviceToken == "push-" + game.Device);
		Host.RunFor(0.5);
		Game.Tap("MenuPanel", "OnSettingButtonClicked");
		Assert.Contains("PushUpdateButton  (on)", Host.Screen());
		Game.Tap("SettingScreen", "OnPushUpdateToggleChanged", "false");

		game.Restart();
		Game.Until(() => game.Player.DeviceToken == "");
		Host.RunFor(0.5);
		Game.Tap("MenuPanel", "OnSettingButtonClicked");
		Assert.Contains("PushUpdateButton  (off)", Host.Screen());
	}
}
