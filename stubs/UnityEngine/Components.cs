// Stand-in for the Unity engine's components. Rendering values are kept, never drawn; sounds are printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		internal Dictionary<string, object> values = new Dictionary<string, object>();
		public Material(string name) { this.name = name; }
		public Material(Material source) { name = source.name; color = source.color; values = new Dictionary<string, object>(source.values); }
		public void SetFloat(string property, float value) { values[property] = value; }
		public void SetTextureScale(string property, Vector2 scale) { values[property + ".scale"] = scale; }
		public void SetTextureOffset(string property, Vector2 offset) { values[property + ".offset"] = offset; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		// which materials are already this renderer's own copies
		[NonSerialized] bool[] own = new bool[0];

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { materials = new[] { value }.Concat(sharedMaterials.Skip(1)).ToArray(); }
		}

		/// <summary>The first time, the renderer gets its own copy of the shared material, as in Unity.</summary>
		public Material material
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				if (own.Length != sharedMaterials.Length) own = new bool[sharedMaterials.Length];
				for (int i = 0; i < sharedMaterials.Length; i++)
				{
					if (own[i] || sharedMaterials[i] == null) continue;
					sharedMaterials[i] = new Material(sharedMaterials[i]) { name = sharedMaterials[i].name + " (Instance)" };
					own[i] = true;
				}
				return sharedMaterials;
			}
			set { sharedMaterials = (Material[])value.Clone(); own = new bool[value.Length]; }
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		[NonSerialized] public Vector3[] positions = new Vector3[0];
		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class GUISkin : Object { }

	/// <summary>
	/// No cloth is simulated here, unlike Unity.
	/// </summary>
	public class InteractiveCloth : Behaviour { }

	public class AnimationClip : Object
	{
		public float length;
		internal List<AnimationEvent> events = new List<AnimationEvent>();
		public void AddEvent(AnimationEvent e) { events.Add(e); }
	}

	public class AnimationEvent
	{
		public float floatParameter, time;
		public int intParameter;
		public string functionName;
	}

	public enum WrapMode { Default = 0, Loop = 2 }

	public class AnimationState
	{
		public string name;
		public float length, time, speed = 1, weight;
		public WrapMode wrapMode;
		public AnimationClip clip;
		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
	}

	/// <summary>
	/// Named states with a length; isPlaying stays true until the playing state's time passes its
	/// length, or for ever when it loops. The playing clip's events are sent to this object's
	/// scripts as its time passes them.
	/// </summary>
	public class Animation : Behaviour, IEnumerable
	{
		internal List<AnimationState> states = new List<AnimationState>();
		[NonSerialized] internal AnimationState playing;
		[NonSerialized] internal Queue<string> queued = new Queue<string>();

		public AnimationClip clip
		{
			get { return states.Count == 0 ? null : states[0].clip; }
		}

		public void AddClip(string name, float length)
		{
			states.Add(new AnimationState { name = name, length = length, clip = new AnimationClip { name = name, length = length } });
		}

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
		public int GetClipCount() { return states.Count; }
		public bool isPlaying { get { return playing != null; } }
		public bool IsPlaying(string name) { return playing != null && playing.name == name; }

		public bool Play() { return states.Count > 0 && Play(states[0].name); }

		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			if (playing != s) s.time = 0;
			s.weight = 1;
			playing = s;
			queued.Clear();
			return true;
		}

		/// <summary>
		/// Switches at once and ignores fadeLength; Unity fades between the states over that time.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }

		public void PlayQueued(string name)
		{
			if (playing == null) Play(name);
			else queued.Enqueue(name);
		}

		public void CrossFadeQueued(string name, float fadeLength) { PlayQueued(name); }
		public void Blend(string name) { Blend(name, 1, 0.3f); }
		/// <summary>
		/// The weight is set at once, ignoring fadeLength; Unity blends toward it over that time.
		/// </summary>
		public void Blend(string name, float targetWeight, float fadeLength) { AnimationState s = this[name]; if (s != null) s.weight = targetWeight; }
		/// <summary>
		/// Does nothing here; Unity applies the current state's pose.
		/// </summary>
		public void Sample() { }
		public void Stop() { playing = null; queued.Clear(); }

		internal void Advance(float deltaTime)
		{
			if (playing == null) return;
			AnimationState s = playing;
			float from = s.time;
			s.time += deltaTime * s.speed;
			Raise(s, from, s.time);
			if (s.time < s.length) return;
			if (s.wrapMode == WrapMode.Loop)
			{
				s.time %= s.length;
				Raise(s, 0, s.time);
				return;
			}
			playing = null;
			if (queued.Count > 0) Play(queued.Dequeue());
		}

		void Raise(AnimationState s, float from, float to)
		{
			foreach (AnimationEvent e in s.clip.events.Where(e => e.time >= from && e.time < to).ToList()) Host.Send(gameObject, e.functionName, e);
		}

		internal override void AfterCopy() { states = states.Select(s => s.Copy()).ToList(); }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	/// <summary>The speaker's stand-in: playing prints "sound: CLIPNAME".</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public void Play() { if (clip != null) Host.Print("sound: " + clip.name); }
		public void PlayOneShot(AudioClip clip) { if (clip != null) Host.Print("sound: " + clip.name); }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class ParticleSystem : Component
	{
		public float emissionRate = 10, startSpeed = 1, duration = 1;
		[NonSerialized] public bool isPlaying;
		[NonSerialized] public float time;
		[NonSerialized] internal int particleCount;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Emit(int count) { particleCount += count; }
		public void Simulate(float t, bool withChildren, bool restart) { time = restart ? t : time + t; }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5, depth;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled); }
		}

		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }

		/// <summary>
		/// Always maps as an orthographic camera. A Unity camera does so only when set orthographic
		/// and uses perspective by default.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Rect r = pixelRect;
			float h = orthographicSize * 2, w = h * r.width / r.height;
			Vector3 local = new Vector3(((p.x - r.x) / r.width - 0.5f) * w, ((p.y - r.y) / r.height - 0.5f) * h, p.z);
			return transform.position + transform.rotation * local;
		}

		/// <summary>The inverse of ScreenToWorldPoint: pixels, with z the distance along the camera's forward axis.</summary>
		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Rect r = pixelRect;
			float h = orthographicSize * 2, w = h * r.width / r.height;
			Vector3 l = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			return new Vector3(r.x + (l.x / w + 0.5f) * r.width, r.y + (l.y / h + 0.5f) * r.height, l.z);
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.rotation * Vector3.forward); }
	}
}
