// A public battle against the server's stand-in opponent, from the main
// menu's Battle button to the result and back, a cancelled search, and a forfeit.
using System.Collections.Generic;
using System.Linq;
using EngineHost;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using Xunit;

public class BattleTests : IClassFixture<Game>
{
	readonly Game game;

	public BattleTests(Game game) { this.game = game; }

	static string Screen => Host.Screen();

	/// <summary>Taps Battle: the search shows, then the match runs once the server has seated the stand-in.</summary>
	internal static void Join()
	{
		Game.Tap("MenuPanel", "onBattleBtnClicked");
		Game.Until(() => Screen.Contains("headingText  \"Searching for opponent"), 5);
		Game.Until(() => GamePlayUI.Instance != null && GamePlayUI.Instance.isStartTimeCalled, 20);
	}

	internal static bool Result() => GamePlayUI.Instance.resultDialog.activeInHierarchy;

	internal static PlayerUIScript[] OpenTiles() =>
		GamePlayUI.Instance.characterToSpawnParent.GetComponentsInChildren<PlayerUIScript>().Where(t => t.m_CardIndex > 0).ToArray();

	/// <summary>Taps the open cards that make the best hand (the highest HandType), as a player would.</summary>
	internal static void PickBestHand()
	{
		PlayerUIScript[] open = null;
		Game.Until(() => (open = OpenTiles()).Length >= 3);
		var best = (from a in open from b in open from c in open
			where a.m_CardIndex < b.m_CardIndex && b.m_CardIndex < c.m_CardIndex
			orderby new HandEvaluator().GetHandType(new List<int> { a.m_CardIndex, b.m_CardIndex, c.m_CardIndex }) descending
			select new[] { a, b, c }).First();
		foreach (var tile in best)
			Game.Tap(tile.name, "OnMouseDown");
	}

	/// <summary>Whether the server seats the player at a table (read under the server's lock, as its threads write).</summary>
	internal static bool AtATable(string account)
	{
		lock (Game.Server)
			return Game.Server.Tables.Values.Any(t => t.Seats.Any(x => x.Jid.StartsWith(account + "@") && !x.Left));
	}

	internal static bool ShowsMenu() => NordaVel.UiScripts.GameScreens.GameInitializer.Instance && NordaVel.UiScripts.GameScreens.GameInitializer.Instance.mainPanel.activeInHierarchy;

	/// <summary>Plays on as a player would, the best hand open into the next lane, until the result shows.</summary>
	internal static void PlayToResult()
	{
		for (int lane = 3; !Result(); lane = lane % 3 + 1)
		{
			Game.Until(() => Result() || OpenTiles().Length >= 3 && GameManager.Instance.gameState == GameState.RUNNING, 60);
			if (!Result())
			{
				PickBestHand();
				Game.Tap("building" + lane, "OnMouseUp");
				Game.Until(() => Result() || GamePlayUI.Instance.getNumberOfSelectedCards() == 0, 5);
			}
		}
	}

	[Fact]
	public void WholeMatchFromBattleToResultAndBackToTheMenu()
	{
		long trophies = game.Player.Trophies, winnings = game.Player.Winnings;
		int chests = game.Player.Chests.Count, crowns = game.Player.Crowns;
		Join();
		Assert.Contains("opponentNameText  \"BOT\"", Screen);

		// A lane touched with no cards picked is refused on the screen, and nothing is sent.
		Game.Tap("building1", "OnMouseUp");
		Assert.Contains("notEnoughExilerText  \"Not enough cards\"", Screen);

		// Three cards at most: a fourth tap leaves three picked.
		PickBestHand();
		Game.Tap(GamePlayUI.Instance.characterToSpawnParent.GetComponentsInChildren<PlayerUIScript>().First(t => !t.isPlayerSelected).name, "OnMouseDown");
		Assert.Equal(3, GamePlayUI.Instance.getNumberOfSelectedCards());
		Game.Tap("building1", "OnMouseUp");
		PickBestHand();
		Assert.True(Host.Drag("selectedCharacterUI", "building2"));
		// Both units come back from the server's broadcasts, in lanes 1 and 2, and the stand-in's units too.
		Game.Until(() => Screen.Contains("(Clone)1001") && Screen.Contains("(Clone)1002") && Screen.Contains("(Clone)2001"), 10);
		Assert.Equal(new[] { 1, 2 }, GameManager.Instance.playerList.Where(p => p.IsMe).Select(p => p.buildingId).OrderBy(b => b));

		PlayToResult();
		bool won = GamePlayUI.Instance.winnerObj.activeSelf;
		Assert.True(won || GamePlayUI.Instance.LoserObj.activeSelf || GamePlayUI.Instance.drawObj.activeSelf);
		long change = game.Player.Trophies - trophies;
		Assert.Contains("chipsWon  \"" + (won ? "+" : "") + change + "\"", Screen);

		Game.Tap("homeBtn", "Click");
		Game.Until(ShowsMenu, 15);
		Game.Until(() => MainApp.m_mainApp.CurrentUser.Trophies == game.Player.Trophies);
		Assert.Equal(chests + (won ? 1 : 0), game.Player.Chests.Count);
		// A win adds a crown to the crown chest's bar and its trophies to the profile's winnings.
		Assert.Equal((crowns + (won ? 1 : 0), winnings + (won ? change : 0)), (game.Player.Crowns, game.Player.Winnings));
		Game.Until(() => Screen.Contains("m_CrownWonText  \"" + game.Player.Crowns + " / 10\""));
		if (won)   // the new chest flies into its slot and shows there locked
			Game.Until(() => Screen.Replace(" ", "").Contains("winChest" + game.Player.Chests.Last().Slot + "\nlockedChest"));
		Assert.False(AtATable(game.Player.Account));
	}

	[Fact]
	public void SearchCancelledBeforeTheOpponentIsSeated()
	{
		Game.Tap("MenuPanel", "onBattleBtnClicked");
		Game.Until(() => Screen.Contains("headingText  \"Searching for opponent"), 5);
		Game.Tap("matchMakingScript", "OnCancelButtonClick");
		Game.Until(() => !Screen.Contains("matchMakingScript"), 5);
		Assert.False(AtATable(game.Player.Account));
		// No match opens after the search time either.
		Host.RunFor(4);
		Assert.True(ShowsMenu() && GamePlayUI.Instance == null, Screen);
	}

	[Fact]
	public void CardInfoPanelAndForfeitBackToTheMenu()
	{
		int games = game.Player.Games;
		Join();
		Game.Tap("GamePlayUI", "OnShowCardInfoPanelClicked");
		Assert.True(GamePlayUI.Instance.cardInfoPanel.activeInHierarchy);
		Game.Tap("GamePlayUI", "OnCardPanelCloseBtnClick");
		Assert.False(GamePlayUI.Instance.cardInfoPanel.activeInHierarchy);

		Game.Tap("GamePlayUI", "leaveTableClicked");
		Game.Until(() => Screen.Contains("HeadingText  \"Exit Game\""), 5);
		Game.Tap("DialogManager", "onExitClicked");
		Game.Until(ShowsMenu, 15);
		// A leave during the match is a lost game, and the table is closed.
		Assert.Equal(games + 1, game.Player.Games);
		Assert.False(AtATable(game.Player.Account));
	}
}
