/*
 * Keeps one object across scene loads that holds team materials, colours, music and menu state,
 * reached through the static Instance. The first instance to wake claims Instance, sets the window
 * size, starts analytics and survives loads. Later copies destroy themselves. Start plays the
 * first track and picks the player's colour and material by index. Update eases the music toward
 * volumeDest, and OnGUI shows errorstring while showError is set.
 */
using UnityEngine;
using System.Collections;

public class PersistantValues : MonoBehaviour {
	
	public static PersistantValues Instance { get; private set;}
	public Material[] allTeamMaterials;	
	public Material[] allGoalieMaterials;
	public Material[] allGoalieSkins;
	
	
	public Color[] allTeamColors;
	public AudioClip[] music;
	
	public int levelCount = 20;
	
	/// <summary>
	/// NonSerialized keeps these public fields out of scene data, so each run starts from the code
	/// defaults.
	/// </summary>
	[System.NonSerialized]
	public float lastSlide, nextSlide;
	
	[System.NonSerialized]
	public bool levelMenu;
	
	[System.NonSerialized]
	public float volumeDest, volumeValue;
	
	/// <summary>
	/// Indexes both allTeamColors and allTeamMaterials, so both arrays need an entry there.
	/// </summary>
	[System.NonSerialized]
	public int playerTeamColorIndex;
	
	[System.NonSerialized]
	public Color playerTeamColor = Color.blue;
	
	[System.NonSerialized]
	public Material playerTeamMaterial;				// all the peg materials
	
	[System.NonSerialized]
	public string[] teamNames = new string[6]{"Blue", "Red", "Green", "Yellow", "Black", "White"};		// give the teams actual names
	
	[System.NonSerialized]
	public string errorstring = "GA Errors:";
	
	public bool showError;
	public bool errorShown;
	
	void Awake () {
		// Returning stops a duplicate from setting the resolution or sending another start event.
		if (Instance != null && Instance != this) {
	       	Destroy (gameObject);
			return;
		}
    	else {
			
			Instance = this;
		}
		Screen.SetResolution(550, 600, false);
		
		GoogleAnalytics.init();
		
        DontDestroyOnLoad (gameObject);
		
		GoogleAnalytics.instance.track("game_Start");
		GA.SettingsGA.SetCustomArea("Menu");
		GA.API.Design.NewEvent("game_start");
		errorstring = errorstring + "\nSending to gamekey " + GA.SettingsGA.GameKey;
	}
	
	void Start () {
		audio.clip = music[0];
		audio.Play();
		playerTeamColor = allTeamColors[playerTeamColorIndex];
		playerTeamMaterial = allTeamMaterials[playerTeamColorIndex];
		
		volumeValue = 0.8f;
		
		EnableLog();
	}
	
	
	void Update(){
		// Closes 1% of the remaining gap each frame.
		audio.volume = Mathf.Lerp(audio.volume , volumeDest, 0.01f);
	}
	public void EnableLog(){
	}
	
	/// <summary>
	/// After 5 seconds it hides the label and resets the text.
	/// </summary>
	IEnumerator ErrorLog(){
		yield return new WaitForSeconds(5);
		showError = false;
		errorstring = "GA Errors:";
	}
	
	void OnGUI(){
		if(showError){
			GUI.color = Color.black;
			
			// Black text one pixel down and right, then white on top, gives a drop shadow.
			GUI.Label(new Rect(6, 21, 500, 600), errorstring);
			
			GUI.color = Color.white;
			GUI.Label(new Rect(5, 20, 500, 600), errorstring);
		}
	}
	void OnApplicationQuit () {
	}
}
