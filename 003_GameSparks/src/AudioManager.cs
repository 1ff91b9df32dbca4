/*
 * Keeps one persistent audio object that owns a fixed pool of AudioSources handed out round-robin,
 * runs fade and other coroutines for callers, and stores per-mixer-group volume settings on disk.
 * Awake builds the pool, or destroys the object if another manager is the instance. Start loads
 * saved volumes and applies them to mixers. SetMixerVolume and ResetMixerVolume update the
 * in-memory dictionary and rewrite the whole file each time. The settings key links both paths:
 * the mixer asset name, a dot, then the group name, which must also be the name of the mixer's
 * exposed volume parameter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine.Audio;

// Responsible for managing & playing audio
public class AudioManager : MonoBehaviour, IAudioSourceProvider
{
    /// <summary>
    /// Appended to Application.persistentDataPath, so the leading slash is needed to form a valid
    /// path.
    /// </summary>
    private const string m_volumeDataPath = "/volume_settings"; 

    //Static Instance of AudioManager which allows it to be accessed by any other script.
    private static AudioManager s_instance;

    /// <summary>
    /// Pool size is read once in Awake, and changing it afterwards does not resize the pool.
    /// </summary>
    [Range(1, 50)]
    public int m_numAudioSources = 32;
    private List<OwnedAudioSource> m_audioSources;
    /// <summary>
    /// Cursor of the round-robin search; it stays on the last source handed out, which is offered
    /// again if it has not started playing.
    /// </summary>
    private int m_audioSourceIndex;

    /// <summary>
    /// Keyed by mixer and group name; BaseVolume is the group's level before its first change,
    /// CurrentVolume the last level set.
    /// </summary>
    private Dictionary<string, VolumeSettings> m_volumeSettings = new Dictionary<string, VolumeSettings>();

    [Serializable]
    private struct VolumeSettings
    {
        public float BaseVolume;
        public float CurrentVolume;
    }

    void Awake()
    {
        // An object for which Instance resolves to another AudioManager destroys itself and skips
        // building a pool.
        if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        m_audioSources = new List<OwnedAudioSource>(m_numAudioSources);
        for (int i = 0; i < m_numAudioSources; ++i)
        {
            GameObject audioSourceObject = new GameObject("AudioSource" + i);
            audioSourceObject.transform.parent = transform;
            AudioSource audioSource = audioSourceObject.AddComponent<AudioSource>();
            // Sources are created idle and stay silent until a caller uses one taken from
            // GetAudioSource.
            audioSource.playOnAwake = false;
            m_audioSources.Add(new OwnedAudioSource(audioSource));
        }

        // DontDestroyOnLoad applies only to root objects, so the manager is detached from any
        // parent first.
        transform.SetParent(null);
        DontDestroyOnLoad(gameObject);
    }

    void Start ()
    {
        LoadVolumeSettings();
    }

    void OnDestroy()
    {
        if (m_audioSources != null)
        {
            foreach (OwnedAudioSource audioSourceOwner in m_audioSources)
            {
                // Each pooled source drops its owners before the list is cleared.
                audioSourceOwner.RemoveAllOwnership();
            }
            m_audioSources.Clear();
        }
    }

    public static AudioManager Instance
    {
        get
        {
            // Found lazily in the scene on first access; the result is null if no AudioManager
            // exists.
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<AudioManager>();
            }
            return s_instance;
        }
    }

    public OwnedAudioSource GetAudioSource()
    {
        // Scans at most one full lap from the cursor for a source that is not playing. Example
        // with 4 sources, cursor at 2, and sources 2 and 3 playing: the cursor moves to 3, then to
        // 0, and source 0 is returned. If every source is playing, the cursor comes back to its
        // start and null is returned.
        int startIndex = m_audioSourceIndex;
        while (m_audioSources[m_audioSourceIndex].m_source.isPlaying)
        {
            m_audioSourceIndex = ((m_audioSourceIndex + 1) % m_audioSources.Count);

            if (startIndex == m_audioSourceIndex)
            {
                return null;
            }
        }
        OwnedAudioSource retVal = m_audioSources[m_audioSourceIndex];
        // Earlier holders are stripped so they no longer own the source being handed out.
        retVal.RemoveAllOwnership();
        return retVal;
    }

    public void FadeInSound(AudioSource source, float fadeTime)
    {
        StartCoroutine(AudioUtils.FadeIn(source, fadeTime));
    }

    public void FadeOutSound(AudioSource source, float fadeTime)
    {
        StartCoroutine(AudioUtils.FadeOut(source, fadeTime));
    }

    /// <summary>
    /// Explicit interface method that wraps Unity's Coroutine, so callers using
    /// IAudioSourceProvider can later pass the wrapper back to StopCoroutine.
    /// </summary>
    ICoroutineWrapper IAudioSourceProvider.StartCoroutine(IEnumerator routine)
    {
        CoroutineWrapperEngine coroutine = new CoroutineWrapperEngine();
        coroutine.Coroutine = StartCoroutine(routine);
        return coroutine;
    }

    public void StopCoroutine(ICoroutineWrapper coroutine)
    {
        // Expects a wrapper produced by IAudioSourceProvider.StartCoroutine above.
        CoroutineWrapperEngine coroutineImplementation = (CoroutineWrapperEngine)coroutine;
        if (coroutineImplementation == null || coroutineImplementation.Coroutine == null)
        {
            Debug.LogWarning("Trying to stop a null coroutine");
            return;
        }
        StopCoroutine(coroutineImplementation.Coroutine);
    }

    private void LoadVolumeSettings()
    {
        // A missing file means nothing is read and mixers keep their authored levels.
        string filePath = Application.persistentDataPath + m_volumeDataPath; 
        if (!File.Exists(filePath))
        {
            return;
        }
        
        try
        {
            using (FileStream file = File.Open(filePath, FileMode.Open))
            using (BinaryReader reader = new BinaryReader(file))
            {
                // Entries go into a fresh dictionary that replaces the current one only after the
                // whole file is read, so a read failure partway through leaves earlier settings in
                // place.
                Dictionary<string, VolumeSettings> loadedSettings = new Dictionary<string, VolumeSettings>();
                // Reads the layout SaveVolumeSettings writes: an entry count, then for each entry
                // a length-prefixed key string and two floats, base first and then current.
                int entryCount = reader.ReadInt32();
                for (int i = 0; i < entryCount; ++i)
                {
                    string key = reader.ReadString();
                    VolumeSettings settings;
                    settings.BaseVolume = reader.ReadSingle();
                    settings.CurrentVolume = reader.ReadSingle();
                    loadedSettings[key] = settings;
                }
                m_volumeSettings = loadedSettings;
            }

            // Cache loading of our audio mixers. This avoids constant reloading of the same resource.
            Dictionary<string, UnityEngine.Audio.AudioMixer> mixerLoadMap = new Dictionary<string, UnityEngine.Audio.AudioMixer>();
            foreach (KeyValuePair< string, VolumeSettings > entry in m_volumeSettings)
            {
                // Cache entries are in the format <MixerResourceName>.<MixerGroupName>
                string[] splitEntry = entry.Key.Split('.');
                // The part before the dot is the mixer resource name loaded from Resources, and
                // the part after it names the exposed parameter.
                string mixerName = splitEntry[0];
                string mixerGroupName = splitEntry[1];

                AudioMixer audioMixer;
                if (!mixerLoadMap.TryGetValue(mixerName, out audioMixer))
                {
                    audioMixer = Resources.Load<UnityEngine.Audio.AudioMixer>(mixerName);

                    if (audioMixer == null)
                    {
                        Debug.LogErrorFormat("Unable to load settings for mixer {0}. Mixer resource does not exist", mixerName);
                        return;
                    }

                    mixerLoadMap[mixerName] = audioMixer;
                }

                // Applies the saved current level, not the base level.
                bool successfulSet = audioMixer.SetFloat(mixerGroupName, entry.Value.CurrentVolume);
                if(!successfulSet)
                {
                    Debug.LogErrorFormat("Unable load settings for mixer group {0}. Are you sure the exposed volume parameter matches the mixer group?", mixerGroupName);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("Unable to load volume settings: {0}", e.Message);
        }
    }

    private void SaveVolumeSettings()
    {
        // Rewrites the file with the complete dictionary on every change.
        using (FileStream file = File.Create(Application.persistentDataPath + m_volumeDataPath))
        using (BinaryWriter writer = new BinaryWriter(file))
        {
            writer.Write(m_volumeSettings.Count);
            foreach (KeyValuePair<string, VolumeSettings> entry in m_volumeSettings)
            {
                writer.Write(entry.Key);
                writer.Write(entry.Value.BaseVolume);
                writer.Write(entry.Value.CurrentVolume);
            }
        }
    }

    private string GetSettingsKey(UnityEngine.Audio.AudioMixerGroup group)
    {
        // For a mixer named "Main" and a group named "Music" the key is "Main.Music";
        // LoadVolumeSettings splits it back apart at the dot.
        return string.Format("{0}.{1}", group.audioMixer.name, group.name);
    }

    public void ResetMixerVolume(UnityEngine.Audio.AudioMixerGroup group)
    {
        string settingsKey = GetSettingsKey(group);
        VolumeSettings volumeCacheEntry;
        // Groups never changed through SetMixerVolume have no entry and are left untouched.
        if (!m_volumeSettings.TryGetValue(settingsKey, out volumeCacheEntry))
        {
            //found nothing to reset
            return;
        }

        // Restores the level recorded before the first change, then records it as current and
        // saves.
        group.audioMixer.SetFloat(group.name, volumeCacheEntry.BaseVolume);
        volumeCacheEntry.CurrentVolume = volumeCacheEntry.BaseVolume;
        m_volumeSettings[settingsKey] = volumeCacheEntry;
        SaveVolumeSettings();
    }

    public void SetMixerVolume(UnityEngine.Audio.AudioMixerGroup group, float volume)
    {
        UnityEngine.Audio.AudioMixer audioMixer = group.audioMixer;
        string cacheKey = GetSettingsKey(group);
        VolumeSettings volumeCacheEntry;

        if (!m_volumeSettings.TryGetValue(cacheKey, out volumeCacheEntry))
        {
            // On the first change for this group, the mixer's present value of the parameter named
            // after the group is captured as BaseVolume, so ResetMixerVolume can later return to
            // it.
            bool successfulGet = audioMixer.GetFloat(group.name, out volumeCacheEntry.BaseVolume);

            if (!successfulGet)
            {
                Debug.LogErrorFormat("Unable to retrieve initial settings for mixer group {0}. Are you sure the exposed volume parameter is named the same as the group?", group.name);
                return;
            }
        }

        bool successfulSet = audioMixer.SetFloat(group.name, volume);
        if (!successfulSet)
        {
            Debug.LogError("Unable to set volume for the given group. Ensure the given mixer group has an exposed variable that matches the group name");
            return;
        }

        // The entry is a struct copy, so it must be written back into the dictionary before
        // saving.
        volumeCacheEntry.CurrentVolume = volume;

        m_volumeSettings[cacheKey] = volumeCacheEntry;

        SaveVolumeSettings();
    }
}
