// Stands in for the Unity player: loads scene 0 and runs frames in real time, while typed lines stand in for
// touches and keys: "<object or component> <method> [argument]" calls a public method as a button would,
// "key <KeyCode>" presses a key (Escape is Android's back), "drag <object> <target>" drags the object onto the target
// object, "wait <seconds>" runs frames that long and
// "screen" prints what the screen shows, "log" what the device did outside the screen (shares, pages opened,
// store and Facebook dialogs). End of input quits once the lines before it have run.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using EngineHost;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		Host.Start();
		var lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		// Application.Quit (the exit dialog) ends the player as it ends the app.
		while (!lines.IsCompleted && !Host.Log.Contains("quit"))
		{
			while (!Host.Log.Contains("quit") && lines.TryTake(out string line))
				Run(line.Trim());
			Host.RunFor(0.1);
		}
	}

	static void Run(string line)
	{
		string[] w = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0)
			return;
		if (w[0] == "screen")
			Console.Write(Host.Screen());
		else if (w[0] == "log")
			Console.WriteLine(string.Join("\n", Host.Log));
		else if (w[0] == "wait" && w.Length > 1)
			Host.RunFor(double.Parse(w[1], CultureInfo.InvariantCulture));
		else if (w[0] == "key" && w.Length > 1 && Enum.TryParse(w[1], true, out KeyCode key))
			Host.PressKey(key);
		else if (w[0] == "drag" && w.Length > 2)
		{
			if (!Host.Drag(w[1], w[2]))
				Console.WriteLine("no active " + w[1] + " or " + w[2]);
		}
		else if (w.Length < 2 || !Host.Send(w[0], w[1], w.Length > 2 ? w[2] : null))
			Console.WriteLine("no active " + w[0] + (w.Length > 1 ? " with " + w[1] : ""));
	}
}
