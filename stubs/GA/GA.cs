// Stand-in for the analytics SDK (nothing serves it): it keeps the area and prints each design event.
using UnityEngine;

public static class GA
{
	public static class SettingsGA
	{
		/// <summary>A setting, empty by default.</summary>
		public static string GameKey = string.Empty;
		public static void SetCustomArea(string customArea) { Area = customArea; }
		internal static string Area { get; private set; } = string.Empty;
	}

	public static class API
	{
		public static class Design
		{
			public static void NewEvent(string eventName) { Debug.Log("GA: " + eventName + " (area " + SettingsGA.Area + ")"); }
			public static void NewEvent(string eventName, float eventValue) { Debug.Log("GA: " + eventName + " " + eventValue + " (area " + SettingsGA.Area + ")"); }
		}
	}
}
