/*
 * Runs one typed line against the game through Host. Click and drag find objects by path, wait
 * until cameras and targets stop moving, then press, optionally move, and release the mouse over
 * the target, one frame per step. Key, scroll and type feed one input and advance one frame. Wait
 * advances frames, and show prints the scene's texts or the state of one object. Each input is
 * followed by Host.Frame, so the game sees it before the next step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>Turns typed commands into mouse and keyboard input for the frames it runs, and shows the scene.</summary>
public static class Commands
{
	const int DragFrames = 10;

	public static void Run(string line)
	{
		// The line splits at the first space only, so "type hello world" keeps "hello world" as
		// one argument.
		string[] words = line.Trim().Split(new[] { ' ' }, 2);
		string arg = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "": break;
			case "click": Press(arg, 0, 0); break;
			case "drag":
				// A drag argument is a path followed by a world offset, for example "Slider 2 0";
				// because it splits on spaces, the path cannot contain one.
				string[] d = arg.Split(' ');
				Press(d[0], Num(d[1]), Num(d[2]));
				break;
			case "key":
				KeyCode key;
				if (!Enum.TryParse(arg, out key)) Host.Output("unknown key: " + arg);
				Host.PressKey(key);
				Host.Frame();
				break;
			case "scroll":
				Host.Scroll(Num(arg));
				Host.Frame();
				break;
			case "type":
				Host.Type(arg);
				Host.Frame();
				break;
			case "wait": Wait(Num(arg)); break;
			case "show": Show(arg); break;
			default: Host.Output("unknown command: " + line); break;
		}
	}

	static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static void Wait(float seconds)
	{
		// Each frame counts as 0.02 seconds, so "wait 1" runs 50 frames.
		for (int i = 0; i < Math.Round(seconds / 0.02f); i++) Host.Frame();
	}

	static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	/// <summary>The objects a path names: its last names, each a child of the one before.</summary>
	static IEnumerable<GameObject> Find(string path)
	{
		// Matches the whole path or a tail made of whole names: "Score" finds HUD/Score and also
		// StartPanel/Star1/Score, while "core" finds neither.
		return Host.Objects.Where(g => PathOf(g.transform) == path || PathOf(g.transform).EndsWith("/" + path));
	}

	// presses over the object, moves the pointer dx, dy world units over several frames, and releases
	static void Press(string path, float dx, float dy)
	{
		List<GameObject> found = Find(path).Where(g => g.activeInHierarchy).ToList();
		// Settling comes first, so the screen point is taken where the target has come to rest.
		Settle(found);
		foreach (GameObject go in found.Where(g => g && g.activeInHierarchy))
		{
			Collider target = go.GetComponent<Collider>() ?? go.GetComponentInChildren<Collider>();
			if (!target) continue;
			// Cameras are tried from the highest depth down, so an overlay camera is tried before
			// the main one. The first camera that sees the target does the whole press and ends
			// the command.
			foreach (Camera cam in ((Camera[])UnityEngine.Object.FindObjectsOfType(typeof(Camera))).Where(c => c.enabled).OrderByDescending(c => c.depth))
			{
				Vector3 p = cam.WorldToScreenPoint(target.transform.position);
				p.z = 0;
				RaycastHit hit;
				if (!cam.pixelRect.Contains(p)) continue;
				// The ray must hit this very collider. A target covered by another collider, or
				// outside this camera's viewport, is left for the next camera.
				if (!Physics.Raycast(cam.ScreenPointToRay(p), out hit, float.MaxValue) || hit.collider != target) continue;
				// Converts world units to pixels for an orthographic camera: a 600-pixel-high view
				// with size 5 gives 60 pixels per unit, so dx 1 moves the pointer 60 pixels.
				float perUnit = cam.pixelRect.height / (2 * cam.orthographicSize);
				Vector3 move = new Vector3(dx * perUnit, dy * perUnit, 0);
				Host.SetMouse(p, true, true, false);
				Host.Frame();
				if (move != Vector3.zero)
				{
					for (int i = 1; i <= DragFrames; i++)
					{
						// The pointer covers a tenth of the offset each frame and reaches the full
						// offset on the tenth frame.
						Host.SetMouse(p + move * ((float)i / DragFrames), false, true, false);
						Host.Frame();
					}
				}
				Host.SetMouse(p + move, false, false, true);
				Host.Frame();
				return;
			}
		}
		Host.Output("cannot click " + path);
	}

	/// <summary>Waits, as a person would, while the cameras or the targets are still gliding to a new spot (a second at most).</summary>
	static void Settle(List<GameObject> targets)
	{
		for (int i = 0; i < 50; i++)
		{
			Camera[] cams = (Camera[])UnityEngine.Object.FindObjectsOfType(typeof(Camera));
			Func<Vector3[]> spots = () => cams.Select(c => c.transform.position + new Vector3(c.rect.x, c.rect.y, 0)).Concat(targets.Select(t => t.transform.position)).ToArray();
			Vector3[] before = spots();
			Host.Frame();
			// The camera's viewport origin is added to its position, so a viewport that is sliding
			// also counts as movement; the loop returns once nothing moved more than 0.003 units
			// in a frame.
			if (spots().Select((p, n) => (p - before[n]).magnitude).DefaultIfEmpty().Max() < 0.003f) return;
		}
	}

	static string Escape(string s) { return s.Replace("\n", "\\n"); }

	static void Show(string path)
	{
		if (path == "")
		{
			Host.Output("scene: " + Application.loadedLevelName);
			foreach (GameObject g in Host.Objects.Where(g => g.activeInHierarchy && g.GetComponent<TextMesh>()))
				Host.Output(PathOf(g.transform) + ": " + Escape(g.GetComponent<TextMesh>().text));
			return;
		}
		// When a path names several objects, an active one is preferred.
		GameObject go = Find(path).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();
		if (go == null)
		{
			Host.Output(path + ": not found");
			return;
		}
		string line = path + ": " + (go.activeInHierarchy ? "active" : "inactive") + " pos=" + go.transform.position;
		if (go.renderer) line += " renderer=" + (go.renderer.enabled ? "on" : "off") + " material=" + (go.renderer.sharedMaterial ? go.renderer.sharedMaterial.name : "none");
		if (go.animation && go.animation.isPlaying) line += " animation=" + go.animation.Cast<AnimationState>().First(s => go.animation.IsPlaying(s.name)).name;
		if (go.GetComponent<TextMesh>()) line += " text=" + Escape(go.GetComponent<TextMesh>().text);
		Host.Output(line);
	}
}
