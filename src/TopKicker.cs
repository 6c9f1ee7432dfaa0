using UnityEngine;

public class TopKicker : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnCollisionEnter (Collision hit) {
		if (hit.collider.tag == "Ball") {
			// Adds a downward push to any ball that hits this object.
			hit.rigidbody.AddForce(0, -50, 0);
		}
	}
}
