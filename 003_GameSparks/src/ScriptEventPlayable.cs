using System;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// This class is used at Runtime and must be place in your source.
/// When the clip hit this behaviour will send that event to all ScriptEventListners.
/// </summary>
[Serializable]
public class ScriptEventPlayable : PlayableBehaviour
{
    /// <summary>
    /// Keeps the broadcast to once per playback of the clip.
    /// </summary>
    bool m_HasFired = false;
    public string m_EventName;

	public bool m_isPaused;

    public override void OnGraphStop(Playable playable)
    {
		// A graph stop while paused keeps the fired flag, so resuming does not send the event
		// again.
		if (m_isPaused == false) {
			m_HasFired = false;
		}      
    }

	public override void OnBehaviourPause(Playable playable, FrameData info) {
		m_isPaused = true;
	}

	public override void OnBehaviourPlay(Playable playable, FrameData info)
	{
		m_isPaused = false;
	}

    public override void ProcessFrame(Playable playable, FrameData info, System.Object playerData)
    {
        if (!m_HasFired)
        {
            // Searches the whole scene every time it fires, so only objects active at that moment
            // receive the message.
            ScriptEventListener[] listeners = UnityEngine.Object.FindObjectsOfType<ScriptEventListener>();
            foreach (ScriptEventListener listener in listeners)
            {
                Debug.Log(string.Format("Broadcast '{0}' to '{1}'", m_EventName, listener.name));
                // Missing receivers are not an error; the message also reaches the listener's
                // children.
                listener.gameObject.BroadcastMessage(m_EventName, SendMessageOptions.DontRequireReceiver);
            }
            m_HasFired = true;
        }
    }
}
