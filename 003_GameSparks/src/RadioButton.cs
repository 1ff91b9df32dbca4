/*
 * Keeps one selected button per group name. Select deselects every other RadioButton sharing the
 * group, then applies the selected colours or sprites. SelectButton finds a button by group and
 * index and selects it. Group membership is not stored; it is found at call time by searching the
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BasicButton))]
public class RadioButton : MonoBehaviour
{
    [Header("Settings")]
    [Tooltip("All RadioButtons with this Group Name will be considered a single group")]
    public string m_GroupName;
    [Tooltip("Button group index, used to link button with code")]
    public int m_Index;
    [Tooltip("The Image component that will be affected by Colour/Sprite changes")]
    public Image m_TargetImage;

    [Header("Colour Control")]
    [Tooltip("Have RadioButton change the colour on Target Image")]
    public bool m_UseSelectColour;
    [Tooltip("TargetImage colour will change to this when button is enabled")]
    public Color m_SelectedColour;
    [Tooltip("TargetImage colour will change to this when button is disabled")]
    public Color m_DeselectedColour;

    [Header("Image Control")]
    [Tooltip("Have RadioButton replace the image on Target Image")]
    public bool m_UseSelectImage;
    [Tooltip("TargetImage will be swapped to this sprite when button is enabled")]
    public Sprite m_SelectedSprite;
    [Tooltip("TargetImage will be swapped to this sprite when button is disabled")]
    public Sprite m_DeselectedSprite;

    /// <summary>
    /// Found among children in Awake; Select and Deselect use it without a null check, so a child
    /// Button is needed.
    /// </summary>
    Button m_Button;

    private void Awake()
    {
        m_Button = GetComponentInChildren<Button>();
    }

    public void Select()
    {
        // FindObjectsOfType returns only active objects, so inactive group members keep their
        // current look.
        RadioButton[] allButtons = GameObject.FindObjectsOfType<RadioButton>();
        foreach(var button in allButtons)
        {
            if (button == this)
                continue;

            if (button.m_GroupName != this.m_GroupName)
                continue;

            button.Deselect();
        }

        // The Button's normal colour changes whether or not m_UseSelectColour is set; that flag
        // governs only the target image.
        ColorBlock colorBlock = m_Button.colors;
        colorBlock.normalColor = m_SelectedColour;
        m_Button.colors = colorBlock;

        if (m_UseSelectColour)
        {
            m_TargetImage.color = m_SelectedColour;
        }

        if (m_UseSelectImage)
        {
            m_TargetImage.sprite = m_SelectedSprite;
        }
    }

    public void Deselect()
    {
        ColorBlock colorBlock = m_Button.colors;
        colorBlock.normalColor = m_DeselectedColour;
        m_Button.colors = colorBlock;

        if (m_UseSelectColour)
        {
            m_TargetImage.color = m_DeselectedColour;
        }

        if (m_UseSelectImage)
        {
            m_TargetImage.sprite = m_DeselectedSprite;
        }
    }


    /// <summary>
    /// Selects a radio button in a group
    /// </summary>
    /// <param name="fromGroup"></param>
    /// <param name="withIndex"></param>
    public static void SelectButton(string fromGroup, int withIndex)
    {
        // Selects the first active button found with the matching group and index; if none
        // matches, nothing changes.
        RadioButton[] allButtons = GameObject.FindObjectsOfType<RadioButton>();
        foreach (var button in allButtons)
        {
            if (button.m_GroupName != fromGroup)
                continue;

            if (button.m_Index != withIndex)
                continue;

            button.Select();
            return;
        }
    }
}
