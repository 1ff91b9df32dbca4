/*
 * Persistent app-level object that sets frame pacing and input at startup and watches pause and
 * resume. On resume with a logged-in session, it asks the backend to restart the app if the app
 * spent more than five minutes in the background. It also reports an inventory analytics event on
 * each logged-in resume.
 */
using UnityEngine;
using System;

public class MagicBrickWars : MonoBehaviour
{
    private static MagicBrickWars s_Instance;
    /// <summary>
    /// MinValue means no pause has been recorded yet.
    /// </summary>
    private DateTime m_PausedTime = DateTime.MinValue;

    void Awake()
    {
        s_Instance = this;

        transform.SetParent(null);
        DontDestroyOnLoad(gameObject);
    }

    void OnApplicationFocus(bool hasFocus)
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            OnApplicationPaused();
        }
        else
        {
            OnApplicationUnpaused();
        }
    }

    void OnApplicationQuit()
    {
    }

	// Use this for initialization
	void Start ()
	{
		// Vsync is turned off so that the 30 fps target takes effect.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 30;
        
		Input.multiTouchEnabled = false;
    }

    private void OnApplicationPaused()
    {
        ConnectionLog.Msg("OnApplicationPaused()");
        m_PausedTime = DateTime.Now;
    }

    private void OnApplicationUnpaused()
    {
        ConnectionLog.Msg("OnApplicationUnpaused()");

        if (GameSparksManager.Instance != null && GameSparksManager.Instance.IsLoggedIn)
        {
            ConnectionLog.Msg("Check for needing restart...");

            if (m_PausedTime != DateTime.MinValue)
            {
                TimeSpan pausedTime = DateTime.Now - m_PausedTime;
                // Example: a pause of 7 minutes leads to a restart request, while a pause of 3
                // minutes is only logged.
                if (pausedTime.TotalMinutes > 5.0)
                {
                    Backend.Instance.RestartApp();
                }
                else
                {
                    ConnectionLog.Msg($"Only backgrounded for {pausedTime.TotalMinutes} minutes, not resarting");
                }
            }
            else
            {
                ConnectionLog.Msg("Don't have previous paused time, not restarting");
            }
        }

        // Checked again after a possible restart request.
        if (GameSparksManager.Instance != null && GameSparksManager.Instance.IsLoggedIn)
        {
            new BrickWars.Analytics.Events.inventory().Submit(BrickWars.Analytics.Events.inventory.source_type.resume);
        }
    }

}
