/*
 * Mutes one mixer group at -80 dB, the mixer's floor, and unmutes it by restoring the group's
 * saved base level.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioMuter : MonoBehaviour
{
    public AudioMixerGroup MixerGroup;

    public void SetAudioEnabled(bool enabled)
    {
        if(enabled)
        {
            AudioManager.Instance.ResetMixerVolume(MixerGroup);
        }
        else
        {
            AudioManager.Instance.SetMixerVolume(MixerGroup, -80f);
        }
    }
}
