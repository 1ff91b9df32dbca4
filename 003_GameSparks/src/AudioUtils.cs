/*
 * Coroutines that ramp an AudioSource's volume linearly over a duration; AudioManager runs them
 * through FadeInSound and FadeOutSound.
 */
using System.Collections;
using UnityEngine;

public static class AudioUtils
{
    public static IEnumerator FadeIn(AudioSource source, float fadeTime)
    {
        if (source == null)
        {
            yield break;
        }

        // The source's current volume is the fade-in target. With fadeTime 2 and 0.5 s elapsed,
        // the volume is 0.25 of the target. A fadeTime of zero or less skips the loop and sets the
        // target at once.
        float targetVolume = source.volume;
        float startFadeTime = fadeTime;
        source.Play();
        while (fadeTime > 0 && source.isPlaying)
        {
            source.volume = Mathf.Lerp(0, targetVolume, 1 - (fadeTime / startFadeTime));
            yield return null;
            fadeTime -= Time.deltaTime;
        }
        source.volume = targetVolume;
    }

    public static IEnumerator FadeOut(AudioSource source, float fadeTime)
    {
        if (source == null)
        {
            yield break;
        }

        float startVolume = source.volume;
        float startFadeTime = fadeTime;
        while (fadeTime > 0 && source.isPlaying)
        {
            source.volume = Mathf.Lerp(startVolume, 0, 1 - (fadeTime / startFadeTime));
            yield return null;
            fadeTime -= Time.deltaTime;
        }
        // Stops the source once the time runs out or playback has already ended.
        source.Stop();
    }
}
