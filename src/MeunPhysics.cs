using UnityEngine;

public class MeunPhysics : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Plays a bump sound scaled to the impact; for example, a relative speed of 6 gives volume
	/// 0.5, and a higher ball gives a higher pitch.
	/// </summary>
	void OnCollisionEnter(Collision hit) {
		if(hit.collider.tag == "Ball")
		{
			audio.volume = hit.relativeVelocity.magnitude/10 - 0.1f;
			audio.pitch = hit.rigidbody.position.y/3 + 0.3f;
			audio.Play();
		}
	}
}
