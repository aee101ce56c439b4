// Starts the game the way the player does, for the job tests: the stand-in server in the test
// process on the port the client's code names, scene 0 built by player/Scenes, and a new guest
// (its own device id and data folder) logged in until the main menu shows.
using System;
using System.IO;
using EngineHost;
using NordaVel.NetworkInterface;
using NordaVel.UiScripts.GameScreens;
using Xunit;

public class Game : IDisposable
{
	public static readonly GameServer.Server Server = new GameServer.Server();
	public readonly string Device = "test-" + Guid.NewGuid().ToString("N").Substring(0, 8);

	static Game()
	{
		Server.Start(5222);
	}

	public Game()
	{
		Start(Device, Path.Combine(Path.GetTempPath(), "game-tests", Device));
	}

	/// <summary>Builds scene 0 for this device and data folder and waits for the main menu.</summary>
	public void Start(string device, string dataPath)
	{
		Dispose();
		Host.DeviceId = device;
		Host.DataPath = dataPath;
		// A device that has played the guided first battle (the server gives it to every new player).
		UnityEngine.PlayerPrefs.SetInt(GameConst.showTutorialPlayerPref, 1);
		Scenes.Register();
		Host.Start();
		Assert.True(Host.RunUntil(() => GameInitializer.Instance && GameInitializer.Instance.mainPanel.activeInHierarchy, 30), "main menu\n" + Host.Screen());
	}

	/// <summary>The server's record of this player.</summary>
	public GameServer.Player Player => Server.Players[MainApp.m_mainApp.CurrentUser.FriendJid.Node];

	/// <summary>Calls a public method as a button would, then runs frames until the condition holds.</summary>
	public static void Tap(string target, string method, string argument = null)
	{
		Assert.True(Host.Send(target, method, argument), "no active " + target);
	}

	public static void Until(Func<bool> condition, double seconds = 15)
	{
		Assert.True(Host.RunUntil(condition, seconds), Host.Screen());
	}

	public void Dispose()
	{
		// Logged out, with the network off so that the game does not log in again, before the
		// objects go: no late reply reaches a destroyed scene. The sign-in services forget too.
		Host.NetworkAvailable = false;
		if (MainApp.m_mainApp)
		{
			MainApp.m_mainApp.DoLogout(true);
			Host.RunUntil(() => MainApp.m_mainApp.isLoggedOut(), 10);
		}
		Host.Reset();
		Host.NetworkAvailable = true;
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		Facebook.Unity.FB.LogOut();
	}
}
