/*
 * Scores balls that enter this trigger: goals (isGoal true) and non-goal zones both award
 * goalValue, play a sound and spawn floating score text through Score. Each ball is taken out of
 * game.allBalls before anything else, so the Contains check makes each ball score at most once.
 * Golden balls score double, and a golden ball in a goal also resets the Super Strikers. A fire
 * ball in a goal gives an extra ball.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
    public GameObject theText;
    public bool isGoal;
    public int goalValue;
    private Game game;
    private AudioManager sound;
    
    void OnTriggerEnter(Collider other)
    {
        // Only tagged balls still tracked by Game count; removing the ball at once keeps a repeat
        // trigger from scoring again.
        if (other.tag == "Ball" && game.allBalls.Contains(other.transform))
        {
            game.allBalls.Remove(other.transform);
            other.GetComponent<Ball>().StartDeath();
            // Golden doubles the value, e.g. goalValue 5 gives 10 points and the text "5x2".
            if (other.GetComponent<Ball>().isGolden)
            {
                if (isGoal)
                {
                    game.ResetSuperStrikers();
					sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Cheer]);
					if (other.GetComponent<Ball>().isFire)
                    {
                        Score("Super Strikers reset!\nExtra Ball!\n" + goalValue + "x2", other.transform.position);
                        game.ChangeScore(goalValue * 2);
                        game.ChangeBalls(1);
                    }
                    else
                    {
                        Score("Super Strikers reset!\n" + goalValue + "x2", other.transform.position);
                        game.ChangeScore(goalValue * 2);
                    }
                }
                else
                {
					// A golden ball outside the goal still scores double but plays the miss sound.
					Score(goalValue + "x2", other.transform.position);
					game.ChangeScore(goalValue * 2);
					sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Miss]);
                }
            }
            else
            {
                if (other.GetComponent<Ball>().isFire && isGoal)
                {
                    Score("Extra Ball!\n" + goalValue, other.transform.position);
                    game.ChangeScore(goalValue);
					game.ChangeBalls(1);
					sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.FireNet]);
					sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Cheer]);
				}
                else
                {
					Score("" + goalValue, other.transform.position);
					game.ChangeScore(goalValue);
					if (isGoal)
                    {
						sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Cheer]);
						sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Net]);
					}
					else
					{
						sound.audio.PlayOneShot(sound.sounds[AudioManager.SoundTypes.Miss]);
					}
                }
            }
        }
    }

    public void Score(string s, Vector3 v)
    {
        GameObject g = (GameObject)Instantiate(theText, v, Quaternion.identity);
        g.transform.parent = game.transform;
		string scoreString = "";
		// Characters are written in reverse order, so "5x2" is displayed as "2x5".
		for (int i = s.Length - 1; i > -1; i--) // Flip the string
		{
			scoreString += s[i];
		}
        g.GetComponent<TextMesh>().text = scoreString;        
    }

    void Start()
    {
        game = GameObject.FindGameObjectWithTag("GameController").GetComponent<Game>();
		sound = AudioManager.Instance; 
	}
}
