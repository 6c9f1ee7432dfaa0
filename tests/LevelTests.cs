/*
 * Tests a level's play through the Play harness, driving it with clicks, drags, key presses and
 * waits and reading HUD text, sounds in Out, prefs and Game fields. Begin starts a scene, skips
 * the intro and presses OK, and keeps the scene's Game in game, which Ball, Hit and PlayOut need.
 * Ball adds a ball under game.ballHome and to game.allBalls so the game tracks it like a kicked
 * one; Hit drops one onto a peg, and PlayOut kicks the remaining balls away until the end whistle.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : Play
{
	/// <summary>
	/// Set by Begin, or by a test that calls Start itself; the helpers below read it.
	/// </summary>
	Game game;

	void Begin(string scene = "level3", params string[] prefs)
	{
		Start(scene, prefs);
		game = One<Game>();
		// Skip ends the intro and OK starts play, as the first test checks; the last wait lets
		// play run before a test acts.
		Do("click Skip", "wait 0.1", "click OKButton", "wait 1.2");
	}

	/// <summary>
	/// Takes everything after the first " text=" in Show's line, so a line ending " text=Score: 10"
	/// gives "Score: 10"; a line without that marker throws IndexOutOfRangeException.
	/// </summary>
	string Text(string path) { return Show(path).Split(new[] { " text=" }, 2, System.StringSplitOptions.None)[1]; }

	/// <summary>A ball put into play as a kick puts it, at a point with a velocity.</summary>
	GameObject Ball(GameObject prefab, float x, float y, float vy = -3)
	{
		GameObject ball = (GameObject)Object.Instantiate(prefab, new Vector3(x, y, -0.2f), Quaternion.identity);
		ball.transform.parent = game.ballHome;
		// vy defaults to -3, a downward fall, and only the y velocity is set.
		ball.rigidbody.velocity = new Vector3(0, vy, 0);
		// Registering the ball lets the game count and clear it; GoalsAndWalls and BallsFallingOut
		// check that allBalls is empty once their balls are gone.
		game.allBalls.Add(ball.transform);
		return ball;
	}

	/// <summary>
	/// Matches the whole text exactly, on any object with a TextMesh.
	/// </summary>
	bool Shown(string text) { return Host.Objects.Any(g => g.GetComponent<TextMesh>() && g.GetComponent<TextMesh>().text == text); }

	/// <summary>Drops a ball onto the peg and lets it play out.</summary>
	void Hit(Transform peg, float vy = -3, string wait = "wait 0.3")
	{
		// The ball starts half a unit above the peg, falling at vy, so it strikes the peg from
		// above.
		Ball(game.theBall, peg.position.x, peg.position.y + 0.5f, vy);
		Do(wait);
	}

	[Fact]
	public void TheIntroLeadsToTheStartPanelAndOkStartsPlayWithThreeBoots()
	{
		Start("level3");
		Assert.True(Camera.main.animation.isPlaying);
		Assert.Contains("inactive", Show("StartPanel"));
		Do("click Skip", "wait 0.1");
		Assert.Equal("Level 3", Text("HUD/LevelName"));
		// Level 3's three star thresholds.
		Assert.Equal(new[] { "5", "15", "30" }, new[] { 1, 2, 3 }.Select(i => Text("StartPanel/Star" + i + "/Score")));
		Assert.False(One<Game>().ready);
		Do("click OKButton");
		Assert.Contains("sound: Whistle1", Out);
		game = One<Game>();
		Assert.True(game.ready);
		Assert.Equal(3, game.superStrikerObjects.Count);
		Assert.All(game.superStrikers, p => Assert.False(p.GetComponent<PegBehaviour>().isGoalie || p.GetComponent<PegBehaviour>().isProp));
		// The last argument is xUnit's precision, so the values are compared rounded to one
		// decimal place; the boot starts at scale 2 and shrinks below 1.1 within 1.5 seconds.
		Assert.Equal(2, game.superStrikerObjects[0].transform.localScale.x, 1);
		Do("wait 1.5");
		Assert.True(game.superStrikerObjects[0].transform.localScale.x < 1.1f);
	}

	[Fact]
	public void WithoutSkipTheStartPanelComesWhenTheIntroEnds()
	{
		Start("level3");
		Do("wait 3.1");
		Assert.Contains(": active", Show("StartPanel"));
	}

	[Fact]
	public void AMatchShowsBothTeamsOnTheVsBoard()
	{
		Begin("level2");
		Do("wait 1.5");
		Assert.Equal("BlueIcon", Find("Team1").renderer.sharedMaterial.name);
		Assert.Equal("RedIcon", Find("Team2").renderer.sharedMaterial.name);
		Assert.Contains("sound: Anvil", Out);
	}

	[Fact]
	public void ADragFromThePlayerKicksABallAlongItAndAShortOneKicksNothing()
	{
		Begin();
		// A drag this short is not a kick, so the count stays at 4.
		Do("drag Player 0 -0.3", "wait 0.5");
		Assert.Equal("Balls: 4", Text("HUD/Balls"));
		Do("drag Player -3 -3");
		Until(() => game.ballHome.childCount == 1, 1);
		Do("wait 0.02");
		Assert.Equal("Balls: 3", Text("HUD/Balls"));
		// A drag of -3, -3 sends the ball left at between 4.1 and 4.4 per second and turns the
		// player more than 25 degrees.
		Assert.InRange(game.ballHome.GetChild(0).rigidbody.velocity.x, -4.4f, -4.1f);
		Assert.True(Quaternion.Angle(game.player.rotation, Quaternion.identity) > 25);
		Do("wait 0.3", "drag Player 1 -1");
		Until(() => One<GuiManager>().balls.text == "Balls: 2", 1);
		Do("wait 0.02");
		Vector3 v = game.ballHome.GetChild(game.ballHome.childCount - 1).rigidbody.velocity;
		Assert.InRange(v.x, 1.85f, 2.15f);
		Assert.InRange(v.y, -2.35f, -2.05f);
	}

	[Fact]
	public void ThePlayerRunsToAPressInTheKickZoneBeforeKicking()
	{
		Begin();
		Do("drag KickZone 0 -1", "wait 1");
		Assert.Equal(4.4f, game.player.position.y, 1);
		Assert.Equal("Balls: 3", Text("HUD/Balls"));
	}

	[Fact]
	public void HittingEveryTeamMateGivesTwentyAndFourInARowStartTheReplay()
	{
		Begin();
		Do("drag Player 0 -1");
		Until(() => Out.Contains("sound: AllTeam"), 5);
		Assert.Equal("Score: 20", Text("HUD/Score"));
		Assert.True(Shown("tih seildneirF llA\n!stniop 02"));
		Assert.All(game.teamPlayerPegs, p => Assert.False(p.baseRing.enabled));
		Assert.True(game.replayBall.renderer.enabled);
		Until(() => !One<InteractiveCloth>().enabled, 1);
		Assert.True(Time.timeScale < 0.001f);
		Do("wait 1.2");
		Assert.Contains(Host.Objects, g => g.name == "replayBallParticle(Clone)");
		Assert.Contains("sound: Horn", Out);
		Assert.True(Shown("maet eulB\n!erif no si"));
		IFollowYou fire = One<IFollowYou>();
		Assert.True(fire.target.GetComponent<Ball>().isFire);
		Do("wait 0.1");
		Assert.Equal(fire.target.position, fire.transform.position);
	}

	[Fact]
	public void RestartingDuringTheReplayEndsIt()
	{
		Begin();
		Do("drag Player 0 -1");
		Until(() => game.replayBall.renderer.enabled, 6);
		// Escape pauses, and Restart asks for confirmation first, so it is clicked twice.
		Do("key Escape", "click ButtonRestart", "click ButtonRestart", "wait 3");
		Assert.DoesNotContain(Out, l => l.StartsWith("Exception"));
		Assert.True(Camera.main.transform.position.z < -6.9f);
		Assert.False(game.replayBall.renderer.enabled);
	}

	[Fact]
	public void TheGoalieStepsLeftThenRightAtTheWalksSpeeds()
	{
		Begin();
		Animation character = Find("Goalie").animation;
		Until(() => character.IsPlaying("StepLeft"), 2);
		Do("wait 0.5");
		// 0.8 x 1.1 = 0.88, checked to one decimal, so a speed from 0.85 to 0.95 passes; stepping
		// right expects 1.2 x 1.1 = 1.32.
		Assert.Equal(0.8f * 1.1f, character["StepLeft"].speed, 1);
		Until(() => character.IsPlaying("StepRight"), 2);
		Do("wait 0.5");
		Assert.Equal(1.2f * 1.1f, character["StepRight"].speed, 1);
	}

	[Fact]
	public void HittingEveryOpponentGivesTen()
	{
		Begin();
		// The pegs are copied first because hits take them out of teamEnemyPegs, which must end
		// empty.
		foreach (PegBehaviour peg in game.teamEnemyPegs.ToArray()) Hit(peg.transform);
		Assert.Empty(game.teamEnemyPegs);
		Assert.True(Shown("tih stnenoppO llA\n!stniop 01"));
	}

	[Fact]
	public void ABreakerHitHardThreeTimesBreaksAndAllBrokenGiveTen()
	{
		Begin();
		PegBehaviour breaker = Find("BreakerPeg").GetComponent<PegBehaviour>();
		// Two hard hits at -6 make two dizzy sounds and the soft one at -2 none; the next hard hit
		// is the third and breaks the peg.
		foreach (float vy in new[] { -6f, -6f, -2f }) Hit(breaker.transform, vy, "wait 0.5");
		Assert.Equal(2, Count("sound: dizzy"));
		Hit(breaker.transform, -6, "wait 0.5");
		Assert.False(breaker.collider.enabled);
		Do("wait 1.5");
		Assert.False(breaker.gameObject.activeSelf);
		Assert.True(Shown("!emit yrujnI\n!stniop 01"));
	}

	[Fact]
	public void AllThreeSuperStrikersGiveTenAndAGoldenBallForTheNextKick()
	{
		Begin();
		// Copied first, as hits take the strikers out of the game's lists.
		foreach (GameObject peg in game.superStrikers.ToArray()) Hit(peg.transform, -3, "wait 0.2");
		Assert.Empty(game.superStrikerObjects);
		Do("wait 0.4");
		Assert.Contains("sound: AllStars", Out);
		Assert.Equal(1, game.goldenBalls);
		Assert.True(One<GuiManager>().goldBalls.renderer.enabled);
		Do("wait 1", "drag Player 2 -1");
		Until(() => game.goldenBalls == 0, 1);
		Assert.True(game.ballHome.Cast<Transform>().Last().GetComponent<Ball>().isGolden);
	}

	[Fact]
	public void GoalsAndWallsScoreTheirValues()
	{
		Begin();
		// A ball dropped at x = 0, y = -4.2 falls into the goal for 10; one at x = -3 hits a wall
		// for 2, making 12.
		Ball(game.theBall, 0, -4.2f);
		Do("wait 0.2");
		Assert.Equal("Score: 10", Text("HUD/Score"));
		Assert.Contains("sound: Cheer", Out);
		Assert.Contains(Host.Objects, g => g.name == "textGoal(Clone)" && g.GetComponent<TextMesh>().text == "01");
		Ball(game.theBall, -3, -4.2f);
		Do("wait 0.2");
		Assert.Equal("Score: 12", Text("HUD/Score"));
		Assert.Contains("sound: Miss", Out);
		Assert.Empty(game.allBalls);
	}

	[Fact]
	public void AGoldenBallScoresDoubleAndInAGoalResetsTheSuperStrikers()
	{
		Begin();
		// One super striker is removed from every list so the goal's reset can be seen bringing
		// the count back to 3.
		Object.Destroy(game.superStrikerObjects[0]);
		game.superStrikerObjects.RemoveAt(0);
		game.superStrikers.RemoveAt(0);
		// A golden ball doubles: the wall's 2 becomes 4, and then the goal's 10 becomes 20, for
		// 24.
		Ball(game.theGoldenBall, 3, -4.2f);
		Do("wait 0.2");
		Assert.Equal("Score: 4", Text("HUD/Score"));
		Assert.Equal(2, game.superStrikerObjects.Count);
		Ball(game.theGoldenBall, 0, -4.2f);
		Do("wait 0.2");
		Assert.Equal("Score: 24", Text("HUD/Score"));
		Assert.Equal(3, game.superStrikerObjects.Count);
	}

	[Fact]
	public void AFireBallInAGoalGivesAnExtraBall()
	{
		Begin();
		// A fire ball in the goal adds a ball to the 4 that Begin leaves.
		Ball(game.theBall, 0, -4.2f).GetComponent<Ball>().isFire = true;
		Do("wait 0.2");
		Assert.Equal("Balls: 5", Text("HUD/Balls"));
		Assert.Contains("sound: FireNet", Out);
	}

	[Fact]
	public void StarBarsFillWithTheScoreAndMarkEachStarReached()
	{
		Begin();
		Ball(game.theBall, 0, -4.2f);
		Do("wait 0.2");
		GuiManager gui = One<GuiManager>();
		// Score 10 against thresholds 5, 15 and 30 fills the first bar, half the second, (10 - 5)
		// / (15 - 5) = 0.5, and none of the third.
		Assert.Equal(new[] { 1f, 0.5f, 0f }, gui.starSize);
		Assert.EndsWith("renderer=off material=starMark", Show("HUD/StarMark1"));
		Assert.EndsWith("renderer=on material=starMark", Show("HUD/StarMark2"));
	}

	[Fact]
	public void AGoldenFireBallGivesTheExtraBallItPromises()
	{
		Begin();
		Ball(game.theGoldenBall, 0, -4.2f).GetComponent<Ball>().isFire = true;
		Do("wait 0.2");
		Assert.Contains(Host.Objects, g => g.name == "textGoal(Clone)" && g.GetComponent<TextMesh>().text == "2x01\n!llaB artxE\n!teser srekirtS repuS");
		Assert.Equal("Balls: 5", Text("HUD/Balls"));
	}

	/// <summary>Kicks every ball out to the side, after a goal when one is asked for, until the level ends.</summary>
	void PlayOut(bool goal)
	{
		if (goal) Ball(game.theBall, 0, -4.2f);
		// One drag per ball of the 4 that Begin leaves, each with time to leave play.
		for (int i = 0; i < 4; i++) Do("drag Player -3 -3", "wait 0.6");
		Until(() => Out.Contains("sound: Whistle2"), 5);
	}

	[Fact]
	public void TheEndSavesABeatenRecordAndCountsUpTheStars()
	{
		Begin();
		PlayOut(true);
		// Score 10 passes only the first threshold of 5, so 1 star is reported and saved.
		Assert.Contains(Out, l => l.StartsWith("ExternalCall: _gaq.push(_trackEvent, ") && l.EndsWith(", Level_finished_got_stars, Level03, 1)"));
		Assert.Contains("GA: Level_finished_got_stars 1 (area Level03)", Out);
		Assert.Equal(1, PlayerPrefs.GetInt("level3Stars"));
		Assert.Equal(10, PlayerPrefs.GetInt("level3Record"));
		Do("wait 5");
		Assert.Equal(10, Find("GUI").transform.localPosition.y, 1);
		Assert.Equal("Score: 10", Text("EndPanel/EndScore"));
		// The end panel counts the score up with one EndScore sound per point, 10 for a score of
		// 10.
		Assert.Equal(10, Count("sound: EndScore"));
		Assert.Contains("sound: Star1", Out);
		Assert.EndsWith("material=starOn", Show("EndPanel/EndStar1"));
		Assert.EndsWith("material=starOff", Show("EndPanel/EndStar2"));
		Assert.EndsWith("material=buttonOn", Show("EndPanel/Next"));
		Assert.True((bool)Field(One<GuiManager>(), "newRecord"));
	}

	[Fact]
	public void AnUnbeatenRecordIsKeptAndNextStaysShutWithoutAStar()
	{
		// A stored record of 100 is above anything this play scores.
		Begin("level3", "level3Record=100");
		// Without the goal the score stays 0, below the first star, so Next stays shut.
		PlayOut(false);
		Do("wait 5");
		Assert.Equal(100, PlayerPrefs.GetInt("level3Record"));
		Assert.EndsWith("material=button", Show("EndPanel/Next"));
		Assert.False((bool)Field(One<GuiManager>(), "newRecord"));
		Do("click Next", "wait 1");
		Assert.DoesNotContain("scene: level4", Out);
	}

	[Fact]
	public void RetryResetsTheLevel()
	{
		Begin();
		PlayOut(true);
		Do("wait 5", "click Retry", "wait 0.1");
		Assert.Equal("Score: 0", Text("HUD/Score"));
		Assert.Equal("Balls: 4", Text("HUD/Balls"));
		Assert.All(game.teamPlayerPegs, p => Assert.True(p.baseRing.enabled));
		Assert.Equal(4, game.teamPlayerPegs.Count);
		Assert.EndsWith("renderer=on material=starMark", Show("HUD/StarMark1"));
		Assert.Equal(3, game.superStrikerObjects.Count);
	}

	[Fact]
	public void NextLoadsTheNextLevelAndAfterTheLastTheCredits()
	{
		Begin("level20");
		PlayOut(true);
		Do("wait 5", "click Next", "wait 0.6");
		Assert.Contains("scene: levelCredits", Out);
		// Cleared so the second run's check sees only its own output.
		Out.Clear();
		Begin("level3");
		PlayOut(true);
		Do("wait 5", "click Next", "wait 0.6");
		Assert.Contains("scene: level4", Out);
	}

	[Fact]
	public void MenuLoadsTheLevelSelect()
	{
		Begin();
		PlayOut(true);
		Do("wait 5", "click Menu", "wait 0.6");
		Assert.Contains("scene: levelMenu", Out);
		Do("wait 1");
		Assert.Equal(10, Find("Main Camera").transform.position.x, 1);
	}

	[Fact]
	public void PauseStopsTimeAndContinueOrEscapeResumes()
	{
		Begin();
		Do("click Pause", "wait 0.5");
		Assert.Equal(0, Time.timeScale);
		Assert.False(One<InteractiveCloth>().enabled);
		Assert.True(Find("PauseMenu").transform.localPosition.y < 0.1f);
		Do("key Escape");
		Assert.Equal(1, Time.timeScale);
		Do("key Escape", "wait 0.5");
		Assert.True(One<PauseManager>().isPaused);
		Do("click ButtonContinue");
		Assert.False(One<PauseManager>().isPaused);
		Assert.True(One<InteractiveCloth>().enabled);
	}

	[Fact]
	public void RestartAsksFirstAndMenuLeaves()
	{
		Begin();
		Transform breaker = Find("BreakerPeg").transform;
		for (int i = 0; i < 3; i++) Hit(breaker, -6, "wait 0.5");
		Ball(game.theBall, 0, -4.2f);
		Do("wait 0.2", "click Pause", "wait 0.5", "click ButtonRestart");
		Assert.Equal("Confirm?", Text("ButtonRestart/Text"));
		Assert.Equal("Score: 12", Text("HUD/Score")); // the goal, and a wall for the breaker's balls
		Do("click ButtonRestart");
		Assert.Equal("Score: 0", Text("HUD/Score"));
		// the knocked-out breaker is back before the boots are drawn
		Assert.Contains(breaker.gameObject, game.superStrikers);
		Assert.Equal(1, Time.timeScale);
		Do("click Pause", "wait 0.5", "click ButtonMenu", "wait 0.6");
		Assert.Contains("scene: levelMenu", Out);
	}

	[Fact]
	public void BallsFallingOutAreRemovedAndTheTopKickerPushesDown()
	{
		Begin();
		// A ball at 4.5, -5.5 counts as fallen out: it is destroyed and leaves allBalls.
		GameObject lost = Ball(game.theBall, 4.5f, -5.5f);
		Do("wait 0.3");
		Assert.True(lost == null);
		Assert.Empty(game.allBalls);
		// Moving up at 3 near the top, the ball must be turned downward by the top kicker.
		GameObject high = Ball(game.theBall, 2, 4.9f, 3);
		Do("wait 0.2");
		Assert.True(high.rigidbody.velocity.y < -2.2f);
	}

	[Fact]
	public void TheCrowdWearsBothTeams()
	{
		Begin("level3");
		Transform crowd = Find("AppearanceManager").transform;
		// 120 spectators, each wearing a Blue or Red material on its second child.
		Assert.Equal(120, crowd.childCount);
		Assert.Equal(new[] { "Blue", "Red" }, crowd.Cast<Transform>().Select(s => s.GetChild(1).renderer.sharedMaterial.name).Distinct().OrderBy(n => n));
		Assert.DoesNotContain(Host.Objects, g => g.name == "spectators");
	}
}
