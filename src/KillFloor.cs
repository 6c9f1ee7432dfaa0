/*
 * Anything entering this trigger is dropped from Game's ball list, and objects tagged Ball are
 * destroyed. It still works when no GameController exists.
 */
using UnityEngine;

public class KillFloor : MonoBehaviour {
    Game game;

    void Start()
    {
        if (GameObject.FindGameObjectWithTag("GameController"))
        {
            game = GameObject.FindGameObjectWithTag("GameController").GetComponent<Game>();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (game)
        {
            game.allBalls.Remove(other.transform);
        }
        if (other.tag == "Ball")
        {
            Destroy(other.gameObject);
        }
    }
}
