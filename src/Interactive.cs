/*
 * Each click on this object plays its next animation clip in turn and wraps to the first. Clicks
 * are ignored while a clip plays. Awake collects the clip names.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class Interactive : MonoBehaviour {

    string[] clips;
    int state;
    
    void OnMouseUp()
    {
        if (!animation.isPlaying)
        {
            animation.Play(clips[state]);
            state++;
            if (state == clips.Length) state = 0;
        }
    }

    void Awake()
    {
        clips = new string[animation.GetClipCount()];
        int i = 0;
        foreach (AnimationState clip in animation)
        {
            clips[i] = clip.name;
            i++;
        }
    }
}
