/*
 * Handlers for the main battle screen's buttons. Most UI_ methods submit a main-screen analytics
 * interaction for their destination, then show the matching popup. Start hides seven of the linked
 * popups when they are assigned. Update copies the unread support-message count onto the settings
 * button's badge on every frame.
 */
using BrickWars.Analytics.Events;
using UnityEngine;

public class BattleScreen : MonoBehaviour {

	[Header("Popups")]
	[Tooltip("The Settings Popup")]
	public PopupBase m_SettingsPopup;
	[Tooltip("The Leaderboard Popup")]
	public PopupBase m_LeaderboardPopup;
	[Tooltip("The Chest Popup")]
	public ChestPopup m_ChestPopup;
	[Tooltip("The Replays Popup")]
	public PopupBase m_ReplaysPopup;
	[Tooltip("The Area Select Popup")]
	public PopupBase m_ArenaSelectPopup;
	[Tooltip("The Finding Opponent Popup")]
	public PopupBase m_FindingOpponentPopup;
	[Tooltip("Chest Reward Popup")]
	public PopupBase m_ChestRewardPopup;
	[Tooltip("The credits popup")]
	public PopupBase m_CreditsPopup;
	[Tooltip("The Mine Popup")]
	public PopupBase m_MinePopup;

	[Header("Other Links")]
	public BasicButton m_SettingsButton;

	public void UI_ArenaSelect()
	{
		ui_interact_main_screen.Submit(ui_interact_main_screen.location.arena);
		m_ArenaSelectPopup.ShowPopup();
	}

	public void UI_EnterMine()
	{
		ui_interact_main_screen.Submit(ui_interact_main_screen.location.mine);
		m_MinePopup.ShowPopup();
	}

	public void UI_OpenSettings()
	{
		ui_interact_main_screen.Submit(ui_interact_main_screen.location.settings);
		m_SettingsPopup.ShowPopup();
	}

	public void UI_OpenReplays()
	{
		ui_interact_main_screen.Submit(ui_interact_main_screen.location.replays);
		m_ReplaysPopup.ShowPopup();
	}

	public void UI_Leaderboard()
	{
		ui_interact_main_screen.Submit(ui_interact_main_screen.location.leaderboard);
		m_LeaderboardPopup.ShowPopup();
	}

	public void UI_Feedback()
	{
        string lDefaultMessage = "Hey Northwind Studio, can I give you some feedback?";
		ui_interact_main_screen.Submit(ui_interact_main_screen.location.feedback);
        // The support conversation opens with the default message above already filled in; the
        // debug log after it runs whatever the conversation call does.
        HelpshiftManager.Instance.ShowConversation(lDefaultMessage);

        Debug.Log("Show Helpshift conversation. Not available on PC");
    }

	public void UI_Credits()
	{
		// Credits is logged through the settings popup's analytics event, not the main screen's.
		ui_interact_settings_popup.Submit(ui_interact_settings_popup.location.credits);
		m_CreditsPopup.ShowPopup();
	}

	/// <summary>
	/// Shows the arena select popup first, then looks the controller up. FindObjectOfType skips
	/// inactive objects, so the controller is found only if showing the popup made it active. If no
	/// controller is found, no unlock animation plays.
	/// </summary>
	public void TriggerUnlockArenaSequence(int arenaId)
	{
		UI_ArenaSelect();
		ArenaSelectController arenaSelectController = FindObjectOfType<ArenaSelectController>();
		if (arenaSelectController == null)
		{ 
			return;
		}
		arenaSelectController.UI_TriggerUnlockAnimation(arenaId);
	}

	public void UI_ShowFeatureUnavailable()
	{
		// A null instance means the front-end scene holding MainFrameController is not loaded, so
		// only a warning is logged.
		if (MainFrameController.Instance == null)
			Debug.LogWarning("No MainFrameController. Did you open this scene directly from the editor?  Open scn_FrontEnd for this to work.");
		else
			MainFrameController.Instance.UI_ShowUnavailablePopup();
	}

	void Start ()
	{
		if (m_SettingsPopup != null)
			m_SettingsPopup.gameObject.SetActive(false);

		if (m_LeaderboardPopup != null)
			m_LeaderboardPopup.gameObject.SetActive(false);

		if (m_ChestPopup != null)
			m_ChestPopup.gameObject.SetActive(false);

		if (m_ReplaysPopup != null)
			m_ReplaysPopup.gameObject.SetActive(false);

		if (m_ArenaSelectPopup != null)
			m_ArenaSelectPopup.gameObject.SetActive(false);

		if (m_FindingOpponentPopup != null)
			m_FindingOpponentPopup.gameObject.SetActive(false);

		if (m_ChestRewardPopup != null)
			m_ChestRewardPopup.gameObject.SetActive(false);
	}

    private void Update()
    {
        // Polling every frame keeps the badge in step with new messages without any event wiring;
        // with no button assigned, nothing is read.
        if (m_SettingsButton != null)
        {
            m_SettingsButton.NotificationCount = HelpshiftManager.Instance.m_UnreadMessageCount;
        }
    }
}
