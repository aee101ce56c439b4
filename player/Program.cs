// Stands in for the Unity player: loads scene 0 and runs frames in real time, while typed lines stand in for
// touches and keys: "<object or component> <method> [argument]" calls a public method as a button would,
// "key <KeyCode>" presses a key (Escape is Android's back), "wait <seconds>" runs frames that long and
// "screen" prints what the screen shows. End of input quits once the lines before it have run.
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
		while (!lines.IsCompleted)
		{
			while (lines.TryTake(out string line))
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
		else if (w[0] == "wait" && w.Length > 1)
			Host.RunFor(double.Parse(w[1], CultureInfo.InvariantCulture));
		else if (w[0] == "key" && w.Length > 1 && Enum.TryParse(w[1], true, out KeyCode key))
			Host.PressKey(key);
		else if (w.Length < 2 || !Host.Send(w[0], w[1], w.Length > 2 ? w[2] : null))
			Console.WriteLine("no active " + w[0] + (w.Length > 1 ? " with " + w[1] : ""));
	}
}
