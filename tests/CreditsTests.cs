/*
 * Tests the credits scene through the Play harness: each test starts the scene with per-level star
 * counts given as prefs, drives it with Do and Until, and checks objects, output lines and the
 * high score post.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class CreditsTests : Play
{
	[Fact]
	public void TheCreditsCountEveryLevelsStarsAndDressTheScene()
	{
		// Stars 3 and 2 make the 5 expected in TotalScore, so the level21 entry is not counted.
		Start("levelCredits", "level1Stars=3", "level2Stars=2", "level21Stars=5");
		Assert.EndsWith("text=5 Stars", Show("TotalScore"));
		Assert.Contains("inactive", Show("WinObjects"));
		Assert.Equal(50, Find("Credits").transform.Cast<Transform>().Count());
		Assert.All(One<Credits>().players, p => Assert.StartsWith("Blue", p.sharedMaterial.name));
		Do("wait 5");
		Assert.True(Host.Objects.Count(g => g.name == "Ball(Clone)") >= 1);
		Assert.NotEqual(0, Find("Name1").transform.localRotation.z);
	}

	[Fact]
	public void AStarOnLevel20UnlocksThePadlock()
	{
		Start("levelCredits", "level20Stars=1");
		Assert.Contains(": active", Show("WinObjects"));
		Do("wait 1.1");
		Assert.Contains("sound: Anvil", Out);
		Do("wait 2.5");
		Color blink = Find("Padlock").renderer.material.color;
		Do("wait 0.1");
		Assert.NotEqual(blink.a, Find("Padlock").renderer.material.color.a);
	}

	[Fact]
	public void HairGivesEveryHeadOneNewHairAndABallIsPushed()
	{
		Start("levelCredits");
		GameObject head = Find("Head");
		GameObject before = head.transform.GetChild(0).gameObject;
		Do("click Hair");
		Assert.True(before == null);
		Assert.All(Host.Objects.Where(g => g.name == "Head"), h => Assert.Equal(1, h.transform.childCount));
		Do("click Ball");
		Assert.True(Find("Ball").rigidbody.velocity.y > 1);
	}

	[Fact]
	public void SubmitPostsTheNameAndStarTotalToTheHighScorePage()
	{
		// Binding port 0 lets the OS pick a free port, which is released again so the test page
		// can listen on it.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		HighscorePage page = new HighscorePage(port);
		// WWW resolves its post address against PAGE_URL, so the form goes to the test page.
		System.Environment.SetEnvironmentVariable("PAGE_URL", "http://localhost:" + port + "/");
		Start("levelCredits", "level1Stars=3", "level2Stars=2", "level20Stars=1");
		Do("click Submit", "type Kicker7", "click GOSubmit");
		Assert.Contains("inactive", Show("Form"));
		Until(() => Out.Any(l => l.StartsWith("BOING>")), 5);
		page.Stop();
		// 3 + 2 + 1 stars give the total 6 that is posted after the typed name.
		Assert.Equal("Kicker7 6", page.Table());
		Assert.Contains("BOING>Kicker7 6", Out);
		// The page is stopped, so this second post finds no listener and the test waits for an
		// error line.
		Do("click Submit", "click GOSubmit");
		Until(() => Out.Any(l => l.StartsWith("ERROR ")), 5);
		System.Environment.SetEnvironmentVariable("PAGE_URL", null);
	}

	[Fact]
	public void OkGoesBackToTheMenu()
	{
		Start("levelCredits");
		Do("click OKButton");
		Assert.Contains("sound: MenuClick", Out);
		Assert.Contains("scene: levelMenu", Out);
	}
}
