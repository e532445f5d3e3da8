/*
 * Plays the animation named at the index it receives by message.
 */
using UnityEngine;

public class TrapButton : MonoBehaviour {

    public string[] animationNames;

    private void OnPlayAnimation (int _animationIndex) {
        animation.Play(animationNames[_animationIndex]);
    }
}
