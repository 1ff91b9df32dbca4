/*
 * Cancel handler for the friend-challenge popup: it withdraws the pending challenge through the
 * active SocialScreenController, if one is found, then dismisses its own popup.
 */
using UnityEngine;

public class FriendChallengePopupController : MonoBehaviour
{
    // Button events
    public void UI_Cancel()
    {
        SocialScreenController socialScreenController = FindObjectOfType<SocialScreenController>();
        if (socialScreenController != null)
        {
            socialScreenController.CancelChallenge();
        }

        PopupBase popupBase = GetComponent<PopupBase>();
        popupBase.OnDismiss();
    }
}
