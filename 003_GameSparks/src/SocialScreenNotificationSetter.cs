/*
 * Mirrors ChallengeManager's pending challenge count onto a button's notification badge whenever
 * the challenge list changes, and removes the static subscription in OnDestroy.
 */
using UnityEngine;

public class SocialScreenNotificationSetter : MonoBehaviour
{
    public BasicButton m_Button;

    void Awake()
    {
        ChallengeManager.OnChallengeListChanged += OnChallengeListChanged;
    }

    private void OnDestroy()
    {
        ChallengeManager.OnChallengeListChanged -= OnChallengeListChanged;
    }

    void OnChallengeListChanged()
    {
        if(m_Button != null)
        {
            m_Button.NotificationCount = ChallengeManager.Instance.PendingChallengeCount;
        }
    }
}
