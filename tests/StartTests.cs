/*
 * Checks that the first menu load logs scene, tracking, analytics and music, and that the
 * PersistantValues and AudioManager instances stay the same while later scenes load.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : Play
{
	[Fact]
	public void TheFirstSingletonsLiveOnThroughLaterScenes()
	{
		Start("levelMenu");
		PersistantValues values = One<PersistantValues>();
		AudioManager audio = One<AudioManager>();
		Assert.Equal("scene: levelMenu", Out[0]);
		Assert.StartsWith("ExternalCall: _gaq.push(_trackEvent, ", Out[1]);
		Assert.EndsWith(", game_Start)", Out[1]);
		Assert.Contains("GA: game_start (area Menu)", Out);
		Assert.Contains("sound: music", Out);

		Host.LoadLevel("level3");
		Host.LoadLevel("levelCredits");
		Host.Frame();
		Assert.Same(values, One<PersistantValues>());
		Assert.Same(audio, One<AudioManager>());
		// The game start event is sent once, not on each later load.
		Assert.Equal(1, Count("GA: game_start (area Menu)"));
	}
}
