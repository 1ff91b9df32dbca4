/*
 * Runs the shelf of page buttons linked to a Swipie. A click reports analytics and asks
 * MainFrameController to slide to that page. Page-change events update m_CurrentPage.
 * HighlightButton marks the matching button and moves the indicator slider.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShelfController : MonoBehaviour
{
    public List<ShelfButton> m_Buttons;
    public Swipie m_ControllingSwipie;
    float m_TotalWidth;
    float m_SliderWidth;

    [Tooltip("Link to the image which slides on the shelf to indicate the selected button")]
    public RectTransform m_SelectedIndicatorSlider;

    public float button_scale = 1.75f;

    /// <summary>
    /// Replaced by the Swipie's new page on each change; until then, page 2 is treated as current.
    /// </summary>
    int m_CurrentPage = 2;

    public void UI_OnButtonClicked(int index)
    {
        BrickWars.Analytics.Events.ui_interact_shelf.Submit((BrickWars.Analytics.Events.ui_interact_shelf.location)index);
        MainFrameController.Instance.UI_SlideToPage(index);
    }

    public void HighlightButton(float hightlightButton)
    {
        float index = 0;
        foreach (var button in m_Buttons)
        {
            // A button highlights only when its index equals both the last reported page and the
            // Swipie's target page, so no button highlights while these differ.
            bool shouldHighlight = (index == m_CurrentPage && index == m_ControllingSwipie.TargetPage);
            button.Highlight = shouldHighlight;

            index++;
        }

        // move the sliding part
        float barWidth = m_TotalWidth / m_Buttons.Count;
        Vector3 slidePos = m_SelectedIndicatorSlider.localPosition;
        // Button 0 puts the slider's left edge at the parent's left edge, assuming centred pivots:
        // with a 1000-wide parent, 5 buttons and a 200-wide slider, 0 gives -400 and 2 gives 0.
        slidePos.x = (hightlightButton * barWidth)+((m_SliderWidth/2.0f)-(m_TotalWidth/2.0f));
        m_SelectedIndicatorSlider.localPosition = slidePos;    

    }

    private void Start()
    {
        // Widths are read once here, so later resizes of the shelf are not reflected.
        m_TotalWidth = m_SelectedIndicatorSlider.parent.GetComponent<RectTransform>().rect.width;
        m_SliderWidth = m_SelectedIndicatorSlider.rect.width;

        m_ControllingSwipie.OnActivePageChanged += OnSwipiePageChanged;
    }

    void OnSwipiePageChanged(int fromPage, int toPage)
    {
        m_CurrentPage = toPage;
    }

}
