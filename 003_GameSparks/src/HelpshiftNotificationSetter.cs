/*
 * Copies the manager instance's unread message count onto the button's notification badge every
 * frame.
 */
using UnityEngine;

[RequireComponent(typeof(BasicButton))]
public class HelpshiftNotificationSetter : MonoBehaviour
{
    private BasicButton m_Button;
    void Awake()
    {
        m_Button = GetComponent<BasicButton>();
    }

    void Update()
    {
        if(m_Button != null)
        {
            m_Button.NotificationCount = HelpshiftManager.Instance.m_UnreadMessageCount;
        }
    }
}
