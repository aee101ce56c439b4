// A new player is shown the guided first battle from the start, plays it to its end against the
// simulated opponent and reaches the main menu; the server records the end, and the next start goes
// straight to the main menu.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EngineHost;
using NordaVel.NetworkInterface;
using NordaVel.UiScripts.GameScreens;
using Xunit;

public class TutorialTests
{
	[Fact]
	public void NewPlayerPlaysTheTutorialToTheMenuAndIsNotShownItAgain()
	{
		var steps = XDocument.Load(Game.Server.DataFile).Root.Element("gamestuff").Elements("tutorial")
			.Select(t => ((string)t.Element("tut_event"), (string)t.Element("tut_msg"))).ToList();
		string device = "tut-" + Guid.NewGuid().ToString("N").Substring(0, 8), data = Path.Combine(Path.GetTempPath(), "game-tests", device);
		try {
			Start(device, data);
			foreach (var (step, message) in steps) {
				Game.Until(() => Host.Screen().Contains("messageText  \"" + message + "\""), 60);
				switch (step) {
				case "SELECT_CARDS":
					for (int i = 1; i <= 3; i++)
						Game.Tap("card" + i, "OnMouseDown");
					Game.Tap("building2", "OnMouseUp");
					Game.Until(() => Host.Screen().Contains("myScoreText  \"1\""), 60);
					break;
				case "SPELL_DEPLOYEMENT_LEARN":
					Game.Until(() => Host.Screen().Contains("(Clone)200"));   // the opponent's first unit (Tutorial's card ids start at 200)
					Assert.True(Host.Drag("spellItem1", "building2"));
					break;
				default:
					Game.Tap("TutorialUI", "OnScreenTouched");
					break;
				}
			}
			Game.Until(() => GameInitializer.Instance && GameInitializer.Instance.mainPanel.activeInHierarchy, 40);
			Assert.True(Game.Server.Players[MainApp.m_mainApp.CurrentUser.FriendJid.Node].TutorialDone);

			Start(device, data);
			Game.Until(() => GameInitializer.Instance && GameInitializer.Instance.mainPanel.activeInHierarchy, 30);
			Assert.Empty(MainApp.m_mainApp.m_gameStuffData.tutorialData);
			Assert.Null(Host.Find<TutorialUI>());
		} finally {
			Stop();
		}
	}

	/// <summary>Starts the game as the player does, for a device that has not played the tutorial.</summary>
	static void Start(string device, string dataPath)
	{
		Stop();
		Host.DeviceId = device;
		Host.DataPath = dataPath;
		Scenes.Register();
		Host.Start();
	}

	/// <summary>Logs out (as Game.Dispose does) before the objects go.</summary>
	static void Stop()
	{
		if (MainApp.m_mainApp) {
			MainApp.m_mainApp.DoLogout(true);
			Host.RunUntil(() => MainApp.m_mainApp.isLoggedOut(), 10);
		}
		Host.Reset();
	}
}
