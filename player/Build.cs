/*
 * Builds scene objects in code. Obj places a named object under an optional parent, and the
 * extension methods chain onto it to scale and tag it and to add a collider, renderer, text,
 * animation, sound or camera, or to make it a prefab. Materials and clips are made from names
 * alone.
 */
using System.Linq;
using UnityEngine;

/// <summary>Helpers for the scene setups: objects with blank placeholder art.</summary>
static class Build
{
	public static GameObject Obj(string name, Transform parent, float x, float y, float z = 0)
	{
		GameObject go = new GameObject(name);
		// The parent is set before the position, so the position is relative to that parent; with
		// no parent it is a world position.
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	public static GameObject Scaled(this GameObject go, float x, float y, float z = 1)
	{
		go.transform.localScale = new Vector3(x, y, z);
		return go;
	}

	public static GameObject Layer(this GameObject go, int layer, string tag = "Untagged")
	{
		go.layer = layer;
		// Every call sets the tag, so a call without one resets the object to Untagged.
		go.tag = tag;
		return go;
	}

	/// <summary>A box collider around the object.</summary>
	public static GameObject Box(this GameObject go, bool trigger = false)
	{
		go.AddComponent<Collider>().isTrigger = trigger;
		return go;
	}

	public static T Shown<T>(this GameObject go, params Material[] materials) where T : Renderer
	{
		T r = go.AddComponent<T>();
		// Each material goes to the renderer slot of the same index, as in Dress with shirt first
		// and skin second.
		r.sharedMaterials = materials;
		return r;
	}

	public static GameObject Shown(this GameObject go, params Material[] materials)
	{
		go.Shown<MeshRenderer>(materials);
		return go;
	}

	public static Material Mat(string name) { return new Material(name); }
	/// <summary>
	/// The names are the prefix plus an index counted from zero: Mats("HairMat", 3) gives HairMat0,
	/// HairMat1 and HairMat2.
	/// </summary>
	public static Material[] Mats(string prefix, int count) { return Enumerable.Range(0, count).Select(i => Mat(prefix + i)).ToArray(); }
	public static AudioClip Clip(string name) { return new AudioClip(name); }

	public static TextMesh Text(string name, Transform parent, float x, float y, string text = "")
	{
		// The text sits 0.05 toward the camera, so it draws in front of a button or panel at its
		// parent's depth.
		GameObject go = Obj(name, parent, x, y, -0.05f);
		go.Shown(Mat("font"));
		TextMesh t = go.AddComponent<TextMesh>();
		t.text = text;
		return t;
	}

	public static Animation Anim(this GameObject go, float length, params string[] clips)
	{
		Animation a = go.AddComponent<Animation>();
		// Every clip gets the same length.
		foreach (string clip in clips) a.AddClip(clip, length);
		return a;
	}

	public static AudioSource Sound(this GameObject go, string clip = null)
	{
		AudioSource a = go.AddComponent<AudioSource>();
		if (clip != null) a.clip = Clip(clip);
		return a;
	}

	public static Camera Cam(this GameObject go, float depth = 0)
	{
		Camera c = go.AddComponent<Camera>();
		c.depth = depth;
		return c;
	}

	/// <summary>Kept outside the scene: never updated, never found; Instantiate copies it.</summary>
	public static GameObject Prefab(this GameObject go)
	{
		Host.MakePrefab(go);
		return go;
	}
}
