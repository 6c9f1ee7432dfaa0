/*
 * Each frame eases the scale toward 0.7 and the colour toward transparent white, and the object is
 * destroyed after one second.
 */
using UnityEngine;

public class ReplayPegParticle : MonoBehaviour {
	private float lastTime;
	private float deltaTime;
	private Vector3 scaleDest = new Vector3(0.7f, 0.7f, 0.7f);
	
	void Start () {
		Destroy(gameObject, 1f);
	}
	
	void Update () {
		transform.localScale = Vector3.Lerp(transform.localScale, scaleDest, 0.1f);
		renderer.material.color = Color.Lerp(renderer.material.color, new Color(1, 1, 1, 0), 0.1f);
	}
}
