// The main menu's pop-ups (settings, leaderboard, profile, achievements, battle
// report, game messages), its tabs, info button and exit dialog, and the dialogs the server's operators push.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EngineHost;
using NordaVel.Data;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.UiScripts.GameScreens;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new MenuTests for each test but hands every one the same Game, so each test
/// starts on whatever screen the one before left, and each test closes its own pop-ups with a cross
/// tap or Escape.
/// </summary>
public class MenuTests : IClassFixture<Game>
{
	readonly Game game;
	public MenuTests(Game game)
	{
		this.game = game;
		// Because a new instance is built per test, this half second runs before every test here.
		Host.RunFor(0.5);   // the menu's panels start (the spell panel's first layout closes any pop-up)
	}

	/// <summary>
	/// Matches a screen-dump line that is exactly the name or starts with the name and two spaces.
	/// For example, "Claim" matches "Claim" and "Claim  (on)" but not "Claimed". This is what lets
	/// the achievement test tell the two rows apart.
	/// </summary>
	internal static bool Active(string name) => Host.Screen().Split('\n').Any(l => l.Trim() == name || l.TrimStart().StartsWith(name + "  "));
	/// <summary>
	/// Finds the server session whose Player is this game's record. First throws if the player has
	/// no session, so a logged-out game fails here.
	/// </summary>
	internal static GameServer.Session SessionOf(Game game) => Game.Server.Sessions().First(s => s.Player == game.Player);
	/// <summary>
	/// Read from MainApp at each use, so after game.Start rebuilds the scene it gives the new app's
	/// user.
	/// </summary>
	static CurrentUser User => MainApp.m_mainApp.CurrentUser;

	/// <summary>The messages pop-up opens in its own test, which needs its messages unread.</summary>
	[Fact]
	public void PopUpsOpenFromTheMenuTabsSwitchAndBackQuitsThroughTheExitDialog()
	{
		// Each pair is the MenuPanel method and the object it opens. Escape must close every one,
		// which also leaves the menu ready for the next pair.
		foreach (var (button, popUp) in new[] { ("OnSettingButtonClicked", "SettingScreen"), ("OnLeaderBoardButtonClicked", "LeaderBoard"),
			("OnProfileButtonClicked", "ProfileScreen"), ("OnAchievementButtonClicked", "AchivementScreen"), ("OnBattleReportButtonClicked", "BattleReportScreen") })
		{
			Game.Tap("MenuPanel", button);
			Game.Until(() => Active(popUp));
			Host.PressKey(KeyCode.Escape);
			Game.Until(() => !Active(popUp));
		}
		// Each toggle is sent "true". The wait holds until that toggle's line shows "(on)". The
		// loop ends on the menu tab, from where Escape opens the exit dialog.
		foreach (var (method, tab) in new[] { ("OnDeckBtnToggleChanged", "deckBtnToggle"), ("OnStoreBtnToggleChanged", "storeBtnToggle"),
			("OnGemsBtnToggleChanged", "gemsStoreBtnToggle"), ("OnOpenSpellPanleToggleChanged", "SpellBtnToggle"), ("OnMenuBtnToggleChanged", "menuBtnToggle") })
		{
			Game.Tap("MainMenu", method, "true");
			Game.Until(() => Host.Screen().Contains(tab + "  (on)"));
		}
		Host.PressKey(KeyCode.Escape);
		Game.Until(() => Host.Screen().Contains("descText  \"Are you sure you want to quit?\""));
		Game.Tap("DialogManager", "onExitClicked");
		// With a collection, Assert.Contains needs a log entry equal to "quit", not one that
		// merely contains it.
		Assert.Contains("quit", Host.Log);
	}

	[Fact]
	public void SettingsSwitchMusicSoundPushAndOpenHelpPages()
	{
		Game.Tap("MenuPanel", "OnSettingButtonClicked");
		Game.Until(() => Active("SettingScreen") && Host.Screen().Contains("mainMenuMusic  (playing)"));
		Game.Tap("SettingScreen", "OnMusicToggleChanged", "false");
		// Game.Tap only sends the call and runs no frames, so this checks the state right after
		// the handler ran.
		Assert.DoesNotContain("mainMenuMusic  (playing)", Host.Screen());
		Game.Tap("SettingScreen", "OnMusicToggleChanged", "true");
		Assert.Contains("mainMenuMusic  (playing)", Host.Screen());
		Game.Tap("SettingScreen", "OnSfxToggleChanged", "false");
		Game.Tap("SettingScreen", "OnPushUpdateToggleChanged", "false");
		// Passes only when both settings are off; either one left on fails it.
		Assert.False(AppSettings.Instance.IsGameEffectSoundsEnabled || AppSettings.Instance.PushNotificationOn);

		Game.Tap("SettingScreen", "OnHelpAndSupportClicked");
		Assert.Contains(Host.Log, l => l.StartsWith("open url: mailto:support@cardgame-help.example?subject=Card%20Royale%20Support"));
		Game.Tap("SettingScreen", "HowToPlay");
		// The web view's pageText holds the title and the address. In the screen dump the line
		// break appears as the two characters \n, hence the escaped backslash.
		Game.Until(() => Host.Screen().Contains("pageText  \"How To Play\\nhttp://cardgame-help.example/learn/index.html\""));
		Host.PressKey(KeyCode.Escape);
		Game.Until(() => !Active("WebViewManager"));
		Game.Tap("SettingScreen", "TermAndPolicies");
		Game.Until(() => Host.Screen().Contains("pageText  \"Term And Policies\\nhttp://cardgame-help.example/legalprivacy/\""));
		Host.PressKey(KeyCode.Escape);
		Game.Until(() => !Active("WebViewManager"));

		// Reopened, the switches show what was stored.
		Game.Tap("SettingScreen", "OnCrossButtonClicked");
		Game.Tap("MenuPanel", "OnSettingButtonClicked");
		// The reopened screen reads stored settings: sfx and push off from the earlier taps, music
		// back on after its second toggle.
		Game.Until(() => Host.Screen().Contains("SfxButton  (off)") && Host.Screen().Contains("PushUpdateButton  (off)") && Host.Screen().Contains("MusicButton  (on)"));
		Game.Tap("SettingScreen", "OnCrossButtonClicked");
	}

	[Fact]
	public void LeaderboardAsksForFacebookThenListsTheServersPlayers()
	{
		Game.Tap("MenuPanel", "OnLeaderBoardButtonClicked");
		Game.Until(() => Active("LoginPannel"));
		// The account is set only for this sign-in and cleared in finally, so a failed wait does
		// not leave it set for later tests in this shared game.
		Host.Account = "menus" + game.Device;
		try
		{
			Game.Tap("LeaderBoard", "OnFBLoginBtnClick");
			Game.Until(() => !Active("LoginPannel") && Host.Screen().Contains("name  \"" + User.FriendName + "\""));
		}
		finally
		{
			Host.Account = null;
		}
		var others = Game.Server.Players.Values.Where(p => p != game.Player).ToList();
		// Others are all players the static server holds, including other test classes' guests.
		// The list shows at most ten: with 14 others it expects 10 rows, with 3 it expects 3.
		Assert.Equal(Math.Min(10, others.Count), Host.Screen().Split('\n').Count(l => l.Trim().StartsWith("item_")));
		if (others.Count > 0)
			Assert.Contains("name  \"" + others.OrderByDescending(p => p.Coins).First().Name + "\"", Host.Screen());
		Game.Tap("LeaderBoard", "OnCrossButtonClicked");
	}

	[Fact]
	public void ProfileShowsTheStatsOfTheMoneyUpdate()
	{
		// Written under a lock on Game.Server, the object these tests also lock to read server
		// state.
		lock (Game.Server)
		{
			game.Player.Games = 3;
			game.Player.Wins = 2;
			game.Player.Streak = 2;
			(game.Player.Winnings, game.Player.Trails, game.Player.ChallengeWins, game.Player.ChallengeLosses) = (90, 4, 5, 6);
		}
		// Waits for the client's copy to reach 3 games before opening the profile, so the profile
		// shows the new stats.
		Game.Server.PushMoney(SessionOf(game));
		Game.Until(() => User.TotalGame == 3);
		Game.Tap("MenuPanel", "OnProfileButtonClicked");
		// 2 wins in 3 games is 66.67 percent, and the screen must show 66, so the ratio is cut,
		// not rounded.
		Game.Until(() => Host.Screen().Contains("winRatio  \"66%\""));
		Assert.Contains("winStreak  \"2\"", Host.Screen());
		foreach (string stat in new[] { "totalWinnings  \"90\"", "trailPercentage  \"4\"", "challengeWin  \"5\"", "challengeLost  \"6\"" })
			Assert.Contains(stat, Host.Screen());
		Assert.Contains("cardsUnlock  \"" + game.Player.Cards.Count + "\"", Host.Screen());
		Game.Tap("ProfileScreen", "OnCrossButtonClicked");
	}

	[Fact]
	public void AchievementIsClaimedOnceForItsGems()
	{
		var log = new StringWriter();
		lock (Game.Server)
			game.Player.Wins = Math.Max(1, game.Player.Wins);   // a won battle completes "First Blood"
		Game.Server.PushMoney(SessionOf(game));
		Game.Until(() => MainApp.m_mainApp.getAchievementData().First().status != "locked");
		Game.Tap("MenuPanel", "OnAchievementButtonClicked");
		Game.Until(() => Active("Claim") && Host.Screen().Contains("rewardText  \"Reward : 10\""));
		// Read before the claim so the reward can be checked as exactly 10 more.
		long gems = game.Player.Gems;
		Game.Tap("AchievementContent", "OnClaimButtonClicked");
		Game.Until(() => Active("Claimed") && !Active("Claim"));
		// The server record is checked first; the menu's gem text is then waited for, since it
		// changes later.
		Assert.Equal(gems + 10, game.Player.Gems);
		Game.Until(() => Host.Screen().Contains("GemsText  \"" + (gems + 10) + "\""));

		// A second claim is refused by the server: the row stays claimed and no gems are added.
		Game.Server.Log = log;
		try
		{
			// The log writer is attached just before this tap, and finally detaches it so no later
			// test writes into it.
			Game.Tap("AchievementContent", "OnClaimButtonClicked");
			Game.Until(() => log.ToString().Contains(">Achievement already claimed</error>"));
		}
		finally
		{
			Game.Server.Log = null;
		}
		// Runs frames so a late gem or row change would show before the checks.
		Host.RunFor(0.3);
		Assert.Equal(gems + 10, game.Player.Gems);
		Assert.True(Active("Claimed") && !Active("Claim"));
		Game.Tap("AchivementScreen", "OnCrossButtonClicked");
	}

	[Fact]
	public void BattleReportListsTheResultOfAWinnerPush()
	{
		Game.Tap("MenuPanel", "onBattleBtnClicked");
		Game.Until(() => GameManager.Instance != null && GameManager.Instance.opponentGameInfo?.contact != null && GamePlayUI.Instance?.opponentPlayerSprite != null, 30);
		var s = SessionOf(game);
		// The full account@host id is sent as winnerid and playerid so the client takes itself as
		// the winner.
		string me = s.Account + "@" + s.Host;
		// Index 1 scores 5 and the bot scores 2, which the report shows as "5-2". The winamount of
		// 30 shows as "+30".
		Game.Server.Push(s, "cryl:iq:broadcast:winner", new XElement("winnerid", me), new XElement("battleid", "report-" + game.Device), new XElement("winamount", 30),
			new XElement("player", new XElement("playerid", me), new XElement("index", 1), new XElement("score", 5)),
			new XElement("player", new XElement("playerid", "bot@" + GameServer.Server.GameService), new XElement("index", 2), new XElement("score", 2)));
		string file = Path.Combine(Application.persistentDataPath, "savedResultsData_" + User.FriendId + ".gd");
		// The result must be saved to this file before leaving the table, so the report can list
		// it afterwards.
		Game.Until(() => File.Exists(file));

		Game.Tap("GamePlayUI", "leaveTableClicked");
		Game.Tap("DialogManager", "onExitClicked");
		Game.Until(() => GameInitializer.Instance && GameInitializer.Instance.mainPanel.activeInHierarchy, 30);
		Game.Tap("MenuPanel", "OnBattleReportButtonClicked");
		Game.Until(() => Host.Screen().Contains("resultText  \"Victory\""));
		Assert.Contains("wonTrophy  \"+30\"", Host.Screen());
		Assert.Contains("scoreText  \"5-2\"", Host.Screen());
		Assert.False(Active("noBattleMsg"));
		Game.Tap("BattleReportScreen", "OnCrossButtonClicked");
	}

	[Fact]
	public void MessagesAndInfoButtonOpenTheInboxAndAReadMessageStaysRead()
	{
		Game.Until(() => Active("MszImg"));   // the server's messages are unread
		Game.Tap("MenuPanel", "OnMessageButtonClicked");
		Game.Until(() => Host.Screen().Contains("headingText  \"Welcome\"") && Host.Screen().Contains("headingText  \"Chests\"") && Active("bannerGo"));
		// Exactly one row has a button.
		Assert.Single(Host.Screen().Split('\n'), l => l.Trim() == "MsgBtn");   // "Chests" has no action, so no button
		Game.Tap("GameMessageScreen", "onBannerClick");   // the banner links to the achievements
		Game.Until(() => Active("AchivementScreen") && !Active("GameMessageScreen"));
		// Opening the inbox clears the unread marker.
		Assert.False(Active("MszImg"));
		Game.Tap("SubScreenPopUps", "OnCrossClicked");

		Game.Until(() => Active("infoButton"));   // shown with the game stuff's image
		Game.Tap("MainMenu", "onInfoButtonClick");   // the game stuff's button links to the inbox
		Game.Until(() => Active("GameMessageScreen"));
		Game.Tap("GameMsgContent", "OnUrlButtonClicked");   // "Open deck" on the first message
		Game.Until(() => Host.Screen().Contains("deckBtnToggle  (on)") && !Active("GameMessageScreen"));

		// Start logs out first, then rebuilds the scene on the same device and data folder, so the
		// marker must stay hidden from what was stored.
		game.Start(game.Device, Path.Combine(Path.GetTempPath(), "game-tests", game.Device));
		Host.RunFor(0.5);
		Assert.False(Active("MszImg"));
	}
}

/// <summary>
/// Builds its own Game and disposes it at the end, so the update dialog that never closes stays out
/// of the shared MenuTests game.
/// </summary>
public class AdminMessageTests
{
	[Fact]
	public void OperatorsPushAMessageARateUsAndAForcedUpdate()
	{
		using var game = new Game();
		string account = MenuTests.SessionOf(game).Account;
		// The words between the type and the link are joined with spaces into the dialog text "Cup
		// starts now". The reply counts the players reached.
		Assert.Equal("sent to 1 player(s)", Game.Server.Command(new[] { "admin", account, "general", "Cup", "starts", "now", "http://deeplink.cardgame.example/cardroyale?open_leaderboard" }));
		Game.Until(() => Host.Screen().Contains("HeadingText  \"Message\"") && Host.Screen().Contains("descText  \"Cup starts now\""));
		Game.Tap("DialogManager", "OnOkPressed");
		Game.Until(() => MenuTests.Active("LeaderBoard") && !MenuTests.Active("dialogObj"));

		// "Rate" and "us!" become "Rate us!". Its OK opens the given link and sets isRateUsShown.
		Game.Server.Command(new[] { "admin", account, "rateus", "Rate", "us!", "http://play.example/store/cardroyale" });
		Game.Until(() => Host.Screen().Contains("descText  \"Rate us!\""));
		Game.Tap("DialogManager", "OnOkPressed");
		Assert.True(AppSettings.Instance.isRateUsShown);
		Assert.Contains("open url: http://play.example/store/cardroyale", Host.Log);
		// This second rate-us is sent but must not show. That is checked once the later update
		// dialog has appeared.
		Game.Server.Command(new[] { "admin", account, "rateus", "Rate", "us", "again" });   // shown once only
		Game.Server.Command(new[] { "admin", account, "update", "New", "version", "http://play.example/store/cardroyale" });
		Game.Until(() => Host.Screen().Contains("HeadingText  \"Update Available\""));
		Assert.DoesNotContain("Rate us again", Host.Screen());
		Game.Tap("DialogManager", "OnOkPressed");
		// After OK and a few frames, the update dialog is still on screen.
		Host.RunFor(0.3);
		Assert.Contains("descText  \"New version\"", Host.Screen());   // a forced update never closes
	}
}
