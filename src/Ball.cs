/*
 * Tracks a ball's peg hits and asks Game for a replay after a run of player-team pegs. Collisions
 * ignore the last two pegs touched and count consecutive player-team hits, recording positions and
 * pegs. CheckCombo passes both lists to Game.Replay when the count reaches comboTarget.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ball : MonoBehaviour {
	private Game game;
	
	/// <summary>
	/// Never set or read in this class.
	/// </summary>
	private Game.Team lastTeamHit;
	private Collider lastPegHit;
	private Collider pegBeforeLastHit;
	
	private int comboCount = 0;
	private int comboTarget;

	private List<Vector3> myPosList;
	private List<Transform> pegList;

	public AudioClip[] sounds;
	
	public bool isGolden = false;
	public bool isFire = false;
	
	void Update () {
		if (game) {
			// Inside a game, the ball is held on the plane z = -0.2 every frame.
			Vector3 reposition = transform.position;
			reposition.z = -0.2f;
			transform.position = reposition;
		}
	}

	IEnumerator DelayedDeath() {
		yield return new WaitForSeconds(0.3f);
		Destroy(gameObject);
	}

	public void StartDeath() {
		StartCoroutine(DelayedDeath());
	}
	
	void Awake() {
		if (GameObject.FindGameObjectWithTag("GameController")) {
			game = (Game)GameObject.FindGameObjectWithTag("GameController").GetComponent("Game");
		}
		myPosList = new List<Vector3>();
		pegList = new List<Transform>();
		// Four player-team pegs in a row trigger a replay.
		comboTarget = 4;
	}

	void CheckCombo() {
		// The test is an equality, so on a fire ball the count can pass the target, and no replay
		// happens until a non-player peg resets it.
		if ((comboCount == comboTarget) && (!isFire)) {
			comboCount = 0;
			game.Replay(myPosList, pegList, transform);
			myPosList.Clear();
			pegList.Clear();
			pegBeforeLastHit = null;
			lastPegHit = null;
		}
	}
	
	void OnCollisionEnter(Collision hit) {
		if (hit.collider.tag == "Peg") {
			if (isGolden) {
				audio.PlayOneShot(sounds[0]);
			}
			if (isFire) {
				audio.PlayOneShot(sounds[1]);
			}
			// Skipping the last two pegs stops a ball that rattles between two pegs from counting
			// them again.
			if ((lastPegHit == hit.collider) || (pegBeforeLastHit == hit.collider)) {
				return;
			}
			pegBeforeLastHit = lastPegHit;
			lastPegHit = hit.collider;
			if (hit.gameObject.GetComponent<PegBehaviour>().team == Game.Team.PlayerTeam) {
				comboCount++;
				myPosList.Add(transform.position);
				pegList.Add(hit.transform);
				CheckCombo();
			} else {
				// Any other peg breaks the streak and discards the recorded positions.
				comboCount = 0;
				myPosList.Clear();
				pegList.Clear();
			}
		}
	} 
}
