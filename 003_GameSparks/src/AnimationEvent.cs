/*
 * Invokes m_OnFired at most once per enable, on the first frame m_Fire is true; re-enabling the
 * component clears m_Used so it can fire again.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEvent : MonoBehaviour
{
    public bool m_Fire;
    public bool m_Used;
    public UnityEvent m_OnFired;

    private void OnEnable()
    {
        m_Used = false;
    }

    // Update is called once per frame
    private void Update()
    {
        if (m_Fire && !m_Used)
        {
            if (m_OnFired != null)
            {
                m_OnFired.Invoke();
            }

            m_Used = true;
        }
    }
}
