/*
 * Runs the level HUD: score and ball text, the golden-ball effects, the tutorial messages, the
 * star thresholds and the end-screen score count-up. Mouse clicks are raycast against layer 12,
 * and the first four characters of the hit collider's name pick the button action. Game calls
 * ChangeScore, ChangeBalls, SwitchGold, GoToEndScreen and Reset. This class in turn writes Game's
 * ready, allowedToKick, tutorialMessages and faderDest fields. The end screen is a timed sequence
 * in Update: GoToEndScreen starts it, one second later the panel slides and the screen darkens,
 * and one more second later the score counts up.
 */
using UnityEngine;
using System.Collections;
using System;

public class GuiManager : MonoBehaviour
{
	public Transform tutorialGroup;
	public TextMesh score;
	public TextMesh balls;
	public TextMesh goldBalls;
    public TextMesh endScore;
    public TextMesh levelName;
	public GameObject[] Stars;
    public GameObject[] endStars;
	public Material starOn;
	public Material starOff;
    public Material buttonOn;
	public Renderer nextButton;
    public Renderer recordScore;
    public ParticleSystem goldBallsParticle;
    public Animation VS;
    public Material[] icons;
    public GameObject skipButton;
    public GameObject tutorialOK;
	public GameObject tutorialSkip;
    public GameObject GoldenFX;
    /// <summary>
    /// endStarted lasts from GoToEndScreen until Update shows the end screen, endScreen marks the
    /// panel as shown, and ready allows the count-up to begin.
    /// </summary>
    bool endScreen = false;
    bool ready = false;
	bool endStarted = false;

	bool canNext = false;
    bool newRecord = false;
    GameObject[] tutorialSequence;

    Game game;
    AudioManager sound;

    /// <summary>
    /// displayScore counts up by one toward realScore, at most once per displayInterval seconds and
    /// once per frame.
    /// </summary>
    int displayScore = 0;
    int realScore = 0;
    float startTime = 0;
    float displayInterval = 0;
    float lastDisplay = 0;
    /// <summary>
    /// Not serialized, so only code sets it: each HUD star scales toward starSize × 30 and spins
    /// only while its value is exactly 1.
    /// </summary>
    [NonSerialized]
    public float[] starSize = {1, 1, 1};
    /// <summary>
    /// Update eases the HUD's local position toward this point; the end screen sets it to (0,10,0)
    /// and Retry sets it back to zero.
    /// </summary>
    Vector3 posDest = Vector3.zero;
	/// <summary>
	/// -1 means the tutorial has not started; otherwise it indexes tutorialSequence, and a value of
	/// tutorialSequence.Length means the tutorial is finished or was skipped.
	/// </summary>
	int messageStage = -1;

    public void ChangeScore(int newScore)
    {
        score.text = "Score: " + newScore;
        realScore = newScore;
    }

    public void ChangeBalls(int newBalls)
    {
        balls.text = "Balls: " + newBalls;
		goldBalls.text = "" + newBalls;
    }

    /// <summary>
    /// Fades the golden effects out over two seconds, e.g. at time 1 the emission is 150 and the
    /// alpha is 0.5, then stops the particle systems. Children without a particle system must have
    /// a renderer.
    /// </summary>
    System.Collections.IEnumerator StopGolds()
    {
        float time = 0;
        while (time < 2)
        {
            time += Time.deltaTime;
            foreach (Transform t in GoldenFX.transform)
            {
                if (t.particleSystem)
                {
                    t.particleSystem.emissionRate = (1 - time * 0.5f) * 300;
                }
                else
                {
                    t.renderer.material.color = new Color(1, 1, 0, 1 - time * 0.5f);
                }
            }
            yield return null;
        }
        foreach (Transform t in GoldenFX.transform)
        {
            if (t.particleSystem)
            {
                t.particleSystem.Stop();
            }
        }
    }

    /// <summary>
    /// Mirror of StopGolds: it ramps emission toward 300 and alpha toward 1 over two seconds, and
    /// leaves the systems playing.
    /// </summary>
    System.Collections.IEnumerator StartGolds()
    {
        float time = 0;
        while (time < 2)
        {
            time += Time.deltaTime;
            foreach (Transform t in GoldenFX.transform)
            {
                if (t.particleSystem)
                {
                    t.particleSystem.emissionRate = time * 0.5f * 300;
                }
                else
                {
                    t.renderer.material.color = new Color(1, 1, 0, time * 0.5f);
                }
            }
            yield return null;
        }
    }

    public void SwitchGold(bool state)
	{
        goldBalls.renderer.enabled = state;

        // Places the particle just after the gold-ball count text: 2.933 plus 0.16 per character,
        // so "12" gives 3.253.
        goldBallsParticle.transform.localPosition = new Vector3(2.933f + goldBalls.text.Length * 0.16f, goldBallsParticle.transform.localPosition.y, goldBallsParticle.transform.localPosition.z);

        if (state)
        {
            goldBallsParticle.Play();
            foreach (Transform t in GoldenFX.transform)
            {
                if (t.particleSystem)
                {
                    t.particleSystem.Play();
                }
            }
            StartCoroutine(StartGolds());
        }
        else
        {
            goldBallsParticle.Stop();
            // The fade-out starts only while the "GoldenParticles" child is playing, so turning
            // gold off when it is already off does nothing.
            if (GetChildByName(GoldenFX.transform, "GoldenParticles").particleSystem.isPlaying)
            {
                StartCoroutine(StopGolds());
            }
        }
	}

    public void GoToEndScreen()
    {
        startTime = Time.time;
        endStarted = true;
        displayScore = 0;
        endScore.text = "Score: 0";
        // Spreads the count-up over about two seconds, e.g. a score of 200 gives 0.01 s per step.
        // Since Update adds at most one per frame, high scores take longer; a score of 0 gives
        // infinity, and no steps run.
        displayInterval = 2f / realScore;
    }

    void Start()
    {
        game = GameObject.FindGameObjectWithTag("GameController").GetComponent<Game>();
        sound = AudioManager.Instance;
        // With no tutorialGroup the sequence is empty; every message starts hidden until
        // AdvanceTutorial shows it.
        tutorialSequence = new GameObject[tutorialGroup ? tutorialGroup.childCount : 0];
        for (int i = 0; i < tutorialSequence.Length; i++)
        {
            tutorialSequence[i] = tutorialGroup.GetChild(i).gameObject;
            tutorialSequence[i].SetActive(false);
        }
        
		// The intro panel stays hidden until the camera animation ends (see Update) or the player
		// presses Skip.
		Stars[3].transform.parent.gameObject.SetActive(false);
		tutorialOK.SetActive(false);
		tutorialSkip.SetActive(false);
        // A level that already has stars unlocks the Next button from the start.
        if (PlayerPrefs.GetInt(Application.loadedLevelName + "Stars") > 0)
		{
            nextButton.material = buttonOn;
			canNext = true;
        }
        // The scene name is taken to have a five-character prefix, e.g. "level7" shows as "Level
        // 7".
        levelName.text = "Level " + Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length-5);

        if (game.isMatch)
        {
            GetChildByName(VS.transform, "Team1").renderer.material = icons[PersistantValues.Instance.playerTeamColorIndex];
            GetChildByName(VS.transform, "Team2").renderer.material = icons[game.enemyTeamColorIndex];
            VS.Play("Part1");
            
            StartCoroutine(PlayAnvil());
        }
        else
        {
            Destroy(VS.gameObject);
        }

        // The three star thresholds are written to three displays: the HUD stars, the "Score"
        // children of the intro panel's stars, and the end-screen stars.
        Stars[0].transform.parent.GetComponent<TextMesh>().text = "" + game.starRequirement1;
        Stars[1].transform.parent.GetComponent<TextMesh>().text = "" + game.starRequirement2;
        Stars[2].transform.parent.GetComponent<TextMesh>().text = "" + game.starRequirement3;

        
        Stars[0].transform.parent.renderer.material.color = Stars[1].transform.parent.renderer.material.color = Stars[2].transform.parent.renderer.material.color = Color.yellow;


        GetChildByName(Stars[3].transform, "Score").GetComponent<TextMesh>().text = "" + game.starRequirement1;
        GetChildByName(Stars[4].transform, "Score").GetComponent<TextMesh>().text = "" + game.starRequirement2;
        GetChildByName(Stars[5].transform, "Score").GetComponent<TextMesh>().text = "" + game.starRequirement3;
        
        endStars[0].transform.GetChild(0).GetComponent<TextMesh>().text = "" + game.starRequirement1;
        endStars[1].transform.GetChild(0).GetComponent<TextMesh>().text = "" + game.starRequirement2;
        endStars[2].transform.GetChild(0).GetComponent<TextMesh>().text = "" + game.starRequirement3;
    }

    Transform GetChildByName(Transform t, string s)
    {
        foreach (Transform tr in t)
        {
            if (tr.name == s)
            {
                return tr;
            }
        }
        return null;
    }
    
    IEnumerator PlayAnvil()
    {
		// The anvil sound plays 2.5 seconds after the versus animation's first part starts.
		yield return new WaitForSeconds(2.5f);
        sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Anvil]);
    }

    /// <summary>
    /// Hides every tutorial message, shows the OK and Skip buttons, then AdvanceTutorial moves from
    /// -1 to show message 0.
    /// </summary>
    public void Reset()
    {
        messageStage = -1;

        foreach (Transform t in tutorialGroup.transform)
        {
            t.gameObject.SetActive(false);
        }
        tutorialOK.SetActive(true);
        tutorialSkip.SetActive(true);
        recordScore.enabled = false;

        AdvanceTutorial();
    }

    void Update()
    {
        // Once, before the tutorial starts and after the camera intro ends, the Skip button is
        // removed and the intro panel appears.
        if (messageStage == -1 && !Camera.main.animation.isPlaying && !Stars[3].transform.parent.gameObject.activeSelf)
        {
            Destroy(skipButton);
            Stars[3].transform.parent.gameObject.SetActive(true);
        }
        // Some messages advance by themselves: on a click, once a ball is in play, or once the
        // score is above 4.
        if (messageStage != -1 && messageStage < tutorialSequence.Length)
        {
			if (tutorialSequence[messageStage].name == "Message0ClickToMove" && game.clicking)
			{
				AdvanceTutorial();
			}
			if (tutorialSequence[messageStage].name == "Message1ReleaseToKick" && game.allBalls.Count != 0)
			{
				AdvanceTutorial();
			}
			if (tutorialSequence[messageStage].name == "Message2ScoreAGoal" && realScore > 4)
			{
				AdvanceTutorial();
			}
        }


        float dt = Time.deltaTime;
        transform.localPosition = Vector3.Lerp(transform.localPosition, posDest, dt * 10);

        endStars[0].transform.localScale = Vector3.Lerp(endStars[0].transform.localScale, Vector3.one *  3.5f, dt * 3);
        endStars[1].transform.localScale = Vector3.Lerp(endStars[1].transform.localScale, Vector3.one *  3.5f, dt * 3);
        endStars[2].transform.localScale = Vector3.Lerp(endStars[2].transform.localScale, Vector3.one *  3.5f, dt * 3);
        
        for (int i = 0; i < 3; i++)
        {
            // HUD stars ease toward 30 × starSize.
            Stars[i].transform.localScale = Vector3.Lerp(Stars[i].transform.localScale, Vector3.one * starSize[i] * 30, dt * 2);
            if (starSize[i] == 1) Stars[i].transform.Rotate(0, 0, 45f * Time.deltaTime);
        }

        nextButton.transform.localScale = Vector3.Lerp(nextButton.transform.localScale, Vector3.one, dt * 3);

        if (newRecord)
        {
            // Blinks the record marker, visible about half of each 0.63-second sine period.
            recordScore.enabled = Mathf.Sin(Time.time * 10) > 0;
        }


        if (VS)
        {
            VS.transform.rotation = Quaternion.Euler(Mathf.Cos(Time.time) * 5, Mathf.Sin(Time.time) * 30, 0);
        }


        Ray r = camera.ScreenPointToRay(Input.mousePosition);
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            // Only colliders on layer 12 within 100 units count as buttons.
            if (Physics.Raycast(r, out hit, 100, 1 << 12))
			{
                // Button collider names must be at least four characters long, since Substring(0,
                // 4) throws on shorter names.
                switch (hit.collider.name.Substring(0, 4))
                {
                    case "OKBu":
                        sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
						// The first OK closes the intro panel, starts the versus animation's
						// second part and starts the game; every OK then advances the tutorial.
						if (messageStage == -1)
						{
                            if (VS)
                            {
                                VS.PlayQueued("Part2");
                            }
							Destroy(hit.transform.parent.gameObject);
							hit.transform.parent.gameObject.SetActive(false);
                            tutorialOK.SetActive(true);
							tutorialSkip.SetActive(true);
                            game.GameStart();
						}
						AdvanceTutorial();
                        break;
					case "TutS":
						sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
						// Skipping sets messageStage to the sequence length, so the auto-advance
						// checks in Update stop, and it hands control back to the game.
						tutorialSequence[messageStage].SetActive(false);
						tutorialOK.SetActive(false);
						tutorialSkip.SetActive(false);
						game.ready = true;
						game.allowedToKick = true;
						game.tutorialMessages = false;
						messageStage = tutorialSequence.Length;
						break;
					case "clic":
						AdvanceTutorial();
						game.clicking = false;
						break;
                    case "Skip":
                        skipButton.SetActive( false );
                        sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
                            // Moves the camera clip to its end so the intro finishes at once.
                            Camera.main.animation[Camera.main.animation.clip.name].time = Camera.main.animation[Camera.main.animation.clip.name].length;
                            Stars[3].transform.parent.gameObject.SetActive(true);
						break;
                    case "Paus":
                        sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
                        GameObject.FindGameObjectWithTag("PauseController").GetComponent<PauseManager>().Pause();
                        break;
                    case "Retr":
                        sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
                        // Retry resets the game and clears every end-screen flag, so the HUD
                        // slides back and the sequence can run again.
                        game.Reset(false);
                        posDest = Vector3.zero;
                        endScreen = false;
                        ready = false;
                        endStarted = false;
                        newRecord = false;
                        recordScore.enabled = false;
                        break;
                    case "Menu":
                        sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
                        game.LoadALevel("levelMenu");
                        break;
                    case "Next":
                        if (!canNext)
                        {
                            // Returning also skips the rest of this frame's Update.
                            return;
                        }
                        int level = int.Parse(Application.loadedLevelName.Substring(5));
                        sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
                        // Level 20 goes to the credits; otherwise, e.g. "level7" loads "level8".
                        if (level == 20)
                        {
                            game.LoadALevel("levelCredits");
                        }
                        else
                        {
                            game.LoadALevel("level" + (level+1));
                        }
                        break;
                }
            }
			// Every click frame ends here, so end-screen timing resumes on the next frame.
			return;
		}
        // One-second pause after GoToEndScreen before the end panel appears.
        if (endStarted && Time.time - 1 < startTime)
        {
            return;            
        }
        if (endStarted)
        {
            SwitchGold(false);
            endStarted = false;
            endScreen = true;
            // The fader darkens to 70% black while the HUD slides to (0,10,0).
            game.faderDest = new Color(0, 0, 0, 0.7f);
            posDest = new Vector3(0,10,0);
        }

        if (!endScreen)
        {
            return;
        }

        // Counting starts two seconds after GoToEndScreen, that is one second after the panel
        // appears.
        if (!ready && Time.time - 2 > startTime)
        {
            ready = true;
            lastDisplay = Time.time;
        }


        if (!ready){ return; }

        if (displayScore < realScore && Time.time - lastDisplay > displayInterval)
        {
            lastDisplay = Time.time;
            displayScore++;
            endScore.text = "Score: " + displayScore;
            // Pitch rises from 0.8 to 1.0 with progress; halfway gives 0.9.
            sound.secondary.audio.pitch = (float)displayScore / realScore * 0.2f + 0.8f;
            sound.secondary.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.EndScore]);
            // The counter steps by one, so each threshold from 1 to realScore is hit exactly once;
            // the star pops to double size and Update shrinks it back.
            if (displayScore == game.starRequirement1)
            {
				endStars[0].renderer.material = starOn;
				endStars[0].transform.localScale = Vector3.one * 2f * 3.5f;
                sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Star1]);
            }
            if (displayScore == game.starRequirement2)
            {
                endStars[1].renderer.material = starOn;
                endStars[1].transform.localScale = Vector3.one * 2f * 3.5f;
                sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Star2]);
            }
            if (displayScore == game.starRequirement3)
            {
                endStars[2].renderer.material = starOn;
                endStars[2].transform.localScale = Vector3.one * 2f * 3.5f;
                sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Star3]);
            }
            if (displayScore == realScore)
            {
				// Reaching the first threshold unlocks Next, with a pop that Update eases back to
				// normal size.
				if (!canNext && displayScore >= game.starRequirement1) // You earned the right to continue
				{
					nextButton.transform.localScale = Vector3.one * 1.5f;
                    nextButton.material = buttonOn;
					canNext = true;
                }
                // A stored record equal to this score marks a new high score, and the marker then
                // blinks.
                if (PlayerPrefs.GetInt(Application.loadedLevelName + "Record") == realScore) // New High Score
				{
                    newRecord = true;
                }
            }
        }
    }

	/// <summary>
	/// Hides the current message and shows the next one. The last message labels OK "Play" and
	/// hides Skip. Child objects named clickTarget, stopGame, noKick and allowKick hide OK, pause
	/// the game into tutorial mode, or block or allow kicking. Moving past the end hands full
	/// control back to Game.
	/// </summary>
	private void AdvanceTutorial()
	{
		if (messageStage != -1)
		{
        	tutorialSequence[messageStage].SetActive(false);
		}
        messageStage++;

        if (messageStage < tutorialSequence.Length)
        {
            tutorialSequence[messageStage].SetActive(true);
            tutorialOK.SetActive(true);
            if (messageStage == tutorialSequence.Length - 1)
            {
                GetChildByName(tutorialOK.transform, "ButtonText").GetComponent<TextMesh>().text = "Play";
				tutorialSkip.SetActive(false);
			}
            else
            {
                GetChildByName(tutorialOK.transform, "ButtonText").GetComponent<TextMesh>().text = "Next";
            }
            if (GetChildByName(tutorialSequence[messageStage].transform, "clickTarget"))
            {
            	tutorialOK.SetActive(false);
            }
            if (GetChildByName(tutorialSequence[messageStage].transform, "stopGame"))
            {
            	game.ready = false;
                game.EnableTutorial();
            }
            if (GetChildByName(tutorialSequence[messageStage].transform, "noKick"))
            {
                game.allowedToKick = false;
            }
            if (GetChildByName(tutorialSequence[messageStage].transform, "allowKick"))
            {
                game.allowedToKick = true;
            }
        }
        else
        {
			tutorialOK.SetActive(false);
			tutorialSkip.SetActive(false);
            game.tutorialMessages = false;
            game.ready = true;
            game.allowedToKick = true;
        }
	}

	void OnGUI()
	{
	}
}
