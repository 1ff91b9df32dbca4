/*
 * Shows its GameObject only while the local user is a developer, checking once in Awake and again
 * whenever the user's details change, and unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugEnabler : MonoBehaviour
{
	BrickWarsUser m_user;

	void Awake()
	{
		m_user = BrickWarsUser.GetLocalUser();

		m_user.OnDetailsChanged += DetailsChanged;

		if (!IsDebug())
		{
			gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		if (m_user != null)
		{
			m_user.OnDetailsChanged -= DetailsChanged;
		}
	}

	private void DetailsChanged(BrickWarsUser user)
	{
		m_user = user;

		gameObject.SetActive(IsDebug());
	}

	private bool IsDebug()
	{
		return m_user.IsDeveloper;
	}
}
