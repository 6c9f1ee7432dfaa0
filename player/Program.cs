using System;
using UnityEngine;

/// <summary>
/// The game's start, doing the engine host's part: it loads the first scene (levelMenu, or the one
/// named), then runs one typed command a line from standard input, and quits at the end of input.
/// Saved progress is kept in PlayerPrefs.txt in the working directory.
/// </summary>
static class Program
{
	static void Main(string[] args)
	{
		Host.Reset("PlayerPrefs.txt");
		Scenes.Register();
		Host.LoadLevel(args.Length > 0 ? args[0] : "levelMenu");
		Host.Frame();
		string line;
		while ((line = Console.ReadLine()) != null) Commands.Run(line);
	}
}
