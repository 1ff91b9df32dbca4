/*
 * Yes/no confirmation popup that hands the answer to a callback supplied by the caller and then
 * dismisses itself.
 */
using UnityEngine;

[RequireComponent(typeof(PopupBase))]
public class RemoveFriendConfirmPopup : MonoBehaviour
{
    public delegate void OnResult(bool result);

    /// <summary>
    /// Set by Show and kept after dismissal until the next Show replaces it. If Show was never
    /// called, the buttons only dismiss.
    /// </summary>
    private OnResult m_OnResult;

    /// <summary>
    /// Dismissal goes through this assigned reference, not through GetComponent.
    /// </summary>
    public PopupBase m_Popup;

    public void Show(OnResult onResult)
    {
        m_OnResult = onResult;

        if (m_Popup != null)
        {
            m_Popup.ShowPopup();
        }
    }

    public void UI_Yes()
    {
        if (m_OnResult != null)
        {
            m_OnResult(true);
        }

        if (m_Popup != null)
        {
            m_Popup.OnDismiss();
        }
    }

    public void UI_No()
    {
        if (m_OnResult != null)
        {
            m_OnResult(false);
        }

        if (m_Popup != null)
        {
            m_Popup.OnDismiss();
        }
    }
}
