/*
 * Test base that resets the shared Host, loads a scene with preset prefs and runs text commands
 * against it while capturing all output in Out. Host is static, so the assembly attribute runs the
 * tests one at a time, and Dispose sends output back to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the player's scenes with prefs in memory and drives them with its commands.</summary>
public abstract class Play : IDisposable
{
	protected readonly List<string> Out = new List<string>();

	protected Play()
	{
		// The Host is reset before Out takes the output, so each test starts with an empty log.
		Host.Reset(null);
		Host.Output = Out.Add;
		Scenes.Register();
	}

	public void Dispose() { Host.Output = Console.WriteLine; }

	protected void Start(string scene, params string[] prefs)
	{
		// Each pref is "name=value" with an integer value, and all of them are set before the
		// scene loads.
		foreach (string p in prefs) PlayerPrefs.SetInt(p.Split('=')[0], int.Parse(p.Split('=')[1]));
		Host.LoadLevel(scene);
		Host.Frame();
	}

	protected void Do(params string[] commands)
	{
		foreach (string c in commands) Commands.Run(c);
	}

	/// <summary>What `show PATH` prints.</summary>
	protected string Show(string path)
	{
		Commands.Run("show " + path);
		// The show command's line is the newest one in Out.
		return Out.Last();
	}

	/// <summary>Runs frames until the condition holds, for at most the seconds given.</summary>
	protected static void Until(Func<bool> condition, float seconds)
	{
		// Counts each frame as 0.02 seconds, so one second allows up to 50 frames; the assert
		// rechecks the condition after the last one.
		for (int i = 0; i < seconds / 0.02f && !condition(); i++) Host.Frame();
		Assert.True(condition());
	}

	/// <summary>
	/// First throws when no object has the name.
	/// </summary>
	protected static GameObject Find(string name) { return Host.Objects.First(g => g.name == name); }
	/// <summary>
	/// Single throws unless exactly one component of that type exists.
	/// </summary>
	protected static T One<T>() where T : Component { return (T)UnityEngine.Object.FindObjectsOfType(typeof(T)).Single(); }

	protected static object Field(object o, string name)
	{
		return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);
	}

	protected int Count(string line) { return Out.Count(l => l == line); }
}
