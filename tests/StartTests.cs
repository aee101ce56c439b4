// The game logs in automatically as a guest and reaches the main menu.
using System.IO;
using EngineHost;
using Xunit;

public class StartTests
{
	[Fact]
	public void GuestReachesTheMainMenuAndKeepsItsAccount()
	{
		using var game = new Game();
		string name = MainApp().CurrentUser.FriendName;
		Game.Until(() => Host.Screen().Contains("ChipsText  \"" + game.Player.Coins + "\""));
		Assert.Contains("GemsText  \"" + game.Player.Gems + "\"", Host.Screen());
		Assert.Contains("NameText  \"" + name + " ( Lvl 1 )\"", Host.Screen());
		// Start-up cancels every notification, then sets the daily reminder again.
		Assert.True(Host.Log.FindLastIndex(l => l.StartsWith("notification: setLocalNotification 111 ")) > Host.Log.FindLastIndex(l => l == "notification: CancelAll"));

		game.Start(game.Device, Path.Combine(Path.GetTempPath(), "game-tests", game.Device));
		Assert.Equal(name, MainApp().CurrentUser.FriendName);

		game.Start("other-" + game.Device, Path.Combine(Path.GetTempPath(), "game-tests", "other-" + game.Device));
		Assert.NotEqual(name, MainApp().CurrentUser.FriendName);
	}

	static NordaVel.NetworkInterface.MainApp MainApp() => NordaVel.NetworkInterface.MainApp.m_mainApp;
}
