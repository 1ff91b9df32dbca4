/*
 * Lets the player edit their display name and avatar. On enable it loads the local user's values
 * into the input field and avatar id and announces the avatar through OnSelectedAvatarChanged;
 * setting SelectedAvatarId while the popup is open raises the same event. Save sends both values
 * to the backend with the button locked. On success it dismisses the popup and logs one analytics
 * event per field that differed from the user's stored values.
 */
using BrickWars.Analytics;
using Events = BrickWars.Analytics.Events;
using UnityEngine;
using TMPro;

public class UserDetailsPopup : MonoBehaviour
{
    public delegate void SelectedAvatarChanged(int newAvatarId);
    /// <summary>
    /// Raised on every set of SelectedAvatarId, even to the same value, and once on each enable.
    /// </summary>
    public event SelectedAvatarChanged OnSelectedAvatarChanged;

    public BasicButton m_SaveButton;
    public TMP_InputField m_DisplaNameText;

    private int m_AvatarId;

    public int SelectedAvatarId
    {
        get { return m_AvatarId; }
        set
        {
            m_AvatarId = value;
            if (OnSelectedAvatarChanged != null)
            {
                OnSelectedAvatarChanged(m_AvatarId);
            }
        }
    }

    private void OnEnable()
    {
        BrickWarsUser user = BrickWarsUser.GetLocalUser();
        m_DisplaNameText.text = user.DisplayName;
        // Writes the field directly and raises the event by hand below, which has the same effect
        // as using the setter.
        m_AvatarId = user.AvatarId;

        if (OnSelectedAvatarChanged != null)
        {
            OnSelectedAvatarChanged(m_AvatarId);
        }

        if (m_SaveButton != null)
        {
            // Resets the button, since a previous save may have left it showing Saving... and
            // disabled.
            m_SaveButton.Text = "Save";
            m_SaveButton.EnableInput();
        }
    }

    private void OnDisable()
    {
        Events.ui_interact_player_details.Submit(Events.ui_interact_player_details.location.close);
    }

    // Button Events
    public void UI_BeginEditingName()
    {
        Events.ui_interact_player_details.Submit(Events.ui_interact_player_details.location.name);
    }

    public void UI_OnSave()
    {
        BrickWarsUser user = BrickWarsUser.GetLocalUser();

        Events.ui_interact_player_details.Submit(Events.ui_interact_player_details.location.save);

        string name = m_DisplaNameText.text;
        int avatar = m_AvatarId;

        // Compared before the request, against the values the local user held at that moment, so
        // the analytics reflect what this save asked to change.
        var changedName = name != user.DisplayName;
        var changedAvatar = avatar != user.AvatarId;

        if (m_SaveButton != null)
        {
            m_SaveButton.Text = "Saving...";
            // Disabling input blocks a second save while the request is pending.
            m_SaveButton.DisableInput();
        }
        
        Backend.Instance.UpdateUserDetails(name, avatar, delegate(bool success, string errorMessage)
        {
            if (!success)
            {
                // On failure, the button is restored only after the error popup's callback runs.
                MainFrameController.Instance.ShowErrorPopup(errorMessage, delegate
                 {
                     if (m_SaveButton != null)
                     {
                         m_SaveButton.Text = "Save";
                         m_SaveButton.EnableInput();
                     }
                 });
            }
            else
            {
                var basePopUp = GetComponent<PopupBase>();
                if (basePopUp)
                {
                    basePopUp.OnDismiss();
                }

                // Each changed field gets its own event: changing both name and avatar submits
                // two, and changing neither submits none.
                if (changedName)
                {
                    new Events.player_details_changed().Submit(Events.player_details_changed.event_type.name);
                }

                if (changedAvatar)
                {
                    new Events.player_details_changed().Submit(Events.player_details_changed.event_type.avatar_id);
                }
            }
        });
    }
}
