// The tournaments from the main menu (list, rules, prizes), joining one for its fee (refused
// without the gems), a tournament battle whose counts come back with the winner push, and the prize claim.
// Winning or losing a whole run can't be waited out here, so those tests set the server's record and have the
// client ask for the tournaments again, as at a start.
using System;
using System.Linq;
using EngineHost;
using GameServer;
using NordaVel.NetworkInterface;
using Xunit;

public class TournamentTests : IClassFixture<Game>
{
	readonly Game game;

	public TournamentTests(Game game) { this.game = game; }

	static bool Shows(string text) => Host.Screen().Contains(text);

	[Fact]
	public void BrowseRulesAndPrizesThenJoinForTheFee()
	{
		Entry(p => p.Tournament = null);
		// Enough trophies raise the player to arena 2, where tournaments open.
		lock (Game.Server)
			game.Player.Trophies = 400;
		Game.Server.PushMoney(Game.Server.Sessions().First(s => s.Player == game.Player));
		Game.Until(() => Shows("You have reached Goblin Fort!") && game.Player.Arena == 2);
		Game.Tap("DialogManager", "OnOkPressed");
		Game.Tap("MenuPanel", "OnTournamentClicked");
		Game.Until(() => Shows("tournamentNameText  \"Weekend Cup\"") && Shows("joinFeeText  \"50\"") && Shows("startTime  \"Ends in: 1d 23H\"") && Shows("joinBtn"));
		Game.Tap("parentScreen", "OnInfoClicked");
		Assert.Contains("descriptionText  \"Three losses end your run.\"", Host.Screen());
		Game.Tap("rulesObj", "OnCrossButtonClicked");
		Game.Tap("TournamentInfo", "OnTopPrizeClicked");
		Game.Until(() => Shows("epicCountText  \"2 epic\""));

		Money(10);
		Game.Tap("TournamentInfo", "OnJoinTournamentClicked");
		Game.Until(() => Shows("notificationText  \"Not enough gems\""));
		Assert.Null(game.Player.Tournament);

		Money(100);
		Game.Tap("TournamentInfo", "OnJoinTournamentClicked");
		Game.Until(() => Shows("progressText  \"Win Progress :0 / 12\"") && Shows("GemsText  \"50\""));
		Assert.Equal("1", game.Player.Tournament);
		Assert.Equal(50, game.Player.Gems);
		Game.Tap("TournamentController", "OnBackClicked");
	}

	[Fact]
	public void BattleCountsComeWithTheWinnerPush()
	{
		Entry(p => { p.Tournament = "1"; p.TournamentWins = p.TournamentLosses = 0; });
		Game.Tap("MenuPanel", "OnTournamentClicked");
		Game.Tap("tournamentEnterScreenScript", "OnBattleClicked");
		Game.Until(() => GamePlayUI.Instance != null && GamePlayUI.Instance.resultDialog.activeInHierarchy, 90);
		Assert.Equal(1, game.Player.TournamentWins + game.Player.TournamentLosses);
		Game.Tap("homeBtn", "Click");
		// Back at the menu, the tournament screen shows the count: a cross for a loss, or one win.
		Game.Until(() => Shows(game.Player.TournamentLosses == 1 ? "cross1" : "progressText  \"Win Progress :1 / 12\""), 30);
		Assert.Empty(Game.Server.Tables);
		Game.Tap("TournamentController", "OnBackClicked");
	}

	[Fact]
	public void ClaimGivesThePrizeReached()
	{
		Entry(p => { p.Tournament = "1"; p.TournamentWins = 3; p.TournamentLosses = 3; });
		long gems = game.Player.Gems;
		int cards = game.Player.Cards.Sum(c => c.Count);
		Game.Tap("MenuPanel", "OnTournamentClicked");
		Game.Until(() => Shows("claimBtn") && Shows("cross3"));
		Game.Tap("tournamentEnterScreenScript", "OnClaimClicked");
		Game.Until(() => Shows("openChestSuccessInfo") && !Shows("tournamentScript") && Shows("GemsText  \"" + (gems + 10) + "\""));
		Assert.Null(game.Player.Tournament);
		Assert.Equal(cards + 10, game.Player.Cards.Sum(c => c.Count));
		Game.Tap("SubScreenPopUps", "OnCrossClicked");
	}

	/// <summary>Sets the server's record of the player's tournament entry; the client asks for the tournaments again.</summary>
	void Entry(Action<Player> change)
	{
		lock (Game.Server)
			change(game.Player);
		var old = MainApp.m_mainApp.tournamentInfo;
		MainApp.m_mainApp.GetTournamentList();
		Game.Until(() => MainApp.m_mainApp.tournamentInfo != old);
	}

	/// <summary>Sets the player's gems on the server, which pushes the money update.</summary>
	void Money(long gems)
	{
		lock (Game.Server)
			game.Player.Gems = gems;
		Game.Server.PushMoney(Game.Server.Sessions().First(s => s.Player == game.Player));
		Game.Until(() => Shows("GemsText  \"" + gems + "\""));
	}
}
