/*
 * Plays any ISound at this object's position through the AudioManager when the base SoundTrigger
 * fires, and keeps the returned context so Stop can end it.
 */
using UnityEngine;

public class SoundCueTrigger : SoundTrigger
{
    public ISound m_sound;
    public float m_lifeTime;

    private AudioManager m_audioManager;
    private SoundPlaybackContext m_playbackContext;

    protected override void Start()
    {
        m_audioManager = AudioManager.Instance;
        // Set before base.Start, as the base trigger may rely on it from then on.
        m_coroutineRunner = m_audioManager;

        base.Start();
    }

    protected override void PlayInternal()
    {
        if (m_sound != null)
        {
            // Each play replaces the stored context, so Stop only reaches the most recent
            // playback; Play can also return null.
            m_playbackContext = m_sound.Play(m_audioManager, transform.position);
        }
    }

    public override void Stop()
    {
        // A context that has already finished is neither stopped nor cleared here.
        if (m_playbackContext != null && m_playbackContext.IsPlaying())
        {
            m_playbackContext.StopPlayback();
            m_playbackContext = null;
        }
    }
}
