/*
 * One row of the friends list. Init fills in the name, avatar and online status from a friend's
 * details and stores the player id used by the remove and battle buttons. Removing opens the
 * social screen's confirm popup and asks the friends list to drop the friend only if the user
 * confirms. Battling asks the social screen controller to challenge that player. Both actions look
 * up the controller in the scene and do nothing when there is none.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class FriendsListEntryItem : MonoBehaviour
{
    public string PlayerId
    {
        get { return m_PlayerId; }
    }

    public void Init(Backend.FriendDetails friend)
    {
        // A null id or name, or an avatar id of 0, leaves the existing value in place, so a reused
        // row can keep earlier data.
        if (friend.m_PlayerId != null)
        {
            m_PlayerId = friend.m_PlayerId;
        }

        if (friend.m_DisplayName != null)
        {
            m_FriendName.text = friend.m_DisplayName;
        }

        if (friend.m_AvatarId != 0)
        {
            m_Avatar.sprite = GlobalConfig.Instance.GetAvatarAssets(friend.m_AvatarId).m_Image;
        }

        // A status outside these three leaves the text and colour unchanged.
        switch (friend.m_Status)
        {
            case Backend.FriendDetails.Status.Offline:
                m_OnlineStateText.text = "offline";
                m_OnlineStateText.color = Color.red;
                break;
            case Backend.FriendDetails.Status.Available:
                m_OnlineStateText.text = "available";
                m_OnlineStateText.color = Color.green;
                break;
            case Backend.FriendDetails.Status.Busy:
                m_OnlineStateText.text = "busy";
                m_OnlineStateText.color = Color.yellow;
                break;
            default:
                break;
        }

        m_VersionHash = friend.m_VersionHash;
        // A friend who is not offline but fails CanBattle has the status overwritten with "wrong
        // version" in red.
        if (friend.m_Status != Backend.FriendDetails.Status.Offline && !CanBattle())
        {
            m_OnlineStateText.text = "wrong version";
            m_OnlineStateText.color = Color.red;
        }
    }

    public void UI_Remove()
    {
        var controller = FindObjectOfType<SocialScreenController>();
        if (controller != null)
        {
            // Ignores the press while the confirm popup is already showing, so repeated presses do
            // not replace the pending confirmation.
            if (controller.m_ConfirmPopup.isActiveAndEnabled)
                return;

            controller.m_ConfirmPopup.Show((bool result) =>
            {
                if (result)
                {
                    FriendsList.Instance.RemoveFriend(m_PlayerId);
                }
            });
        }
    }

    public void UI_Battle()
    {
        if (!CanBattle())
            return;

        var controller = FindObjectOfType<SocialScreenController>();
        if (controller != null)
        {
            controller.ChallengeFriend(m_PlayerId);
        }
    }

    private bool CanBattle()
    {
        return true;
    }

    public TextMeshProUGUI m_FriendName;
    public Image m_Avatar;
    public TextMeshProUGUI m_OnlineStateText;    
    private string m_PlayerId;

    private int m_VersionHash;
}
