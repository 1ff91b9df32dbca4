/*
 * Lets a scene object change the persistent music player without holding a reference to it: on
 * Start it looks up the shared MusicPlayer and applies the change chosen in m_changeOnStart, and
 * when it is destroyed it applies m_changeOnDestroy. The public methods can also be called
 * directly, for example from UI events.
 */
using UnityEngine;

public class MusicPlayerController : MonoBehaviour
{
    public enum MusicPlayerChange
    {
        None,
        StopPlayback,
        PlayNextTrack,
        PlayPreviousTrack
    };

    [Tooltip("Select the change to make to the MusicPlayer when this component is created")]
    public MusicPlayerChange m_changeOnStart;

    [Tooltip("Select the change to make to the MusicPlayer when this component is destroyed")]
    public MusicPlayerChange m_changeOnDestroy;

    [Tooltip("Time (in seconds) to fade out the currently playing music track.")]
    public float m_fadeOutTime;

    private MusicPlayer m_player;

    private void Start()
    {
        // Instance returns null when no MusicPlayer exists, and each public method below then does
        // nothing.
        m_player = MusicPlayer.Instance;

        HandleChange(m_changeOnStart);
    }

    /// <summary>
    /// Because m_player is only set in Start, a controller destroyed before its Start has run skips
    /// the destroy change.
    /// </summary>
    private void OnDestroy()
    {
        HandleChange(m_changeOnDestroy);
    }

    private void HandleChange(MusicPlayerChange change)
    {
        // None has no case, so it leaves the player as it is.
        switch (change)
        {
            case MusicPlayerChange.StopPlayback:
                StopPlayback();
                break;
            case MusicPlayerChange.PlayNextTrack:
                PlayNextTrack();
                break;
            case MusicPlayerChange.PlayPreviousTrack:
                PlayPreviousTrack();
                break;
        }
    }

    public void StopPlayback()
    {
        if (m_player != null)
        {
            // m_fadeOutTime is the same for every call from this component, whatever track is
            // playing.
            m_player.StopPlayback(m_fadeOutTime);
        }
    }

    public void PlayNextTrack()
    {
        if (m_player != null)
        {
            m_player.PlayNextTrack();
        }
    }

    public void PlayPreviousTrack()
    {
        if (m_player != null)
        {
            m_player.PlayPreviousTrack();
        }
    }
}
