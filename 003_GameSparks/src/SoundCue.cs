/*
 * Composite sound asset that picks one, the next, or all of its elements, and plays each through
 * its own PlayInternal, so cues can nest. Each play passes a min-repeat check and an optional
 * throttle, then builds a playback context that becomes either the caller's context or a child of
 * it. Properties flow down the tree: unless an element ignores them, the cue's properties are
 * combined with its parent's and handed to the child. A continuous PlayAll cue starts a coroutine
 * on the provider that replays elements that don't loop themselves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SoundCue", menuName = "Audio/Sound Cue")]
public class SoundCue : ISound
{
    [System.Serializable]
    public class SoundCueElement
    {
        public ISound m_sound;

        [Tooltip("If left unchecked, volume and pitch will be multiplied from parent values and parent mixer group will be used. All other properties remain unchanged regardless.")]
        public bool m_ignoreParentProperties;

        [Tooltip("Arbitrary weight, relative to other sibling elements of this sound cue. Larger weight means higher chance to play than other elements.")]
        public int m_weighting = 1;

        [Range(0f, 1f)]
        [Tooltip("When this element is requested to play, this determines its percentage chance to *actually* be triggered. (meaning it may not play if chance is less than 1)")]
        public float m_chanceToPlay = 1f;

        public RangedFloat m_delay = new RangedFloat(0f, 0f);
    }

    public enum PlaybackType
    {
        Random,
        Sequential,
        SequentialRepeatLast,
        PlayAll,
    }
    public enum PlaybackMode
    {
        Step,
        Continuous,
    }

    public ISound.SoundProperties m_soundProperties;

    [Header("Playback")]
    [Space]
    public PlaybackType m_playbackType;

    [Tooltip("If set to 0 or lower, the sequence will never reset.")]
    public float m_sequenceResetDelay;
    public PlaybackMode m_playbackMode;

    public List<SoundCueElement> m_elements = new List<SoundCueElement>();

    public float LastPlayTime { get; protected set; }
    private float CurrentTime { get { return Time.time; } }

    /// <summary>
    /// Starts at -1 so the first sequential play without a reset delay increments to element 0.
    /// </summary>
    protected int m_lastPlayedIndex = -1;

    /// <summary>
    /// Filled only when m_throttle is above zero; finished contexts are pruned only when the
    /// throttle limit is reached.
    /// </summary>
    private LinkedList<SoundPlaybackContext> m_playingInstances = new LinkedList<SoundPlaybackContext>();

    void OnEnable()
    {
        ResetState();
    }

    public void ResetState()
    {
        // float.MinValue makes the min-repeat check pass on the next play and forces a sequence
        // reset when m_sequenceResetDelay is positive.
        LastPlayTime = float.MinValue;
    }

    public override SoundPlaybackContext Play(IAudioSourceProvider audioSourceProvider, Vector3 position)
    {
        SoundPlaybackContext context = null;
        // Null parent properties make each element use this cue's own properties unchanged.
        PlayInternal(audioSourceProvider, position, ref context, null, 0f);
        if (context != null)
        {
            // Fades are set up only on the top-level context, not on contexts of nested cues.
            context.Initialise(m_soundProperties.m_fadeInTime, m_soundProperties.m_fadeOutTime);
        }
        return context;
    }

    protected internal override void PlayInternal(IAudioSourceProvider audioSourceProvider, Vector3 position, ref SoundPlaybackContext parentContext, ISound.SoundProperties parentSoundProperties, float delay = 0.0f)
    {
        // For example, with the last play at 10.0, m_minRepeatTime 0.5 and now 10.3, the check
        // gives 10.5 > 10.3 and the play is dropped.
        if (LastPlayTime + m_soundProperties.m_minRepeatTime > CurrentTime)
        {
            // Cue has played too recently, abort
            return;
        }

        if (m_soundProperties.m_throttle > 0 && m_playingInstances.Count >= m_soundProperties.m_throttle)
        {
            LinkedListNode<SoundPlaybackContext> next;
            // next is read before any removal, because a removed node no longer links to its
            // successor.
            for (LinkedListNode<SoundPlaybackContext> node = m_playingInstances.First; node != null; node = next)
            {
                next = node.Next;
                if (!node.Value.IsPlaying())
                {
                    m_playingInstances.Remove(node);
                }
            }

            if (m_playingInstances.Count >= m_soundProperties.m_throttle)
            {
                switch (m_soundProperties.m_throttleType)
                {
                    case ISound.SoundProperties.ThrottleType.DoNotPlay:
                        // Bail out of playback, we're at our throttle count.
                        return;
                    case ISound.SoundProperties.ThrottleType.KillOldest:
                        {
                            // For example, with throttle 2 and two contexts still playing, the
                            // oldest is stopped and removed, and the new context added below
                            // brings the count back to 2.
                            m_playingInstances.First.Value.StopPlayback();
                            m_playingInstances.RemoveFirst();
                        }
                        break;
                    default:
                        return;
                }
            }
        }

        // No context is created and LastPlayTime is not updated, so the min-repeat window does not
        // start.
        if (m_elements.Count == 0)
        {
            Debug.LogWarning("No elements to play", this);
        }
        else 
        {
            SoundPlaybackContext context = new SoundPlaybackContext(audioSourceProvider);
            switch (m_playbackType)
            {
                case PlaybackType.Random:
                    PlayRandomElement(audioSourceProvider, position, ref context, parentSoundProperties, delay);
                    break;
                case PlaybackType.PlayAll:
                    PlayAllElements(audioSourceProvider, position, ref context, parentSoundProperties, delay);
                    break;
                case PlaybackType.Sequential:
                case PlaybackType.SequentialRepeatLast:
                    PlayNextElement(audioSourceProvider, position, ref context, parentSoundProperties, m_playbackType == PlaybackType.SequentialRepeatLast, delay);
                    break;
            }
            if (m_soundProperties.m_throttle > 0)
            {
                m_playingInstances.AddLast(context);
            }
            if (parentContext == null)
            {
                parentContext = context;
            }
            else
            {
                parentContext.AddChildContext(context);
            }

            // Set after the element is chosen, because PlayNextElement compares the previous
            // LastPlayTime against the reset delay.
            LastPlayTime = CurrentTime;
        }
    }

    /// <summary>
    /// Weighted pick: a random value below the total weight is reduced by each weight in turn until
    /// it drops below zero. With weights 1 and 3, values 0 select element 0 and values 1 to 3
    /// select element 1, so they play 1/4 and 3/4 of the time.
    /// </summary>
    private void PlayRandomElement(IAudioSourceProvider audioSourceProvider, Vector3 position, ref SoundPlaybackContext context, ISound.SoundProperties parentProperties, float delay)
    {
        int totalWeight = 0;
        foreach (SoundCueElement elem in m_elements)
        {
            totalWeight += elem.m_weighting;
        }

        if (totalWeight == 0)
        {
            Debug.LogWarning("Total weight of all SoundCue elements is 0");
            // With all weights at zero, each element is picked with equal chance.
            PlayElement(audioSourceProvider, position, UnityEngine.Random.Range(0, m_elements.Count), ref context, parentProperties, delay);
        }
        else
        {
            int randomValue = UnityEngine.Random.Range(0, totalWeight);
            int elementIndex = -1;
            while (randomValue >= 0)
            {
                elementIndex++;
                randomValue -= m_elements[elementIndex].m_weighting;
            }
            PlayElement(audioSourceProvider, position, elementIndex, ref context, parentProperties, delay);
        }
    }

    private void PlayAllElements(IAudioSourceProvider audioSourceProvider, Vector3 position, ref SoundPlaybackContext context, ISound.SoundProperties parentProperties, float delay)
    {
        for (int i = 0; i < m_elements.Count; ++i)
        {
            PlayElement(audioSourceProvider, position, i, ref context, parentProperties, delay);
        }
    }

    private void PlayNextElement(IAudioSourceProvider audioSourceProvider, Vector3 position, ref SoundPlaybackContext context, ISound.SoundProperties parentProperties, bool repeatLast, float delay)
    {
        // For example, with a delay of 2, a last play at 5 and now 8, 3 > 2 restarts at element 0.
        if (m_sequenceResetDelay > 0f && CurrentTime - LastPlayTime > m_sequenceResetDelay)
        {
            // Elapsed sequence reset delay; reset
            m_lastPlayedIndex = 0;
        }
        else
        {
            m_lastPlayedIndex++;
            if (m_lastPlayedIndex >= m_elements.Count)
            {
                // SequentialRepeatLast stays on the final element once it is reached; Sequential
                // wraps to the first.
                m_lastPlayedIndex = repeatLast ? (m_elements.Count - 1) : 0;
            }
        }

        PlayElement(audioSourceProvider, position, m_lastPlayedIndex, ref context, parentProperties, delay);
    }

    private void PlayElement(IAudioSourceProvider audioSourceProvider, Vector3 position, int elementIndex, ref SoundPlaybackContext context, ISound.SoundProperties parentProperties, float delay)
    {
        SoundCueElement elem = m_elements[elementIndex];
        // Random.value can be 0, so a zero chance is excluded explicitly; otherwise a chance of
        // 0.25 plays when the draw is 0.25 or less.
        if (elem == null || elem.m_sound == null || elem.m_chanceToPlay == 0 || elem.m_chanceToPlay < UnityEngine.Random.value)
        {
            // Element is null or cannot play
            return;
        }

        ISound.SoundProperties aggregateProperties = null;
        if (!elem.m_ignoreParentProperties)
        {
            // When parent properties are ignored, null is passed and the child applies only its
            // own settings.
            aggregateProperties = CreateAggregateSoundProperties(parentProperties);
        }

        // Delays add up through nesting: a parent delay of 0.5 and an element draw of 0.2 start
        // the child at 0.7.
        float delayFromElementAndThis = delay + elem.m_delay.GetRandomValue();

        PlayElement(audioSourceProvider, position, elem, ref context, aggregateProperties, delayFromElementAndThis);
        // Only elements that neither loop nor are continuous cues themselves are retriggered; the
        // coroutine runs on the provider and is registered with the context.
        if (IsLoopOrContinuous() && !elem.m_sound.IsLoopOrContinuous())
        {
            IEnumerator retriggerCoroutine = ContinuousRetrigger(audioSourceProvider, position, elem, context, aggregateProperties, delayFromElementAndThis);
            context.AddRetriggerCoroutine(audioSourceProvider.StartCoroutine(retriggerCoroutine));
        }
    }

    private void PlayElement(IAudioSourceProvider audioSourceProvider, Vector3 position, SoundCueElement element, ref SoundPlaybackContext context, ISound.SoundProperties properties, float startDelay)
    {
        element.m_sound.PlayInternal(audioSourceProvider, position, ref context, properties, startDelay);
    }

    private IEnumerator ContinuousRetrigger(IAudioSourceProvider audioSourceProvider, Vector3 position, SoundCueElement element, SoundPlaybackContext context, ISound.SoundProperties parentProperties, float startDelay)
    {
        // The first replay waits for the same start delay as the first play, then a full cycle.
        yield return new WaitForSeconds(startDelay);

        float playTime = 0;

        // Only an exact SoundClip gives a known length; for anything else playTime stays 0 and
        // only the element delay spaces the replays.
        if (element.m_sound.GetType() == typeof(SoundClip))
        {
            SoundClip clip = element.m_sound as SoundClip;
            playTime = clip.m_audioClip.length;
        }

        while (true)
        {
            // For example, a 2 s clip with an element delay of 0.5 to 1 replays every 2.5 to 3 s,
            // with nothing in this loop that exits it.
            yield return new WaitForSeconds(playTime + element.m_delay.GetRandomValue());
            PlayElement(audioSourceProvider, position, element, ref context, parentProperties, 0f);
        }
    }

    private ISound.SoundProperties CreateAggregateSoundProperties(ISound.SoundProperties parentSoundProperties)
    {
        if (parentSoundProperties == null)
        {
            // Returns this cue's own object, not a copy, so a child receiving it reads the asset's
            // settings directly.
            return m_soundProperties;
        }

        if (parentSoundProperties != null && m_soundProperties == null)
        {
            return parentSoundProperties;
        }

        // InheritProperties is called on the new object built from this cue's properties, not on
        // m_soundProperties itself.
        ISound.SoundProperties aggregateSoundProperties = new ISound.SoundProperties(m_soundProperties);
        aggregateSoundProperties.InheritProperties(parentSoundProperties);
        return aggregateSoundProperties;
    }

    protected internal override bool IsLoopOrContinuous()
    {
        // Only PlayAll in Continuous mode counts; a Random or Sequential cue never retriggers its
        // elements.
        return m_playbackType == PlaybackType.PlayAll && m_playbackMode == PlaybackMode.Continuous;
    }
}
