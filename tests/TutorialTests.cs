/*
 * Walks the level1 tutorial by reading which of its messages is shown while sending clicks and
 * drags, and checks when the game's ready and kick flags change. Skipping it and restarting the
 * level brings the messages back.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : Play
{
	Game game;

	string Stage()
	{
		// SingleOrDefault throws if two messages are active, so at most one may show.
		GameObject shown = One<GuiManager>().tutorialGroup.Cast<Transform>().Select(t => t.gameObject).SingleOrDefault(g => g.activeSelf);
		return shown ? shown.name : "none";
	}

	void Begin()
	{
		Start("level1");
		game = One<Game>();
		// Short waits after each click let the screens update before the tutorial is read.
		Do("click Skip", "wait 0.1", "click OKButton", "wait 0.1");
	}

	[Fact]
	public void TheMessagesComeInOrderAsThePlayerDoesEachStep()
	{
		Begin();
		Assert.Equal("MessageHello", Stage());
		Assert.False(game.allowedToKick);
		Assert.EndsWith("text=Next", Show("OKButtonTutorial/ButtonText"));
		Do("click OKButtonTutorial");
		Assert.Equal("MessageTarget", Stage());
		Assert.False(One<GuiManager>().tutorialOK.activeSelf);
		Do("click clickTarget");
		Assert.Equal("Message0ClickToMove", Stage());
		Assert.True(game.allowedToKick);
		// Dragging the player once moves the tutorial on without further clicks.
		Do("drag Player 0 -1");
		Until(() => Stage() == "Message2ScoreAGoal", 1);
		// The goal can take several seconds, so the wait is longer than for the step before.
		Until(() => Stage() == "MessageWellDone", 8);
		Assert.False(game.ready);
		Assert.EndsWith("text=Play", Show("OKButtonTutorial/ButtonText"));
		Assert.False(One<GuiManager>().tutorialSkip.activeSelf);
		Do("click OKButtonTutorial");
		Assert.Equal("none", Stage());
		Assert.True(game.ready && game.allowedToKick && !game.tutorialMessages);
	}

	[Fact]
	public void SkipEndsTheTutorialAndRestartBringsItBack()
	{
		Begin();
		Do("click TutSkip");
		Assert.Equal("none", Stage());
		Assert.True(game.ready && game.allowedToKick && !game.tutorialMessages);
		// ButtonRestart is clicked twice before the level restarts.
		Do("click Pause", "wait 0.5", "click ButtonRestart", "click ButtonRestart");
		Assert.Equal("MessageHello", Stage());
		Assert.True(game.tutorialMessages);
	}
}
