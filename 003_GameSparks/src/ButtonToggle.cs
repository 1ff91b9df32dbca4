/*
 * Keeps an on/off state for a button. Each Toggle raises OnToggled with the new state and writes
 * it to PlayerPrefs under PrefsKey as 1 or 0. LoadSettings resets the state to StartsEnabled; when
 * persistence is on and the key exists, it calls Toggle once if the saved value differs, so
 * listeners also hear the restored state.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BasicButton))]
public class ButtonToggle : MonoBehaviour
{

    // events ---------------------------------------------------------------
    public Toggle.ToggleEvent OnToggled;
    
    // settings -------------------------------------------------------------
    [Tooltip("Whether this button's toggled state should be persisted between sessions")]
    public bool ShouldPersist;
    [Tooltip("a (unique) name for this button's state in the preferences")]
    public string PrefsKey;
    
    // public members -------------------------------------------------------
    public bool StartsEnabled = true;

    // privates -------------------------------------------------------------
    private bool m_enabled;

    // member functions -----------------------------------------------------
    public void Awake()
    {
        LoadSettings();
    }
    
    public void Start()
    {
        LoadSettings();
    }

    private void LoadSettings()
    {
        if (ShouldPersist && string.IsNullOrEmpty(PrefsKey))
        {
            Debug.LogError("PrefsKey must be set to a unique value if ShouldPersist is enabled!");
        }

        m_enabled = StartsEnabled;
        if (!ShouldPersist || !PlayerPrefs.HasKey(PrefsKey))
        {
            return;
        }

        // Any stored value other than 1 reads as off. For example, StartsEnabled true with a saved
        // 0 toggles once to false.
        bool setting = PlayerPrefs.GetInt(PrefsKey) == 1;
        if (setting != m_enabled)
        {
            Toggle();
        }
    }

    public void Toggle()
    {
        m_enabled = !m_enabled;
        OnToggled.Invoke(m_enabled);

        PlayerPrefs.SetInt(PrefsKey, m_enabled ? 1 : 0);
        PlayerPrefs.Save();
    }
}
