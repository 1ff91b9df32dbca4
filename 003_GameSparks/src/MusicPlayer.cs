using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Persistent background-music player. Two AudioSources are swapped on every track change so the
/// old one can fade out while the new one fades in.
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    public enum PlayBehaviour
    {
        AddToPlaylistStart,
        AddToPlaylistEnd,
        ReplacePlaylist,
    }

    private MusicPlaylist m_playlist;
    private AudioSource m_source;
    private AudioSource m_fadingOutSource;
    private Coroutine m_crossfadeCoroutine;
    private Coroutine m_fadeInRoutine;
    private Coroutine m_fadeOutRoutine;
    private Coroutine m_endTrackRoutine;

    /// <summary>
    /// Cached scene instance; the first lookup finds it with FindObjectOfType, later ones reuse it.
    /// </summary>
    private static MusicPlayer s_instance;

    public bool IsPlaying
    {
        get { return m_source != null && m_source.isPlaying; }
    }

    public static MusicPlayer Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<MusicPlayer>();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Any MusicPlayer that is not the cached instance destroys itself, so only one survives scene
    /// loads.
    /// </summary>
    void Awake()
    {
        if (Instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            // Setting up playlist to always be what we want
            // We create this value here, instead of in OnEnabled because OnEnabled is called
            // every time code recompiles in the editor. Doing it here means the editor is much more
            // usable, and there aren't many effects at runtime
            m_playlist = ScriptableObject.CreateInstance<MusicPlaylist>();
            m_playlist.m_fadeInTime = 0f;
            m_playlist.m_fadeOutTime = 0f;
            m_playlist.m_crossfade = true;
            m_playlist.m_loopType = MusicPlaylist.LoopType.LoopPlaylist;
            m_playlist.m_playOrder = MusicPlaylist.PlayOrder.Sequential;
            m_playlist.m_transitionType = MusicPlaylist.TransitionType.NewClipFromBeginning;

            // Setting this object to persist across levels
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Copies the given playlist's tracks and settings into the internal playlist, so the asset
    /// passed in is never modified, then starts from its first track.
    /// </summary>
    public bool Play(MusicPlaylist playlist)
    {
        m_playlist.m_tracks.Clear();
        foreach (MusicCue track in playlist.m_tracks)
        {
            m_playlist.m_tracks.Add(track);
        }
        m_playlist.m_fadeInTime = playlist.m_fadeInTime;
        m_playlist.m_fadeOutTime = playlist.m_fadeOutTime;
        m_playlist.m_crossfade = playlist.m_crossfade;
        m_playlist.m_playOrder = playlist.m_playOrder;
        m_playlist.m_loopType = playlist.m_loopType;
        m_playlist.m_transitionType = playlist.m_transitionType;
        m_playlist.ReShuffle();    // Will only reshuffle if the play order is shuffled
        // -1 (nothing played yet) makes SetupNextTrack's default advance start at the first track.
        m_playlist.CurrentTrackIndex = -1;
        if (!SetupNextTrack())
        {
            return false;
        }
        StartCrossfade(m_playlist.m_fadeInTime, m_playlist.m_fadeOutTime, m_playlist.m_crossfade);
        return true;
    }

    /// <summary>
    /// Add-to-start and add-to-end keep the current playlist settings; only ReplacePlaylist applies
    /// the fade arguments to the playlist and loops the single cue.
    /// </summary>
    public bool Play(MusicCue cue, float fadeInTime, float fadeOutTime, bool crossfade, PlayBehaviour behaviour = PlayBehaviour.ReplacePlaylist)
    {
        switch (behaviour)
        {
            case PlayBehaviour.AddToPlaylistStart:
                m_playlist.m_tracks.Insert(0, cue);
                m_playlist.CurrentTrackIndex = 0;
                break;
            case PlayBehaviour.AddToPlaylistEnd:
                m_playlist.m_tracks.Add(cue);
                break;
            case PlayBehaviour.ReplacePlaylist:
                m_playlist.m_tracks.Clear();
                m_playlist.m_tracks.Add(cue);
                m_playlist.m_fadeInTime = fadeInTime;
                m_playlist.m_fadeOutTime = fadeOutTime;
                m_playlist.m_crossfade = crossfade;
                m_playlist.m_loopType = MusicPlaylist.LoopType.LoopCue;
                m_playlist.m_playOrder = MusicPlaylist.PlayOrder.Sequential;
                m_playlist.m_transitionType = MusicPlaylist.TransitionType.NewClipFromBeginning;
                m_playlist.CurrentTrackIndex = 0;
                break;
        }

        // Replaying the clip that is already audible is a no-op, so repeated triggers do not
        // restart the music.
        if (m_source != null && m_source.isPlaying && m_source.clip == cue.m_audioClip)
        {
            return true;
        }

        if (!SetupNextTrack(m_playlist.CurrentTrackIndex))
        {
            return false;
        }
        StartCrossfade(fadeInTime, fadeOutTime, crossfade);

        return true;
    }

    public bool PlayTrack(int index)
    {
        if (!SetupNextTrack(index))
        {
            return false;
        }
        StartCrossfade(m_playlist.m_fadeInTime, m_playlist.m_fadeOutTime, m_playlist.m_crossfade);
        return true;
    }

    public bool PlayNextTrack()
    {
        if (!SetupNextTrack(m_playlist.CurrentTrackIndex + 1))
        {
            return false;
        }
        StartCrossfade(m_playlist.m_fadeInTime, m_playlist.m_fadeOutTime, m_playlist.m_crossfade);
        return true;
    }

    public bool PlayPreviousTrack()
    {
        // The first track has none before it, as the last has none after it (index -1 would ask
        // the playlist for its next track instead).
        if (m_playlist.CurrentTrackIndex <= 0 || !SetupNextTrack(m_playlist.CurrentTrackIndex - 1))
        {
            return false;
        }
        StartCrossfade(m_playlist.m_fadeInTime, m_playlist.m_fadeOutTime, m_playlist.m_crossfade);
        return true;
    }

    public void StopPlayback(float fadeOutTime)
    {
        StopFading();
        m_fadeOutRoutine = StartCoroutine(AudioUtils.FadeOut(m_source, fadeOutTime));
        // The outgoing track of a crossfade still running fades out too; it is held as the
        // crossfade so StopFading ends it.
        m_crossfadeCoroutine = StartCoroutine(AudioUtils.FadeOut(m_fadingOutSource, fadeOutTime));
    }

    // =========== Private implementation ====================================================

    private AudioSource CreateAudioSource()
    {
        GameObject sourceObj = new GameObject("MusicPlayerSource");
        sourceObj.transform.parent = transform;
        return sourceObj.AddComponent<AudioSource>();
    }

    /// <summary>
    /// An index of -1 lets the playlist pick the next track by its loop type. It returns false when
    /// the index is past the end or the playlist has no next track, before the sources are swapped.
    /// </summary>
    private bool SetupNextTrack(int index = -1)
    {
        if (index >= m_playlist.m_tracks.Count)
        {
            return false;
        }

        // Both sources are created together on first use, so later swaps always have two.
        if (m_source == null && m_fadingOutSource == null)
        {
            m_source = CreateAudioSource();
            m_fadingOutSource = CreateAudioSource();
        }

        MusicCue clipSetup = m_playlist.GetClip(index);
        if (clipSetup == null)
        {
            return false;
        }

        // The playback time of the outgoing source is captured before the swap, for
        // SynchroniseClips.
        float time = 0f;
        if (m_source != null)
        {
            time = m_source.time;

        }
        // After the swap, m_source is the incoming track and m_fadingOutSource holds what was
        // playing.
        AudioSource temp = m_fadingOutSource;
        m_fadingOutSource = m_source;
        m_source = temp;

        m_source.clip = clipSetup.m_audioClip;
        m_source.volume = clipSetup.m_volume;
        m_source.outputAudioMixerGroup = clipSetup.m_audioMixerGroup;

        switch (m_playlist.m_transitionType)
        {
            case MusicPlaylist.TransitionType.NewClipFromBeginning:
                m_source.time = 0f;
                break;
            case MusicPlaylist.TransitionType.SynchroniseClips:
                m_source.time = time;
                break;
        }

        m_source.loop = m_playlist.m_loopType == MusicPlaylist.LoopType.LoopCue;

        return true;
    }

    /// <summary>
    /// Any running fades and the pending end-of-track switch are stopped first so two crossfades
    /// never drive the same sources.
    /// </summary>
    private bool StartCrossfade(float fadeInTime, float fadeOutTime, bool crossfade)
    {
        StopFading();
        m_crossfadeCoroutine = StartCoroutine(Crossfade(fadeInTime, fadeOutTime, crossfade));
        return true;
    }

    private IEnumerator Crossfade(float fadeInTime, float fadeOutTime, bool crossfade)
    {
        m_fadeOutRoutine = StartCoroutine(AudioUtils.FadeOut(m_fadingOutSource, fadeOutTime));
        // Without crossfade the fade-in waits until the fade-out coroutine finishes.
        if (!crossfade)
        {
            yield return m_fadeOutRoutine;
        }
        m_fadeInRoutine = StartCoroutine(AudioUtils.FadeIn(m_source, fadeInTime));

        // Seconds until the next track should start, so the fade-out ends as the clip ends.
        // Example: 120 s clip started at 0 with a 3 s fade-out gives 117 s.
        float startCrossFadeIn = (m_source.clip.length - m_source.time) - m_playlist.m_fadeOutTime;
        // A looping cue never ends, so no end-of-track switch is scheduled.
        if (m_playlist.m_loopType != MusicPlaylist.LoopType.LoopCue)
        {
            m_endTrackRoutine = StartCoroutine(EndSongCrossFade(startCrossFadeIn, m_playlist.m_fadeInTime, m_playlist.m_fadeOutTime, m_playlist.m_crossfade));
        }
    }

    /// <summary>
    /// Waits, then moves on to the next track by the playlist's loop rule and starts the next
    /// crossfade; a playlist that does not loop ends with its last track.
    /// </summary>
    private IEnumerator EndSongCrossFade(float delay, float fadeInTime, float fadeOutTime, bool crossfade)
    {
        yield return new WaitForSeconds(delay);
        if (SetupNextTrack())
        {
            StartCrossfade(fadeInTime, fadeOutTime, crossfade);
        }
    }

    private void StopFading()
    {
        if (m_crossfadeCoroutine != null)
        {
            StopCoroutine(m_crossfadeCoroutine);
        }
        if (m_fadeOutRoutine != null)
        {
            StopCoroutine(m_fadeOutRoutine);
        }
        if (m_fadeInRoutine != null)
        {
            StopCoroutine(m_fadeInRoutine);
        }
        if (m_endTrackRoutine != null)
        {
            StopCoroutine(m_endTrackRoutine);
        }
    }

}
