/*
 * Abstract base for sound assets. Its nested SoundProperties holds the per-sound playback
 * settings, and nested sounds combine them with a parent's settings through the copy constructor
 * and InheritProperties. Subclasses implement three members: public Play; PlayInternal, which
 * receives the parent's properties, a delay and a shared playback context passed by reference; and
 * the loop check.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public abstract class ISound : ScriptableObject
{
    [Serializable]
    public class SoundProperties
    {
        [Header("General settings")]
        [RangedNumberRange(0, 1)]
        public RangedFloat m_volume = new RangedFloat(1, 1);
        [RangedNumberRange(-3, 3)]
        public RangedFloat m_pitch = new RangedFloat(1, 1);

        [Range(0, 256)]
        public int m_priority = 128; // Use a high value like 250 only for very important Sounds.

        [Range(0, 1)]
        public float m_spatialBlend;

        // this controls the left / right balanceof a sound between the speakers. Not available in 3D sounds by definition.
        [Range(-1, 1)]
        public float m_stereoPan;

        // Optional mixer group to direct this sound to
        public AudioMixerGroup m_audioMixerGroup;

        [Tooltip("How many seconds this sound should take to fade in when played")]
        public float m_fadeInTime;

        [Tooltip("How many seconds this sound should take to fade out when stopped")]
        public float m_fadeOutTime;

        [Range(0, 100)]
        [Tooltip("Max number of instances of this sound allowed to play simultaneously. 0 means no limit.")]
        public int m_throttle;

        [Range(0, 60)]
        [Tooltip("Minimum amount of time (in seconds) that needs to elapse since the last time this sound was played before it is played again.")]
        public float m_minRepeatTime = 0.1f;

        public enum ThrottleType
        {
            KillOldest,
            DoNotPlay
        };

        /// <summary>
        /// Decides what happens when m_throttle instances are already playing: stop the oldest one
        /// or skip the new one.
        /// </summary>
        public ThrottleType m_throttleType = ThrottleType.DoNotPlay;

        [Header("3D Sound settings")]
        [Range(0.0f, 5.0f)]
        public float m_dopplerLevel = 1f;
        
        [Range(0.0f, 360.0f)]
        public float m_spread;

        public AudioRolloffMode m_volumeRolloff;

        public float m_minDistance = 1.0f;
        public float m_maxDistance = 500.0f;

        public SoundProperties()
        {

        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="props">The properties to copy</param>
        public SoundProperties(SoundProperties props)
        {
            // New RangedFloat objects are built from the min and max values, so InheritProperties
            // can scale the copy's ranges without altering the properties it was copied from.
            m_volume = new RangedFloat(props.m_volume.m_min, props.m_volume.m_max);
            m_pitch = new RangedFloat(props.m_pitch.m_min, props.m_pitch.m_max);
            m_priority = props.m_priority;
            m_spatialBlend = props.m_spatialBlend;
            m_stereoPan = props.m_stereoPan;
            m_audioMixerGroup = props.m_audioMixerGroup;
            m_fadeInTime = props.m_fadeInTime;
            m_fadeOutTime = props.m_fadeOutTime;
            m_throttle = props.m_throttle;
            m_throttleType = props.m_throttleType;
            m_minRepeatTime = props.m_minRepeatTime;

            m_dopplerLevel = props.m_dopplerLevel;
            m_spread = props.m_spread;
            m_volumeRolloff = props.m_volumeRolloff;
            m_minDistance = props.m_minDistance;
            m_maxDistance = props.m_maxDistance;
        }

        public void InheritProperties(SoundProperties parentProperties)
        {
            // Scales in place: a child volume of 0.5–1.0 with a parent of 0.8–0.8 becomes 0.4–0.8.
            // Calling it twice compounds the factors, so apply it to a fresh copy.
            m_volume.m_min *= parentProperties.m_volume.m_min;
            m_volume.m_max *= parentProperties.m_volume.m_max;
            
            m_pitch.m_min *= parentProperties.m_pitch.m_min;
            m_pitch.m_max *= parentProperties.m_pitch.m_max;

            // The parent's mixer group always replaces the child's, even when the parent's group
            // is null.
            m_audioMixerGroup = parentProperties.m_audioMixerGroup;
        }
    }

    // Start Sound playback
    public abstract SoundPlaybackContext Play(IAudioSourceProvider audioSourceProvider, Vector3 position);

    // Start Sound playback (Internal only)
    protected internal abstract void PlayInternal(IAudioSourceProvider audioSourceProvider, Vector3 position, ref SoundPlaybackContext context, SoundProperties parentSoundProperties, float delay = 0);

    // Determine whether or not this sound or any of its children are looping or continuous
    protected internal abstract bool IsLoopOrContinuous();
}
