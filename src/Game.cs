using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// the main control script for the game
/// handles user input, part of scoring, level state
/// </summary>
public class Game : MonoBehaviour {
    /// <summary>
    /// raises the music to full volume in matches, half otherwise
    /// </summary>
    public bool isMatch;
    public bool hasSuperStrikers = true;
    public bool canFireball = true;

    //ball number per level and star requirements
    public int ballMax = 50;
    public int starRequirement1;
    public int starRequirement2;
    public int starRequirement3;

    [NonSerialized]
    //balls currently in play
    public List<Transform> allBalls;
    [NonSerialized]
    //player team pegs still in play
    public List<PegBehaviour> teamPlayerPegs;
    [NonSerialized]
    //enemy and goalie pegs still in play
    public List<PegBehaviour> teamEnemyPegs;
    [NonSerialized]
    //list of pegs with super boots attached
    public List<GameObject> superStrikers;
    [NonSerialized]
    //list of boot objects
    public List<GameObject> superStrikerObjects;
    [NonSerialized]
    public List<GameObject> blockerGroup;
    //integer of held golden balls by player
    [NonSerialized]
    public int goldenBalls = 0;

    //refernce to prefabs and effects for game state instantiations etc.
    public GameObject theBall;
    public GameObject theGoldenBall;
    public GameObject textMid;
    public GameObject theSuperBoot;
    public GameObject theFire;
    public GameObject theExplosion;
    //particles and object helpers for replay
    public GameObject replayBallParticle;
    public GameObject replayPegParticle;
    //colour control variables
    [NonSerialized]
    public Material enemyTeamMaterial;
    [NonSerialized]
    public Material enemyGoalieKit;
    [NonSerialized]
    public Material enemyGoalieSkin;
    [NonSerialized]
    public Color enemyTeamColor;

    public Transform ballHome;
    public Transform spectators;
    //transforms and references pertaining to the Replay drama
    public Transform replayBall;
    public Renderer Fader;

    //the number of the colour (avaliable colors found in PersistantData) enemy team plays in
    public int enemyTeamColorIndex = 1;

    private int balls = 50;

    //start tutorial UI for for current module
    public bool tutorialMessages;

    private PegBehaviour[] allPegs;
    public bool ready = false;
    private bool finished = false;
    private bool shrinkingBoots = false;
    private float gameStartTime;
    private PauseManager pauser;
    private GuiManager Gui;
    private AudioManager sound;
    private PersistantValues values;
    private int points = 0;
    private bool achieved1 = false, achieved2 = false, achieved3 = false;
    private Vector3 cameraPosDest = new Vector3(0, 0, -7);
    private Quaternion cameraRotDest;
    public Transform cameraFocus;
    public bool allowedToKick = true;
    private bool replaying = false;
    /// <summary>
    /// set once time has fully stopped during the replay drama
    /// </summary>
    private bool fullyStopped = false;
    [NonSerialized]
    public Color faderDest = new Color(0f, 0f, 0f, 0f);
    [NonSerialized]
    public float TimeDest = 1f;
    private float replayTotalTime = 1f;
    //elapsed time in the current replay segment
    private float replayBallLerp = 0;
    //refernce to start time of the deltatime position lerp to assign when replaying thruogh each peg
    private float replayStepStartTime = 0;
    //the distance of the replay travel segment
    private float replayStepDist = 0;
    //total distance travelled for all segments together of the replay
    private float replayTotalDist = 0;
    //time of each segment of the replay drama
    private float replayStepTime = 0;
    //matching peg to the current replay segment
    private int replayBallStep = 0;
    //all 3d points travelled by ball
    private List<Vector3> replayBallPositions;
    //all pegs that it hit during replay segments
    private List<Transform> replayPegs;
    //ball that laucned the replay drama effects
    private Transform replayTriggerBall;

    /// <summary>
    /// the kicking player character
    /// </summary>
    public Transform player = null;
    public Animation playerCharacter;
    [NonSerialized]
    public bool clicking;
    private bool running;
    [NonSerialized]
    private ParticleSystem playerGolds;
    //a means of querying where the user stars dragging from
    private Plane world = new Plane(Vector3.forward, Vector3.zero);
    //where the user stops dragging, what we use to describe a flick vector
    private Vector3 clickStart = new Vector3(0, 8, 0), clickEnd, clickDir;
    private Quaternion playerRotDest = Quaternion.identity;
    private bool readyToKick = false;
    private bool wantsToKick = false;

    /// <summary>
    /// types of character within the game assigned by other scripts to count points, play effects, and determine functionality
    /// </summary>
    public enum Team { PlayerTeam, EnemyTeam, Goalie, Props = 4 };

	// Use this for initialization
	void Start () {
        //set cached refernce to the PersistentValues singleton
        values = PersistantValues.Instance;
        //set cache reference to the PauseManager singleton
        pauser = GameObject.FindGameObjectWithTag("PauseController").GetComponent<PauseManager>();
        //set cache reference to the Audio singleton
        sound = AudioManager.Instance;
        //set cache reference to the Gui singleton
        Gui = GameObject.FindGameObjectWithTag("GuiController").GetComponent<GuiManager>();

        //rise in volume based on match or not to ease out of intro
        values.volumeDest = values.volumeValue * (isMatch? 1 : 0.5f);

        //prep often referenced game object lists with default values
        blockerGroup = new List<GameObject>();
        superStrikerObjects = new List<GameObject>();
        superStrikers = new List<GameObject>();
        teamEnemyPegs = new List<PegBehaviour>();
        teamPlayerPegs = new List<PegBehaviour>();

        //correct defaults for player character stat according to current level
        clickEnd = player.position;
        playerGolds = GetChildByName(player, "GoldenParticles").particleSystem;

        //keep the enemy team from playing in the player's colour
        if (enemyTeamColorIndex == values.playerTeamColorIndex) enemyTeamColorIndex = 0;
        //assign cache refernces to particular team colour based on persistant data and prev team seclection
        enemyTeamColor = values.allTeamColors[enemyTeamColorIndex];
        enemyTeamMaterial = values.allTeamMaterials[enemyTeamColorIndex];
        enemyGoalieKit = values.allGoalieMaterials[enemyTeamColorIndex];
        enemyGoalieSkin = values.allGoalieSkins[enemyTeamColorIndex];

        //assign player colours according to selection
        player.GetComponentInChildren<SkinnedMeshRenderer>().material = values.playerTeamMaterial;

        //collect all pegs in the level
        GameObject[] allPegGOs = GameObject.FindGameObjectsWithTag("Peg");
        allPegs = new PegBehaviour[allPegGOs.Length];

        for (int x = 0; x < allPegGOs.Length; x++) {
            allPegs[x] = allPegGOs[x].GetComponent<PegBehaviour>();

            if (allPegs[x].isBreaker) {
                blockerGroup.Add(allPegGOs[x]);
            }

            //correct team pegs to be actual team colours
            switch (allPegs[x].team) {
                case Team.PlayerTeam:
                    allPegs[x].baseFill.material.color = values.playerTeamColor;
                    allPegs[x].baseRing.material.color = values.playerTeamColor;
                    if (allPegs[x].character) allPegs[x].GetComponentInChildren<SkinnedMeshRenderer>().material = values.playerTeamMaterial;
                    break;
                case Team.EnemyTeam:
                    // Enemy pegs tint the shared material, so every renderer using it changes. The
                    // other teams write per-instance material copies.
                    allPegs[x].baseFill.sharedMaterial.color = enemyTeamColor;
                    allPegs[x].baseRing.sharedMaterial.color = enemyTeamColor;
                    if (allPegs[x].character) allPegs[x].GetComponentInChildren<SkinnedMeshRenderer>().material = enemyTeamMaterial;
                    break;
                case Team.Goalie:
                    allPegs[x].baseFill.material.color = Color.black;
                    allPegs[x].baseRing.material.color = Color.black;
                    if (allPegs[x].character) allPegs[x].GetComponentInChildren<SkinnedMeshRenderer>().materials = new Material[] { enemyGoalieKit, enemyGoalieSkin };
                    break;
            }
        }

        //if the Gameobject has tutorial text to read, then enable tutorial
        if (Gui.tutorialGroup) tutorialMessages = true;
        
        Reset(false);



	}

    private IEnumerator WaitLoad(string s) {
        yield return new WaitForSeconds(0.5f);
        Application.LoadLevel(s);
    }

    public void LoadALevel(string s) {
        // Fades the music and screen before the 0.5 s wait, so the new level loads after the fade.
        values.volumeDest = 0f;
        pauser.frontFaderDest = Color.black;
        StartCoroutine(WaitLoad(s));
    }

    public void EnableTutorial() {
        cameraFocus.rotation = Quaternion.identity;
        Camera.main.transform.localPosition = new Vector3(0, 0, -8);
    }

    public void Reset(bool resetTutorial) {
        
        //remove balls
        for (int x = ballHome.childCount - 1; x > -1; x--) {
            Destroy(ballHome.GetChild(x).gameObject);
        }

        //remove boots
        for (int x = superStrikerObjects.Count - 1; x > -1; x--) {
            Destroy(superStrikerObjects[x]);
        }
        //score to 0
        ChangeScore(-points);
        //origianl balls
        ChangeBalls(ballMax - balls);
        //reset ball count, circle meter colours to default, update
        goldenBalls = 0;
        Gui.SwitchGold(false);
        player.GetComponent<LineRenderer>().material.color = Color.white;
        playerGolds.Stop();
        finished = false;
        //clear the fader
        faderDest = new Color(0, 0, 0, 0);

        //clear list of all running balls this level
        allBalls = new List<Transform>();
        //default slow motion
        TimeDest = 1;
        //end a running replay
        replaying = false;
        cameraPosDest = new Vector3(0f, 0f, -7f);
        replayBall.renderer.enabled = false;
        //if tutorial, revert UI change
        if (Gui.tutorialGroup && resetTutorial) {
            EnableTutorial();
            //reset UI and lecture
            Gui.Reset();
            tutorialMessages = true;
        }

        achieved3 = achieved2 = achieved1 = false;
        //reset stars colour
        Gui.Stars[6].renderer.enabled = Gui.Stars[7].renderer.enabled = Gui.Stars[8].renderer.enabled = true;
        Gui.endStars[0].renderer.material = Gui.endStars[1].renderer.material = Gui.endStars[2].renderer.material = Gui.starOff;
        Gui.starSize[0] = Gui.starSize[1] = Gui.starSize[2] = 0f;

        teamEnemyPegs.Clear();
        teamPlayerPegs.Clear();
        // Team lists are rebuilt from every peg after each peg resets. Props belong to no team
        // list.
        for (int x = 0; x < allPegs.Length; x++) {
            //reset each peg and sort it into its team list
            allPegs[x].Reset();
            if (allPegs[x].team == Team.PlayerTeam) teamPlayerPegs.Add(allPegs[x]);
            if (allPegs[x].team == Team.Goalie || allPegs[x].team == Team.EnemyTeam)
                teamEnemyPegs.Add(allPegs[x]);
        }
        //determine and set new super striking pegs
        if (ready) ResetSuperStrikers();
    }

    /// <summary>
    /// The 0.2 s wait lets the big boots be seen before they shrink for 0.8 s.
    /// </summary>
    private IEnumerator ShrinkBoots() {
        yield return new WaitForSeconds(0.2f);
        shrinkingBoots = true;
        yield return new WaitForSeconds(0.8f);
        shrinkingBoots = false;
    }


    public void ResetSuperStrikers() {
        if (!hasSuperStrikers) return;
        // Levels with fewer than four pegs get no super strikers.
        if (allPegs.Length < 4) return;
        
        //nothing by default
        superStrikers.Clear();
        superStrikerObjects.Clear();

        int breakOut = 0;
        // On a duplicate or unsuitable peg, x is decremented to retry the same slot. breakOut caps
        // the total draws at 15, so fewer than three boots can be placed.
        for (int x = 0; x < 3; x++) {
            breakOut++;
            if (breakOut > 15) break;


            int who = UnityEngine.Random.Range(0, allPegs.Length);

            //3 random pegs
            if (this.superStrikers.Contains(allPegs[who].gameObject) || allPegs[who].isGoalie || allPegs[who].isProp || !allPegs[who].gameObject.activeSelf || !allPegs[who].collider.enabled) {
                x--;
                continue;
            }
            else {
                this.superStrikers.Add(allPegs[who].gameObject);
                GameObject newBoot = (GameObject)Instantiate(theSuperBoot, allPegs[who].transform.position + new Vector3(0, 0, -0.95f), Quaternion.identity);
                newBoot.transform.parent = transform;
                newBoot.transform.localScale = Vector3.one * 2f;
                this.superStrikerObjects.Add(newBoot);
            }
        }

        StartCoroutine(ShrinkBoots());
    }

    //references for camera, click and drag, input and outcomes
    void Update() {
        //arbitrary float used to ease in motion between each state over time
        float ease = Time.deltaTime * 0.666f;

        Fader.material.color = Color.Lerp(Fader.material.color, faderDest, 0.05f);

        //spin boots, replace boots on all pegs
        for (int x = 0; x < superStrikerObjects.Count; x++) {
            
            // During the shrink window the boots scale from 2 down toward 1 and spin quickly;
            // otherwise they sway by ±30 degrees.
            if (shrinkingBoots) {
                superStrikerObjects[x].transform.localScale = Vector3.Lerp(superStrikerObjects[x].transform.localScale, Vector3.one, ease * 5f);
                superStrikerObjects[x].transform.Rotate(0, 0, 900f * Time.deltaTime);
            }
            else {
                superStrikerObjects[x].transform.rotation = Quaternion.Euler(0, 0, Mathf.Sin(Time.time) * 30f);
            }

            // superStrikers and superStrikerObjects are filled in pairs, so index x in one always
            // matches index x in the other. Removing an entry from one list requires removing it
            // from the other.
            superStrikerObjects[x].transform.position = superStrikers[x].transform.position + new Vector3(0f, 0f, -0.95f);
        }

        if (!ready)
            return;
        //if game is paused, check for unpause reference
        if (pauser.isPaused) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                pauser.UnPause();
            }
            return;
        }


        //stop all functions directly following
        if (finished)
            return;
        if (!tutorialMessages) {
            //create a skewed shake effect on the visual camera pivot
            cameraRotDest = Quaternion.Euler(
                   Mathf.Sin((Time.time - gameStartTime) * 0.08f) * 7f
                 , Mathf.Cos((Time.time - gameStartTime) * 0.07f) * 9f
                 , 0f);

            cameraFocus.rotation = Quaternion.Lerp(cameraFocus.rotation, cameraRotDest, ease);

        }
        //move the camera toward its destination
        if (!tutorialMessages) {
            if (replaying) {
                Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, cameraPosDest, 0.01f);
            }
            else {
                Camera.main.transform.position = Vector3.Lerp(Camera.main.transform.position, cameraFocus.TransformPoint(cameraPosDest), 0.1f);
            }
            
        }
        //check if the user pauses for menu input
        if (Input.GetKeyDown(KeyCode.Escape)) {
            pauser.Pause();
            return;
        }

        //time scale is a dynamic property, ise in time if its too slow
        if (Time.timeScale < TimeDest) {
            // Below 0.3 the scale eases in by a tenth of the gap each frame, because adding
            // deltaTime, which is itself scaled, would barely move it; above 0.3 it climbs
            // linearly.
            if (Time.timeScale < 0.3f) {
                Time.timeScale = Mathf.Lerp(Time.timeScale, TimeDest, 0.1f);
            }
            else {
                Time.timeScale += Time.deltaTime;
            }
        }
        else {
            // This branch also handles the drop toward zero when a replay sets TimeDest to 0, so
            // time slows down instead of stopping in one frame.
            Time.timeScale = Mathf.Lerp(Time.timeScale, TimeDest, 0.15f);
        }
        // Physics steps scale with the time scale, so slow motion stays smooth: at a time scale of
        // 0.5 the fixed step becomes 0.01 seconds instead of 0.02.
        Time.fixedDeltaTime = 0.02F * Time.timeScale;

        //process inputs for ball launch
        if (!wantsToKick && Input.GetMouseButtonDown(0) && !replaying && balls != 0) {
            //get click ray and assign world state data to it
            Ray clickRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // Layer 8 is tried first. A hit there makes the player run to the clicked point before
            // kicking.
            if (Physics.Raycast(clickRay, out hit, 100f, (1 << 8))) {
                //clicked on character squad
                clicking = true;
                running = true;
                readyToKick = false;
                playerCharacter.Blend("Run", 1f, 0.1f);
                //processes in world coordinates where the player clicks, and snaps 2d Transforms along 3d axes
                clickStart = new Vector3(hit.point.x, hit.point.y, 0);

                player.GetComponent<LineRenderer>().SetVertexCount(2);
                player.GetComponent<LineRenderer>().SetPosition(0, clickStart + new Vector3(0, 0, -0.02f));

            }
            else if (Physics.Raycast(clickRay, out hit, 100f, (1 << 16))) {
                //clicked on the player character
                if ((hit.point - player.position).sqrMagnitude < 0.8f) {
                    clicking = true;
                    readyToKick = false;
                    clickStart = player.position;

                    player.GetComponent<LineRenderer>().SetVertexCount(2);
                    player.GetComponent<LineRenderer>().SetPosition(0, clickStart + new Vector3(0, 0, -0.02f));
                }
            }
        }


        //processes user input in regard to where the user wants to drag off
        if (Input.GetMouseButton(0) && clicking) {
            Ray clickRay = Camera.main.ScreenPointToRay(Input.mousePosition);

            //check for where the user is currently dragging
            //stores data on 2d plane and rough distance away from the clicking origin
            float distance;
            world.Raycast(clickRay, out distance);
            clickEnd = clickRay.GetPoint(distance);

            //check the full distance vector between start and where its currently dragging
            clickDir = clickEnd - clickStart;
            //limit the drag end point to 1.5 units from the start
            clickEnd = clickStart + clickDir.normalized * Mathf.Min(clickDir.magnitude, 1.5f);

            //draw arrow and rotate
            if (clickDir.magnitude > 0.4f) {
                // The arrow texture fills in as the drag grows and is full at about 1.5 units. The
                // negative scale mirrors the texture.
                player.GetComponent<LineRenderer>().material.SetTextureScale("_MainTex", new Vector2(-Mathf.Min(clickDir.magnitude * 0.66f, 1f), 1));
                player.GetComponent<LineRenderer>().material.SetTextureOffset("_MainTex", new Vector2(Mathf.Min(clickDir.magnitude * 0.66f, 1f), 0));

                player.GetComponent<LineRenderer>().SetPosition(1, clickEnd + new Vector3(0, 0, -0.02f));
                if (goldenBalls > 0) {
                    if (!playerGolds.isPlaying) playerGolds.Play();
                    playerGolds.startSpeed = Mathf.Clamp(clickDir.magnitude * 0.6f, 0.3f, 0.9f);
                    playerGolds.emissionRate = Mathf.Clamp(clickDir.magnitude * 20f, 10, 20f);
                }
            }
            else {
                if (goldenBalls > 0 && playerGolds.isPlaying) playerGolds.emissionRate = 0;
                player.GetComponent<LineRenderer>().SetPosition(1, clickStart);
            }

            //get the drag vector after correcting it for play field positioning and auto rotate user to set to
            playerRotDest = Quaternion.LookRotation(Vector3.forward, clickStart - clickEnd);

            //debug do draw lines to show drag origin and dragging direction
            Debug.DrawLine(Camera.main.transform.position, clickStart);
            Debug.DrawLine(Camera.main.transform.position, clickEnd);
        }

        //once the user lifts his finger off the screen and drag has ended, assign state as if to kick, reset variables caused by drag
        if (Input.GetMouseButtonUp(0) && clicking) {
            clicking = false;

            player.GetComponent<LineRenderer>().SetVertexCount(0);

            // Drags of 0.4 units or less cancel the kick and turn the player back to neutral.
            if (clickDir.magnitude > 0.4f) {
                wantsToKick = true;
            }
            else {
                playerRotDest = Quaternion.identity;
            }
        }


        //if the player had to travel to the origin of the kick
        if (running) {
            // Running stops within 0.05 units of the kick origin. Each frame moves the player by
            // ease×5, which is about 3.3×deltaTime.
            if ((player.position - clickStart).magnitude < 0.05f) {
                running = false;
                playerCharacter.Blend("Run", 0f, 0.1f);
            }
        }


        if (running) {
            //wants to kick and is running? set destination of travel and chase rotation little bit
            player.position = player.position + (clickStart - player.position).normalized * ease * 5;
            //setting starting rotation for kick, angle difference check, get true on auto rotation ready
            player.rotation = Quaternion.Slerp(player.rotation, Quaternion.LookRotation(Vector3.forward, player.position - clickStart), ease * 5);
        }
        else {
            //angle difference check, it has stopped running
            player.rotation = Quaternion.Slerp(player.rotation, playerRotDest, ease * 5);
        }

        // A kick waits until the player faces within 25 degrees of the aim. If kicking is not
        // allowed, the pending kick is dropped instead.
        if (!readyToKick && Quaternion.Angle(player.rotation, playerRotDest) < 25) {
            if (allowedToKick) readyToKick = true;
            else wantsToKick = false;
        }

        //required to have rotated, not be running
        if (!running && wantsToKick && readyToKick) {

            GameObject newBall;

            //set spawn of golden ball, else regular
            if (goldenBalls > 0) {
                newBall = (GameObject)Instantiate(theGoldenBall, new Vector3(clickStart.x, clickStart.y, -0.2f), UnityEngine.Random.rotation);
                // Golden balls are used before regular ones. The gold look is switched off only
                // when the last golden ball is spent.
                goldenBalls -= 1;
                playerGolds.Stop();

                if (goldenBalls == 0) {
                    Gui.SwitchGold(false);
                    player.GetComponent<LineRenderer>().material.color = Color.white;
                }
            }
            else {
                newBall = (GameObject)Instantiate(theBall, new Vector3(clickStart.x, clickStart.y, -0.2f), UnityEngine.Random.rotation);
            }

            //direct ball at a specified force along drag direction
            newBall.rigidbody.AddForce(clickDir.normalized * (Mathf.Min(clickDir.magnitude, 3f)) * 100f);
            
            //child it
            newBall.transform.parent = ballHome;
            allBalls.Add(newBall.transform);

            ChangeBalls(-1);
            
            //coordinate animations
            playerCharacter.Blend("Kick", 1f, 0.1f);

            wantsToKick = false;
        }

        if (replaying) {
            // Cloths are switched off only once time has nearly stopped. The flag makes this
            // happen once per replay; the end of the replay switches them back on.
            if (fullyStopped == false && Time.timeScale < 0.001f) {
                fullyStopped = true;
                InteractiveCloth[] cloths = (InteractiveCloth[])FindObjectsOfType(typeof(InteractiveCloth));
                foreach (var cloth in cloths) {
                    cloth.enabled = false;
                }
            }

            //timer count
            replayBallLerp = Time.realtimeSinceStartup - replayStepStartTime;
            //play drama movements
            replayBall.position = Vector3.Lerp(replayBallPositions[replayBallStep], replayBallPositions[replayBallStep + 1], replayBallLerp / replayStepTime);
            //position lerp camera and particles system to last destination
            cameraPosDest = replayBall.position + new Vector3(0f, 0f, -4f);

            //once timer passed previous one check if it reached to each destination along path
            if (replayBallLerp > replayStepTime) {
                //lerp counter reset for each ball position
                replayBallLerp = 0;
                //advance to the next segment
                replayBallStep += 1;

                //figure out correct ballspritePostion and set pop spites
                Vector3 correctPosition = new Vector3(replayPegs[replayBallStep].position.x, replayPegs[replayBallStep].position.y, -0.2f);

                Instantiate(replayBallParticle, correctPosition, Quaternion.LookRotation(replayBallPositions[replayBallStep] - correctPosition));

                Instantiate(replayPegParticle, replayPegs[replayBallStep].position, Quaternion.identity);

                //all positions met, end the drama, otherwise set new pacing 
                if (replayBallStep == replayBallPositions.Count - 1) {
                    replaying = false;
                    TimeDest = 1f;
                    faderDest = new Color(0, 0, 0, 0.3f);

                    InteractiveCloth[] cloths = (InteractiveCloth[])FindObjectsOfType(typeof(InteractiveCloth));
                    foreach (var cloth in cloths) {
                        cloth.enabled = true;
                    }

                    Time.timeScale = 0.01f;
                    Time.fixedDeltaTime = 0.02f * Time.timeScale;
                    fullyStopped = false;
                    

                    //fire FX 
                    GameObject newText = (GameObject)Instantiate(textMid, replayBall.position, Quaternion.identity);
                    newText.transform.parent = transform;
                    string reversedTeamName = string.Empty;
                    // Builds the team name with its characters in reverse order, matching the
                    // reversed order of the surrounding text.
                    for (int x = values.teamNames[values.playerTeamColorIndex].Length - 1; x > -1; x--) {
                        reversedTeamName += values.teamNames[values.playerTeamColorIndex][x];
                    }

                    newText.GetComponent<TextMesh>().text = "maet " + reversedTeamName + "\n!erif no si";
                    sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Horn]);
                    newText = (GameObject)Instantiate(theFire);
                    newText.GetComponent<IFollowYou>().target = replayTriggerBall;

                    newText = (GameObject)Instantiate(theExplosion, replayTriggerBall.position, Quaternion.identity);
                    Destroy(newText, 4);
                    replayTriggerBall.audio.Play();

                    // Changes the mass of the ball that triggered the replay, after the effects
                    // are attached to it.
                    replayTriggerBall.rigidbody.mass = 0.4f;
                    cameraPosDest = new Vector3(0f, 0f, -7f);
                    replayBall.renderer.enabled = false;
                }
                else {
                    // Each segment gets a share of replayTotalTime equal to its share of the total
                    // distance. For example, with a total of 1 second, a path of 10 units and a
                    // segment of 2.5 units, the segment takes 0.25 seconds.
                    replayStepStartTime = Time.realtimeSinceStartup;
                    //figure out drama trip of between each step, is filled in once at replay start
                    replayStepDist = (replayBallPositions[replayBallStep] - replayBallPositions[replayBallStep + 1]).magnitude;
                    //time = set timer -- what percent along is segment (set timer) / ((total distance / step distance)
                    replayStepTime = replayTotalTime / (replayTotalDist / replayStepDist);
                }

            }
        }
        // The level ends only when no kicks are left and every launched ball has left allBalls.
        // Balls are removed from that list outside this method.
        if (balls == 0 && allBalls.Count == 0 && !finished) {

            // The highest reached threshold wins. The flags are set in ChangeScore and stay set
            // until Reset.
            int starsAchieved = (achieved3 ? 3 : (achieved2 ? 2 : (achieved1 ? 1 : 0)));

            string thisLevel = Application.loadedLevelName;
            // Stars and record are saved together and only when the score beats the stored record.
            // An unsaved level reads as 0, so any positive score saves.
            if (PlayerPrefs.GetInt(thisLevel + "Record") < points) {
                PlayerPrefs.SetInt(thisLevel + "Stars", starsAchieved);
                PlayerPrefs.SetInt(thisLevel + "Record", points);
                // The level name must be a five-character prefix followed by an integer, otherwise
                // int.Parse throws. For example, with a level number of 3 and 20 levels, nextSlide
                // becomes 0.15 and lastSlide becomes 0.1.
                values.nextSlide = ((float)int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length - 5)) / values.levelCount);
            }

            values.lastSlide = (int.Parse(Application.loadedLevelName.Substring(5, Application.loadedLevelName.Length - 5)) - 1) / (float)values.levelCount;
            values.levelMenu = true;
            
            finished = true;
            faderDest = new Color(0, 0, 0, 0.7f);
            sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Whistle2]);
            GoogleAnalytics.instance.track("Level_finished_got_stars", "Level" + Application.loadedLevel.ToString("00"), starsAchieved);
            GA.SettingsGA.SetCustomArea("Level" + Application.loadedLevel.ToString("00"));
            GA.API.Design.NewEvent("Level_finished_got_stars", starsAchieved);
            Gui.GoToEndScreen();
        }
    }


    /// <summary>
    /// takes a list of positons travelled by a replay-type ball and pegs hit along the way, runs a drama replay plying style accordingly
    /// </summary>
    /// <param name="ballList">the list of ball positions traveerses fo this drama</param>
    /// <param name="pegList">the pegs that the super Fireball hit</param>
    /// <param name="ball">the instance of the fireball that resulted in this drama</param>
    public void Replay(List<Vector3> ballList, List<Transform> pegList, Transform ball) {
        // Returns before marking the ball when fireballs are disabled, so no replay state changes.
        if (!canFireball) return;
        ball.GetComponent<Ball>().isFire = true;
        
        //start the replay drama
        replaying = true;
        //state of ball and time on start of replay
        replayTriggerBall = ball;
        replayStepStartTime = Time.realtimeSinceStartup;

        //replay means special effects state, faeder and timing state
        TimeDest = 0f;
        faderDest = new Color(0, 0, 0, 0.5f);

        //populate single replay stack
        replayBallPositions = new List<Vector3>(ballList);
        replayPegs = new List<Transform>(pegList);

        //turn on replay ball
        replayBall.renderer.enabled = true;
        
        replayBallLerp = 0;
        replayBallStep = 0;

        replayTotalDist = 0;
        //loops through all list positions cumulative distance values
        for (int x = 0; x < replayBallPositions.Count-1; x++) {
            replayTotalDist += (replayBallPositions[x] - replayBallPositions[x + 1]).magnitude;
        }
        // Positions must hold at least two entries, and pegs at least one.
        replayStepDist = (replayBallPositions[0] - replayBallPositions[1]).magnitude;

        // Uses the same time share by distance as the later segments.
        replayStepTime = replayTotalTime / (replayTotalDist / replayStepDist);

        cameraPosDest = new Vector3(0, 0, -4);

        Vector3 correctPosition = new Vector3(replayPegs[0].position.x, replayPegs[0].position.y, -0.2f);

        Instantiate(replayBallParticle, correctPosition, Quaternion.LookRotation(replayBallPositions[replayBallStep] - correctPosition));

        Instantiate(replayPegParticle, replayPegs[0].position, Quaternion.identity);
    }
    /// <summary>
    /// updates score for score variable, set for end screen star calculations, if needed for achieved status
    /// </summary>
    /// <param name="scoreChange">addition to score float, not reference to score</param>
    public void ChangeScore(int scoreChange) {
        points += scoreChange;

        Gui.ChangeScore(points);

        // Once a star is achieved its bar is no longer updated, even when Reset lowers the score,
        // which is why Reset clears the flags first.
        if (!achieved1) {
            // Each star bar fills between the previous threshold and its own. For example, with
            // thresholds of 100 and 200, 150 points fills the second bar to 0.5. Thresholds are
            // expected to increase, or the bar divides by zero or goes negative.
            Gui.starSize[0] = Mathf.Clamp01((float)points / starRequirement1);
            if (points >= starRequirement1) {
                achieved1 = true;
                Gui.Stars[0].transform.localScale = Vector3.one * 50f;
                Gui.Stars[6].renderer.enabled = false;
            }
        }
        if (!achieved2) {
            Gui.starSize[1] = Mathf.Clamp01(((float)points - starRequirement1)/(starRequirement2 - starRequirement1));
            if (points >= starRequirement2) {
                achieved2 = true;
                Gui.Stars[1].transform.localScale = Vector3.one * 50f;
                Gui.Stars[7].renderer.enabled = false;
            }
        }
        if (!achieved3) {
            Gui.starSize[2] = Mathf.Clamp01(((float)points - starRequirement2) / (starRequirement3 - starRequirement2));
            if (points >= starRequirement3) {
                achieved3 = true;
                Gui.Stars[2].transform.localScale = Vector3.one * 50f;
                Gui.Stars[8].renderer.enabled = false;
            }
        }
    }

    public void ChangeBalls(int ballsChange) {
        balls += ballsChange;
        Gui.ChangeBalls(balls);
        
    }

    private IEnumerator WaitStars() {
        yield return new WaitForSeconds(0.3f);
        ChangeScore(10);
        
        GameObject GO = (GameObject)Instantiate(textMid);
        GO.GetComponent<TextMesh>().text = "srekirtS repuS llA\n!stniop 01";
        GO.transform.position = new Vector3(0f, 5.5f, -1f);
        GO.transform.parent = transform;

        goldenBalls += 1;
        Gui.SwitchGold(true);
        player.GetComponent<LineRenderer>().material.color = Color.yellow;
        sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.AllStars]);
    }

    public void CheckSuperBoots() {
        // Expects the hit logic to remove pegs from superStrikers. Once that list is empty, the
        // bonus awards 10 points and one golden ball after 0.3 s.
        if (superStrikers.Count == 0) StartCoroutine(WaitStars());
    }

    public void CheckBlockerPlayers() {
        bool allRemoved = true;
        // The bonus fires on every call while all blockers are inactive. An empty blocker group
        // counts as all removed.
        foreach (GameObject item in blockerGroup) {
            if (item.activeSelf) allRemoved = false;
        }

        if (allRemoved) {
           GameObject GO = (GameObject)Instantiate(textMid);
           GO.GetComponent<TextMesh>().text = "!emit yrujnI\n!stniop 01";
           GO.transform.position = new Vector3(0f, 5.5f, -1f);
           GO.transform.parent = transform;
           ChangeScore(10);
        }
   }

    

    public void CheckTeam1Players() {
        // Fires whenever the list is empty when called, so the caller decides how often the bonus
        // is awarded.
        if (teamPlayerPegs.Count == 0) {
            ChangeScore(20);

            GameObject GO = (GameObject)Instantiate(textMid);
            GO.GetComponent<TextMesh>().text = "tih seildneirF llA\n!stniop 02";
            GO.transform.position = new Vector3(0f, 3.5f, -1f);
            GO.transform.parent = transform;
            sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.AllTeam]);
        }
              
    }

    public void CheckTeam2Players() {
        if (teamEnemyPegs.Count == 0) {
            ChangeScore(10);

            GameObject GO = (GameObject)Instantiate(textMid);
            GO.GetComponent<TextMesh>().text = "tih stnenoppO llA\n!stniop 01";
            GO.transform.position = new Vector3(0f, 3.5f, -1f);
            GO.transform.parent = transform;
        }
    }

    public void GameStart() {
        // The spectators object is destroyed at the start, so later starts and resets skip it.
        if (spectators) {
            Destroy(spectators.gameObject);
        }
        gameStartTime = Time.time;
        sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Whistle1]);
        ResetSuperStrikers();
        //kick start the game while it's still intro music
        ready = true;
    }

    private Transform GetChildByName(Transform t, string s) {
        foreach (Transform t2 in t) {
            if (t2.name == s) {
                return t2;
            }
        }
        // Returns null when no direct child has that name. Only direct children are searched.
        return null;
    }

}
