/*
 * Tracks one playing sound as a tree: its owned audio sources, repeat-trigger coroutines and
 * optional child contexts. Initialise stores the fade-out time and may start a fade-in coroutine
 * on the provider. StopPlayback either fades out through the provider or stops at once. Volume
 * flows down the tree, with each context multiplying its parent's percentage by its own and
 * applying the result to each source's target volume. A context counts as playing while any
 * retrigger coroutine is registered, any source plays or any child plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundPlaybackContext
{
    private List<OwnedAudioSource> m_sources = new List<OwnedAudioSource>();
    private IAudioSourceProvider m_audioProvider;
    private ICoroutineWrapper m_fadeInCoroutine;
    private float m_fadeOutTime;
    private List<ICoroutineWrapper> m_continuousRetriggerCoroutines = new List<ICoroutineWrapper>();
    private float m_volumePercentage = 1.0f;
    private List<SoundPlaybackContext> m_children;

    public SoundPlaybackContext(IAudioSourceProvider audioSourceProvider)
    {
        m_audioProvider = audioSourceProvider;
    }

    public void AddSource(OwnedAudioSource source)
    {
        source.AddOwnership(this);
        m_sources.Add(source);
    }

    public void AddRetriggerCoroutine(ICoroutineWrapper wrapper)
    {
        m_continuousRetriggerCoroutines.Add(wrapper);
    }

    public void AddChildContext(SoundPlaybackContext childContext)
    {
        if (m_children == null)
        {
            m_children = new List<SoundPlaybackContext>();
        }
        m_children.Add(childContext);
    }

    public void RemoveSource(OwnedAudioSource source)
    {
        m_sources.Remove(source);
    }

    public bool IsPlaying()
    {
        // Any registered retrigger coroutine counts as playing, even between triggers when no
        // source is sounding.
        if (m_continuousRetriggerCoroutines.Count > 0)
        {
            return true;
        }

        foreach(OwnedAudioSource source in m_sources)
        {
            if (source != null && source.m_source.isPlaying)
            {
                return true;
            }
        }
        if (m_children != null)
        {
            foreach (SoundPlaybackContext child in m_children)
            {
                if (child.IsPlaying())
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void StopPlayback()
    {
        // Equals(null) also reports true for a destroyed Unity object, which the interface-typed
        // == comparison does not detect.
        bool isNull = m_audioProvider == null || m_audioProvider.Equals(null);

        if (m_fadeInCoroutine != null && !isNull)
        {
            m_audioProvider.StopCoroutine(m_fadeInCoroutine);
            m_fadeInCoroutine = null;
        }

        // With a fade-out time, the sources are stopped later by Fade once the volume reaches
        // zero. Without a usable provider the fade is skipped and everything stops now.
        if (m_fadeOutTime > 0.0f && !isNull)
        {
            m_audioProvider.StartCoroutine(Fade(m_fadeOutTime, false));
        }
        else
        {
            StopSources();
        }
    }

    private void StopSources()
    {
        foreach (OwnedAudioSource source in m_sources)
        {
            source.m_source.Stop();
        }
        if (m_children != null)
        {
            foreach (SoundPlaybackContext child in m_children)
            {
                // Children go through StopPlayback, so each applies its own fade-out time rather
                // than stopping at once.
                child.StopPlayback();
            }
        }
        if (m_audioProvider != null && !m_audioProvider.Equals(null))
        {
            foreach(ICoroutineWrapper retriggerCoroutine in m_continuousRetriggerCoroutines)
            {
                m_audioProvider.StopCoroutine(retriggerCoroutine);
            }
        }
        // The list is cleared even when the provider is gone, so IsPlaying can turn false
        // afterwards.
        m_continuousRetriggerCoroutines.Clear();
    }

    public void Initialise(float fadeInTime, float fadeOutTime)
    {
        m_fadeOutTime = fadeOutTime;
        // Stopping a running fade-in first keeps two coroutines from writing m_volumePercentage at
        // once.
        if (m_fadeInCoroutine != null)
        {
            m_audioProvider.StopCoroutine(m_fadeInCoroutine);
            m_fadeInCoroutine = null;
        }
        if (fadeInTime > 0.0f)
        {
            m_fadeInCoroutine = m_audioProvider.StartCoroutine(Fade(fadeInTime, true));
        }
    }

    /// <summary>
    /// The root uses the default 1.0, and children receive the product computed here. Example:
    /// parent 0.5, own 0.5 and source target 0.8 give a source volume of 0.2.
    /// </summary>
    internal protected void UpdateVolumePercentage(float parentVolumePercent = 1.0f)
    {
        float volume = parentVolumePercent * m_volumePercentage;
        foreach (OwnedAudioSource source in m_sources)
        {
            source.m_source.volume = volume * source.TargetVolume;
        }
        if (m_children != null)
        {
            foreach (SoundPlaybackContext child in m_children)
            {
                child.UpdateVolumePercentage(volume);
            }
        }
    }

    private IEnumerator Fade(float fadeTime, bool fadeIn)
    {
        float endPercentage = fadeIn ? 1.0f : 0.0f;
        // Callers only start Fade with a positive time. Example: fadeTime 2 gives 0.5 per second,
        // about 0.0083 per frame at 60 fps.
        float percentageDeltaPerSecond = 1.0f / fadeTime;
        if (fadeIn)
        {
            // Fade-in starts from silence, but fade-out starts from the current percentage, so a
            // fade-out begun mid fade-in finishes sooner.
            m_volumePercentage = 0.0f;
            UpdateVolumePercentage();
        }
        else
        {
            percentageDeltaPerSecond *= -1.0f;
        }

        while ((fadeIn && m_volumePercentage < endPercentage) || (!fadeIn && m_volumePercentage > endPercentage))
        {
            // Yielding before stepping means the first change uses the next frame's deltaTime.
            yield return null;
            float deltaTime = Time.deltaTime;
            m_volumePercentage += deltaTime * percentageDeltaPerSecond;
            UpdateVolumePercentage();
        }
        // Snaps to the exact end value, removing the overshoot from the last frame's step.
        m_volumePercentage = endPercentage;
        UpdateVolumePercentage();
        
        if (fadeIn)
        {
            m_fadeInCoroutine = null;
        }
        else
        {
            // m_volumePercentage is left at 0 here; only a later fade-in raises it again.
            StopSources();
        }
    }
}
