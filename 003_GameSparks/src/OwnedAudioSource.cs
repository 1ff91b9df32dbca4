/*
 * Wraps an AudioSource together with the playback contexts that claim it, and records the volume
 * the source had when last claimed. RemoveAllOwnership tells each context to drop this source
 * before clearing the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class OwnedAudioSource
{
    public readonly AudioSource m_source;

    private LinkedList<SoundPlaybackContext> m_contexts = new LinkedList<SoundPlaybackContext>();
    private float m_targetVolume = 1f;

    public OwnedAudioSource(AudioSource source)
    {
        m_source = source;
    }

    public float TargetVolume { get { return m_targetVolume; } }

    public void AddOwnership(SoundPlaybackContext context)
    {
        m_contexts.AddLast(context);
        // Each new claim overwrites the target with the source's current volume, so the source
        // volume must be set before AddOwnership.
        m_targetVolume = m_source.volume;
    }

    public void RemoveAllOwnership()
    {
        foreach (SoundPlaybackContext context in m_contexts)
        {
            // The contexts are cleared afterwards, so RemoveSource should not change m_contexts
            // while it is being enumerated here.
            context.RemoveSource(this);
        }
        m_contexts.Clear();
    }
}
