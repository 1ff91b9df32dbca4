/*
 * Relays a character's contact-frame and animation-complete signals to C# event subscribers,
 * passing the animation name along on completion.
 */
using UnityEngine;



public class CharacterAnimationCallbacks : MonoBehaviour {
    public delegate void AnimationCallback_ContactFrame();
    public event AnimationCallback_ContactFrame OnContactFrameCallback;

    public delegate void AnimationCallback_AnimationComplete(string animName);
    public event AnimationCallback_AnimationComplete OnAnimationCompleteCallback;

    public int OnAnimFinished { get; internal set; }

    /// <summary>
    /// Raising is skipped when no handler is attached, so a signal with no subscribers does
    /// nothing.
    /// </summary>
    private void OnContactFrame() {
        if (OnContactFrameCallback != null)
            OnContactFrameCallback();
    }

    private void OnAnimationComplete(string animName) {
        if (OnAnimationCompleteCallback != null)
            OnAnimationCompleteCallback(animName);
    }
}
