// The main menu's free, crown and won chests, opened and unlocked through the stand-in
// server. Winning a chest, winning crowns or waiting out an unlock can't be done here, so those
// tests set the server's record and have the client ask for its chest info again, as at a start.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using EngineHost;
using GameServer;
using NordaVel.NetworkInterface;
using Xunit;

public class ChestTests : IClassFixture<Game>
{
	readonly Game game;

	public ChestTests(Game game) { this.game = game; }

	[Fact]
	public void FreeChestOpensAndRestartsItsTimer()
	{
		long coins = game.Player.Coins;
		int cards = game.Player.Cards.Sum(c => c.Count);
		Game.Tap("freeChest", "onUnlockChestClick");
		Game.Until(() => Host.Screen().Contains("ChipsText  \"" + (coins + 20) + "\"") && Host.Screen().Contains("m_unlockTimeText  \"3H 59M\""));
		Assert.Contains("valueIncremented  \"+ 20\"", Host.Screen());
		Assert.Equal(cards + 3, game.Player.Cards.Sum(c => c.Count));
		Game.Tap("SubScreenPopUps", "OnCrossClicked");

		// The next chest info sets the device's notification for the free chest's new timer.
		MainApp.m_mainApp.getChestInfo();
		Game.Until(() => Host.Log.Any(l => Regex.IsMatch(l, @"setLocalNotification \d+ 1439\d Free Chest")));
	}

	[Fact]
	public void CrownChestOpensOnceEnoughCrownsAreWon()
	{
		Change(p => p.Crowns = 10);
		Game.Until(() => Host.Screen().Contains("m_CrownWonText  \"10 / 10\""));
		long coins = game.Player.Coins;
		Game.Tap("crownChest", "onUnlockChestClick");
		Game.Until(() => Host.Screen().Contains("m_timerText  \"23H 59M\""));
		Assert.Contains("valueIncremented  \"+ 100\"", Host.Screen());
		Assert.Equal(0, game.Player.Crowns);
		Assert.Equal(coins + 100, game.Player.Coins);
		Game.Tap("SubScreenPopUps", "OnCrossClicked");
	}

	[Fact]
	public void WinChestStartsUnlocking()
	{
		Won(2, "silver", "locked");
		Game.Tap("winChest2", "onUnlockChestClick");
		Game.Tap("winningChestInfoDialog", "onUnlockChestClick");
		Game.Until(() => Slot(2).Contains("unlockingChest") && Slot(2).Contains("timeRemainingText  \"2H 59M\""));
		Chest chest = game.Player.Chests.Single(c => c.Slot == 2);
		Assert.Equal("unlocking", chest.State);
		Assert.InRange((chest.Ready - DateTime.UtcNow).TotalSeconds, 10700, 10800);
	}

	[Fact]
	public void WinChestOpensNowWithGemsOrAsksToBuyGems()
	{
		Won(3, "silver", "locked");
		Change(p => p.Gems = 10);
		Game.Tap("winChest3", "onUnlockChestClick");
		Game.Tap("winningChestInfoDialog", "onOpenNowClick");
		Game.Until(() => Host.Screen().Contains("HeadingText  \"Buy Gems\""));
		Game.Tap("DialogManager", "OnCancelPressed");

		Change(p => p.Gems = 100);
		long coins = game.Player.Coins;
		Game.Tap("winChest3", "onUnlockChestClick");
		Game.Tap("winningChestInfoDialog", "onOpenNowClick");
		Game.Until(() => Host.Screen().Contains("GemsText  \"82\"") && Slot(3).Contains("SlotText"));
		Assert.Equal(coins + 50, game.Player.Coins);
		Assert.DoesNotContain(game.Player.Chests, c => c.Slot == 3);
		Game.Tap("SubScreenPopUps", "OnCrossClicked");
	}

	[Fact]
	public void UnlockedWinChestOpens()
	{
		Won(4, "wooden", "unlocking", DateTime.UtcNow);
		long coins = game.Player.Coins, gems = game.Player.Gems;
		Game.Tap("winChest4", "onUnlockChestClick");
		Game.Until(() => Host.Screen().Contains("ChipsText  \"" + (coins + 20) + "\"") && Slot(4).Contains("SlotText"));
		Assert.Equal(gems, game.Player.Gems);
		Assert.DoesNotContain(game.Player.Chests, c => c.Slot == 4);
		Game.Tap("SubScreenPopUps", "OnCrossClicked");
	}

	/// <summary>Changes the server's record of the player and pushes the money update a change sends.</summary>
	void Change(Action<Player> change)
	{
		lock (Game.Server)
			change(game.Player);
		Game.Server.PushMoney(Game.Server.Sessions().First(s => s.Player == game.Player));
	}

	/// <summary>Puts a won chest in a slot of the server's record; the client asks for its chest info again.</summary>
	void Won(int slot, string type, string state, DateTime ready = default)
	{
		lock (Game.Server)
		{
			game.Player.Chests.RemoveAll(c => c.Slot == slot);
			game.Player.Chests.Add(new Chest { Slot = slot, Type = type, Arena = 1, State = state, Ready = ready });
		}
		MainApp.m_mainApp.getChestInfo();
		Game.Until(() => Slot(slot).Contains(state == "locked" ? "lockedChest" : "openChest"));
	}

	/// <summary>What a won-chest slot shows.</summary>
	static string Slot(int slot)
	{
		string[] lines = Host.Screen().Split('\n');
		int i = Array.FindIndex(lines, l => l.Trim() == "winChest" + slot);
		if (i < 0)
			return "";
		int indent = lines[i].Length - lines[i].TrimStart().Length;
		return string.Join("\n", lines.Skip(i + 1).TakeWhile(l => l.Length - l.TrimStart().Length > indent));
	}
}
