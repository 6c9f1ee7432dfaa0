using System.Linq;
using UnityEngine;
using static Build;

/// <summary>
/// The scene registry: levelMenu, level1 to level20 and levelCredits, each built in code with the
/// objects that the scripts look up or are handed.
/// </summary>
public static partial class Scenes
{
	public static readonly string[] TeamNames = { "Blue", "Red", "Green", "Yellow", "Black" };
	static readonly string[] SoundNames = typeof(AudioManager.SoundTypes).GetFields().OrderBy(f => (int)f.GetValue(null)).Select(f => f.Name).ToArray();

	public static void Register()
	{
		Host.Scenes["levelMenu"] = Menu;
		for (int i = 1; i <= 20; i++)
		{
			int level = i;
			Host.Scenes["level" + i] = () => Level(level);
		}
		Host.Scenes["levelCredits"] = CreditsScene;
	}

	/// <summary>As in every scene of the game: a PersistantValues and an AudioManager; later copies destroy themselves.</summary>
	static void Singletons()
	{
		GameObject pv = Obj("PersistantValues", null, 0, 0);
		pv.Sound();
		PersistantValues values = pv.AddComponent<PersistantValues>();
		Color[] colors = { new Color(0, 0, 1), new Color(1, 0, 0), new Color(0, 0.6f, 0), new Color(1, 0.9f, 0), new Color(0.1f, 0.1f, 0.1f) };
		values.allTeamColors = colors;
		values.allTeamMaterials = TeamNames.Select((n, i) => new Material(n) { color = colors[i] }).ToArray();
		values.allGoalieMaterials = TeamNames.Select(n => Mat(n + "GoalieKit")).ToArray();
		values.allGoalieSkins = TeamNames.Select(n => Mat(n + "GoalieSkin")).ToArray();
		values.music = new[] { Clip("music") };

		GameObject am = Obj("AudioManager", null, 0, 0);
		am.Sound();
		AudioManager audio = am.AddComponent<AudioManager>();
		audio.sounds = SoundNames.Select(Clip).ToArray();
		audio.secondary = Obj("Secondary", am.transform, 0, 0).Sound();
	}

	/// <summary>The two stand meshes, spectator prefabs, hairs and hair materials that AppearanceManager and Credits are handed.</summary>
	class Crowd
	{
		public Transform standing, sitting;
		public GameObject standingSpectator, sittingSpectator;
		public GameObject[] hairs;
		public Material[] hairMats;
	}

	static Crowd MakeCrowd(float y, float z)
	{
		Crowd c = new Crowd();
		c.standing = Stand("StandsStanding", y, z);
		c.sitting = Stand("StandsSitting", y - 3.5f, z);
		c.standingSpectator = Spectator("StandingSpectator");
		c.sittingSpectator = Spectator("SittingSpectator");
		c.hairs = Enumerable.Range(0, 7).Select(i => Obj("Hair" + i, null, 0, 0).Shown(Mat("hair")).Prefab()).ToArray();
		c.hairMats = Mats("HairMat", 13);
		return c;
	}

	static void Dressers(GameObject go, Crowd crowd)
	{
		AppearanceManager looks = go.AddComponent<AppearanceManager>();
		looks.randomStandingSpectator = crowd.standing;
		looks.randomSittingSpectator = crowd.sitting;
		looks.standingSpectator = crowd.standingSpectator;
		looks.sittingSpectator = crowd.sittingSpectator;
		looks.hairs = crowd.hairs;
		looks.hairMats = crowd.hairMats;
	}

	static Transform Stand(string name, float y, float z)
	{
		GameObject go = Obj(name, null, 0, y, z);
		Mesh mesh = new Mesh { name = name };
		mesh.vertices = new[] { new Vector3(-6, -1.5f, 0), new Vector3(6, -1.5f, 0), new Vector3(6, 1.5f, 0), new Vector3(-6, 1.5f, 0) };
		mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
		go.AddComponent<MeshFilter>().mesh = mesh;
		return go.transform;
	}

	static GameObject Spectator(string name)
	{
		GameObject s = Obj(name, null, 0, 0).Layer(LayerMask.NameToLayer("Spectators"));
		s.Anim(2, "Spectator");
		Dress(s);
		foreach (Transform t in s.transform) t.gameObject.layer = s.layer;
		return s.Prefab();
	}

	static GameObject Button(string name, Transform parent, float x, float y, int layer = 0)
	{
		return Obj(name, parent, x, y).Scaled(1.6f, 0.6f, 0.2f).Layer(layer).Box().Shown(Mat("button"));
	}

	/// <summary>A ball that falls, tagged Ball.</summary>
	static GameObject Ball(string name, float x, float y, float size, string material = "ball")
	{
		GameObject b = Obj(name, null, x, y).Scaled(size, size, size).Layer(0, "Ball").Box().Shown(Mat(material));
		b.AddComponent<Rigidbody>();
		return b;
	}

	/// <summary>A clear screen-wide fader in front of the camera.</summary>
	static Renderer Fader(string name, Transform camera, float z)
	{
		return Obj(name, camera, 0, 0, z).Scaled(20, 20).Shown<MeshRenderer>(new Material(name) { color = new Color(0, 0, 0, 0) });
	}

	/// <summary>A dressed character with the clips Idle and Idle1 to Idle7.</summary>
	static Animation MenuCharacter(float x, float y, float z = 0)
	{
		return Dress(Obj("MenuCharacter", null, x, y, z)).Anim(1, new[] { "Idle" }.Concat(Enumerable.Range(1, 7).Select(i => "Idle" + i)).ToArray());
	}

	/// <summary>A character: a Head for its hair and a Player01 shirt with two materials (shirt, skin).</summary>
	static GameObject Dress(GameObject c)
	{
		Obj("Head", c.transform, 0, 0.5f);
		Obj("Player01", c.transform, 0, 0).Shown<SkinnedMeshRenderer>(Mat("shirt"), Mat("skin"));
		return c;
	}
}
