/*
 * Drives the main menu scene by moving one camera between four fixed screens and handling clicks
 * on each screen through raycasts against collider names. Start reads saved settings and per-level
 * progress from PlayerPrefs, then sets the sliders, quality buttons and colour buttons to match.
 * Update runs every frame: it eases the fader, camera, level list and highlighted button toward
 * their targets, then handles input for whichever screen is current. The screen index, the reset
 * confirmation flag and the slider drag flags are shared across frames. Choosing a level or the
 * credits fades to black and loads a scene after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour {

	/// <summary>
	/// Keyed by each child Transform of levels, so a raycast hit on a level button can be used
	/// directly as the lookup key.
	/// </summary>
	Dictionary<Transform, Progress> levelProgress;

	public Transform levels, levelSlider, volumeSlider, musicSlider;
	public Transform polyBall, polyBallSpawner;
	public GameObject theBall;
	public TextMesh resetText;
	public Material starOn, starOff, buttonOn, buttonOff, buttonColorOn, buttonColorOff;
	public Renderer[] colorButtons, qualityButtons;
	public Camera buttonCamera;

	public Animation[] menuCharacters;

	/// <summary>
	/// The level or pause button currently enlarged under the mouse; it is null when none is.
	/// </summary>
	Transform aimedButton;
	/// <summary>
	/// The colour the fader eases toward; it is set to black just before a scene load so the screen
	/// darkens during the delay in WaitLoad.
	/// </summary>
	Color faderDest = new Color(0, 0, 0, 0);
	public Renderer fader;

	List<GameObject> previewCharacters;

	/// <summary>
	/// resetting makes Reset Progress take two clicks: the first asks for confirmation, and the
	/// second wipes progress.
	/// </summary>
	bool clickingLevelSlider, clickingVolumeSlider, clickingMusicSlider, resetting, canChooseBlack;
	int qualityLevel = 2;
	float levelSliderValue, levelSliderDest, volumeSliderValue, musicSliderValue;
	/// <summary>
	/// Indexed by the Menus constants, so Title sits at the origin, LevelSelect and Customise are
	/// 10 units apart along x, and Options is 10 units below.
	/// </summary>
	Vector3[] cameraLocations = { new Vector3(0,0,-5f), new Vector3(10f,0,-5f), new Vector3(20,0,-5f), new Vector3(0,-10,-5f) };	
	Rect buttonsRect;

	class Progress {
		public int Stars, Record;
		public bool Available;
	}

	struct Menus {
		public const int Title = 0, LevelSelect = 1, Customise = 2, Options = 3;
	}
	
	PersistantValues values;
	AudioManager sound;
	void Start () {

		GA.SettingsGA.SetCustomArea( "Menu" );

		values = PersistantValues.Instance;
		sound = AudioManager.Instance;

		values.volumeDest = 0;

		levelProgress = new Dictionary<Transform, Progress>();
		previewCharacters = new List<GameObject>();
		
		// Each menu character has its own time for its next idle variation, starting 4 to 8
		// seconds in, so the characters do not move in sync.
		nextMenuAnim = new float[menuCharacters.Length];	
		for(int i = 0; i < nextMenuAnim.Length; i++)
			nextMenuAnim[i] = Random.Range(4f,8f);
		
		GetProgress();
		// values.levelMenu decides whether the scene opens on the level list or on the title
		// screen.
		cameraPositionIndex = values.levelMenu ? Menus.LevelSelect : Menus.Title;
		
		volumeSliderValue = AudioListener.volume;
		// Slider travel is 4.75 local units, so a value of 0.6 puts the knob at x = 2.85.
		volumeSlider.localPosition = new Vector3(volumeSliderValue * 4.75f, volumeSlider.localPosition.y, volumeSlider.localPosition.z);
		
		musicSliderValue = values.volumeValue;
		musicSlider.localPosition = new Vector3(musicSliderValue * 4.75f, musicSlider.localPosition.y, musicSlider.localPosition.z);
		
		buttonCamera.enabled = true;
		// The button camera's normalized viewport is converted to pixels once here, so it can be
		// tested against Input.mousePosition.
		buttonsRect = new Rect(Screen.width * buttonCamera.rect.x, Screen.height * buttonCamera.rect.y, Screen.width * buttonCamera.rect.width, Screen.height * buttonCamera.rect.height);
		
		// The quality button at index 2 is switched off before the button for the current quality
		// level is lit, so exactly one of the quality buttons shows as on.
		qualityButtons[qualityLevel].material = buttonOff;
		qualityLevel = QualitySettings.GetQualityLevel();
		qualityButtons[qualityLevel].material = buttonOn;
		// Only a non-zero saved colour changes the colour buttons; with index 0 their materials
		// are left unchanged.
		if(values.playerTeamColorIndex != 0)
		{
			colorButtons[0].material = buttonColorOff;
			colorButtons[values.playerTeamColorIndex].material = buttonColorOn;
		}
		
		// Every animated object gets a random speed and start time so that looping scenery
		// animations are out of phase.
		GameObject[] allGos = (GameObject[])FindObjectsOfType(typeof(GameObject));
		foreach(GameObject go in allGos)
		{
			if(go.animation != null)
			{
				go.animation[go.animation.clip.name].speed = Random.Range(0.75f,1.25f);
				go.animation[go.animation.clip.name].time = Random.Range(0,go.animation[go.animation.clip.name].length);				
			}
			if(go.name == "Player01")
			{
				// Objects named Player01 take the saved team material and are kept in
				// previewCharacters so the Customise screen can recolour them.
				go.renderer.material = values.playerTeamMaterial;
				previewCharacters.Add(go);
			}
		}
	}
	
		
	/// <summary>
	/// Searches direct children only; when no child matches, it logs the miss and returns t itself,
	/// so the caller then acts on the parent.
	/// </summary>
	Transform GetChildByName(Transform t, string s)
	{
		foreach(Transform child in t)
		{
			if(child.name == s)
				return child;
		}
		print("Couldnt find child " + s + " of " + t);
		return t;
	}

	void GetProgress () {

		// lastLevel ends up as the highest unlocked level number, and it is used below to pick the
		// starting scroll position.
		lastLevel = 1;
		
		//Load all progress
		for (int i = 0; i < levels.childCount; i++) {
			Progress p = new Progress();
			// PlayerPrefs.GetInt gives 0 for a missing key, so a level with no save reads as zero
			// stars and a zero record.
			p.Stars = PlayerPrefs.GetInt(levels.GetChild( i ).name + "Stars");
			p.Record = PlayerPrefs.GetInt(levels.GetChild( i ).name + "Record");
			p.Available = false;

			levelProgress.Add( levels.GetChild( i ), p );

		}

		foreach (KeyValuePair<Transform, Progress> level in levelProgress) {
			//Check for available levels
			if (level.Key.name != "level1") {
				// Takes the number after the five-character prefix, so a button named level12
				// parses to 12.
				int levelNum = int.Parse(level.Key.name.Substring(5, level.Key.name.Length-5));
				// A level unlocks once the level before it has at least one star, so level12 is
				// available when level11 has Stars greater than 0.
				level.Value.Available = levelProgress[GetChildByName(levels, "level"+(levelNum - 1))].Stars > 0;
				if (level.Value.Available)
					if (levelNum > lastLevel)
						lastLevel = levelNum;
				if (level.Key.name == "level20") {
					if (level.Value.Stars > 0 ) {
						//Unlock the black shirt
						canChooseBlack = true;
						// This toggles the child renderers of colour button 4 rather than setting
						// them, so it reveals the black option only if they start in the opposite
						// state.
						foreach (Transform t in colorButtons[4].transform) {
							t.renderer.enabled = !t.renderer.enabled;
						}
						
					}
				}
			}
			else {
				level.Value.Available = true;
			}
			
			//Set the stars
			for (int i = 0; i < level.Value.Stars; i++) {
				// Lights Star1 up to StarN for N saved stars; the other stars keep the material
				// they already have.
				GetChildByName(level.Key, "Star"+(i+1)).renderer.material = starOn;
			}
			
			//The record
			GetChildByName(level.Key, "Record").GetComponent<TextMesh>().text = "Record: " + level.Value.Record;
			
			//Available buttons be glowin!
			if (level.Value.Available)
				level.Key.renderer.material = buttonOn;
			
		}
		
		// With no saved scroll, the list is aimed at the highest unlocked level: lastLevel 7 of 20
		// levels gives 6/19 ≈ 0.32.
		if(values.lastSlide == 0)
			levelSliderDest = (lastLevel-1) / ((float)values.levelCount-1);
		else
			levelSliderDest = values.nextSlide;
		
		// The slider starts from lastSlide and Update eases it toward levelSliderDest, which
		// animates the list scrolling to its target.
		levelSliderValue = values.lastSlide;
		levelSlider.localPosition = new Vector3(levelSlider.localPosition.x, -levelSliderValue * 2.47f, levelSlider.localPosition.z);
		buttonCamera.transform.localPosition = new Vector3(0,-levelSliderValue * values.levelCount,-8);
	}
	
	/// <summary>
	/// Zeroes the saved stars and records and resets the buttons, but level1 stays available and
	/// lit.
	/// </summary>
	void ResetProgress () {
		//Reset all progress
		for (int i = 0; i < levels.childCount; i++) {
			PlayerPrefs.SetInt(levels.GetChild( i ).name + "Stars", 0);
			PlayerPrefs.SetInt(levels.GetChild( i ).name + "Record", 0);
		}
		
		foreach (KeyValuePair<Transform, Progress> level in levelProgress) {
			//Update the stars
			for (int i = 1; i < 4; i++) {
				GetChildByName(level.Key, "Star"+i).renderer.material = starOff;
			}
			//And the records
			GetChildByName(level.Key, "Record").GetComponent<TextMesh>().text = "Record: 0";
			if (level.Key.name != "level1") {
				level.Value.Available = false;
				level.Key.renderer.material = buttonOff;
			}
		}

		levelSliderDest = 0;
	}
	
	IEnumerator WaitLoad(string s) {
		// The half-second delay lets the fader ease toward black before the scene changes.
		yield return new WaitForSeconds(0.5f);
		Application.LoadLevel(s);
	}
	
	int cameraPositionIndex;
	int lastLevel;
	float[] nextMenuAnim;

	// Update is called once per frame
	void Update () {
		
		float deltaTime = Time.deltaTime;
		
		// Each frame covers 10 × deltaTime of the remaining gap, which is about a sixth at 60 fps,
		// giving a fast ease-out.
		fader.material.color = Color.Lerp(fader.material.color, faderDest, deltaTime * 10);
		transform.position = Vector3.Lerp(transform.position, cameraLocations[cameraPositionIndex], deltaTime * 15);
		
		// The three axes use different frequencies, so the rotation pattern takes a long time to
		// repeat.
		polyBall.rotation = Quaternion.Euler(Mathf.Sin(Time.time * 0.02f) * 180, Mathf.Cos(Time.time * 0.2f) * 180, -Mathf.Sin(Time.time * 0.1f) * 180);
		// Slides the button viewport along with the main camera, so the level list only lines up
		// when the camera sits at cameraLocations[Menus.LevelSelect].
		buttonCamera.rect = new Rect(0.053f + (cameraLocations[Menus.LevelSelect].x - transform.position.x) / 6.3f, buttonCamera.rect.y, buttonCamera.rect.width, buttonCamera.rect.height);
		
		// The list follows the slider five times faster while it is being dragged, so the drag
		// feels direct while clicks and the scroll wheel stay smooth.
		levelSliderValue = Mathf.Lerp(levelSliderValue, levelSliderDest, deltaTime * (clickingLevelSlider ? 10 : 2));
		// The knob and the button camera share one 0..1 value: the knob moves 0 to -4.85 and the
		// camera moves 0 to -15.8 along y.
		levelSlider.localPosition = new Vector3(levelSlider.localPosition.x, -levelSliderValue * 4.85f, levelSlider.localPosition.z);
		buttonCamera.transform.localPosition = new Vector3(0.03f,-levelSliderValue * 15.8f,-8);

		for(int i = 0; i < nextMenuAnim.Length; i++)	
		{
			if(Time.time > nextMenuAnim[i])
			{
				// Random.Range with integers excludes its maximum, so this picks Idle1 through
				// Idle7; the queued Idle returns the character to its base loop afterwards.
				menuCharacters[i].CrossFade("Idle" + Random.Range(1,8),0.1f);
				menuCharacters[i].PlayQueued("Idle");
				nextMenuAnim[i] = Time.time + Random.Range(4f,10f);
			}
		}
		//random balls
		if(Time.frameCount % 60 == 0 && cameraPositionIndex == 0)
			Instantiate(theBall, polyBallSpawner.position + new Vector3(Random.Range(-3.0f,3.0f),0,0), Random.rotation);
		
		if(aimedButton)
		{
			aimedButton.localScale = Vector3.Lerp(aimedButton.localScale, new Vector3(1.15f,1.15f,1), deltaTime * 10);
			aimedButton.localPosition = Vector3.Lerp(aimedButton.localPosition, new Vector3(aimedButton.localPosition.x,aimedButton.localPosition.y,-0.2f), deltaTime * 10);
		}
		
		//Raycast all the things!
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		//LEVEL SELECT!
		if(cameraPositionIndex == Menus.LevelSelect) {
			Ray buttonRay = new Ray();
			// buttonRay is set only when the mouse is inside the button viewport; the raycasts
			// below repeat that check before using it.
			if(buttonsRect.Contains(Input.mousePosition))
				buttonRay = buttonCamera.ScreenPointToRay(Input.mousePosition);
			//Are we looking at a button?
			if (buttonsRect.Contains(Input.mousePosition) && Physics.Raycast(buttonRay, out hit, 100f)) {
				if (hit.transform != aimedButton) {
					if (aimedButton) {
						aimedButton.localScale = Vector3.one;
						aimedButton.localPosition = new Vector3(aimedButton.localPosition.x, aimedButton.localPosition.y, 0);
					}
					// Every collider the button camera can hit must be a key in levelProgress;
					// locked levels are never highlighted.
					if (levelProgress[hit.transform].Available)
						aimedButton = hit.transform;
				}
			}
			else {
				//Unhighlight button if we're not.
				if (aimedButton) {
					aimedButton.localScale = Vector3.one;
					aimedButton.localPosition = new Vector3(aimedButton.localPosition.x, aimedButton.localPosition.y, 0);
					aimedButton = null;
				}
				
			}
			//Check if we're click
			if(Input.GetMouseButtonDown(0))
			{
				//Only for buttons in the rect
				if(buttonsRect.Contains(Input.mousePosition))
				{
					if(Physics.Raycast(buttonRay, out hit, 100f))
					{
						// The collider name also serves as the scene name that WaitLoad loads.
						if(hit.collider.name.Substring(0, 4) == "leve")
						{
							if(levelProgress[hit.transform].Available)
							{
								sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
								// The hover check earlier in this frame has already made an
								// available hit button the aimedButton, so it can be reset before
								// the fade.
								aimedButton.localScale = Vector3.one;
								aimedButton.localPosition = new Vector3(aimedButton.localPosition.x, aimedButton.localPosition.y, 0);
								faderDest = Color.black;
								StartCoroutine(WaitLoad(hit.collider.name));
							}
						}	
					}
				}
				else if(Physics.Raycast(ray, out hit, 100f))
				{
					switch(hit.collider.name.Substring(0, 4))
					{
						case "Rese":
							sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
							// The first click arms the reset and relabels the button, and the
							// second click wipes progress; leaving with Back disarms it.
							if(resetting)
							{
								hit.collider.transform.GetChild(0).GetComponent<TextMesh>().text =  "Reset Progress\n(this goes\nin options)";
								resetting = false;
								ResetProgress();
							}
							else
							{
								hit.collider.transform.GetChild(0).GetComponent<TextMesh>().text = "Confirm\nReset?";
								resetting = true;
							}
							break;
						case "Slid":
							clickingLevelSlider = true;
							break;
						case "Cust":
							sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
							cameraPositionIndex = Menus.Customise;
							break;
						case "Back":
							sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
							cameraPositionIndex = Menus.Title;
							resetting = false;
							break;
					}
					
				}
				// Returning after a click stops a screen change made this frame from being handled
				// by the next screen's block in the same frame.
				return;
			}
			else if(Input.GetMouseButton(0))
			{
				if(clickingLevelSlider)
				{
					// The mouse is projected 8 units in front of the camera, converted into the
					// slider parent's space, and then negated because the list scrolls downward.
					float worldY = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 8)).y;
					levelSliderDest = -levelSlider.parent.InverseTransformPoint(new Vector3(levelSlider.position.x, worldY, levelSlider.position.z)).y;
					// Divides by the 4.85-unit travel, so a local y of -2.425 gives 0.5.
					levelSliderDest = Mathf.Clamp01(levelSliderDest/4.85f);
				}
			}
			else if(Input.GetMouseButtonUp(0))
			{
				clickingLevelSlider = false;
			}
			if(Input.GetAxisRaw("Mouse ScrollWheel") != 0)
			{
				// A positive wheel value, from scrolling up, moves the list toward the top by 0.6
				// per unit.
				levelSliderDest -= Input.GetAxisRaw("Mouse ScrollWheel") * 0.6f;
				levelSliderDest = Mathf.Clamp01(levelSliderDest);
			}
			
		}
		//Customise menu
		if(cameraPositionIndex == Menus.Customise)
		{
			if(Input.GetMouseButtonDown(0))
			{
				if(Physics.Raycast(ray, out hit, 100f))
				{
					switch(hit.collider.name.Substring(0, 4))
					{
						case "Back":
							cameraPositionIndex = Menus.LevelSelect;
							break;
						case "Colo":
							// Reads the single character at position 5 of the name, so a name
							// whose sixth character is 3 selects colour 3.
							int index = int.Parse(hit.collider.name.Substring(5, 1));
							// The black colour at index 4 needs stars on level20; returning here
							// also skips the click sound.
							if(index == 4 && !canChooseBlack)
								return;
							foreach(GameObject go in previewCharacters)
							{
								go.renderer.material = values.allTeamMaterials[index];
							}
							// The old button is dimmed using the stored index before that index is
							// overwritten.
							colorButtons[values.playerTeamColorIndex].material = buttonColorOff;
							colorButtons[index].material = buttonColorOn;
							
							values.playerTeamColorIndex = index;
							values.playerTeamColor = values.allTeamColors[index];
							values.playerTeamMaterial = values.allTeamMaterials[index];
							break;
					}
					// The click sound plays for any hit on this screen, including colliders that
					// match no case.
					sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
				}
				return;
			}
		}
		//MAIN MENU
		if(cameraPositionIndex == Menus.Title)
		{
			//Check for click
			if(Input.GetMouseButtonDown(0))
			{
				//Check for raycast
				if(Physics.Raycast(ray, out hit, 100f))
				{
					switch(hit.collider.name.Substring(0,4))
					{
						case "Play":
							GA.API.Design.NewEvent("play_clicked");
							sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
							cameraPositionIndex = Menus.LevelSelect;
							break;
						case "Opti":
							sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
							cameraPositionIndex = Menus.Options;
							break;
						case "Cred":
							sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
							faderDest = Color.black;
							StartCoroutine(WaitLoad("levelCredits"));
							break;
						case "Ball":
							// Integer Random.Range gives a sideways push from -75 to 74 together
							// with a fixed upward push of 140.
							hit.rigidbody.AddForce(new Vector3(Random.Range(-75,75), 140, 0));
							break;
					}
				}
				return;
			}
		}
		//Options menu
		if(cameraPositionIndex == Menus.Options)
		{
			//Click detection for left button now, since it doesn't use GUI elements
			if(Input.GetMouseButtonDown(0))
			{
				if(Physics.Raycast(ray, out hit, 100f))
				{
					switch(hit.collider.name.Substring(0,4))
					{
						case "Rese":
							sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
							if(resetting)
							{
								resetText.text = "Reset\nProgress";
								resetting = false;
								ResetProgress();
							}
							else
							{
								resetText.text = "Confirm\nReset?";
								resetting = true;
							}
							break;
						case "Volu":
							clickingVolumeSlider = true;
							break;
						case "Musi":
							clickingMusicSlider = true;
							break;
						case "Back":
							sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
							cameraPositionIndex = Menus.Title;
							resetting = false;
							resetText.text = "Reset\nProgress";
							break;
						case "LowQ":
							sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
							// Passing true also applies the quality level's expensive changes,
							// such as anti-aliasing.
							QualitySettings.SetQualityLevel(0, true);
							qualityButtons[qualityLevel].material = buttonOff;
							qualityButtons[0].material = buttonOn;
							qualityLevel = 0;
							break;
						case "MedQ":
							sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
							QualitySettings.SetQualityLevel(1, true);
							qualityButtons[qualityLevel].material = buttonOff;
							qualityButtons[1].material = buttonOn;
							qualityLevel = 1;
							break;
						case "High":
							sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
							QualitySettings.SetQualityLevel(2, true);
							qualityButtons[qualityLevel].material = buttonOff;
							qualityButtons[2].material = buttonOn;
							qualityLevel = 2;
							break;
					}
				}
				return;
			}
			else if(Input.GetMouseButton(0))
			{
				if(clickingVolumeSlider)
				{
					float worldX = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 8)).x;
					volumeSliderValue = volumeSlider.parent.InverseTransformPoint(new Vector3(worldX, volumeSlider.position.y, volumeSlider.position.z)).x;
					volumeSliderValue = Mathf.Clamp01(volumeSliderValue/4.75f);
					// The volume slider sets the global listener volume directly, so the change is
					// heard at once.
					AudioListener.volume = volumeSliderValue;
					volumeSlider.localPosition = new Vector3(volumeSliderValue * 4.75f, volumeSlider.localPosition.y, volumeSlider.localPosition.z);
				}
				if(clickingMusicSlider)
				{
					float worldX = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 8)).x;
					musicSliderValue = musicSlider.parent.InverseTransformPoint(new Vector3(worldX, musicSlider.position.y, musicSlider.position.z)).x;
					musicSliderValue = Mathf.Clamp01(musicSliderValue/4.75f);
					// The music slider only stores its value in values.volumeValue.
					values.volumeValue = musicSliderValue;
					musicSlider.localPosition = new Vector3(musicSliderValue * 4.75f, musicSlider.localPosition.y, musicSlider.localPosition.z);
				}
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				if(clickingVolumeSlider)
				{
					// The click plays only when a volume drag ends, so it sounds at the newly
					// chosen volume.
					sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
				}
				clickingMusicSlider = false;
				clickingVolumeSlider = false;
			}
			
		}
	}

	void OnGUI () {
	}
}
