/*
 * Settings popup whose handlers mostly log analytics. The support button also opens the help FAQs,
 * and the support button's badge is kept equal to the unread help message count.
 */
using BrickWars.Analytics;
using Events = BrickWars.Analytics.Events;
using UnityEngine;

public class SettingsPopup : MonoBehaviour
{
	public GameObject m_FacebookConnectedButton;
	public GameObject m_FacebookDisconnectedButton;
	public BasicButton m_SupportButton;


    // Button Events
    public void UI_Support()
    {
        Events.ui_interact_settings_popup.Submit(Events.ui_interact_settings_popup.location.support);
        HelpshiftManager.Instance.ShowFAQs();
	}

	public void UI_OnConnectFacebook()
	{	
	}

	public void UI_OnDisconnectFacebook()
	{	
	}

    public void UI_ToggleMusic()
    {
        Events.ui_interact_settings_popup.Submit(Events.ui_interact_settings_popup.location.music);
    }

    public void UI_ToggleSound()
    {
        Events.ui_interact_settings_popup.Submit(Events.ui_interact_settings_popup.location.sound);
    }

    /// <summary>
    /// Logged whenever the object is disabled.
    /// </summary>
    private void OnDisable()
    {
        Events.ui_interact_settings_popup.Submit(Events.ui_interact_settings_popup.location.close);
    }
    /// <summary>
    /// Refreshing on enable shows the current count in the first frame, before Update runs.
    /// </summary>
    private void OnEnable()
	{
		RefreshUI();
	}

	private void RefreshUI()
	{
		if (m_SupportButton != null)
		{
			m_SupportButton.NotificationCount = HelpshiftManager.Instance.m_UnreadMessageCount;
		}
	}

	/// <summary>
	/// Polling every frame keeps the badge in step with HelpshiftManager without subscribing to any
	/// event.
	/// </summary>
	private void Update()
	{
		RefreshUI();
	}
}
