/*
 * Builds the menu scene around one main camera carrying MenuManager, which is handed the materials
 * it swaps and the sliders and buttons of each screen. The screens are laid out apart in the
 * world. The title screen also has physics props: balls resting on pads, a crossbar, a kill floor
 * and an animated interactive prop. Twenty level buttons are made in a loop, each with three stars
 * and a record text.
 */
using System.Linq;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	/// <summary>
	/// The menu: the camera moves between the title (0, 0), level select (10, 0), customise (20, 0)
	/// and options (0, -10); the level buttons sit apart at x = 100, seen through the button camera.
	/// </summary>
	static void Menu()
	{
		Singletons();
		Material buttonOn = Mat("buttonOn"), buttonOff = Mat("buttonOff"), starOff = Mat("starOff");
		Material colorOn = Mat("buttonColorOn"), colorOff = Mat("buttonColorOff");

		GameObject cam = Obj("Main Camera", null, 0, 0, -5).Layer(0, "MainCamera");
		cam.Cam();
		MenuManager menu = cam.AddComponent<MenuManager>();
		menu.starOn = Mat("starOn");
		menu.starOff = starOff;
		menu.buttonOn = buttonOn;
		menu.buttonOff = buttonOff;
		menu.buttonColorOn = colorOn;
		menu.buttonColorOff = colorOff;
		menu.fader = Fader("fader", cam.transform, 1);

		// title
		Obj("Play", null, 0, 1, -1).Scaled(3, 0.8f, 0.2f).Box().Shown(buttonOff);
		// Like Play above, the title buttons stand at y 1, 0 and -1 at z -1, in front of the plane
		// at 0.
		Obj("Options", null, 0, 0, -1).Scaled(3, 0.8f, 0.2f).Box().Shown(buttonOff);
		Obj("Credits", null, 0, -1, -1).Scaled(3, 0.8f, 0.2f).Box().Shown(buttonOff);
		foreach (float x in new[] { -3.8f, 3.8f })
		{
			Obj("Pad", null, x, -4.3f).Scaled(0.8f, 0.6f).Box().Shown(Mat("grass"));
			// For unit-sized shapes, each pad's top is at -4.3 + 0.3 = -4.0 and the ball's bottom
			// at -3.75 - 0.25 = -4.0, so the balls start resting on the pads.
			Ball("Ball", x, -3.75f, 0.5f);
		}
		menu.theBall = Ball("theBall", 0, 0, 0.4f).Prefab();
		menu.polyBallSpawner = Obj("polyBallSpawner", null, 0, 6).transform;
		menu.polyBall = Obj("polyBall", null, 3, 3.5f, 2).Shown(Mat("polyBall")).transform;
		Obj("Crossbar", null, 0, -2.5f).Scaled(3, 0.3f).Box().Shown(Mat("crossbar")).AddComponent<MeunPhysics>().gameObject.Sound("bump");
		// The kill floor is a trigger spanning x -30 to 30, below the pads.
		Obj("KillFloor", null, 0, -5.6f).Scaled(60, 0.6f, 2).Box(true).AddComponent<KillFloor>();
		GameObject prop = Obj("Prop", null, -3.6f, 2.5f, -1).Scaled(0.8f, 0.8f, 0.2f).Box().Shown(Mat("prop"));
		prop.Anim(0.5f, "Wave", "Spin", "Jump");
		prop.AddComponent<Interactive>();
		menu.menuCharacters = new[] { -2.2f, 2.2f }.Select(x => MenuCharacter(x, -3, 1)).ToArray();

		// level select
		Transform levels = Obj("levels", null, 100, 0).transform;
		for (int i = 1; i <= 20; i++)
		{
			// The buttons stack downward 1.25 apart from y 4: level 1 at 4 and level 20 at 4 - 19
			// × 1.25 = -19.75.
			GameObject level = Obj("level" + i, levels, 0, 4 - (i - 1) * 1.25f).Scaled(3, 1, 0.2f).Box().Shown(buttonOff);
			// The star x offsets of -0.3, -0.15 and 0 are local to a button 3 wide, so in the
			// world the stars fall 0.45 apart.
			for (int s = 1; s <= 3; s++) Obj("Star" + s, level.transform, -0.45f + s * 0.15f, -0.25f, -1).Scaled(0.1f, 0.3f).Shown(starOff);
			Text("Record", level.transform, -0.2f, 0.2f, "Record: 0");
		}
		menu.levels = levels;
		GameObject rig = Obj("ButtonCameraRig", null, 100, 0);
		menu.buttonCamera = Obj("ButtonCamera", rig.transform, 0, 0, -8).Cam(1);
		// The button camera covers 60% by 70% of the screen, starting 5.3% from the left and 10%
		// up, and draws over the main camera at depth 1.
		menu.buttonCamera.rect = new Rect(0.053f, 0.1f, 0.6f, 0.7f);
		Transform track = Obj("SliderTrack", null, 12.5f, 2.4f).transform;
		menu.levelSlider = Obj("Slider", track, 0, 0, -0.1f).Scaled(0.5f, 0.5f, 0.2f).Box().Shown(buttonOn).transform;
		GameObject reset = Obj("ResetProgress", null, 12.5f, -4.5f).Scaled(2, 0.6f, 0.2f).Box().Shown(buttonOff);
		Text("Text", reset.transform, 0, 0, "Reset Progress\n(this goes\nin options)");
		Obj("Customise", null, 7.5f, -4.5f).Scaled(1.8f, 0.6f, 0.2f).Box().Shown(buttonOff);
		Obj("Back", null, 9.7f, -4.5f).Scaled(1.8f, 0.6f, 0.2f).Box().Shown(buttonOff);

		// customise
		menu.colorButtons = Enumerable.Range(0, 5).Select(i => Obj("Color" + i, null, 17.6f + i * 1.2f, -2.5f).Scaled(1, 1, 0.2f).Box().Shown<MeshRenderer>(i == 0 ? colorOn : colorOff)).ToArray<Renderer>();
		// The fifth colour button carries a padlock and a hidden shirt.
		Obj("Lock", menu.colorButtons[4].transform, 0, 0, -1).Shown(Mat("padlock"));
		Obj("Unlocked", menu.colorButtons[4].transform, 0, 0, -1).Shown<MeshRenderer>(Mat("shirt")).enabled = false;
		foreach (float x in new[] { 18.5f, 21.5f }) Dress(Obj("Preview", null, x, 1));
		Obj("Back", null, 20, -4.5f).Scaled(1.8f, 0.6f, 0.2f).Box().Shown(buttonOff);

		// options
		GameObject resetOptions = Obj("Reset", null, 0, -7).Scaled(2, 0.6f, 0.2f).Box().Shown(buttonOff);
		menu.resetText = Text("Text", resetOptions.transform, 0, 0, "Reset\nProgress");
		menu.volumeSlider = Obj("Volume", Obj("VolumeTrack", null, -2.4f, -8.5f).transform, 0, 0, -0.1f).Scaled(0.4f, 0.4f, 0.2f).Box().Shown(buttonOn).transform;
		menu.musicSlider = Obj("Music", Obj("MusicTrack", null, -2.4f, -10).transform, 0, 0, -0.1f).Scaled(0.4f, 0.4f, 0.2f).Box().Shown(buttonOn).transform;
		// The quality buttons sit at x -1.5, 0 and 1.5 in Low, Med, High order, all starting off.
		menu.qualityButtons = new[] { "LowQ", "MedQ", "HighQ" }.Select((n, i) => Obj(n, null, -1.5f + i * 1.5f, -12).Scaled(1.2f, 0.6f, 0.2f).Box().Shown<MeshRenderer>(buttonOff)).ToArray<Renderer>();
		Obj("Back", null, 0, -14.3f).Scaled(1.8f, 0.6f, 0.2f).Box().Shown(buttonOff);

		// the crowd: a GameController without a Game, as in the menu
		Dressers(Obj("AppearanceManager", null, 0, 0).Layer(0, "GameController"), MakeCrowd(-20, 5));
	}
}
