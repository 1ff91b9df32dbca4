/*
 * Single-clip sound asset: it takes an audio source from the provider, applies the clip, position
 * and any inherited properties, registers the source with a playback context and starts it after
 * the given delay. Play is the top-level entry; SoundCue calls PlayInternal for nested elements,
 * passing its context by reference so every clip lands in one tree.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SoundClip", menuName = "Audio/Sound Clip")]
public class SoundClip : ISound
{
    public AudioClip m_audioClip;

    public bool m_loop;

    public override SoundPlaybackContext Play(IAudioSourceProvider audioSourceProvider, Vector3 position)
    {
        SoundPlaybackContext context = null;
        // Top-level plays pass a fresh properties object, so pitch, volume and the other settings
        // always come from it rather than from the source's old values.
        PlayInternal(audioSourceProvider, position, ref context, new ISound.SoundProperties(), 0f);
        return context;
    }

    protected internal override void PlayInternal(IAudioSourceProvider audioSourceProvider, Vector3 position, ref SoundPlaybackContext parentContext, ISound.SoundProperties parentSoundProperties, float delay = 0.0f)
    {
        if (audioSourceProvider == null)
        {
            Debug.LogWarning("Audio source provider is null.", this);
            // Returning early leaves parentContext untouched, so Play returns null.
            return;
        }

        OwnedAudioSource source = audioSourceProvider.GetAudioSource();
        if (source == null)
        {
            Debug.LogWarning("Could not get an audio source from provider", this);
            return;
        }

        if (parentContext == null)
        {
            // Created only here, after a source was obtained, so a failed play never leaves behind
            // an empty context.
            parentContext = new SoundPlaybackContext(audioSourceProvider);
        }

        // The source's volume is set first: taking ownership keeps it as the level fades aim for.
        SetupParametersForPlay(source.m_source, position, parentSoundProperties);
        parentContext.AddSource(source);
        // The delay is in seconds; nested cues pass the sum of their element delays down to here.
        source.m_source.PlayDelayed(delay);
    }

    private void SetupParametersForPlay(AudioSource source, Vector3 position, ISound.SoundProperties props)
    {
        source.loop = m_loop;
        source.clip = m_audioClip;
        source.transform.position = position;

        // Setting parameters from properties
        if (props != null)
        {
            source.spatialBlend = props.m_spatialBlend;
            // Pitch and volume are drawn again on each play, so repeated plays can vary.
            source.pitch = props.m_pitch.GetRandomValue();
            source.volume = props.m_volume.GetRandomValue();
            source.outputAudioMixerGroup = props.m_audioMixerGroup;
            source.priority = props.m_priority;
            source.minDistance = props.m_minDistance;
            source.maxDistance = props.m_maxDistance;
            source.rolloffMode = props.m_volumeRolloff;
            source.loop = m_loop;
            source.dopplerLevel = props.m_dopplerLevel;
            source.spread = props.m_spread;
            source.panStereo = props.m_stereoPan;
        }
    }

    /// <summary>
    /// SoundCue reads this to decide whether a continuous cue must retrigger this element itself.
    /// </summary>
    protected internal override bool IsLoopOrContinuous()
    {
        return m_loop;
    }
}
