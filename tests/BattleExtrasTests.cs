// In a running match, a spell and a reserve slot bought with gems (and one refused for
// too few gems) and a character saved into the reserve and deployed from it; against a second player on its own
// connection, quick chat both ways, a rematch both want, and a rematch given up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using EngineHost;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.XMPP;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using Xunit;

public class BattleExtrasTests : IClassFixture<Game>
{
	readonly Game game;

	public BattleExtrasTests(Game game) { this.game = game; }

	static string Screen => Host.Screen();

	GameServer.Table Table()
	{
		lock (Game.Server)
			return Game.Server.Tables.Values.FirstOrDefault(t => t.Seats.Any(x => x.Jid.StartsWith(game.Player.Account + "@") && !x.Left));
	}

	[Fact]
	public void SpellsAndReserveSlotBoughtWithGemsAndACharacterSaved()
	{
		long gems = game.Player.Gems;   // 100: the spells cost 20, 40, 80 and the reserve slots 30, 60
		BattleTests.Join();
		Game.Tap("GamePlayUI", "OnDiamondBuySpellClicked");
		Game.Until(() => Screen.Contains("spellBuyDiamondCost  \"40\"") && game.Player.Gems == gems - 20);
		Game.Tap("GamePlayUI", "OnDiamondBuySpellClicked");
		// The bought spells land in the spell slots, beside the one in hand from the start.
		Game.Until(() => GamePlayUI.Instance.spellUIParent.GetComponentsInChildren<SpellitemUI>().Count(s => !s.isSlotEmpty) == 3);
		Assert.Equal(gems - 60, game.Player.Gems);
		// 40 gems left: the 80-gem spell is refused on the spot, and nothing is spent.
		Game.Tap("GamePlayUI", "OnDiamondBuySpellClicked");
		Host.RunFor(1);
		Assert.Contains("spellBuyDiamondCost  \"80\"", Screen);
		Assert.Equal(gems - 60, game.Player.Gems);

		// Three cards saved into the free reserve slot, a second slot bought, then the saved one deployed.
		BattleTests.PickBestHand();
		Game.Tap("addCharacterItem1", "OnMouseDown");
		var slot = GamePlayUI.Instance.addCharacterUIParent.GetComponentsInChildren<AddCharacterItemUI>()[0];
		Game.Until(() => Table().Seats[0].Saved.Count == 1);
		Assert.Contains("characterNameText  \"" + slot.characterNameText.text + "\"", Screen);
		Assert.NotEqual("save", slot.characterNameText.text);
		Game.Tap("GamePlayUI", "OnBuySaveCharSlotClicked");
		Game.Until(() => Table().Seats[0].Slots == 2 && game.Player.Gems == gems - 90);
		Assert.Contains("saveCharSlotCostText  \"60\"", Screen);
		Assert.True(Host.Drag("addCharacterItem1", "building2"));
		Game.Until(() => Screen.Contains("(Clone)1001") && slot.isSlotEmpty);

		Game.Tap("GamePlayUI", "leaveTableClicked");
		Game.Tap("DialogManager", "onExitClicked");
		Game.Until(BattleTests.ShowsMenu);
	}

	[Fact]
	public void QuickChatAndRematchWithAnotherPlayer()
	{
		using var rival = new Rival("rival-" + game.Device);
		// Two players searching at once sit at one public table (this one first, in seat 1).
		Game.Tap("MenuPanel", "onBattleBtnClicked");
		Game.Until(() => Table() != null);
		rival.jabber.JoinPublicTable("cardroyaleandroid", new TableData { defaultCharStr = "1,2,3,4,5,6" });
		Game.Until(() => GamePlayUI.Instance != null && GamePlayUI.Instance.isStartTimeCalled, 20);
		Assert.Contains("opponentNameText  \"" + Game.Server.Players[rival.jid.Node].Name.ToUpper() + "\"", Screen);

		// A phrase goes to the other player; its phrase shows in the opponent's bubble.
		Game.Tap("charprefab(Clone)", "Click");
		Assert.Contains("myChatObj\n          text  \"Good luck!\"", Screen);
		Game.Until(() => rival.Heard("Good luck!"));
		rival.jabber.SendMessage(MainApp.m_mainApp.CurrentUser.FriendJid, "Well played!");
		Game.Until(() => Screen.Contains("opponentChatObj\n          text  \"Well played!\""));

		// After the result a rematch: the other player is told, and a new match starts when it wants one too.
		BattleTests.PlayToResult();
		string table = Table().Jid;
		Game.Tap("rematchBtn", "Click");
		Game.Until(() => Screen.Contains("gameStartingText  \"Waiting For Opponent...\"") && rival.playAgain == MainApp.m_mainApp.CurrentUser.FriendJid.BareJid.Str());
		rival.jabber.PlayAgain(new Jid(table));
		Game.Until(() => GamePlayUI.Instance != null && GamePlayUI.Instance.isStartTimeCalled && !BattleTests.Result(), 20);
		Assert.Equal(table, Table().Jid);

		// A rematch given up: back to the menu, the table left and the other player told.
		BattleTests.PlayToResult();
		Assert.Contains("finalScore  \"2-0\"", Screen);   // the series' wins at the table
		Game.Tap("rematchBtn", "Click");
		Game.Until(() => Screen.Contains("gameStartingText  \"Waiting For Opponent...\""));
		Game.Tap("GameStartingInfo", "OnCrossClicked");
		Game.Until(BattleTests.ShowsMenu);
		Assert.Null(Table());
		Game.Until(() => rival.cancelled != null);
	}

	/// <summary>A second player on its own connection, as its client sends and hears: a guest of the device given.</summary>
	sealed class Rival : IDisposable
	{
		public readonly NordaVelJabber jabber;
		public Jid jid;
		public volatile string playAgain, cancelled;
		readonly List<string> heard = new List<string>();

		public Rival(string device)
		{
			var settings = new XmppClientSettings();
			settings.Server = TalkSocketAddress.CreateTalkSocketAddress("chat.example", 5222);
			settings.Host = "chat.example";
			settings.UseTLS = true;
			settings.Resource = "CardRoyale";
			settings.Platform = "cardroyaleandroid";
			settings.User = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(device)));
			settings.Pass = device;
			settings.AuthType = "guest";
			jabber = new NordaVelJabber(settings);
			var opened = new ManualResetEventSlim();
			jabber.LoggedIn += (s, e) => { jid = e.data_; opened.Set(); };
			jabber.MessageRecieved += (s, e) => { lock (heard) heard.Add(e.text); };
			jabber.OnPlayAgain += (s, e) => playAgain = e.data2_;
			jabber.onRematchCancelReceived += (s, e) => cancelled = e.data_;
			jabber.DoLogin();
			Assert.True(opened.Wait(TimeSpan.FromSeconds(10)));
		}

		public bool Heard(string text) { lock (heard) return heard.Contains(text); }

		public void Dispose()
		{
			jabber.DoLogout(true);
			Thread.Sleep(200);
			jabber.ClearJabber(false);
		}
	}
}
