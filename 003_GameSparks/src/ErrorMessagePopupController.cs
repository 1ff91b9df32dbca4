/*
 * Puts the message text on the attached popup and shows it. When a callback is given, it is added
 * to the popup's OnClosed so it runs when the popup closes.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(PopupBase))]
public class ErrorMessagePopupController : MonoBehaviour
{
    public PopupBase m_Popup;
    public TextMeshProUGUI m_ErrorMessageText;

    public void Show(string errorMessage, System.Action onDismissed)
    {
        m_ErrorMessageText.text = errorMessage;
        if (onDismissed != null)
        {
            m_Popup.OnClosed += () => { onDismissed(); };
        }
        m_Popup.ShowPopup();
    }
}
