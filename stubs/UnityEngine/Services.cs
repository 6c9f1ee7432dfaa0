// Stand-in for the Unity engine's services: time, input, scenes, saved prefs, screen, logging, GUI and the web page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1, fixedDeltaTime = 0.02f;
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public enum KeyCode { None, Escape }

	/// <summary>Each event lasts one frame; the host sets them before the frame runs.</summary>
	public static class Input
	{
		public static Vector3 mousePosition { get; internal set; }
		internal static bool down, held, up;
		internal static KeyCode key;
		internal static float scroll;
		internal static string typed = string.Empty;

		/// <summary>
		/// Only button 0 can read as pressed here, while Unity reports every mouse button.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyDown(KeyCode k) { return key == k && k != KeyCode.None; }
		public static float GetAxisRaw(string axis) { return axis == "Mouse ScrollWheel" ? scroll : 0; }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel { get; internal set; }
		public static void LoadLevel(string name) { Host.pendingLevel = name; }

		public static void ExternalCall(string functionName, params object[] args)
		{
			List<string> flat = new List<string>();
			foreach (object a in args)
			{
				if (a is IList && !(a is string)) flat.AddRange(((IList)a).Cast<object>().Select(o => "" + o));
				else flat.Add("" + a);
			}
			// The call is only printed, whereas Unity runs the named function in the web page that
			// hosts the player.
			Host.Print("ExternalCall: " + functionName + "(" + string.Join(", ", flat) + ")");
		}
	}

	/// <summary>Ints by key, a missing key reading 0; kept in a file when the host names one.</summary>
	public static class PlayerPrefs
	{
		internal static Dictionary<string, int> values = new Dictionary<string, int>();
		internal static string file;

		internal static void Load(string path)
		{
			file = path;
			values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] kv = line.Split('=');
				int v;
				if (kv.Length == 2 && int.TryParse(kv[1].Trim(), out v)) values[kv[0].Trim()] = v;
			}
		}

		public static int GetInt(string key) { int v; return values.TryGetValue(key, out v) ? v : 0; }

		public static void SetInt(string key, int value)
		{
			values[key] = value;
			// Each SetInt rewrites the whole file at once, whereas Unity writes prefs to disk on
			// quit or on PlayerPrefs.Save.
			if (file != null) File.WriteAllLines(file, values.Select(kv => kv.Key + "=" + kv.Value));
		}
	}

	public static class Screen
	{
		public static int width { get; private set; } = 550;
		public static int height { get; private set; } = 600;
		/// <summary>
		/// The new size applies at once, whereas Unity switches resolution only when the current
		/// frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Print("" + message); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

	public static class QualitySettings
	{
		static int level = 2;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}

	public static class LayerMask
	{
		/// <summary>
		/// Only one layer name is known here, where Unity looks names up among the project's
		/// layers.
		/// </summary>
		public static int NameToLayer(string layerName) { return layerName == "Spectators" ? 10 : -1; }
	}

	public static class GUI
	{
		public static GUISkin skin;
		public static Color color = Color.white;
		public static void Label(Rect position, string text) { }
		public static void FocusControl(string name) { }
		public static void SetNextControlName(string name) { }

		/// <summary>Returns the text plus what was typed this frame.</summary>
		public static string TextField(Rect position, string text, string style)
		{
			string t = text + Input.typed;
			Input.typed = string.Empty;
			return t;
		}
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, "" + i); }
	}

	/// <summary>A real HTTP POST of the form to the URL resolved against the page address (PAGE_URL).</summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		internal System.Threading.Tasks.Task task;
		public string error, text = string.Empty;
		public bool isDone { get { return task.IsCompleted; } }

		public WWW(string url, WWWForm form)
		{
			string page = Environment.GetEnvironmentVariable("PAGE_URL");
			Uri address = new Uri(new Uri(string.IsNullOrEmpty(page) ? "http://localhost:8080/" : page), url);
			task = Post(address, form);
		}

		async System.Threading.Tasks.Task Post(Uri address, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = await client.PostAsync(address, new FormUrlEncodedContent(form.fields));
				text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
	}
}
