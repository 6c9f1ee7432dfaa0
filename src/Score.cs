using UnityEngine;

public class Score : MonoBehaviour {
	float startTime;
	// Use this for initialization
	void Start () {
		Destroy(gameObject, 1.5f);
		startTime = Time.time;
	}
	// Update is called once per frame
	void Update () {
		transform.Translate(0, 0.01f, 0);
		// Alpha reaches 1.0 after 0.5 s and 0 at about 1.41 s, before the 1.5 s destroy.
		renderer.material.color = new Color(1, 1, 1, (0.1f / ((Time.time - startTime) - 1.5f)) + 1.1f);
	}
}
