// Arenas, the deck, card details, upgrades and the deck tutorials (a new player owns Wizard
// besides the six default cards, and a chest may bring Goblin; 21 amrit allowed, 21 used).
using System.IO;
using System.Reflection;
using EngineHost;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using Xunit;

public class DeckTests
{
	/// <summary>A tap, then the frames that show its result.</summary>
	static void Tap(string target, string method, string argument = null)
	{
		Game.Tap(target, method, argument);
		Host.RunFor(0.2);
	}

	static string Screen(string part) { string s = Host.Screen(); return s.Substring(s.IndexOf(part)); }

	/// <summary>The main menu has run its first frames; the deck tab is open.</summary>
	static void OpenDeck()
	{
		Host.RunFor(1);
		Tap("MainMenu", "OnDeckBtnToggleChanged", "true");
	}

	/// <summary>The app closed (logged out) and started again on this device.</summary>
	static void Restart(Game game)
	{
		MainApp.m_mainApp.DoLogout(true);
		Host.RunFor(0.2);
		game.Start(game.Device, Path.Combine(Path.GetTempPath(), "game-tests", game.Device));
		OpenDeck();
	}

	[Fact]
	public void ArenasAndCardDetails()
	{
		using var game = new Game();
		Host.RunFor(1);
		Tap("MainMenu", "onArenaClick");
		Assert.Contains("HeadingText  \"Goblin Fort\"", Host.Screen());
		Tap("arenaPanel/scrollPanel/arenaElement(Clone)/charGrid/charPrefab(Clone)", "onCharacterClick");
		string detail = Screen("characterDetailUiScript");
		Assert.Contains("characterNameText  \"Swordsman\"", detail);
		Assert.DoesNotContain("Text  \"Upgrade\"", detail);   // from an arena the card is only shown
		Tap("characterDetailUiScript", "OnCrossButtonClicked");
		Tap("ArenaPanelScript", "OnCrossButtonClicked");

		OpenDeck();
		Tap("trailD", "onCharacterClick");
		Assert.Contains("headerText  \"Trail\"", Host.Screen());
		Tap("cardDeckDetail", "onCloseButtonClick");
		Tap("SpellElement", "onCharacterClick");
		detail = Screen("characterDetailUiScript");
		Assert.Contains("characterNameText  \"Fireball\"", detail);
		Assert.Contains("factorText  \"150\"", detail);
	}

	[Fact]
	public void DeckEditStaysWithinTheAmritBudgetAndGoesWithTheNextJoin()
	{
		using var game = new Game();
		game.Player.Cards.Add(new GameServer.Card { Id = 7, Level = 1 });   // a chest has brought Goblin
		Restart(game);
		// Sequence: Wizard (5 amrit) for Knight (4) would use 22 of 21.
		Tap("sequenceD", "onClickCard");
		Tap("cardDeckDetail", "onChangeButtonClick", "changeButton/Text");
		Tap("cardCollection/cardParentGrid/cardDeck8", "onClickCard");
		Assert.Contains("Text  \"Not Enough Amrit to set as default.\"", Screen("cardDeckDetail"));
		Tap("cardDeckDetail", "onCloseButtonClick");
		// High Card: Goblin (1) for Swordsman (1), from the deck's own collection.
		Tap("cardSet6/cardParentGrid/cardDeck7", "onClickCard");
		Tap("cardSet6/cardParentGrid/cardDeck7", "onDefaultButtonClick");
		Assert.Contains("cardDeck1", Screen("cardSet6"));
		Assert.Contains("cardDeck8", Screen("cardSet3"));

		Restart(game);
		Assert.Contains("cardDeck1", Screen("cardSet6"));
		var log = new StringWriter();
		Game.Server.Log = TextWriter.Synchronized(log);
		try {
			Tap("MenuPanel", "onBattleBtnClicked");
			Game.Until(() => log.ToString().Contains("<deck_ele>2,3,4,5,6,7</deck_ele>"));
			Tap("MatchMakingScreen", "OnCancelButtonClick");   // no battle here: the search ends
			Game.Until(() => log.ToString().Contains("canceljoin\" />"));
		} finally {
			Game.Server.Log = null;
		}
	}

	[Fact]
	public void UpgradeSpendsGemsAndRaisesTheLevelUntilTheGemsRunOut()
	{
		using var game = new Game();
		game.Player.Cards.Find(c => c.Id == 1).Count = 2;   // two Swordsman and two Archer cards, as chests give them
		game.Player.Cards.Find(c => c.Id == 2).Count = 2;
		game.Player.Gems = 8;
		Restart(game);
		Tap("highCardD", "onCharacterClick");
		Tap("cardDeckDetail", "onInfoButtonClick");
		Tap("characterDetailUiScript", "OnUpgradeButtonclick");
		Game.Until(() => Host.Screen().Contains("healthText  \"128\""));
		Assert.Contains("levelText  \"Level 2\"", Screen("highCardD"));
		Assert.Contains("GemsText  \"3\"", Host.Screen());
		Assert.Equal((2, 3L), (game.Player.Cards.Find(c => c.Id == 1).Level, game.Player.Gems));

		Tap("characterDetailUiScript", "OnCrossButtonClicked");
		Tap("pairD", "onCharacterClick");
		Tap("cardDeckDetail", "onInfoButtonClick");
		Tap("characterDetailUiScript", "OnUpgradeButtonclick");
		Game.Until(() => Host.Screen().Contains("HeadingText  \"Buy Gems\""));
		Assert.Equal((1, 3L), (game.Player.Cards.Find(c => c.Id == 2).Level, game.Player.Gems));
	}

	/// <summary>The opened chest as the client's reply handler takes it (the chest server is another job's).</summary>
	static void ChestOpened(Game game, ESlotType slot, int card, int count, bool isNew)
	{
		var own = game.Player.Cards.Find(c => c.Id == card);
		if (own == null)
			game.Player.Cards.Add(own = new GameServer.Card { Id = card, Level = 1 });
		own.Count += count;
		var data = new OpenChestTaskData { slotType = slot, slotId = 1, usergems = game.Player.Gems, coingained = "20", newCharId = isNew ? card : -1 };
		data.charactor.Add(new CardCharacter { cardId = card.ToString(), cardCount = count.ToString() });
		typeof(MainApp).GetMethod("HandleOpenChestSuccess", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(MainApp.m_mainApp, new object[] { data });
		for (int i = 0; i < 4 && Host.Find<OpenChestSuccessInfo>(); i++)
			Tap("openChestSuccessInfo", "OnScreenTouched");
	}

	[Fact]
	public void TutorialsAfterTheFirstChestAndAfterANewCharacter()
	{
		using var game = new Game();
		OpenDeck();
		Tap("MainMenu", "OnMenuBtnToggleChanged", "true");

		// The first chest brings two Swordsman cards: the upgrade tutorial.
		ChestOpened(game, ESlotType.eSlotTypeWinner, 1, 2, false);
		Assert.Contains("UPGRADE</color> your", Screen("deckCharUpgradeTutController"));
		Tap("deckCharUpgradeTutController", "OnOkBtnClicked");
		Assert.Contains("deckClickParentObj", Screen("deckCharUpgradeTutController"));
		Tap("deckCharUpgradeTutController", "onDeckBtnClicked");
		Assert.Contains("Click <color=magenta>HIGH CARD</color> button", Screen("deckCharUpgradeTutController"));
		Tap("deckCharUpgradeTutController", "onTrailBtnClicked");
		Assert.Contains("infoBtnClickParent", Screen("deckCharUpgradeTutController"));
		Tap("cardDeckDetail", "onInfoButtonClick");
		Tap("deckCharUpgradeTutController", "OnInfoBtnClicked");
		Assert.Contains("upgradeCardParent", Screen("deckCharUpgradeTutController"));
		Tap("characterDetailUiScript", "OnUpgradeButtonclick");
		Tap("deckCharUpgradeTutController", "OnUpgradeBtnClicked");
		Game.Until(() => game.Player.Cards.Find(c => c.Id == 1).Level == 2 && !Host.Screen().Contains("deckCharUpgradeTutController"));
		Tap("characterDetailUiScript", "OnCrossButtonClicked");

		// A later chest brings a new character, Goblin: the deck tutorial makes it the High Card default.
		ChestOpened(game, ESlotType.eSlotTypeFree, 7, 1, true);
		Assert.Contains("CHANGE</color> your default <color=magenta>HIGH CARD</color>", Screen("deckTutController"));
		Tap("deckTutController", "OnOkBtnClicked");
		Tap("deckTutController", "onDeckBtnClicked");
		Tap("deckTutController", "onTrailBtnClicked");
		Assert.Contains("changeBtnClickParent", Screen("deckTutController"));
		Tap("cardDeckDetail", "onChangeButtonClick", "changeButton/Text");
		Tap("deckTutController", "OnChangeBtnClicked");
		Assert.Contains("makeDefaultCardParent", Screen("deckTutController"));
		Tap("cardCollection/cardParentGrid/cardDeck7", "onClickCard");
		Assert.Contains("first <color=magenta>DECK EDIT</color>", Screen("deckTutController"));
		Tap("deckTutController", "OnContinuePlayingBtnClicked");
		Assert.DoesNotContain("deckTutController", Host.Screen());
		Assert.Contains("cardDeck1", Screen("cardSet6"));
	}
}
