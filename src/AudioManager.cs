/*
 * Keeps the game's sound clips on one object that lasts across scene loads and is reached through
 * Instance. Callers index sounds with the SoundTypes constants.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{

	public static AudioManager Instance
    {
       get;
       private set;
    }
	
	/// <summary>
	/// Each constant is an index into sounds, so the array order must match.
	/// </summary>
	public struct SoundTypes
	{
        public const int MenuClick = 0;
		public const int Star1 = 1;
		public const int Star2 = 2;
		public const int Star3 = 3;
		public const int Whistle1 = 4;
		public const int Whistle2 = 5;
		public const int Horn = 6;
		public const int Cheer = 7;
		public const int Net = 8;
		public const int FireNet = 9;
		public const int AllStars = 10;
		public const int AllTeam = 11;
		public const int EndScore = 12;
		public const int Anvil = 13;
		public const int Miss = 14;
	}
	
	public AudioClip[] sounds;
	public AudioSource secondary;
		
	void Awake()
    {     
        // A later copy destroys its own GameObject, so the first instance survives.
        if( Instance != null && Instance != this )
        {          
            Destroy( this.gameObject );
            return;
        }
        
        Instance = this;
        DontDestroyOnLoad( this.gameObject );
    }
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI()
	{

	}
}
