/// <summary>
/// Swaps a BasicButton's text between EnabledText and DisabledText when OnToggle is called; if no
/// target is set, it uses a BasicButton on this object.
/// </summary>
public class ToggleButtonText : UnityEngine.MonoBehaviour
{
    public string EnabledText;
    public string DisabledText;

    [UnityEngine.Tooltip("If left unset, will target a BasicButton component attached to this object")]
    public BasicButton TargetButton;

    void Awake()
    {
        if (TargetButton == null)
        {
            TargetButton = GetComponent<BasicButton>();
        }
    }

    // called when toggle changes
    public void OnToggle(bool enabled)
    {
        TargetButton.Text = (!enabled) ? DisabledText : EnabledText;
    }
}
