/*
 * Builds the credits scene: a camera carrying the Credits script, which is handed what it shows or
 * spawns. That includes a hidden win group with a padlock, two name texts, dressed players and
 * menu characters, a goalie, the crowd, a ball prefab with its spawn point, and a hidden form with
 * its own submit button.
 */
using System.Linq;
using UnityEngine;
using static Build;

public static partial class Scenes
{
	/// <summary>The credits: the star total, the unlock, the crowd and the high-score form.</summary>
	static void CreditsScene()
	{
		Singletons();
		GameObject cam = Obj("Credits", null, 0, 0, -10);
		cam.Cam();
		Credits credits = cam.AddComponent<Credits>();
		credits.WinObjects = Obj("WinObjects", null, 0, 1.5f);
		credits.padlock = Obj("Padlock", credits.WinObjects.transform, 0, 0).Shown(Mat("padlock"));
		// The win group is hidden from the start, as is the form below; both stay in the scene for
		// the script to show later.
		credits.WinObjects.SetActive(false);
		credits.names = new[] { Text("Name1", null, -2, 4, "Name1").transform, Text("Name2", null, 2, 4, "Name2").transform };
		// Dress adds Head first and Player01 second, so child 1's renderer is the two-material
		// shirt-and-skin renderer.
		credits.players = new[] { -1.5f, 1.5f }.Select(x => Dress(Obj("CreditPlayer", null, x, -1)).transform.GetChild(1).renderer).ToArray();
		credits.menuCharacters = new[] { -3.5f, 3.5f }.Select(x => MenuCharacter(x, 0.5f)).ToArray();
		credits.goalies = new[] { Dress(Obj("Goalie", null, 0, -1)).Anim(1, "Idle") };
		Crowd crowd = MakeCrowd(12, 6);
		credits.randomStandingSpectator = crowd.standing;
		credits.randomSittingSpectator = crowd.sitting;
		credits.standingSpectator = crowd.standingSpectator;
		credits.sittingSpectator = crowd.sittingSpectator;
		credits.hairs = crowd.hairs;
		credits.hairMats = crowd.hairMats;
		credits.theBall = Ball("Ball", 0, 0, 0.4f).Prefab();
		credits.ballSpawner = Obj("ballSpawner", null, 0, 6).transform;
		credits.formObject = Obj("Form", null, 0, 0, -1);
		Button("GOSubmit", credits.formObject.transform, 0, -1);
		credits.formObject.SetActive(false);
		credits.theSkin = new GUISkin { name = "skin" };
		credits.yourTotalScore = Text("TotalScore", null, 0, 3);
		Button("Submit", null, -3, -4.3f);
		Button("Hair", null, 0, -4.3f);
		Button("OKButton", null, 3, -4.3f);
		Obj("Ground", null, -3.5f, -2.6f).Scaled(1, 0.4f).Box().Shown(Mat("grass"));
		// For unit-sized shapes, the ground's top is at -2.6 + 0.2 = -2.4 and the ball's bottom at
		// -2.2 - 0.2 = -2.4, so the ball starts resting on the ground.
		Ball("Ball", -3.5f, -2.2f, 0.4f);
	}
}
