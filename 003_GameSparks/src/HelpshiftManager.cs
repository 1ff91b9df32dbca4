/*
 * Wraps the Helpshift SDK as a persistent singleton. It installs the SDK once, opens the FAQ or a
 * prefilled conversation, and pushes the local user's name and id as metadata. Unread counts
 * arrive as strings through the did… callbacks and are parsed into m_UnreadMessageCount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BrickWars;

public class HelpshiftManager : MonoBehaviour
{
	public int m_UnreadMessageCount;

	#region Built In Functions
	bool m_IsSetup;

	public static HelpshiftManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				// Reuses an instance already in the scene, otherwise creates a new GameObject
				// carrying this component.
				s_Instance = FindObjectOfType<HelpshiftManager>();
				if (s_Instance == null)
				{
					s_Instance = new GameObject("HelpshiftManager", typeof(HelpshiftManager))
						.GetComponent<HelpshiftManager>();
				}
			}
			return s_Instance;
		}
	}

	public void ShowFAQs()
	{
		InstallHelpshift();
		Debug.Log("HelpshiftManager ShowFAQs()");
		Helpshift.HelpshiftSdk.getInstance().showFAQs();
	}

	public void ShowConversation(string prefillText)
	{
		InstallHelpshift();
		Dictionary<string, System.Object> config = new Dictionary<string, System.Object>();
		config.Add("conversationPrefillText", prefillText);

		Debug.Log("HelpshiftManager ShowConversations()");
		Helpshift.HelpshiftSdk.getInstance().showConversation(config);
	}

	void Start()
	{
		transform.SetParent(null);
		DontDestroyOnLoad(gameObject);

		m_IsSetup = false;

		InstallHelpshift();
	}


	/// <summary>
	/// Polling is a chain. The timer first fires 5 seconds after start, then stays at or below zero
	/// until an unread-count reply resets it to PollTime, so each reply schedules the next request
	/// 60 seconds later.
	/// </summary>
	const float PollTime = 60.0f;
	float m_pollTimer = 5.0f;

	void Update()
	{
		// A spent timer means a request is outstanding; nothing counts down until the reply
		// arrives.
		if (m_pollTimer <= 0.0f)
		{
			return;
		}

		m_pollTimer -= Time.deltaTime;


		if (m_pollTimer <= 0.0f)
		{
			if (Helpshift.HelpshiftSdk.getInstance() != null)
			{
				Helpshift.HelpshiftSdk.getInstance().requestUnreadMessagesCount(true);
			}
		}
	}

	#endregion

	#region Public Functions

	private void InstallHelpshift()
	{
		// Stops the SDK from being installed and its delegates registered twice; ShowFAQs and
		// ShowConversation call this before using the SDK.
		if (!m_IsSetup)
		{
			Debug.Log("helpshift get SDK");
			// Install Helpshift
			Helpshift.HelpshiftSdk hs = Helpshift.HelpshiftSdk.getInstance();
			Debug.Log("helpshift install()");
			hs.install();
			Debug.Log("installed");
			hs.registerDelegates();
			m_IsSetup = true;
		}
	}

	public void updateMetaData(string nothing)
	{
		BrickWarsUser localUser = BrickWarsUser.GetLocalUser();
		Dictionary<string, System.Object> meta = new Dictionary<string, System.Object>();

		meta.Add("Player Identifier", localUser.PlayerId);

		Helpshift.HelpshiftSdk.getInstance().setNameAndEmail(localUser.DisplayName, string.Empty);
		Helpshift.HelpshiftSdk.getInstance().updateMetaData(meta);
	}

	public void PollUnreadMessages()
	{
		Helpshift.HelpshiftSdk.getInstance().requestUnreadMessagesCount(false);
	}

	#endregion

	#region Callbacks
	public void didReceiveNotificationCount(string count)
	{
		Debug.Log("Helpshift Notification count : " + count);
		// A count that fails to parse sets the field to 0, as TryParse does on failure.
		Int32.TryParse(count, out m_UnreadMessageCount);
	}

	public void didReceiveUnreadMessagesCount(string count)
	{
		Debug.Log("Helpshift unread message count: " + count);
		// Only this reply restarts the poll timer; didReceiveNotificationCount updates the count
		// without rescheduling.
		Int32.TryParse(count, out m_UnreadMessageCount);
		m_pollTimer = PollTime;
	}
	#endregion

	private static HelpshiftManager s_Instance;

}
