// Starts the game with the stand-in engine and takes typed commands, one a line, until its input ends:
// wait S, tap NAME, press NAME, show and restart. --amazon builds the Amazon scene; --server-down
// leaves the game's server unreachable.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		bool amazonBuild = args.Contains("--amazon");
		GameServer server = Scene.StartServer();
		if (args.Contains("--server-down"))
			server.Stop();
		Scene scene = new Scene(amazonBuild);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#"))
				continue;
			Console.WriteLine("> " + line.Trim());
			string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
			switch (words[0])
			{
				case "wait":
					Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
					break;
				case "tap":
					if (!scene.Tap(argument))
						Console.WriteLine("Nothing active named " + argument);
					break;
				case "press":
					scene.Press(argument);
					break;
				case "show":
					foreach (string text in Scene.Texts())
						Console.WriteLine(text);
					break;
				case "restart":
					scene = new Scene(amazonBuild);
					break;
				default:
					Console.WriteLine("Commands: wait S, tap NAME, press NAME, show, restart");
					break;
			}
		}
		server.Stop();
	}
}
