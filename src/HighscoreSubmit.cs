/*
 * A component whose Start, Update and OnGUI bodies are empty.
 */
using UnityEngine;

public class HighscoreSubmit : MonoBehaviour {

    void Start ()
    {
    }
    
    void Update () {
    
    }

    void OnGUI()
    {
    }
}
