using UnityEngine;

/// <summary>
/// Keeps the button's notification badge in step with the unread news count.
/// </summary>
[RequireComponent(typeof(BasicButton))]
public class UnreadNewsNotificationSetter : MonoBehaviour {

    private BasicButton m_Button;
	void Awake () {
        m_Button = GetComponent<BasicButton>();
        // The lambda captures this component and is never unsubscribed.
        NewsManager.Instance.UnreadNewsCountChanged += (int newCount) => m_Button.NotificationCount = newCount;
	}
	
}
