/*
 * Makes an avatar tile selectable in the user details popup. Clicking writes its AvatarImage id
 * into the popup's SelectedAvatarId and submits an analytics event. While enabled, it listens for
 * the popup's selected-avatar event and shows its border only when its own id equals the popup's
 * current selection.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(AvatarImage))]
public class AvatarSelectButton : MonoBehaviour 
{
    private AvatarImage m_AvatarImage;
    public GameObject m_SelectedBorder;     // Border displayed when this is the selected avatar

    public UserDetailsPopup m_UserDetailsPopup;

    //---------------------------------------------------------------------------
    void Awake()
    {
        m_AvatarImage = GetComponent<AvatarImage>();
        // Replaces any inspector-assigned popup with the first one found in the scene, so one must
        // exist when this wakes for OnEnable and OnDisable to work.
        m_UserDetailsPopup = GameObject.FindObjectOfType<UserDetailsPopup>();
    }

    //---------------------------------------------------------------------------
    void OnEnable()
    {
        m_UserDetailsPopup.OnSelectedAvatarChanged += OnSelectedAvatarIdChanged;
    }

    //---------------------------------------------------------------------------
    void OnDisable()
    {
        m_UserDetailsPopup.OnSelectedAvatarChanged -= OnSelectedAvatarIdChanged;
    }

    //---------------------------------------------------------------------------
    void OnSelectedAvatarIdChanged(int newAvatarId)
    {
        if(m_SelectedBorder != null)
        {
            m_SelectedBorder.SetActive(m_AvatarImage.AvatarId == m_UserDetailsPopup.SelectedAvatarId);
        }   
    }

    //---------------------------------------------------------------------------
    public void UI_SelectAvatar()
    {
        m_UserDetailsPopup.SelectedAvatarId = m_AvatarImage.AvatarId;

        BrickWars.Analytics.Events.ui_interact_player_details.Submit(BrickWars.Analytics.Events.ui_interact_player_details.location.avatar);
    }
}
