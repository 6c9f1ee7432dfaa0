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
		Assert.Equal(new[] { "scene: levelMenu", "ExternalCall: _gaq.push(_trackEvent, SoccerDrop, game_Start)" }, Out.Take(2));
		Assert.Contains("GA: game_start (area Menu)", Out);
		Assert.Contains("sound: music", Out);

		Host.LoadLevel("level3");
		Host.LoadLevel("levelCredits");
		Host.Frame();
		Assert.Same(values, One<PersistantValues>());
		Assert.Same(audio, One<AudioManager>());
		Assert.Equal(1, Count("GA: game_start (area Menu)"));
	}
}
