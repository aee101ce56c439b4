// A deep link the app is opened with (Host.LaunchUrl, read through the Android bridge's geturl)
// goes through DeepLink.PerformDeepLinkOnUrl to the screen or entry its action names; any other URL goes
// to the browser. The game starts with one link; the others come as the app returns from the background.
using System.Linq;
using System.Text.RegularExpressions;
using EngineHost;
using Managers;
using NordaVel.NetworkInterface;
using NordaVel.UiScripts.GameScreens;
using Xunit;

public class DeepLinkTests : IClassFixture<DeepLinkTests.Launched>
{
	const string Link = "https://deeplink.cardgame.example/cardroyale/cardroyale.php?";

	/// <summary>The game started from a link: DeepLink reads it at start and acts once the main menu shows.</summary>
	public class Launched : Game
	{
		/// <summary>
		/// A field initializer runs before the base constructor, so the URL is in place when Game()
		/// starts. Setting it in the constructor body would be too late.
		/// </summary>
		readonly string url = Host.LaunchUrl = Link + "open_achievement";   // set before Game() starts the game
		public readonly string Screen;
		public Launched()
		{
			Host.RunUntil(() => Shows("\n    AchivementScreen\n"), 10);
			Screen = Host.Screen();
			// The fixture is shared by every test in the class, so its pop-up is closed to leave a
			// bare main menu.
			Host.Send("SubScreenPopUps", "OnCrossClicked");
		}
	}

	readonly Launched game;
	public DeepLinkTests(Launched game) { this.game = game; }

	static bool Shows(string text) => Host.Screen().Contains(text);

	/// <summary>The app comes back from the background, opened with url.</summary>
	static void Open(string url)
	{
		// Links after the first are read as the app resumes. Changing the URL while paused mimics
		// the app being reopened with it.
		Host.Pause(true);
		Host.LaunchUrl = url;
		Host.Pause(false);
	}

	[Fact]
	public void LaunchUrlActsOnceTheMainMenuShows()
	{
		Assert.Contains("\n    AchivementScreen\n", game.Screen);
		Assert.Contains("HeadingText  \"First Blood\"", game.Screen);
		// The link is consumed once acted on, so the next resume does not repeat it.
		Assert.Equal("", Host.LaunchUrl);
	}

	[Theory]
	[InlineData("open_leaderboard", "LeaderBoard")]
	[InlineData("open_game_messages", "GameMessageScreen")]
	[InlineData("open_battle_report", "BattleReportScreen")]
	public void PopUpLinksOpenTheirScreen(string action, string screen)
	{
		Open(Link + action);
		Game.Until(() => Shows("\n    " + screen + "\n"));
		// Closing the pop-up returns to the main menu for the next test.
		Game.Tap("SubScreenPopUps", "OnCrossClicked");
	}

	[Theory]
	[InlineData("open_shop=gems", "gemsStoreBtnToggle")]
	[InlineData("open_shop=cards", "storeBtnToggle")]
	[InlineData("open_shop=chests", "storeBtnToggle")]
	[InlineData("open_offer_panel", "storeBtnToggle")]
	[InlineData("open_card_deck", "deckBtnToggle")]
	[InlineData("open_main_panel", "menuBtnToggle")]
	public void MenuLinksMoveTheMainMenuToTheirTab(string action, string tab)
	{
		// The menu is first moved to another tab so that the link's tab change can be seen.
		Game.Tap("MainMenu", "OnOpenSpellPanleToggleChanged", "true");
		Game.Until(() => Shows("SpellBtnToggle  (on)"));
		Open(Link + action);
		Game.Until(() => Shows(tab + "  (on)"));
	}

	[Fact]
	public void CharacterLinkOpensTheCardDetailOnTheDeck()
	{
		Open(Link + "open_character_panel&id=3");
		// The detail pop-up opens over the deck tab, so both must show.
		Game.Until(() => Shows("characterNameText  \"Spearman\"") && Shows("deckBtnToggle  (on)"));
		Game.Tap("SubScreenPopUps", "OnCrossClicked");
	}

	[Fact]
	public void TournamentLinkOpensTheTournaments()
	{
		Open(Link + "join_tournament");
		Game.Until(() => Shows("tournamentNameText  \"Weekend Cup\""));
		Game.Tap("TournamentController", "OnBackClicked");
	}

	[Fact]
	public void OfferWallLinkAsksForTheOfferWall()
	{
		Open(Link + "open_offer_wall");
		Game.Until(() => Shows("toastText  \"This feature is not available for this version\""));
	}

	[Fact]
	public void InsideWebViewLinkShowsThePage()
	{
		Open(Link + "open_webview_inside=https%3A%2F%2Fcardgame-help.example%2Fhelp");
		// The encoded target is shown decoded.
		Game.Until(() => Shows("pageText  \"https://cardgame-help.example/help\""));
		Game.Tap("WebViewManager", "closeView");
	}

	[Fact]
	public void SkuLinkBuysTheProduct()
	{
		Open(Link + "open_sku=gems_80");
		// The log line shows the purchase was started for the SKU named in the link.
		Game.Until(() => Host.Log.Contains("GoogleIAB purchase gems_80 not paid"));
	}

	[Theory]
	[InlineData(Link + "open_webview_outside=https%3A%2F%2Fcardgame-help.example%2Fnews", "https://cardgame-help.example/news")]
	[InlineData("https://cardgame-help.example/news?open_shop=gems", "https://cardgame-help.example/news?open_shop=gems")]
	[InlineData(Link + "open_profile", Link + "open_profile")]
	public void OtherPagesGoToTheBrowser(string url, string page)
	{
		// The screen without its numbers (a stopped timer may turn negative) and the passing "waiting for server" overlay.
		string Screen() => Regex.Replace(Regex.Replace(Host.Screen(), @"-?\d", ""), @"(?m)^\s*waiting\w*.*\n", "");
		string before = Screen();
		Open(url);
		Game.Until(() => Host.Log.Contains("open url: " + page));
		// Handing a page to the browser must leave the game's screen as it was.
		Assert.Equal(before, Screen());
	}

	[Fact]
	public void InviteLinkOpensThePrivateTableWhoseWhatsAppLinkInvitesToIt()
	{
		Open(Link + "open_invite");
		Game.Until(() => Shows("headingText  \"Invite friends\""));
		// The share link is built from this id, so the later invite can be checked against it.
		Host.Find<MatchMakingScreen>().tableId_ = "table7@chat.gameserver.example";   // the private table's id
		Game.Tap("MatchMakingScreen", "onWatsappClicked");
		// The last word of the last share line is the link that was shared. Opening it plays the
		// friend who received it.
		Open(Host.Log.Last(l => l.StartsWith("share: ")).Split(' ').Last());
		Game.Until(() => Shows("descText  \"your friend has invited you for a game\""));
		Assert.Equal("table7@chat.gameserver.example", Host.Find<DialogManager>().tojointableId);
		Game.Tap("DialogManager", "OnCancelPressed");
	}

	[Fact]
	public void FacebookGameLinkInvitesToItsTable()
	{
		Open(Link + "join_fb_game=table8@chat.gameserver.example");
		Game.Until(() => Shows("descText  \"your friend has invited you for a game\""));
		Assert.Equal("table8@chat.gameserver.example", Host.Find<DialogManager>().tojointableId);
		Game.Tap("DialogManager", "OnCancelPressed");
	}

	[Fact]
	public void PlayLinkSearchesForAnOpponent()
	{
		// This is the node plus "@", so a seat matches whatever host follows in its Jid.
		string me = MainApp.m_mainApp.CurrentUser.FriendJid.Node + "@";
		Open(Link + "play_game");
		// Reads of the server's tables are made under its lock, as in every server check here.
		bool Joined() { lock (Game.Server) return Game.Server.Tables.Values.Any(t => t.Public && t.Seats.Exists(s => s.Jid.StartsWith(me))); }
		Game.Until(() => Shows("headingText  \"Searching for opponent......\"") && Joined());
	}

	[Fact]
	public void GoogleLoginLinkSignsInAndPlaysAsTheGoogleAccount()
	{
		// The account name gives the ids checked below: "deeplink" signs in to Google as
		// "g_deeplink" and to Facebook as "fb_deeplink".
		Host.Account = "deeplink";
		try
		{
			Open(Link + "google_login");
			Game.Until(() => MainApp.m_mainApp.CurrentUser?.FriendJid?.Node == "g_deeplink" && Shows("NameText  \"deeplink ( Lvl 1 )\"")
				&& MainApp.m_mainApp.IsLoggedIn() && GameInitializer.Instance.mainPanel.activeInHierarchy);
			lock (Game.Server)
				Assert.Contains(Game.Server.Players.Values, p => p.Google == "g_deeplink");
		}
		finally { Host.Account = null; }
	}

	[Fact]
	public void FacebookLoginLinkLinksTheFacebookAccount()
	{
		Host.Account = "deeplink";
		try
		{
			Open(Link + "fb_login");
			Game.Until(() => { lock (Game.Server) return Game.Server.Players.Values.Any(p => p.Facebook == "fb_deeplink") && MainApp.m_mainApp.isFbLoggedIn(); });
		}
		finally { Host.Account = null; }
	}
}
