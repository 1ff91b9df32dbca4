/*
 * Sound trigger that plays or stops music through the shared MusicPlayer, passing along its fade
 * times, crossfade flag and play behaviour.
 */
using UnityEngine;

public class MusicCueTrigger : SoundTrigger
{
    public MusicCue m_music; // The music track to play

    [Tooltip("Time (in seconds) to fade in this music track.")]
    public float m_fadeInTime;

    [Tooltip("Time (in seconds) to fade out the currently playing music track.")]
    public float m_fadeOutTime;

    [Tooltip("If checked, both this track and the currently playing music track will fade in and out at the same time. Otherwise they will do so one after the other.")]
    public bool m_crossfade;

    private MusicPlayer m_player;

    public MusicPlayer.PlayBehaviour m_playBehaviour = MusicPlayer.PlayBehaviour.ReplacePlaylist;

    // Use this for initialization
    protected override void Start()
    {
        m_player = MusicPlayer.Instance;
        // Set before base.Start so the field is already filled when the base setup runs.
        m_coroutineRunner = m_player;
        base.Start();
    }

    protected override void PlayInternal()
    {
        // Without a MusicPlayer instance, play and stop requests do nothing.
        if(m_player != null)
        {
            m_player.Play(m_music, m_fadeInTime, m_fadeOutTime, m_crossfade, m_playBehaviour);
        }
    }

    public override void Stop()
    {
        if(m_player != null)
        {
            // Stopping uses the same fade-out time that is passed when this cue replaces a track.
            m_player.StopPlayback(m_fadeOutTime);
        }
    }
}
