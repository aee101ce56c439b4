// Challenges between two players side by side. The game runs one player; the other is the
// game's own XMPP client (NordaVelJabber, the requests and pushes its code makes and hears) logged in as a
// guest of its own device. A challenge opens a private table, the WhatsApp link, the invite list and the
// leaderboard invite the friend, a cancel and a decline reach the other player, an accept starts the match.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using EngineHost;
using libjingleCSharp.Source.engine;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using NordaVel.UiScripts.GameScreens;
using NordaVel.Utils;
using Xunit;

public class PrivateTableTests : IClassFixture<PrivateTableTests.Two>, IDisposable
{
	/// <summary>The game's player and its friend, both logged in.</summary>
	public class Two : Game, IDisposable
	{
		public readonly Friend Friend = new Friend();
		public new void Dispose() { Friend.Dispose(); base.Dispose(); }
	}

	/// <summary>The other player: what reaches its client is kept as lines.</summary>
	public sealed class Friend : IDisposable
	{
		internal readonly NordaVelJabber Jabber;
		readonly BlockingCollection<string> heard = new BlockingCollection<string>();
		public readonly string Account;

		public Friend()
		{
			string device = "friend-" + Guid.NewGuid().ToString("N").Substring(0, 8);
			Account = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(device)));
			XmppClientSettings settings = new XmppClientSettings();
			settings.Server = TalkSocketAddress.CreateTalkSocketAddress("chat.example", (ushort)Game.Server.Port);
			settings.Host = "chat.example";
			settings.UseTLS = true;
			settings.Resource = "CardRoyale";
			settings.User = Account;
			settings.Pass = device;
			settings.AuthType = "guest";
			Jabber = new NordaVelJabber(settings);
			Jabber.LoggedIn += (s, e) => heard.Add("online");
			Jabber.OnFriendInvitationReceived += (s, e) => heard.Add((e.data5_ ? "withdrawn " : "invited ") + e.data1_ + " by " + e.data3_);
			Jabber.OnFriendInvitationCancelReceived += (s, e) => heard.Add("told " + e.data_);
			Jabber.OnCreatePriveteTableSuccess += (s, e) => heard.Add("table " + e.data_.tableId_);
			Jabber.OnTableInformationReceived += (s, e) => heard.Add("match " + e.data_.m_tableId);
			Jabber.DoLogin();
			Expect("online");
		}

		public string Name { get { lock (Game.Server) return Game.Server.Players[Account].Name; } }

		/// <summary>Waits for the line, skipping the others.</summary>
		public void Expect(string line)
		{
			string got = "";
			while (got != line)
				Assert.True(heard.TryTake(out got, TimeSpan.FromSeconds(15)), "the friend did not hear: " + line);
		}

		public string CreateTable()
		{
			Jabber.CreateNordaVelTable(new TableData { defaultCharStr = "1,2,3,4,5,6" }, "cardroyaleandroid", "1.0");
			string line = null;
			Assert.True(SpinWait.SpinUntil(() => heard.TryTake(out line) && line.StartsWith("table "), 15000));
			return line.Substring(6);
		}

		public void Reply(string table, bool accept) => Jabber.replyInviteToPrivateTable(new InviteReply { tableId_ = table, isAccept = accept, defaultCharStr = "1,2,3,4,5,6" });

		public void Dispose()
		{
			Jabber.DoLogout(true);
			SpinWait.SpinUntil(() => Jabber.GetJabberState() == XmppState.STATE_CLOSED, 10000);
			Jabber.ClearJabber(false);
		}
	}

	readonly Two game;
	Friend friend => game.Friend;
	/// <summary>The device's Facebook account, with a Facebook friend who does not play, is signed in while a test runs.</summary>
	public PrivateTableTests(Two game) { this.game = game; Host.Account = "priv" + game.Device; Host.FacebookFriends = "100200300:Nia Nonplayer"; }
	public void Dispose() { Host.Account = null; }

	static bool Shows(string text) => Host.Screen().Contains(text);
	static string Me => MainApp.m_mainApp.CurrentUser.FriendJid.BareJid.Str();
	static GameServer.Table MyTable() { lock (Game.Server) return Game.Server.Tables.Values.FirstOrDefault(t => t.Seats.Exists(s => s.Jid == Me && !s.Left)); }

	/// <summary>Links Facebook through the login button of the open screen, unless it is linked.</summary>
	static void LinkFacebook(string screen)
	{
		if (!MainApp.m_mainApp.isFbLoggedIn())
			Game.Tap(screen, "OnFBLoginBtnClick");
		Game.Until(() => MainApp.m_mainApp.isFbLoggedIn());
	}

	static InviteFrienItemUI Row(string name) => Host.Find<InviteFriendNewUI>().listParent.GetComponentsInChildren<InviteFrienItemUI>().FirstOrDefault(r => r.nameText.text == name);

	/// <summary>The challenge's match runs on both sides; the player forfeits it back to the menu.</summary>
	void PlayedAgainstTheFriend(string table)
	{
		friend.Expect("match " + table);
		int losses = game.Player.ChallengeLosses;
		Game.Until(() => GamePlayUI.Instance != null && GamePlayUI.Instance.isStartTimeCalled, 20);
		Assert.Contains("opponentNameText  \"" + friend.Name.ToUpper() + "\"", Host.Screen());
		lock (Game.Server)
			Assert.Equal(new[] { Me, friend.Account + "@chat.example" }.OrderBy(j => j), Game.Server.Tables[table].Seats.Select(s => s.Jid).OrderBy(j => j));
		Game.Tap("GamePlayUI", "leaveTableClicked");
		Game.Tap("DialogManager", "onExitClicked");
		Game.Until(() => GameInitializer.Instance && GameInitializer.Instance.mainPanel.activeInHierarchy, 20);
		Assert.Equal(losses + 1, game.Player.ChallengeLosses);   // the forfeit is a challenge lost
		friend.Jabber.LeaveNordaVelTable(table);
	}

	[Fact]
	public void ChallengeInvitesAGameFriendOrAFacebookFriendAndIsCancelled()
	{
		Game.Tap("MenuPanel", "onChallangeClicked");
		GameServer.Table table = null;
		Game.Until(() => Shows("headingText  \"Invite friends\"") && (table = MyTable()) != null && Host.Find<MatchMakingScreen>().tableId_ == table.Jid);
		Assert.False(table.Public);

		// The invite list (Facebook linked) shows the friend and a Facebook friend who does not play; a tap invites the friend.
		Game.Tap("matchMakingScript", "onFbClicked");
		LinkFacebook("inviteScreenObj");
		InviteFrienItemUI row = null;
		Game.Until(() => Row("Nia Nonplayer") != null && (row = Row(friend.Name)) != null);
		Assert.True(row.onlineObj.activeSelf);   // the friend plays: the server told of its presence
		row.onClick();
		friend.Expect("invited " + table.Jid + " by " + game.Player.Name);
		Game.Until(() => Shows("opponentNameText  \"" + friend.Name + "\"") && !Shows("inviteScreenObj"));

		// A Facebook friend who does not play is sent Facebook's app request.
		Game.Tap("matchMakingScript", "onFbClicked");
		Game.Until(() => (row = Row("Nia Nonplayer")) != null);
		row.onClick();
		Assert.Contains("Facebook app request to 100200300: Want to play Teen Patti Battle with me?", Host.Log);
		Assert.False(Shows("inviteScreenObj"));

		// Cancelled (after the exit dialog), the challenge is gone and the invited friend is told.
		Game.Tap("MatchMakingScreen", "OnCancelButtonClick");
		Game.Until(() => Shows("HeadingText  \"Exit Game\""));
		Game.Tap("DialogManager", "OnOkPressed");
		friend.Expect("told " + game.Player.Name + " has cancelled the challenge");
		Game.Until(() => !Shows("matchMakingScript") && MyTable() == null);
	}

	[Fact]
	public void InvitationDeclinedTellsTheFriendAndAcceptedStartsTheMatch()
	{
		string table = friend.CreateTable();
		friend.Jabber.InviteFriendToPrivateTable(table, game.Player.Account);
		Game.Until(() => Shows("HeadingText  \"INVITATION\"") && Shows("descText  \"" + friend.Name + " has Challenged you for a battle !\""));
		Game.Tap("DialogManager", "OnCancelPressed");
		friend.Expect("told " + game.Player.Name + " has declined your challenge");

		friend.Jabber.InviteFriendToPrivateTable(table, game.Player.Account);
		Game.Until(() => Shows("HeadingText  \"INVITATION\""));
		Game.Tap("DialogManager", "OnOkPressed");
		PlayedAgainstTheFriend(table);
	}

	[Theory]
	[InlineData("OnOkPressed")]
	[InlineData("OnCancelPressed")]
	public void AnsweringACancelledChallengeShowsItIsOver(string answer)
	{
		string table = friend.CreateTable();
		friend.Jabber.InviteFriendToPrivateTable(table, game.Player.Account);
		Game.Until(() => Shows("HeadingText  \"INVITATION\""));
		friend.Jabber.LeaveNordaVelTable(table);
		Game.Until(() => { lock (Game.Server) return !Game.Server.Tables.ContainsKey(table); });   // withdrawn; its dialog still shows
		Game.Tap("DialogManager", answer);   // the cancel's dialog, queued behind it, shows next
		Game.Until(() => Shows("notificationText  \"This challenge is over\"") && Shows("descText  \"" + friend.Name + " has cancelled the challenge\""));
		Game.Tap("DialogManager", "OnCancelPressed");
	}

	[Fact]
	public void WhatsAppLinkBringsTheFriendToTheChallenge()
	{
		Game.Tap("MenuPanel", "onChallangeClicked");
		Game.Until(() => MyTable() != null && Host.Find<MatchMakingScreen>().tableId_ == MyTable().Jid);
		string table = MyTable().Jid;
		Game.Tap("matchMakingScript", "onWatsappClicked");
		string link = Host.Log.Last(l => l.StartsWith("share: ")).Split(' ').Last();
		Assert.StartsWith("https://deeplink.cardgame.example/cardroyale/cardroyale.php?join_game=", link);

		// The friend opens it: its join_game, decrypted as DeepLink does, is the table it accepts.
		friend.Reply(Util.Decrypt(link.Split('=').Last()), true);
		PlayedAgainstTheFriend(table);
	}

	[Fact]
	public void LeaderboardChallengesTheFriendButNotThePlayerItself()
	{
		Game.Tap("MenuPanel", "OnLeaderBoardButtonClicked");
		LinkFacebook("LeaderBoard");
		Game.Until(() => Shows("name  \"" + friend.Name + "\""));

		Game.Tap("myInfoGo", "onChallengeBtnClick");
		Game.Until(() => Shows("notificationText  \"You cannot challenge yourself\""));
		Assert.Null(MyTable());

		Host.Find<NordaVel.UiScripts.InfiniteLeaderBoardListPopulator>().listParent.GetComponentsInChildren<LeaderBoardContent>().First(r => r.name.text == friend.Name).onChallengeBtnClick();
		Game.Until(() => MyTable() != null && Shows("opponentNameText  \"" + friend.Name + "\""));
		friend.Expect("invited " + MyTable().Jid + " by " + game.Player.Name);
		Game.Tap("MatchMakingScreen", "OnCancelButtonClick");
		Game.Tap("DialogManager", "OnOkPressed");
		Game.Until(() => MyTable() == null);
		Game.Tap("SubScreenPopUps", "OnCrossClicked");
	}
}
