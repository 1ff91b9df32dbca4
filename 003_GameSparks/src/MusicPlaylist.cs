/*
 * Holds an ordered list of music cues plus the fade, loop, order and transition settings that
 * MusicPlayer copies. GetClip is the single place where the current index moves: it either jumps
 * to a given index or advances by the loop type, and when the order is shuffled it maps that
 * position through m_order. ReShuffle must run after tracks change for the shuffled order to cover
 * all of them.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Playlist", menuName = "Audio/Music Playlist")]
public class MusicPlaylist : ScriptableObject
{
    public enum PlayOrder
    {
        Sequential,
        Shuffled,
    }

    public enum LoopType
    {
        None,
        LoopCue,
        LoopPlaylist,
    }

    public enum TransitionType
    {
        NewClipFromBeginning,
        SynchroniseClips,
    }

    public PlayOrder m_playOrder;
    public LoopType m_loopType;
    public TransitionType m_transitionType;

    public float m_fadeInTime = 3f;
    public float m_fadeOutTime = 3f;
    public bool m_crossfade = true;

    public List<MusicCue> m_tracks = new List<MusicCue>();

    /// <summary>
    /// Permutation of track indices, read only when m_playOrder is Shuffled: position i plays
    /// m_tracks[m_order[i]].
    /// </summary>
    private List<int> m_order = new List<int>();

    public int CurrentTrackIndex
    {
        get;
        set;
    }

    void OnEnable()
    {
        // -1 means nothing has played yet, so the first advance lands on track 0.
        CurrentTrackIndex = -1;
        CreateTrackOrder();
        ReShuffle();
    }

    void CreateTrackOrder()
    {
        m_order.Clear();
        for (int i = 0; i < m_tracks.Count; ++i)
        {
            m_order.Add(i);
        }
    }

    public void ReShuffle()
    {
        if (m_playOrder != PlayOrder.Shuffled)
        {
            return;
        }

        // The order list is rebuilt if its size differs from the track list, so tracks added
        // after OnEnable are still included.
        if (m_order.Count != m_tracks.Count)
        {
            CreateTrackOrder();
        }

        List<int> newShuffle = new List<int>();
        // Each pass removes one random remaining index, so every index appears exactly once. For
        // example, with [0,1,2] and draws 1, 0, 0, the result is [1,0,2].
        while (m_order.Count > 0)
        {
            int orderIndex = UnityEngine.Random.Range(0, m_order.Count);
            newShuffle.Add(m_order[orderIndex]);
            m_order.RemoveAt(orderIndex);
        }
        m_order = newShuffle;
    }

    public MusicCue GetClip(int index = -1)
    {
        // -1 asks for the next track by loop type; any other value is taken as the exact position.
        if (index == -1)
        {
            switch (m_loopType)
            {
                case LoopType.None:
                    // Without looping the index runs past the end, and the range check below then
                    // returns null to end the playlist.
                    CurrentTrackIndex++;
                    break;
                case LoopType.LoopCue:
                    // Do nothing, returns current CurrentTrackIndex below
                    break;
                case LoopType.LoopPlaylist:
                    // For example, with 3 tracks the index goes -1→0, 0→1, 1→2 and 2→0.
                    CurrentTrackIndex = (CurrentTrackIndex + 1) % m_tracks.Count;
                    break;
                default:
                    return null;
            }

            // Only LoopCue can still be -1 here; it plays the first track instead.
            if (CurrentTrackIndex == -1)
            {
                CurrentTrackIndex = 0;
            }
        }
        else
        {
            CurrentTrackIndex = index;
        }

        if (CurrentTrackIndex >= m_tracks.Count)
        {
            return null;
        }

        int returnValue = CurrentTrackIndex;
        if (m_playOrder == PlayOrder.Shuffled)
        {
            returnValue = m_order[CurrentTrackIndex];
        }

        return m_tracks[returnValue];
    }
}
