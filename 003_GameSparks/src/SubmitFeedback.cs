using GameSparks.Api.Requests;
using TMPro;
using UnityEngine;

public class SubmitFeedback : MonoBehaviour
{
    public PopupBase m_SubmittedPopup;
    public TMP_InputField m_FeedbackBody;

    public void UI_SendFeedback()
    {
        new LogEventRequest_PostFeedback()
            .Set_Body(m_FeedbackBody.text)
            .Send((response) =>
            {
                // Only a successful response for a feedback form inside a popup clears its text and
                // switches popups; otherwise the response is ignored.
                PopupBase popupBase = GetComponentInParent<PopupBase>();
                if (popupBase != null && !response.HasErrors)
                {
                    m_FeedbackBody.text = string.Empty;
                    popupBase.OnDismiss();

                    if (m_SubmittedPopup != null)
                    {
                        m_SubmittedPopup.ShowPopup();
                    }
                }
            });
    }
}
