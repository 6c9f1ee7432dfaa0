using UnityEngine;

/// <summary>
/// Runs on real time so the effect keeps playing while Time.timeScale is slowed or zero during
/// replays.
/// </summary>
public class ReplayBallParticle : MonoBehaviour {
	private float lastTime;
	private float deltaTime;
	// Use this for initialization
	void Start () {
		lastTime = Time.realtimeSinceStartup;
		particleSystem.Emit(60);
	
	}
	
	// Update is called once per frame
	void Update () {
		deltaTime = Time.realtimeSinceStartup - lastTime;
		particleSystem.Simulate(deltaTime, false, false);
		// Destroys itself once the simulated time reaches the system's duration.
		if (particleSystem.time >= particleSystem.duration){
			Destroy (gameObject);
		}
		lastTime = Time.realtimeSinceStartup;
	}
}
