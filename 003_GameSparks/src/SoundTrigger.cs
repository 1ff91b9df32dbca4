/*
 * Plays and stops a sound in response to a chosen event: the object starting, the object being
 * destroyed, or a click on a Button on the same object. Subclasses supply the actual play and stop
 * and provide the coroutine runner. Playing waits out the start delay and may then destroy the
 * whole object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
public abstract class SoundTrigger : MonoBehaviour
{
    public enum Event
    {
        None,
        Start,
        Destroy,
        ButtonClick
    };

    [Tooltip("The event that will trigger the playing of the associated sound")]
    public Event m_playEvent;
    [Tooltip("The event that will trigger the stopping of the associated sound")]
    public Event m_stopEvent;
    [Tooltip("If checked, the game object will be destroyed when the sound starts playing")]
    public bool m_destroyGameObjectOnPlay;
    public float m_startDelay;

    protected MonoBehaviour m_coroutineRunner;

    protected abstract void PlayInternal();
    public abstract void Stop();

    private Button m_button;

    protected virtual void Start()
    {
        if(m_playEvent == Event.Start)
        {
            // Play is requested before Stop, so with a start delay the sound begins after this
            // Stop has already run.
            Play();
        }
        if(m_stopEvent == Event.Start)
        {
            Stop();
        }

        if(m_playEvent == Event.ButtonClick ||
            m_stopEvent == Event.ButtonClick)
        {
            // Without a Button component, the click events are silently ignored.
            m_button = GetComponent<Button>();

            if (m_button != null)
            {
                if (m_playEvent == Event.ButtonClick)
                {
                        m_button.onClick.AddListener(Play);
                }

                if (m_stopEvent == Event.ButtonClick)
                {
                        m_button.onClick.AddListener(Stop);
                }
            }

        }
    }

    void OnDestroy()
    {
        if (m_playEvent == Event.Destroy)
        {
            // The play coroutine runs on m_coroutineRunner, so it only completes if that runner is
            // not on the object being destroyed.
            Play();
        }
        if (m_stopEvent == Event.Destroy)
        {
            Stop();
        }

        // Listeners exist only if Start found a button, so this check covers both events.
        if(m_button != null)
        {
            if (m_playEvent == Event.ButtonClick)
            {
                m_button.onClick.RemoveListener(Play);
            }

            if (m_stopEvent == Event.ButtonClick)
            {
                m_button.onClick.RemoveListener(Stop);
            }
        }
    }

    /// <summary>
    /// Play always runs through a coroutine on m_coroutineRunner; without one (no player or manager,
    /// or destroyed before Start set it) nothing plays.
    /// </summary>
    public virtual void Play()
    {
        if (m_coroutineRunner == null)
        {
            return;
        }
        m_coroutineRunner.StartCoroutine(PlayRoutine());
    }
    
    private IEnumerator PlayRoutine()
    {
        if (m_startDelay > 0.0f)
        {
            // A zero or negative delay plays within the same call, since a coroutine runs
            // synchronously up to its first yield.
            yield return new WaitForSeconds(m_startDelay);
        }

        PlayInternal();

        if (m_destroyGameObjectOnPlay)
        {
            // Destroying the object fires OnDestroy, which runs any play or stop bound to the
            // Destroy event.
            Destroy(gameObject);
        }
    }
}
