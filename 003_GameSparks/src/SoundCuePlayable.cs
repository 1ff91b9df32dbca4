/*
 * Timeline behaviour that plays a SoundCue once through the AudioManager when its clip is
 * processed, and resets the cue when the graph stops or the clip pauses so it can play again.
 */
using UnityEngine;
using UnityEngine.Timeline;   
using UnityEngine.Playables;
using UnityEngine.Audio;
using UnityEngine.Events;

[System.Serializable]
public class SoundCuePlayable : PlayableBehaviour
{
    public SoundCue m_SoundCue;

    /// <summary>
    /// Keeps ProcessFrame, which runs every frame, from starting the cue more than once per
    /// activation.
    /// </summary>
    private bool m_Playing = false;

    public override void OnGraphStop(Playable playable)
    {
        if (m_SoundCue != null)
        {
            m_SoundCue.ResetState();
            m_Playing = false;
        }
    }

    public override void OnBehaviourPause(Playable playable, FrameData info)
    {
        if (m_SoundCue != null)
        {
            // Resetting LastPlayTime clears the cue's min-repeat window and forces a sequence
            // restart if a reset delay is set, so a replay on resume is not blocked.
            m_SoundCue.ResetState();
            m_Playing = false;
        }
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        if (m_SoundCue != null && !m_Playing)
        {
            // Continuous cues are never started from a timeline clip.
            if (m_SoundCue.IsLoopOrContinuous())
            {
                return;
            }

            // Played at the world origin, so any spatial settings on the cue are heard from there.
            m_SoundCue.Play(GetAudioManager(), Vector3.zero);
            m_Playing = true;
        }
    }

    private IAudioSourceProvider GetAudioManager()
    {
        return AudioManager.Instance;
    }
}
