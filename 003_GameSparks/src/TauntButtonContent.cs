/*
 * At start, copies the text and sprite of the taunt at m_TauntIndex from the scene's
 * TauntController onto this button. The text object is hidden when the text is empty, and the
 * image is disabled when there is no sprite.
 */
using UnityEngine;
using TMPro;

public class TauntButtonContent : MonoBehaviour 
{
    public int m_TauntIndex;
    public TextMeshProUGUI m_Text;
    public UnityEngine.UI.Image m_Image;

    void Start()
    {
        TauntController tauntController = FindObjectOfType<TauntController>();

        if (tauntController == null)
        {
            return;
        }

        // An index outside the taunt array leaves the button unchanged.
        if (m_TauntIndex < 0 || m_TauntIndex >= tauntController.m_Taunts.Length)
        {
            return;
        }

        TauntController.Taunt taunt =  tauntController.m_Taunts[m_TauntIndex];

        if (m_Text != null)
        {
            m_Text.gameObject.SetActive(!string.IsNullOrEmpty(taunt.m_Text));
            m_Text.text = taunt.m_Text;
        }

        if(m_Image != null)
        {
            m_Image.enabled = taunt.m_Sprite != null;
            m_Image.sprite = taunt.m_Sprite;
        }
    }
}
