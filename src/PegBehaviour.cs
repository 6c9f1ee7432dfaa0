/*
 * Runs one peg on the pitch. Each frame it turns the character toward the nearest ball in range.
 * When a ball hits it, the peg plays a hit sound pitched by height, pushes the ball away and
 * updates lists held by the Game component found in Awake. Inspector flags choose the behaviour:
 * corner pegs use an explosion force, goalies switch step clips through animation events, and
 * breakers count hard hits and then switch themselves off in a coroutine. Reset restores a broken
 * breaker and shows the base ring again.
 */
using UnityEngine;
using System.Collections;
public class PegBehaviour : MonoBehaviour {

	public GameObject textStar;
	public GameObject textCorner;
	public Transform character;
	public Renderer baseRing;
	public Renderer baseFill;
	public Renderer dizzy;
	public Game.Team team;
	public bool isGoalie = false;
	public bool isBouncer = false;
	public bool isCorner = false;
	public bool isMovingPeg = false;
	public bool startAtHalf = false;
	public bool isBreaker = false;
	public bool isSpinner = false;
	public bool isProp = false;
	public Animation tent;
	
	public AudioClip[] sounds;
	
	public int force = 40;
	public int breakCount = 3;
	
	/// <summary>
	/// Target playback speed for the goalie's step clip. ChangeDirection sets it and Update eases
	/// toward it.
	/// </summary>
	float speedDest = 1;
	/// <summary>
	/// Looping clip queued to resume after the Kick clip.
	/// </summary>
	string previousAnim = string.Empty;
	
	/// <summary>
	/// Breaker jump timer: it jumps once Time.time passes lastJump + nextJump. Awake's lastJump of
	/// 2 puts the first jump 2.6 to 5 seconds in.
	/// </summary>
	float nextJump;
	float lastJump;
	
	/// <summary>
	/// True while StepLeft is the active step clip (event intParameter 0).
	/// </summary>
	bool walkDirection = false;
	
	bool turning = false;
	
	Game game;
	
	/// <summary>
	/// Counts hard hits against breakCount. Reset sets it back to zero.
	/// </summary>
	int hitCount = 0;
	
	/// <summary>
	/// Indexes into the sounds array.
	/// </summary>
	struct SoundTypes {
		public const int Dizzy = 0;
		public const int Fire = 1;
		public const int Gold = 2;
		public const int Star = 3;
	}
	
	Quaternion rotDest = Quaternion.identity;  
	void Awake () {
		game = GameObject.FindGameObjectWithTag("GameController").GetComponent<Game>();
		
		if(character && !isGoalie && !isMovingPeg && !isSpinner){
			// A random start time and a speed of 0.8 to 1.2 keep idle pegs from animating in step
			// with each other.
			character.animation[character.animation.clip.name].time = Random.Range(0.0f, character.animation[character.animation.clip.name].length);
		
			character.animation[character.animation.clip.name].speed = Random.Range(0.8f, 1.2f);
		}
		
		if(character && isMovingPeg && startAtHalf){
			// Starts this peg's own clip, not the character's, at half its length.
			animation[animation.clip.name].time = animation[animation.clip.name].length / 2;
		}
		
		nextJump = Random.Range(0.6f, 3f);
		lastJump = 2;
	}
	public void Reset(){
		if(isBreaker){
			StopAllCoroutines();
			gameObject.SetActive(true);
			collider.enabled = true;
			dizzy.gameObject.SetActive(true);
			baseFill.gameObject.SetActive(true);
			baseRing.gameObject.SetActive(true);
			character.gameObject.SetActive(true);
			
			// Sampling at time 0 before Stop leaves the tent posed on its first frame.
			tent[tent.clip.name].time = 0;
			tent.Sample();
			tent.Stop();
			hitCount = 0;
			// Alpha 0 hides the dizzy marker until the next hard hit sets alpha 1.
			dizzy.material.color = new Color(1f, 1f, 0, 0f);
		}
		
		if(!isProp)
			baseRing.enabled = true;
	}
	void Update () {
		float deltaTime = Time.deltaTime;
		// Holds squared distance, so balls 10 or more units away are never picked.
		float distDest = 100;
		int bestTarget = 0;
		if(game.allBalls.Count > 0){
			for(int i = 0; i < game.allBalls.Count; i++){
				float dist = (transform.position - game.allBalls[i].position).sqrMagnitude;
				if(dist < distDest){
					distDest = dist;
					bestTarget = i;
				}
			}
			float bounds = 1f;
			// Compared with a squared distance, so the ball must be within 1 unit. For an offset
			// of (0.6, 0.6) the value is 0.72, so the peg turns.
			if(distDest < bounds){
				// Keeps the z axis forward and points local up at the ball.
				rotDest = Quaternion.LookRotation(Vector3.forward, game.allBalls[bestTarget].transform.position - transform.position);
				turning = true;
			}else{
				rotDest = transform.rotation;
				turning = false;
			}
		}else{
			rotDest = transform.rotation;
			turning = false;
		}

		if(character && !isSpinner){
			// Turns quickly, at rate 20, while tracking a ball, and eases back to the peg's own
			// rotation at rate 2.
			character.parent.rotation = Quaternion.Slerp(character.parent.rotation, rotDest, deltaTime * (turning ? 20 : 2));
			
			if(isGoalie){
				character.animation[walkDirection ? "StepLeft" : "StepRight"].speed = Mathf.Lerp(character.animation[walkDirection ? "StepLeft" : "StepRight"].speed, speedDest, deltaTime * 5);
			}
		}
		
		
		if(isBreaker){
			dizzy.transform.Rotate(0, 0, deltaTime * 270);
			if(Time.time > lastJump + nextJump){
				nextJump = Random.Range(0.6f, 5f);
				lastJump = Time.time;
				character.animation.Blend("blocker_jump");
			}
		}
	}
	
	/// <summary>
	/// Called with an AnimationEvent. intParameter 0 crossfades to StepLeft and any other value to
	/// StepRight. A floatParameter of 1 gives a target speed of 1.1.
	/// </summary>
	void ChangeDirection(AnimationEvent a){
		speedDest = a.floatParameter * 1.1f;
		walkDirection = a.intParameter == 0;
		character.animation.CrossFade(a.intParameter == 0 ? "StepLeft" : "StepRight", 0.3f);
	}
	
	/// <summary>
	/// Turning the collider off first stops later hits counting. After 0.6 s the visuals hide, and
	/// 1.12 s later the whole object goes inactive and Game rechecks the blockers.
	/// </summary>
	IEnumerator BreakGuy(){
		collider.enabled = false;
		yield return new WaitForSeconds(0.6f);
		character.gameObject.SetActive(false);
		dizzy.gameObject.SetActive(false);
		baseRing.gameObject.SetActive(false);
		baseFill.gameObject.SetActive(false);
		
		yield return new WaitForSeconds(1.12f);
		
		gameObject.SetActive(false);
		game.CheckBlockerPlayers();
	}
	
	void OnCollisionEnter (Collision hit) {
		if (hit.collider.tag == "Ball") {
			
			// For example, a relative speed of 4 gives volume 0.5.
			audio.volume = hit.relativeVelocity.magnitude / 8;		// loud if peg hit fast : quieter if hit slow

			// Higher pegs play higher notes, for example y = 4 gives pitch 0.94 for a normal peg
			// and 0.9 for a bouncer.
			if(isBouncer)
				audio.pitch = transform.position.y / 8 + 0.4f;
			else
				audio.pitch = transform.position.y / 9 + 0.5f;

			audio.Play();
			
			if(isCorner){
				// The explosion centre sits at the corner's parent, jittered by up to 0.3 in x and
				// 0.1 in y, with radius 10.
				hit.rigidbody.AddExplosionForce(force, new Vector3(transform.parent.position.x + Random.Range(-0.3f, 0.3f), transform.parent.position.y + Random.Range(-0.1f, 0.1f), -0.2f), 10f);
			}else{
				Vector3	contact = -hit.contacts[0].normal;       // the angle  at which the ball collides into the peg - use this to send it flying off in the other direction
				
				// Tilts the push direction by up to 45 degrees either way about z.
				contact = Quaternion.Euler(0, 0, Random.Range(-45f, 45f)) * contact;
				
				// Lower pegs bend the push more: y = 0 gives 0.75, y = 3 gives 0.25, y = 7 gives
				// 0, and higher pegs give negative values.
				float angleAdjust = Mathf.Clamp01(2 / (transform.position.y + 1f)) - 0.25f;
				
				if(team == Game.Team.PlayerTeam){
					// A player peg at x = 2, y = 0 lowers contact.x by 1.5, steering the ball back
					// toward x = 0.
					contact.x -= transform.position.x * angleAdjust;
				}else{
					float halfX = transform.position.x * 0.5f;
					// Pushes the ball toward the centre from pegs beyond x = ±2 and away from it from
					// pegs nearer; pegs within 0.1 of x = 0 pick a random side.
					float side = transform.position.x > -0.1f && transform.position.x < 0.1f ? Random.value > 0.5f ? (-1) : 1 : transform.position.x > 0 ? -1 : 1;
					// At x = 3, y = 0 the shift is 1.5 - 1 = 0.5, so contact.x drops by 0.5 * 3 *
					// 0.75 = 1.125.
					float shift = halfX + side;
					contact.x -= shift * 3 * angleAdjust;
				}
				
				if(isGoalie){				// these goalies are kinda crappy at blocking the ball as they stand, send the ball a bit harder in the opposite direction ( backstop effect )
					contact.y +=1.5f;
				}
				// The direction is not normalized, so the push scales with force (40 by default)
				// and with the adjustments above.
				hit.rigidbody.AddForce(contact * force);
			}
			
			if(isBreaker){
				// Only impacts faster than 3.5 count. Testing with == fires the break once, when
				// the count reaches breakCount.
				if(hit.relativeVelocity.magnitude > 3.5f){
					hitCount++;
					dizzy.material.color = new Color(1, 1 ,0 , 1f);
					audio.PlayOneShot(sounds[SoundTypes.Dizzy]);
					
					if(hitCount == breakCount){
						tent.Play();
						StartCoroutine(BreakGuy());
					}
				}
			}
			
			if(character && !isSpinner){	
				previousAnim = "Idle";
				
				if(isMovingPeg || isGoalie)	
					previousAnim = walkDirection ? "StepLeft" : "StepRight";
				
				if(isBreaker)
					previousAnim = "blocker_loop";					
				
				// Kick restarts from time 0, then the queued Idle, step or blocker_loop clip
				// resumes.
				character.animation.CrossFade("Kick", 0.05f);
				character.animation["Kick"].time = 0;
				character.animation.CrossFadeQueued(previousAnim, 0.15f);
			}
			
			// A hidden ring marks the peg as touched until Reset.
			if(!isProp)
				baseRing.enabled = false;
						
			// Contains guards each removal, so each team check runs once per peg.
			if(game.teamEnemyPegs.Contains(this)){		//  hit an opponent peg with red ball
				game.teamEnemyPegs.Remove(this);
				game.CheckTeam2Players();
			}
			if(game.teamPlayerPegs.Contains(this)){ // hit a blue peg with blue ball
				game.teamPlayerPegs.Remove(this);
				game.CheckTeam1Players();
			}
			
			// superStrikers and superStrikerObjects are parallel lists. One index removes from
			// both, so they must stay aligned. The star text spawns 0.5 units toward the camera,
			// parented to the game.
			if(game.superStrikers.Contains(gameObject)){		//  ball touched a star ball
				int index = game.superStrikers.IndexOf(gameObject);
				Destroy(game.superStrikerObjects[index]);
				game.superStrikerObjects.RemoveAt(index);
				game.superStrikers.Remove(gameObject);
				game.CheckSuperBoots();
				GameObject text  = (GameObject)Instantiate(textStar, transform.position + new Vector3(0, 0, -0.5f), Quaternion.identity);
				text.transform.parent = game.gameObject.transform;
				
				audio.PlayOneShot(sounds[SoundTypes.Star]);
				audio.pitch = 1f;		// reset the pitch and volume because we use them for other things too
				audio.volume = 1f;
			}
		}
	}
}
