/*
 * Builds a level scene in code: the Game controller with its rules and prefabs, a field of pegs,
 * goals and bounds, a GUI rig, a pause rig and the crowd. Each script is handed the objects it
 * uses. The GUI and pause rigs sit far from the field at x = 50 and x = -50, so only their own
 * cameras see them, drawn over the main view at depths 2 and 3. Only level 1 adds the tutorial
 * messages.
 */
using System.Linq;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	/// <summary>
	/// Separate layer numbers for the GUI buttons, the pause buttons, the kick zone and the player.
	/// </summary>
	const int ButtonLayer = 12, PauseLayer = 11, KickLayer = 8, PlayerLayer = 16;

	/// <summary>
	/// One layout for all twenty levels: the field around the origin seen by the main camera, the
	/// GUI at x = 50 and the pause menu at x = -50, each seen by its own camera. Level 1 holds the
	/// tutorial, level 2 is a match.
	/// </summary>
	static void Level(int n)
	{
		Singletons();
		GameObject gameObject = Obj("Game", null, 0, 0).Layer(0, "GameController");
		Game game = gameObject.AddComponent<Game>();
		// Only level 2 is flagged as a match; every level gets the same ball limit and the star
		// thresholds 5, 15 and 30.
		game.isMatch = n == 2;
		game.ballMax = 4;
		game.starRequirement1 = 5;
		game.starRequirement2 = 15;
		game.starRequirement3 = 30;

		GameObject focus = Obj("cameraFocus", null, 0, 0);
		// The camera is a child of cameraFocus, 7 units back, so moving the focus moves the view
		// at a fixed distance.
		GameObject cam = Obj("Main Camera", focus.transform, 0, 0, -7).Layer(0, "MainCamera");
		cam.Cam();
		cam.Anim(3, "Intro").Play();
		game.cameraFocus = focus.transform;
		// At z 1 in camera space, the fader sits at world z -6: just in front of the camera and
		// ahead of the field.
		game.Fader = Fader("Fader", cam.transform, 1);

		// The player is a trigger at y 3.5, above the chute pegs, scaled to 0.6.
		GameObject player = Obj("Player", null, 0, 3.5f).Scaled(0.6f, 0.6f, 0.6f).Layer(PlayerLayer).Box(true);
		player.Shown<LineRenderer>(Mat("arrow"));
		GameObject model = Obj("Model", player.transform, 0, 0);
		model.Shown<SkinnedMeshRenderer>(Mat("kicker"));
		game.playerCharacter = model.Anim(0.5f, "Idle", "Run", "Kick");
		Obj("GoldenParticles", player.transform, 0, 0).AddComponent<ParticleSystem>();
		game.player = player.transform;
		// The kick zone is a trigger 8 wide and 0.8 high centred at y 4.4, so it spans y 4.0 to
		// 4.8, just above the player's start.
		Obj("KickZone", null, 0, 4.4f).Scaled(8, 0.8f).Layer(KickLayer).Box(true);

		game.ballHome = Obj("ballHome", gameObject.transform, 0, 0).transform;
		game.spectators = Obj("spectators", null, 0, 0, 3).transform;
		game.replayBall = Obj("replayBall", null, 0, 0, -0.3f).Scaled(0.3f, 0.3f, 0.3f).transform;
		// The replay ball is a scene object, not a prefab, and its renderer starts disabled.
		game.replayBall.gameObject.Shown<MeshRenderer>(Mat("replayBall")).enabled = false;
		game.theBall = BallPrefab("theBall", false);
		game.theGoldenBall = BallPrefab("theGoldenBall", true);
		game.textMid = TextPrefab("textMid");
		game.theSuperBoot = Obj("theSuperBoot", null, 0, 0).Scaled(0.3f, 0.3f, 0.3f).Shown(Mat("boot")).Prefab();
		GameObject explosion = Obj("theExplosion", null, 0, 0);
		explosion.AddComponent<ParticleSystem>();
		game.theExplosion = explosion.Prefab();
		GameObject fire = Obj("theFire", null, 0, 0);
		// Each copy of the fire prefab holds a reference to the explosion prefab and to both fire
		// materials.
		IFollowYou follow = fire.AddComponent<IFollowYou>();
		follow.theExplosion = game.theExplosion;
		follow.fireMat = Mat("fire");
		follow.goldFireMat = Mat("goldFire");
		fire.AddComponent<ParticleSystem>();
		fire.AddComponent<ParticleEmitter>();
		game.theFire = fire.Prefab();
		GameObject ballParticle = Obj("replayBallParticle", null, 0, 0);
		ballParticle.AddComponent<ParticleSystem>();
		ballParticle.AddComponent<ReplayBallParticle>();
		game.replayBallParticle = ballParticle.Prefab();
		GameObject pegParticle = Obj("replayPegParticle", null, 0, 0).Shown(Mat("pop"));
		pegParticle.AddComponent<ReplayPegParticle>();
		game.replayPegParticle = pegParticle.Prefab();

		// the pegs: a chute of player-team pegs under the kick spot, then the others
		Transform field = Obj("Field", null, 0, 0).transform;
		Material teamFill = Mat("teamFill"), teamRing = Mat("teamRing"), enemyFill = Mat("enemyFill"), enemyRing = Mat("enemyRing");
		// The four chute pegs zigzag: x alternates between -0.3 and 0.3 while y steps down by 0.9,
		// giving (-0.3, 2.5), (0.3, 1.6), (-0.3, 0.7) and (0.3, -0.2).
		for (int i = 0; i < 4; i++) Peg(field, "TeamPeg" + (i + 1), i % 2 == 0 ? -0.3f : 0.3f, 2.5f - i * 0.9f, Game.Team.PlayerTeam, teamFill, teamRing, "Idle", "Kick");
		// The walls at x ±0.6 are 3.5 high around y 1.25, so they span y -0.5 to 3.0 and enclose
		// all four chute pegs.
		foreach (float x in new[] { -0.6f, 0.6f }) Obj("ChuteWall", field, x, 1.25f).Scaled(0.3f, 3.5f).Box().Shown(Mat("wall"));
		Peg(field, "EnemyPeg1", -2.2f, 1.5f, Game.Team.EnemyTeam, enemyFill, enemyRing, "Idle", "Kick");
		Peg(field, "EnemyPeg2", 2.2f, 1.5f, Game.Team.EnemyTeam, enemyFill, enemyRing, "Idle", "Kick");
		// Only the goalie gets the StepLeft and StepRight clips.
		PegBehaviour goalie = Peg(field, "GoaliePeg", 0, -3.3f, Game.Team.Goalie, Mat("goalieFill"), Mat("goalieRing"), "Idle", "Kick", "StepLeft", "StepRight");
		goalie.isGoalie = true;
		// the goalie's looping walk: its events step the character left, then right
		Animation walk = goalie.gameObject.Anim(2, "Walk");
		walk["Walk"].wrapMode = WrapMode.Loop;
		// The clip is two seconds long and loops, so the two events fire at its start and at its
		// midpoint, once each per loop, with integer arguments 0 and then 1.
		walk.clip.AddEvent(new AnimationEvent { time = 0, functionName = "ChangeDirection", intParameter = 0, floatParameter = 0.8f });
		walk.clip.AddEvent(new AnimationEvent { time = 1, functionName = "ChangeDirection", intParameter = 1, floatParameter = 1.2f });
		walk.Play();
		// The breaker gets its own loop and jump clips; its Dizzy and Tent objects are children,
		// so they move with it.
		PegBehaviour breaker = Peg(field, "BreakerPeg", -1.8f, -1.6f, Game.Team.EnemyTeam, enemyFill, enemyRing, "blocker_loop", "Kick", "blocker_jump");
		breaker.isBreaker = true;
		breaker.dizzy = Obj("Dizzy", breaker.transform, 0, 0.8f, -0.5f).Shown<MeshRenderer>(Mat("dizzy"));
		breaker.tent = Obj("Tent", breaker.transform, 0, 0).Anim(0.6f, "tent");
		// Props are given no clips, so Peg builds no character for them.
		Peg(field, "CornerPeg", 3.3f, -1.2f, Game.Team.Props, Mat("cornerFill"), Mat("cornerRing")).isCorner = true;
		Peg(field, "BouncerPeg", -3.3f, -0.2f, Game.Team.Props, Mat("bouncerFill"), Mat("bouncerRing")).isBouncer = true;
		Peg(field, "PropPeg", 1.8f, -1.6f, Game.Team.Props, Mat("propFill"), Mat("propRing")).isProp = true;

		// The goal and the two side walls share y = -4.7 and are each 3 wide, so x = -3, 0 and 3
		// tile the bottom from -4.5 to 4.5. The goal is worth 10 and each wall 2.
		Goal(field, "Goal", 0, true, 10);
		Goal(field, "WallLeft", -3, false, 2);
		Goal(field, "WallRight", 3, false, 2);
		// The kill floor is a trigger 40 wide at y -6.5, below the goal line; TopKicker is a solid
		// bar at y 5.5, above the kick zone.
		Obj("KillFloor", null, 0, -6.5f).Scaled(40, 1, 4).Box(true).AddComponent<KillFloor>();
		Obj("TopKicker", null, 0, 5.5f).Scaled(10, 0.4f).Box().AddComponent<TopKicker>();
		Obj("Net", null, 0, -5, 0.5f).AddComponent<InteractiveCloth>();

		Gui(n, game);
		Pause();

		Dressers(Obj("AppearanceManager", null, 0, 0), MakeCrowd(9, 6));
	}

	static GameObject BallPrefab(string name, bool golden)
	{
		GameObject b = Ball(name, 0, 0, 0.3f, golden ? "goldenBall" : "ball");
		b.Sound("fireBall");
		Ball ball = b.AddComponent<Ball>();
		ball.isGolden = golden;
		ball.sounds = new[] { Clip("goldenHit"), Clip("fireHit") };
		return b.Prefab();
	}

	static GameObject TextPrefab(string name)
	{
		TextMesh t = Text(name, null, 0, 0);
		t.gameObject.AddComponent<Score>();
		return t.gameObject.Prefab();
	}

	static PegBehaviour Peg(Transform field, string name, float x, float y, Game.Team team, Material fill, Material ring, params string[] clips)
	{
		// Every peg is a solid collider tagged Peg at half size.
		GameObject p = Obj(name, field, x, y).Scaled(0.5f, 0.5f).Layer(0, "Peg").Box();
		p.Sound("note");
		PegBehaviour peg = p.AddComponent<PegBehaviour>();
		peg.team = team;
		peg.sounds = new[] { Clip("dizzy"), Clip("fire"), Clip("gold"), Clip("star") };
		// Each peg makes its own pair of text prefabs rather than sharing one.
		peg.textStar = TextPrefab("textStar");
		peg.textCorner = TextPrefab("textCorner");
		// The fill and ring sit 0.3 behind the peg body.
		peg.baseFill = Obj("BaseFill", p.transform, 0, 0, 0.3f).Shown<MeshRenderer>(fill);
		peg.baseRing = Obj("BaseRing", p.transform, 0, 0, 0.3f).Shown<MeshRenderer>(ring);
		if (clips.Length > 0)
		{
			// The character is named Goalie on the goalie team and Character otherwise; all its
			// clips are 0.6 seconds long.
			GameObject c = Obj(team == Game.Team.Goalie ? "Goalie" : "Character", p.transform, 0, 0);
			Dress(c);
			c.Anim(0.6f, clips);
			peg.character = c.transform;
		}
		return peg;
	}

	static void Goal(Transform field, string name, float x, bool isGoal, int value)
	{
		// Each goal-line piece is a trigger; the net material marks the scoring goal and the wall
		// material the sides.
		Goal goal = Obj(name, field, x, -4.7f).Scaled(3, 0.6f).Box(true).Shown(Mat(isGoal ? "net" : "wall")).AddComponent<Goal>();
		goal.isGoal = isGoal;
		goal.goalValue = value;
		goal.theText = TextPrefab("textGoal");
	}

	static void Gui(int n, Game game)
	{
		// The GUI camera, at depth 2, sits 10 units in front of x = 50, where the HUD, start panel
		// and VS banner are built; the end panel sits 10 units above them.
		Transform rig = Obj("GuiRig", null, 50, 0, -10).transform;
		GameObject root = Obj("GUI", rig, 0, 0).Layer(0, "GuiController");
		root.Cam(2);
		GuiManager gui = root.AddComponent<GuiManager>();
		Transform hud = Obj("HUD", null, 50, 0).transform;
		gui.score = Text("Score", hud, -4, 4.6f, "Score: 0");
		gui.balls = Text("Balls", hud, -4, 4.2f, "Balls: 0");
		gui.goldBalls = Text("GoldBalls", hud, -3, 3.8f);
		// The gold ball count starts hidden.
		gui.goldBalls.renderer.enabled = false;
		gui.goldBallsParticle = Obj("GoldBallsParticle", hud, -2.5f, 3.8f).AddComponent<ParticleSystem>();
		gui.levelName = Text("LevelName", hud, 0, 4.6f);
		gui.starOn = Mat("starOn");
		gui.starOff = Mat("starOff");
		gui.buttonOn = Mat("buttonOn");
		// Stars holds nine objects in three groups: 0–2 are the bars under the requirement texts,
		// 3–5 the start panel stars, and 6–8 the marks beside the requirements.
		GameObject[] stars = new GameObject[9];
		for (int i = 0; i < 3; i++)
		{
			TextMesh req = Text("StarRequirement" + (i + 1), hud, 3.5f, 4.6f - i * 0.5f);
			// The bars start at a hundredth of full size.
			stars[i] = Obj("StarBar", req.transform, -0.6f, 0).Scaled(0.01f, 0.01f).Shown(Mat("starBar"));
			stars[i + 6] = Obj("StarMark" + (i + 1), hud, 2.7f, 4.6f - i * 0.5f).Scaled(0.3f, 0.3f).Shown(Mat("starMark"));
		}
		Transform panel = Obj("StartPanel", null, 50, 0).transform;
		for (int i = 0; i < 3; i++)
		{
			stars[i + 3] = Obj("Star" + (i + 1), panel, -1.5f + i * 1.5f, 1).Shown(Mat("star"));
			// Each start panel star has a Score text 0.7 below it.
			Text("Score", stars[i + 3].transform, 0, -0.7f);
		}
		Button("OKButton", panel, 0, -1, ButtonLayer);
		gui.Stars = stars;
		gui.skipButton = Button("Skip", hud, 3.6f, -3.8f, ButtonLayer);
		Button("Pause", hud, 3.6f, -4.6f, ButtonLayer);
		gui.tutorialOK = Button("OKButtonTutorial", hud, 1.5f, -4.6f, ButtonLayer);
		Text("ButtonText", gui.tutorialOK.transform, 0, 0, "Next");
		gui.tutorialSkip = Button("TutSkip", hud, -1.5f, -4.6f, ButtonLayer);
		gui.GoldenFX = Obj("GoldenFX", hud, 0, 0, 1);
		Obj("GoldenParticles", gui.GoldenFX.transform, 0, 0).AddComponent<ParticleSystem>();
		// The glow is yellow with zero alpha, so it starts invisible.
		Obj("GoldenGlow", gui.GoldenFX.transform, 0, 0).Shown(new Material("glow") { color = new Color(1, 1, 0, 0) });

		GameObject vs = Obj("VS", null, 50, 1.5f);
		gui.VS = vs.Anim(1, "Part1", "Part2");
		Obj("Team1", vs.transform, -1, 0).Shown(Mat("icon"));
		Obj("Team2", vs.transform, 1, 0).Shown(Mat("icon"));
		// One icon material per team, in TeamNames order.
		gui.icons = TeamNames.Select(t => Mat(t + "Icon")).ToArray();

		Transform end = Obj("EndPanel", null, 50, 10).transform;
		gui.endScore = Text("EndScore", end, 0, 2.5f, "Score: 0");
		gui.endStars = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// The end stars start with the off material, at 3.5 times normal size.
			gui.endStars[i] = Obj("EndStar" + (i + 1), end, -1.5f + i * 1.5f, 1).Scaled(3.5f, 3.5f, 3.5f).Shown(gui.starOff);
			Text("Requirement", gui.endStars[i].transform, 0, -0.2f);
		}
		gui.recordScore = Obj("NewRecord", end, 0, 3.3f).Shown<MeshRenderer>(Mat("newRecord"));
		gui.recordScore.enabled = false;
		Button("Retry", end, -2, -1.5f, ButtonLayer);
		Button("Menu", end, 0, -1.5f, ButtonLayer);
		gui.nextButton = Button("Next", end, 2, -1.5f, ButtonLayer).renderer;

		// Only level 1 builds the tutorial; its messages become children of one group in the order
		// written.
		if (n == 1)
		{
			Transform tutorial = Obj("Tutorial", hud, 0, 1).transform;
			Message(tutorial, "MessageHello", "noKick");
			// The target message holds a clickable box on the button layer, 1.5 below the text.
			Obj("clickTarget", Message(tutorial, "MessageTarget").transform, 0, -1.5f).Scaled(1, 1, 0.2f).Layer(ButtonLayer).Box().Shown(Mat("target"));
			Message(tutorial, "Message0ClickToMove", "allowKick");
			Message(tutorial, "Message1ReleaseToKick");
			Message(tutorial, "Message2ScoreAGoal");
			Message(tutorial, "MessageWellDone", "stopGame");
			gui.tutorialGroup = tutorial;
		}
	}

	static GameObject Message(Transform tutorial, string name, string marker = null)
	{
		GameObject m = Text(name, tutorial, 0, 0, name).gameObject;
		// The marker is an empty child that carries nothing but its name.
		if (marker != null) Obj(marker, m.transform, 0, 0);
		return m;
	}

	static void Pause()
	{
		// The pause camera, at depth 3, is the highest-depth camera here; it sits at x = -50, z =
		// -10.
		GameObject root = Obj("PauseManager", null, -50, 0, -10).Layer(0, "PauseController");
		root.Cam(3);
		PauseManager pause = root.AddComponent<PauseManager>();
		// The pause menu lands at world (-50, 12, -2).
		pause.pauseMenu = Obj("PauseMenu", root.transform, 0, 12, 8).transform;
		Button("ButtonContinue", pause.pauseMenu, 0, 1.5f, PauseLayer);
		GameObject restart = Button("ButtonRestart", pause.pauseMenu, 0, 0, PauseLayer);
		pause.restartText = Text("Text", restart.transform, 0, 0, "Restart");
		pause.restartText2 = Obj("Confirm", restart.transform, 0, 0.6f).Shown<MeshRenderer>(Mat("confirm"));
		pause.restartText2.enabled = false;
		Button("ButtonMenu", pause.pauseMenu, 0, -1.5f, PauseLayer);
		// The front fader ends up at world z -9 and the back fader at z -1, so the menu at z -2
		// lies between them, one in front and one behind.
		pause.frontFader = Fader("FrontFader", root.transform, 1);
		pause.backFader = Fader("BackFader", root.transform, 9);
	}
}
