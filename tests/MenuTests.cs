/*
 * Drives the title menu scene through the shared Play harness and checks what each screen does.
 * Each test loads levelMenu, sometimes with saved prefs, then sends click, drag, scroll and wait
 * commands. It then reads camera and object positions, the `show` lines, PlayerPrefs and the
 * output log. Waits between commands give camera moves and fades time to finish before anything is
 * asserted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : Play
{
	/// <summary>
	/// Camera x position, read fresh on every access so it follows camera moves.
	/// </summary>
	float CameraX { get { return Find("Main Camera").transform.position.x; } }

	[Fact]
	public void TitleButtonsMoveTheCameraAndCreditsFadesIntoItsScene()
	{
		// The menu opens with its camera at the origin, so Play and Options are judged by where
		// they move it.
		Start("levelMenu");
		Do("click Play", "wait 0.5");
		Assert.Equal(10, CameraX, 1);
		// Back must come first; each button is checked starting from the title camera position.
		Do("click Back", "wait 0.5", "click Options", "wait 0.5");
		Assert.Equal(-10, Find("Main Camera").transform.position.y, 1);
		Do("click Back", "wait 0.5", "click Credits", "wait 0.3");
		// After 0.3 seconds the fader is almost opaque, yet the credits scene has not loaded, so
		// the fade runs before the scene change.
		Assert.True(Find("fader").renderer.material.color.a > 0.9f);
		Assert.DoesNotContain("scene: levelCredits", Out);
		Do("wait 0.3");
		Assert.Contains("scene: levelCredits", Out);
	}

	[Fact]
	public void TitleBallsAreKnockedUpAndSpawnedBallsFallOntoTheKillFloor()
	{
		Start("levelMenu");
		// The clone is captured before any frames run, so the later null test follows this one
		// object.
		GameObject spawned = Find("theBall(Clone)");
		Do("click Ball");
		Assert.True(Find("Ball").rigidbody.velocity.y > 1);
		Do("wait 3");
		// Destroyed Unity objects compare equal to null, so this passes once the spawned ball has
		// been destroyed.
		Assert.True(spawned == null);
	}

	[Fact]
	public void LevelSelectShowsSavedStarsAndRecordsAndOpensTheNextLevel()
	{
		Start("levelMenu", "level1Stars=2", "level1Record=35");
		Do("click Play", "wait 0.5");
		// Stars and record come from the prefs given to Start; level1 exists and is open whatever
		// its stars.
		Assert.Equal("levels/level1: active pos=(100.00, 4.00, 0.00) renderer=on material=buttonOn", Show("levels/level1"));
		Assert.EndsWith("material=starOn", Show("levels/level1/Star2"));
		Assert.EndsWith("material=starOff", Show("levels/level1/Star3"));
		Assert.EndsWith("text=Record: 35", Show("levels/level1/Record"));
		// One star on level1 is enough to open level2, but level3 stays off because level2 has
		// none.
		Assert.EndsWith("material=buttonOn", Show("levels/level2"));
		Assert.EndsWith("material=buttonOff", Show("levels/level3"));
	}

	[Fact]
	public void AnOpenLevelLoadsAndALockedOneDoesNothing()
	{
		Start("levelMenu", "level1Stars=1");
		// The one-second wait gives a load of level3 time to show up in the log, so its absence
		// means the click did nothing.
		Do("click Play", "wait 0.5", "click levels/level3", "wait 1");
		Assert.DoesNotContain("scene: level3", Out);
		Do("click levels/level2", "wait 0.6");
		Assert.Contains("scene: level2", Out);
	}

	[Fact]
	public void TheSliderAndTheWheelMoveTheLevelList()
	{
		Start("levelMenu");
		Do("click Play", "wait 0.5");
		Transform buttons = Find("ButtonCamera").transform;
		Assert.Equal(0, buttons.position.y, 2);
		// Dragging the slider down 2.4 units must carry the list below -7.
		Do("drag Slider 0 -2.4", "wait 2");
		float dragged = buttons.position.y;
		Assert.True(dragged < -7, "dragged to " + dragged);
		Do("scroll 0.5", "wait 3");
		// Scrolling 0.5 must bring it back up by more than 4 from where the drag left it.
		Assert.True(buttons.position.y > dragged + 4);
	}

	[Fact]
	public void ResetProgressAsksFirstThenClearsEverySavedLevel()
	{
		Start("levelMenu", "level1Stars=3", "level1Record=50", "level2Stars=1");
		Do("click Play", "wait 0.5", "click ResetProgress");
		// The first click only changes the label; the doubled backslash matches the escaped
		// newline in the show output.
		Assert.EndsWith("text=Confirm\\nReset?", Show("ResetProgress/Text"));
		Assert.Equal(3, PlayerPrefs.GetInt("level1Stars"));
		Do("click ResetProgress");
		Assert.Equal(0, PlayerPrefs.GetInt("level1Stars") + PlayerPrefs.GetInt("level1Record") + PlayerPrefs.GetInt("level2Stars"));
		Assert.EndsWith("text=Record: 0", Show("levels/level1/Record"));
		Assert.EndsWith("material=starOff", Show("levels/level1/Star1"));
		// After a reset level1 is still open and level3 locked, as with no saved progress.
		Assert.EndsWith("material=buttonOn", Show("levels/level1"));
		Assert.EndsWith("material=buttonOff", Show("levels/level3"));
	}

	[Fact]
	public void OptionsResetIsCancelledByBack()
	{
		Start("levelMenu", "level1Stars=3");
		// One click on ResetProgress and then Back, then a single click on the options Reset;
		// neither click alone may clear prefs.
		Do("click Play", "wait 0.5", "click ResetProgress", "click Back", "wait 0.5", "click Options", "wait 0.5", "click Reset");
		Assert.Equal(3, PlayerPrefs.GetInt("level1Stars"));
		Do("click Back", "wait 0.5");
		// Leaving the options screen puts the Reset label back to its first text.
		Assert.EndsWith("text=Reset\\nProgress", Show("Reset/Text"));
		Do("click Options", "wait 0.5", "click Reset");
		Assert.Equal(3, PlayerPrefs.GetInt("level1Stars"));
		Do("click Reset");
		Assert.Equal(0, PlayerPrefs.GetInt("level1Stars"));
	}

	[Fact]
	public void ACustomisedColourDressesThePreviewAndThePlayerInTheLevels()
	{
		Start("levelMenu");
		Do("click Play", "wait 0.5", "click Customise", "wait 0.5", "click Color2");
		Assert.EndsWith("material=buttonColorOn", Show("Color2"));
		Assert.EndsWith("material=buttonColorOff", Show("Color0"));
		Assert.EndsWith("material=Green", Show("Preview/Player01"));
		// Color4 stays off without a star on level20, so the chosen colour stays Green.
		Do("click Color4");
		Assert.EndsWith("material=buttonColorOff", Show("Color4"));
		Host.LoadLevel("level1");
		Host.Frame();
		// The colour chosen in the menu is still applied after loading a level.
		Assert.Equal("Green", Find("Model").renderer.sharedMaterial.name);
	}

	[Fact]
	public void ChoosingTheCurrentColourAgainKeepsItsButtonLit()
	{
		Start("levelMenu");
		Do("click Play", "wait 0.5", "click Customise", "wait 0.5", "click Color1", "click Color1");
		Assert.EndsWith("material=buttonColorOn", Show("Color1"));
		Assert.Equal(1, PersistantValues.Instance.playerTeamColorIndex);
	}

	[Fact]
	public void TheFifthColourOpensOnceLevel20HasAStar()
	{
		Start("levelMenu", "level20Stars=1");
		// Even before the Customise screen is opened, the lock renderer is already off because
		// level20 has a star.
		Assert.EndsWith("renderer=off material=padlock", Show("Color4/Lock"));
		Do("click Play", "wait 0.5", "click Customise", "wait 0.5", "click Color4");
		Assert.EndsWith("material=buttonColorOn", Show("Color4"));
		Assert.Equal(4, PersistantValues.Instance.playerTeamColorIndex);
	}

	[Fact]
	public void OptionsSetTheVolumesAndTheQuality()
	{
		Start("levelMenu");
		Do("click Options", "wait 0.5", "drag Volume -2.375 0");
		Assert.Equal(0.5f, AudioListener.volume, 2);
		Assert.Equal("sound: MenuClick", Out.Last());
		// Dragging Music twice as far as Volume was dragged takes its value to zero.
		Do("drag Music -4.75 0");
		Assert.Equal(0, PersistantValues.Instance.volumeValue, 2);
		Do("click LowQ");
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.EndsWith("material=buttonOn", Show("LowQ"));
		Assert.EndsWith("material=buttonOff", Show("HighQ"));
	}

	[Fact]
	public void TheCrowdIsSpreadOutAndEveryHeadGetsOneMatchingHair()
	{
		Start("levelMenu");
		Transform crowd = Find("AppearanceManager").transform;
		Assert.Equal(50, crowd.childCount);
		List<Vector3> spots = crowd.Cast<Transform>().Select(t => t.position).ToList();
		for (int i = 0; i < spots.Count; i++)
			for (int j = i + 1; j < spots.Count; j++) Assert.True((spots[i] - spots[j]).sqrMagnitude >= 0.2f);
		// Row i lists the hair material numbers allowed for hair type i.
		int[][] mapping = { new[] { 0, 1 }, new[] { 2, 3, 4, 5 }, new[] { 2, 3, 4 }, new[] { 6 }, new[] { 7, 8, 9 }, new[] { 10, 11 }, new[] { 12 } };
		List<GameObject> heads = Host.Objects.Where(g => g.name == "Head").ToList();
		// Four heads lie outside the crowd, so the count is the 50 crowd members plus 2 plus 2.
		Assert.Equal(50 + 2 + 2, heads.Count);
		foreach (GameObject head in heads)
		{
			Assert.Equal(1, head.transform.childCount);
			Renderer hair = head.transform.GetChild(0).renderer;
			// Hair type is the digit at index 4 of the hair object's name, and its material number
			// is what follows the first seven characters of the material name.
			int type = hair.name[4] - '0', material = int.Parse(hair.sharedMaterial.name.Substring(7));
			Assert.Contains(material, mapping[type]);
		}
		// Each crowd member's second child must show a non-white second material.
		Assert.All(crowd.Cast<Transform>(), s => Assert.NotEqual(Color.white, s.GetChild(1).renderer.materials[1].color));
	}

	[Fact]
	public void APropPlaysItsClipsInTurnAndALandingBallBumps()
	{
		Start("levelMenu");
		Interactive prop = One<Interactive>();
		// Three clicks cycle the state 1, 2, 0, and each click starts an animation.
		foreach (int next in new[] { 1, 2, 0 })
		{
			Do("click Prop");
			Assert.True(prop.animation.isPlaying);
			Assert.Equal(next, Field(prop, "state"));
			Do("wait 0.6");
		}
		// A long wait lets a ball land on the prop, which logs the bump sound.
		Do("wait 10");
		Assert.Contains("sound: bump", Out);
	}
}
