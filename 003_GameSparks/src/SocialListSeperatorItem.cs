/*
 * Section header in the social list; SetTitle writes the text when a text component is assigned.
 */
using TMPro;
using UnityEngine;

public class SocialListSeperatorItem : MonoBehaviour
{
    public TextMeshProUGUI m_Text;

    public void SetTitle(string value)
    {
        if (m_Text != null)
        {
            m_Text.text = value;
        }
    }
}
