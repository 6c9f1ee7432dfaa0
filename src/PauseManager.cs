using UnityEngine;

public class PauseManager : MonoBehaviour {
	private Game game;
		
	public Transform pauseMenu;
	public Renderer frontFader, backFader;
	public TextMesh restartText;
	public Renderer restartText2;
	
	public Color frontFaderDest = new Color(0,0,0,0);
	private Color backFaderDest = new Color(0,0,0,0);
	private Vector3 posDest, startPos;
	private Transform aimedButton;
	private float lastFrame;
	public bool isPaused;
	private bool restart;
	AudioManager sound;
	
	// Use this for initialization
	void Start () {
		game = GameObject.FindGameObjectWithTag("GameController").GetComponent<Game>();
		sound = AudioManager.Instance;
		startPos = pauseMenu.localPosition;
		posDest = startPos;
	}
	
	/// <summary>
	/// Must undo everything Pause changes, since timeScale 0 would otherwise leave the game frozen.
	/// </summary>
	public void UnPause() {
		// This re-enables cloth, doesn't slow down everything, fades out the background, and hides the pause menu
		Time.timeScale = 1;
		InteractiveCloth[] cloths = (InteractiveCloth[])FindObjectsOfType(typeof(InteractiveCloth));
		foreach (InteractiveCloth c in cloths) {
			c.enabled = true;
		}
		backFaderDest = new Color(0,0,0,0);
		posDest = startPos;
		isPaused = false;
	}
	
	public void Pause() {
		//this disables the cloth, so it doesn't break when we mess with time, and everything is slowed down
		InteractiveCloth[] cloths = (InteractiveCloth[])FindObjectsOfType(typeof(InteractiveCloth));
		foreach (InteractiveCloth c in cloths) {
			c.enabled = false;
		}
		// The cloth is disabled before time stops, following the existing comment about time
		// changes.
		Time.timeScale = 0f;
		
		//fade in the background and slide in the pause menu
		backFaderDest = new Color(0,0,0,0.7f);
		posDest = new Vector3(0,0,8);
		
		isPaused = true;
	}
	
	void Update () {
		
		// Measures real time, because Time.deltaTime is 0 while timeScale is 0 and the menu would
		// stop animating.
		float deltaTime = Time.realtimeSinceStartup - lastFrame;
		lastFrame = Time.realtimeSinceStartup;
		frontFader.material.color = Color.Lerp(frontFader.material.color, frontFaderDest, deltaTime * 6);
		backFader.material.color = Color.Lerp(backFader.material.color, backFaderDest, deltaTime * 6);
		pauseMenu.localPosition = Vector3.Lerp(pauseMenu.localPosition, posDest, deltaTime * 10);
		
		// don't do buttons if we arent paused
		if(!isPaused)
			return;
			
		// magnify highlighted button
		if(aimedButton)
		{
			aimedButton.localScale = Vector3.Lerp(aimedButton.localScale, new Vector3(1.4f,1.4f,1), deltaTime * 10);
			aimedButton.localPosition = Vector3.Lerp(aimedButton.localPosition, new Vector3(aimedButton.localPosition.x,aimedButton.localPosition.y,-0.2f), deltaTime * 10);
		}
		
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		//Are we looking at a button?
		if (Physics.Raycast(ray, out hit, 100f, 1 << 11)) {
			if (hit.transform != aimedButton) {
				// Moving off the restart button cancels a pending confirmation.
				if (restart) {
					restart = false;
					restartText.text = "Restart";
					restartText2.enabled = false;
				}
				
				//Unhighlight the old button
				if (aimedButton) {
					aimedButton.localScale = Vector3.one;
					aimedButton.localPosition = new Vector3(aimedButton.localPosition.x, aimedButton.localPosition.y, 0);
				}
				
				//Set the new button as our aimedButton
				aimedButton = hit.transform;
			}
		}		
		else {
			//Unhighlight button if we're not.
			if (aimedButton) {
				if (restart) {
					restart = false;
					restartText.text = "Restart";
					restartText2.enabled = false;
				}
				aimedButton.localScale = Vector3.one;
				aimedButton.localPosition = new Vector3(aimedButton.localPosition.x, aimedButton.localPosition.y, 0);
				aimedButton = null;
			}
			
		}
		if(Input.GetMouseButtonDown(0))
		{
			if(Physics.Raycast(ray, out hit, 100f, 1<<11))
			{
				sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
				switch(hit.collider.name)
				{
					case "ButtonContinue":
						// aimedButton is set by the hover check above on this same frame, so it is
						// not null here.
						aimedButton.localScale = Vector3.one;
						aimedButton.localPosition = new Vector3(aimedButton.localPosition.x, aimedButton.localPosition.y, 0);
						UnPause();
						break;
					case "ButtonRestart":
						// The first click only asks for confirmation, and the second restarts.
						if(restart)
						{
							UnPause();
							restart = false;
							restartText.text = "Restart";
							restartText2.enabled = false;
							game.ready = true;
							game.Reset(true);
						}
						else 
						{
							restart = true;
							restartText.text = "Confirm?";
							restartText2.enabled = true;
						}
						break;
					case "ButtonMenu":
						// Time must be running again before the menu scene loads.
						UnPause();
						game.LoadALevel("levelMenu");
						break;
				}
			}
		}
	}
}
