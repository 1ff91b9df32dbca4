using UnityEngine;

/// <summary>
/// Plays a playlist asset through the shared MusicPlayer when the base SoundTrigger fires, and
/// stops it with that playlist's fade-out time.
/// </summary>
public class MusicPlaylistTrigger : SoundTrigger
{

    public MusicPlaylist m_playlist;

    private MusicPlayer m_player;

	protected override void Start ()
    {
        m_player = MusicPlayer.Instance;
        // Set before base.Start so the base trigger already has a runner when it starts.
        m_coroutineRunner = m_player;

        base.Start();
	}

    protected override void PlayInternal()
    {
        if (m_player != null)
        {
            m_player.Play(m_playlist);
        }
    }

    public override void Stop()
    {
        if (m_player != null)
        {
            // The player fades whatever is playing, even if this trigger's playlist is no longer
            // the one loaded.
            m_player.StopPlayback(m_playlist.m_fadeOutTime);
        }
    }
}
