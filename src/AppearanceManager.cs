/*
 * Spawns randomised crowds and randomises character looks when the scene starts. Start turns two
 * placeholder meshes into world-space triangles with areas, then calls MakeRandomSpectator
 * repeatedly; it picks an area-weighted triangle and a uniform point inside it, and rejects points
 * near earlier spectators. A following scan of all GameObjects gives bare heads outside Goalie
 * hierarchies a random hair, and gives Player01 renderers a random skin tone and, on spectators, a
 * team material.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppearanceManager : MonoBehaviour {

	public GameObject[] hairs;
	public Material[] hairMats;

	public GameObject standingSpectator;
	public GameObject sittingSpectator;
	public Transform randomStandingSpectator;
	public Transform randomSittingSpectator;


	/// <summary>
	/// Maps a hair prefab index to the hairMats indices allowed for it. Keys run 0 to 6, so hairs
	/// may hold at most seven prefabs and hairMats needs at least thirteen materials, or the lookup
	/// in Start throws.
	/// </summary>
	private Dictionary<int, int[]> hairMaterialMapping = new Dictionary<int, int[]>();
	
	private Game game;

	private PersistantValues values;

	/// <summary>
	/// These hold, for each placeholder mesh, every triangle's three world-space corners and that
	/// triangle's area at the same index, plus the summed area used to weight the choice. specs
	/// holds every accepted spectator position.
	/// </summary>
	private List<Vector3[]> trisStand, trisSit;
	private List<Vector3> specs;
	private List<float> areaStand, areaSit;
	private float totalAreaStand, totalAreaSit;

	// Use this for initialization
	void Start () {
		hairMaterialMapping.Add(0, new int[]{0, 1});
		hairMaterialMapping.Add(1, new int[]{2, 3, 4, 5});
		hairMaterialMapping.Add(2, new int[]{2, 3, 4});
		hairMaterialMapping.Add(3, new int[]{6});
		hairMaterialMapping.Add(4, new int[]{7, 8, 9});
		hairMaterialMapping.Add(5, new int[]{10, 11});
		hairMaterialMapping.Add(6, new int[]{12});
		
		values = PersistantValues.Instance;

		if (GameObject.FindGameObjectWithTag("GameController")) {
			game = (Game)GameObject.FindGameObjectWithTag("GameController").GetComponent("Game");
			trisStand = new List<Vector3[]>();
			trisSit = new List<Vector3[]>();
			areaStand = new List<float>();
			areaSit = new List<float>();
			Mesh m = randomStandingSpectator.GetComponent<MeshFilter>().mesh;
			// Triangles are index triples, and the area is half the cross-product magnitude. For
			// example, corners (0,0,0), (1,0,0) and (0,1,0) give 0.5.
			for (int i = 0; i < m.triangles.Length; i += 3) {
				Vector3[] tri = new Vector3[3];
				tri[0] = randomStandingSpectator.TransformPoint(m.vertices[m.triangles[i]]);
				tri[1] = randomStandingSpectator.TransformPoint(m.vertices[m.triangles[i + 1]]);
				tri[2] = randomStandingSpectator.TransformPoint(m.vertices[m.triangles[i + 2]]);
				trisStand.Add(tri);
				areaStand.Add(Vector3.Cross((tri[1] - tri[0]), (tri[2] - tri[0])).magnitude / 2);
				totalAreaStand += areaStand[areaStand.Count - 1];
			}
			m = randomSittingSpectator.GetComponent<MeshFilter>().mesh;
			for (int i = 0; i < m.triangles.Length; i += 3) {
				Vector3[] tri = new Vector3[3];
				tri[0] = randomSittingSpectator.TransformPoint(m.vertices[m.triangles[i]]);
				tri[1] = randomSittingSpectator.TransformPoint(m.vertices[m.triangles[i + 1]]);
				tri[2] = randomSittingSpectator.TransformPoint(m.vertices[m.triangles[i + 2]]);
				trisSit.Add(tri);
				areaSit.Add(Vector3.Cross((tri[1] - tri[0]), (tri[2] - tri[0])).magnitude / 2);
				totalAreaSit += areaSit[areaSit.Count - 1];
			}
			specs = new List<Vector3>();
			int iter = 0;
			// The count is 120 when a Game component was found and 50 otherwise. A failed
			// placement decrements i so it is retried, while iter counts every attempt and stops
			// the loop at 300, so a crowded mesh ends with fewer spectators.
			int total = game ? 120 : 50;
			for (int i = 0; i < total; i++) {
				iter++;
				if (iter > 300) {
					break;
				}
				if (Random.value < 0.5f) {
					if (!MakeRandomSpectator(totalAreaStand, areaStand, trisStand, standingSpectator)) {
						i--;
					}
				} else {
					if (!MakeRandomSpectator(totalAreaSit, areaSit, trisSit, sittingSpectator)) {
						i--;
					}
				}
			}
		}
		
		// This scan runs after spawning, so the new spectators' heads and bodies are included.
		// Heads that already have a child keep what they have.
		GameObject[] allGameObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));
		foreach (GameObject go in allGameObjects) {
			if (go.name == "Head") {
				if (CheckAllParents(go.transform, "Goalie")) {
					continue;
				}
				if (go.transform.childCount > 0) {
					continue;
				}
				int type = Random.Range(0, hairs.Length);
				GameObject hair = (GameObject)Instantiate(hairs[type]);
				hair.transform.parent = go.transform;
				hair.transform.localPosition = Vector3.zero;
				hair.transform.localRotation = Quaternion.identity;
				hair.transform.localScale = Vector3.one;
				hair.renderer.material = hairMats[hairMaterialMapping[type][Random.Range(0, hairMaterialMapping[type].Length)]];
				if (go.layer == LayerMask.NameToLayer("Spectators")) {
					hair.layer = LayerMask.NameToLayer("Spectators");
				}
			}
			if (go.name == "Player01") {
				if (CheckAllParents(go.transform, "Goalie")) {
					continue;
				}
				float v = Random.value;
				// This skews brightness high: v=0 gives 0.35, v=0.5 gives 0.7625 and v=1 gives
				// 0.9, so saturation 1-v runs from 0.65 down to 0.1.
				v = 0.9f - 0.55f * (v - 1) * (v - 1);
				go.renderer.materials[1].color = HSVtoRGB(44, 1-v, v);
				if (game) {
					if (go.layer == LayerMask.NameToLayer("Spectators")) {
						go.renderer.material = Random.value < 0.5 ? game.enemyTeamMaterial : values.playerTeamMaterial;
					}
				} else if (go.layer == LayerMask.NameToLayer("Spectators")) {
					go.renderer.material = values.allTeamMaterials[Random.Range(0, 5)];
				}
			}
		}
	}

	/// <summary>
	/// A roulette walk adds areas until the sum reaches a random value up to total; for example,
	/// areas 1 and 3 with v=2.5 pick triangle 1. Two uniform weights are folded back when their sum
	/// exceeds 1, which spreads points evenly over the triangle. A point within squared distance
	/// 0.2 (about 0.45 units) of any earlier spectator returns false.
	/// </summary>
	private bool MakeRandomSpectator(float total, List<float> areas, List<Vector3[]> tris, GameObject spec) {
		float v = Random.Range(0f, total);
		float tot = 0;
		int tri = 0;
		for (;tri < areas.Count; tri++) {
			tot += areas[tri];
			if (tot >= v) {
				break;
			}
		}
		Vector3 point;
		float v1 = Random.value;
		float v2 = Random.value;
		if (v1 + v2 > 1) {
			v1 = 1 - v1;
			v2 = 1 - v2;
		}
		float v3 = 1 - v1 - v2;
		point = tris[tri][0] * v1 + tris[tri][1] * v2 + tris[tri][2] * v3;
		for (int j = 0; j < specs.Count; j++) {
			if ((point - specs[j]).sqrMagnitude < 0.2f) {
				return false;
			}
		}
		GameObject go;
		// In a game, the spectator faces (0, 4) at its own depth with -Z as up. Otherwise it faces
		// the vertical axis at its own height.
		if (game) {
			go = (GameObject)Instantiate(spec, point, Quaternion.LookRotation((new Vector3(0, 4, point.z)) - point, -Vector3.forward));
		} else {
			go = (GameObject)Instantiate(spec, point, Quaternion.LookRotation((new Vector3(0, point.y, 0)) - point, Vector3.up));
		}
		go.transform.parent = transform;
		// The random speed and start time keep copies from animating in step.
		go.animation["Spectator"].speed = Random.Range(0.75f, 1.25f);
		go.animation["Spectator"].time = Random.Range(0, go.animation["Spectator"].length);
		specs.Add(point);
		return true;
	}

	/// <summary>
	/// This walks ancestors recursively and returns true if any of them is named s. The name of t
	/// itself is not checked.
	/// </summary>
	private bool CheckAllParents(Transform t, string s) {
		if (t.parent == null) {
			return false;
		}
		if (t.parent.name == s) {
			return true;
		} else {
			return CheckAllParents(t.parent, s);
		}
	}

	/// <summary>
	/// h is in degrees and s and v are in 0..1, with h/60 choosing one of six sectors. For the skin
	/// tone, h=44 gives sector 0 with f≈0.733, which returns (v, t, p).
	/// </summary>
	Color HSVtoRGB(float h, float s, float v) {
		if (s == 0) {
			return new Color(v, v, v);
		}
		h /= 60;
		int hi = Mathf.FloorToInt(h);
		float f = h - hi;
		float p = v * (1 - s);
		float q = v * (1 - s*f);
		float t = v * (1 - s*(1 - f));
		switch (hi) {
			case 0: return new Color(v, t, p);
			case 1: return new Color(q, v, p);
			case 2: return new Color(p, v, t);
			case 3: return new Color(p, q, v);
			case 4: return new Color(t, p, v);
			default: return new Color(v, p, q);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
