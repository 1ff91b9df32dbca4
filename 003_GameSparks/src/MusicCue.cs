/*
 * Music track asset: a SoundClip plus the mixer group and the 0–1 volume used for playback.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(
   fileName = "MusicCue",
   menuName = "Audio/Music Cue")]
public class MusicCue : SoundClip {
    public AudioMixerGroup m_audioMixerGroup;

    [Range(0.0f, 1.0f)]
    public float m_volume = 1.0f;
}
