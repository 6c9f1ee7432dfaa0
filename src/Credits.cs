/*
 * Runs the credits scene. It plays a padlock unlock when level 20 has stars, sums stars over
 * levels 1 to 20 into a shown total, and fills the stands with area-weighted random spectators,
 * random hair and random skin tones. Update swings the name signs, plays random idles, drops a
 * ball every 250 frames and dispatches clicks by the first four letters of the hit collider's
 * name. A Submit click sets submitting so OnGUI draws a name field, and a later click sends that
 * name and totalScore through SendScore.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Credits : MonoBehaviour {
	public GameObject WinObjects;
	public GameObject padlock;
	public Transform[] names;
	public Renderer[] players;
	public Animation[] menuCharacters;
	private float[] nextMenuAnim;
	public Animation[] goalies;

	public GameObject[] hairs;
	public Material[] hairMats;
	
	public GameObject standingSpectator;
	public GameObject sittingSpectator;
	public Transform randomStandingSpectator;
	public Transform randomSittingSpectator;
	
	public GameObject theBall;
	public Transform ballSpawner;
	
	private Dictionary<int, int[]> hairMaterialMapping = new Dictionary<int, int[]>();
	private PersistantValues values;
	private List<Vector3[]> trisStand, trisSit;
	private List<Vector3> specs;
	private List<float> areaStand, areaSit;
	private float totalAreaStand, totalAreaSit;
	
	private AudioManager sound;

	/// <summary>
	/// After 1 s, this plays the anvil at volume 0.3 on the persistent AudioManager source, where
	/// that volume stays. For one second it then shakes the padlock and spins it at 720 degrees per
	/// second. The scale is 1 - rand*1.5*(1-time), which ranges from -0.5 to 1 at time 0 and
	/// settles to 1 at time 1. Afterwards it pulses the alpha between 0 and 1 forever.
	/// </summary>
	private IEnumerator Unlock() {
		yield return new WaitForSeconds(1f);
		float time = 0;
		sound.audio.volume = 0.3f;
		sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Anvil]);
		yield return new WaitForSeconds(0.5f);
		while (time < 1f) {
			time += Time.deltaTime;
			padlock.transform.localScale = Vector3.one * (1 - Random.value * 1.5f * (1-time));
			padlock.transform.Rotate(0,0,720*Time.deltaTime);
			yield return null;
		}
		yield return new WaitForSeconds(0.5f);
		while (true) {
			padlock.renderer.material.color = new Color(0, 0, 0, 0.5f + 0.5f*Mathf.Sin(Time.time*5f));
			yield return null;
		}
	}
	
	// Use this for initialization
	void Start () {
		sound = AudioManager.Instance;
		values = PersistantValues.Instance;
		values.volumeDest = values.volumeValue;

		if (PlayerPrefs.GetInt("level20Stars") > 0) {
			WinObjects.SetActive(true);
			StartCoroutine(Unlock());
		}
		
		// This covers levels 1 to 20, and a level never stored counts as 0 through GetInt's
		// default.
		for (int a = 1; a < 21; a++) {
			totalScore += PlayerPrefs.GetInt("level" + a + "Stars");
		}
		
		yourTotalScore.text = totalScore + " Stars";
		
		nextMenuAnim = new float[menuCharacters.Length];
		// Each entry is the Time.time at which menu character a next plays a random idle. The
		// first ones fire 4 to 8 seconds in.
		for (int a = 0; a < nextMenuAnim.Length; a++) {
			nextMenuAnim[a] = Random.Range(4f, 8f);
		}
		foreach (Animation anim in goalies) {
			anim[anim.clip.name].speed = 0.8f;
		}
		foreach (Renderer re in players) {
			re.material = values.playerTeamMaterial;
		}
		hairMaterialMapping.Add(0, new int[]{0, 1});
		hairMaterialMapping.Add(1, new int[]{2, 3, 4, 5});
		hairMaterialMapping.Add(2, new int[]{2, 3, 4});
		hairMaterialMapping.Add(3, new int[]{6});
		hairMaterialMapping.Add(4, new int[]{7, 8, 9});
		hairMaterialMapping.Add(5, new int[]{10, 11});
		hairMaterialMapping.Add(6, new int[]{12});
		
		trisStand = new List<Vector3[]>();
		trisSit = new List<Vector3[]>();
		areaStand = new List<float>();
		areaSit = new List<float>();
		// This is the same mesh sampling as in AppearanceManager, but it always aims for 50
		// spectators within at most 300 attempts.
		Mesh m = randomStandingSpectator.GetComponent<MeshFilter>().mesh;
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
		int total = 50;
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
		Randomise();
	}

	/// <summary>
	/// A head's existing child is destroyed and replaced, so each Hair click re-rolls every head,
	/// and Destroy only takes effect at frame end. Heads under Goalie are included here, while
	/// Player01 renderers under Goalie are still skipped.
	/// </summary>
	void Randomise() {
		GameObject[] allGameObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));
		foreach (GameObject go in allGameObjects) {
			if (go.name == "Head") {
				if (go.transform.childCount > 0) {
					Destroy(go.transform.GetChild(0).gameObject);
				}
				int type = Random.Range(0, hairs.Length - 1);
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
				// Brightness runs from 0.35 to 0.9, skewed high, with v=0.5 giving 0.7625.
				// Saturation is 1-v.
				v = 0.9f - 0.55f * (v - 1) * (v - 1);
				go.renderer.materials[1].color = HSVtoRGB(44, 1-v, v);
				if (go.layer == LayerMask.NameToLayer("Spectators")) {
					go.renderer.material = values.allTeamMaterials[Random.Range(0, 5)];
				}
			}
		}
	}
	
	/// <summary>
	/// This picks an area-weighted triangle and a folded barycentric point in it, and rejects the
	/// point within squared distance 0.2 of earlier spectators. Each spectator faces the vertical
	/// axis at its own height.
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
		go = (GameObject)Instantiate(spec, point, Quaternion.LookRotation((new Vector3(0, point.y, 0)) - point, Vector3.up));
		go.transform.parent = transform;
		go.animation["Spectator"].speed = Random.Range(0.75f, 1.25f);
		go.animation["Spectator"].time = Random.Range(0, go.animation["Spectator"].length);
		specs.Add(point);
		return true;
	}
	
	/// <summary>
	/// This returns true if any ancestor, not t itself, is named s.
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
	/// A six-sector HSV conversion with h in degrees; the hue of 44 from Randomise falls in sector
	/// 0.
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
		// The ray uses the camera on this same GameObject.
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);
		
		names[0].localRotation = Quaternion.Euler(0, 0, Mathf.Sin(Time.time)*30);
		names[1].localRotation = Quaternion.Euler(0, 0, -Mathf.Sin(Time.time)*30);
		
		RaycastHit hit;
		if (Input.GetMouseButtonDown(0)) {
			if (Physics.Raycast(ray, out hit, 100)) {
				// Any clicked collider within 100 units must have a name of at least four
				// characters, or Substring throws.
				switch (hit.collider.name.Substring(0,4)) {
					// The send coroutine runs up to its first yield here, so the form closes while
					// the request is still pending.
					case "GOSu":
						StartCoroutine(SendScore());
						submitting = false;
						formObject.SetActive(false);
						break;
					case "Subm":
						formObject.SetActive(true);
						submitting = true;
						break;
					case "OKBu":
						sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.MenuClick]);
						Application.LoadLevel("levelMenu");
						break;
					case "Hair":
						Randomise();
						break;
					case "Ball":
						// This pushes the clicked ball up and away, with an integer sideways force
						// from -65 to 64.
						hit.rigidbody.AddForce(new Vector3(Random.Range(-65, 65), 100, 50));
						break;
				}
			}
		}
		for (int i = 0; i < nextMenuAnim.Length; i++) {
			if (Time.time > nextMenuAnim[i]) {
				// Random.Range(1, 8) on ints picks Idle1 to Idle7, and the base Idle clip is
				// queued to follow.
				menuCharacters[i].CrossFade("Idle" + Random.Range(1, 8), 0.1f);
				menuCharacters[i].PlayQueued("Idle");
				nextMenuAnim[i] = Time.time + Random.Range(3f, 8f);
			}
		}
		
		// A ball spawns every 250th frame, so the spawn rate depends on the frame rate.
		if (Time.frameCount % 250 == 0) {
			GameObject ball = (GameObject)Instantiate(theBall, ballSpawner.position, Random.rotation);
			ball.transform.localScale = Vector3.one * 0.6f;
			ball.rigidbody.AddForce(Random.Range(-60, 60), 0, Random.Range(60, 180));
		}
	}
	
	private bool submitting = false;
	public GameObject formObject;
	
	private string playerName = string.Empty;
	
	public GUISkin theSkin;
	
	/// <summary>
	/// This is filled once in Start and sent unchanged by SendScore.
	/// </summary>
	private int totalScore = 0;
	
	public TextMesh yourTotalScore;
	
	/// <summary>
	/// Posts playerName and totalScore as form fields to the relative address in dataUrl, then logs
	/// either the error or the response text. An empty name is sent as it is.
	/// </summary>
	public IEnumerator SendScore() {
		Debug.Log("----------------------------SEND--------------------");
		string dataUrl = "highscores_soccerdrop.php?";
	 
	 
		WWWForm form = new WWWForm();
		form.AddField("playerName", playerName);
	 
	 
		form.AddField("score", totalScore);
	 
	 
		Debug.Log(form);
		WWW downloadW = new WWW(dataUrl,form);
		yield return downloadW;
	 
		if (downloadW.error != null) 
		{
			Debug.Log("ERROR "+downloadW.error);
		}
	 	else 
		{
			Debug.Log("BOING>"+downloadW.text);
		}    
     
	}
	
	/// <summary>
	/// Focus is requested on every pass so the name field keeps keyboard input while the form is
	/// open. The field sits at fixed pixel coordinates.
	/// </summary>
	void OnGUI() {
		GUI.skin = theSkin;
		if (submitting) {
			GUI.FocusControl("Name");
			GUI.SetNextControlName("Name");
			playerName = GUI.TextField(new Rect(110f, 265f, 180, 30), playerName, "Big Text");
		}
	}
}
