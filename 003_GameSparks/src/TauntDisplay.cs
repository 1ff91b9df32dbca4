/*
 * Shows one taunt popup. It fills the text, icon and fill-colour image, plays the popup sound, and
 * restarts the target object's tweens. Each reference is checked and skipped when unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Shows a Taunt.
/// </summary>
public class TauntDisplay : MonoBehaviour
{
    public GameObject       m_TargetGameObject;
    public TextMeshProUGUI  m_Text;
    public Image            m_Image;
    public Image            m_FillImage;    // Image used for colouring    
    public ISound           m_PopupSound;
    public float            m_HangTime;

    void Awake()
    {
        if (m_TargetGameObject != null)
        {
            // The popup starts hidden and appears only once ShowTaunt activates it.
            m_TargetGameObject.SetActive(false);
        }
    }

    public void ShowTaunt(string text, Sprite sprite, Color fillColour)
    {
        if (m_Text != null)
        {
            // Null or empty text hides the text object and a null sprite disables the icon, so a
            // taunt can be text-only or icon-only.
            m_Text.gameObject.SetActive(!string.IsNullOrEmpty(text));
            m_Text.text = text;
        }

        if (m_Image != null)
        {
            m_Image.enabled = (sprite != null);
            m_Image.sprite = sprite;
        }

        if (m_FillImage != null)
        {
            m_FillImage.color = fillColour;
        }

        if (m_PopupSound != null)
        {
            m_PopupSound.Play(AudioManager.Instance, Vector3.zero);
        }

        if (m_TargetGameObject != null)
        {
            m_TargetGameObject.SetActive(true);
            // Every tween on the target is rewound before the "AnimIn" and "AnimOut" ids are
            // played.
            DOTween.Restart(m_TargetGameObject);
            DOTween.Play(m_TargetGameObject, "AnimIn");
            DOTween.Play(m_TargetGameObject, "AnimOut");
        }
    }
}
