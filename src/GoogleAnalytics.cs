/*
 * Sends game events to Google Analytics by calling the page's JavaScript "_gaq.push" with
 * "_trackEvent", the fixed category, the action, an optional label and an optional integer value.
 * Calls need init to have created instance first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GoogleAnalytics
{
  private const string ANALYTICS_CATEGORY = "SoccerDrop";

  public static GoogleAnalytics instance = null; // Singleton

  public static void init() {
    if (instance == null) {
        instance = new GoogleAnalytics();
    }
  }
    
  public void track (string action) {
    var args = new List<string>{ action };
    callGoogleAnalytics (args);
  }

 
  public void track (string action, string label) {
    var args = new List<string>{ action, label};
    callGoogleAnalytics (args);
  }
	
  public void track (string action, string label, int val) {
    var args = new List<string>{ action, label };
    callGoogleAnalytics (args, val);
  }
	
  private void callGoogleAnalytics (List<string> args, int? val = null){
    // Arguments follow the legacy ga.js event order: command, category, then action, label and
    // value.
    ArrayList argsAsObject = new ArrayList {"_trackEvent", ANALYTICS_CATEGORY};

    foreach (string s in args) {
      argsAsObject.Add(s);
    }
    	
    if (val.HasValue) {
      argsAsObject.Add(val);
    }

    Application.ExternalCall("_gaq.push", argsAsObject);
    Debug.Log("Analytics: " + string.Join(", ", args.ToArray()) + (val.HasValue ? ", " + val : ""));
  }
}
