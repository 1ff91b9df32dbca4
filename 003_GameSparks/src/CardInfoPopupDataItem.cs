/*
 * One row of a card info popup. Setup shows or hides the row, then fills its value text, icon and
 * upgrade value through the setters. Each setter does nothing when its UI field is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CardInfoPopupDataItem : MonoBehaviour 
{
    public TextMeshProUGUI m_ValueText;
    public TextMeshProUGUI m_UpgradeValueText;
    public Image m_IconImage;

    //---------------------------------------------------------------------------
    public void Setup(bool show, string valueText, string upgradeValueText = null, Sprite icon = null)
    {
        gameObject.SetActive(show);
        
        // A null value text or icon leaves the previous content in place, while a null upgrade
        // text is passed on and hides the upgrade label.
        if(valueText != null)
            SetValue(valueText);

        if(icon != null)
            SetIcon(icon);

        SetUpgradeValue(upgradeValueText);
    }

    //---------------------------------------------------------------------------
    public void SetValue(string text)
    {
        if(m_ValueText != null)
        {
            m_ValueText.text = text;
        }
    }

    //---------------------------------------------------------------------------
    public void SetUpgradeValue(string text)
    {
        if(m_UpgradeValueText != null)
        {
            // Null is the signal to hide the upgrade label; an empty string still shows it.
            if(text == null)
            {
                m_UpgradeValueText.gameObject.SetActive(false);
            }
            else
            {
                m_UpgradeValueText.gameObject.SetActive(true);
                m_UpgradeValueText.text = text;
            }
        }
    }

    //---------------------------------------------------------------------------
    public void SetIcon(Sprite image)
    {
        if(m_IconImage != null)
        {
            m_IconImage.sprite = image;
        }
    }
}
