/*
 * Advances the tutorial Seconds after the step starts, running the wait as a coroutine on a new
 * GameObject with an empty TimerHelp component; DestroyStep destroys that object, which also stops
 * a wait still pending.
 */
using System;
using System.Collections;
using UnityEngine;

public class WaitStep : TutorialStep
{
    public float Seconds;

    private GameObject m_timer;

    public override void PerformStep() {
        m_timer = new GameObject();
        TimerHelp helper = m_timer.AddComponent<TimerHelp>();
        helper.StartCoroutine(Wait());
    }

    public override void DestroyStep() {
        if (m_timer!=null) {
            UnityEngine.Object.Destroy(m_timer);
        }
    }

    IEnumerator Wait() {
        yield return new WaitForSeconds(Seconds);
        SourceTutorial.Next();
    }

    class TimerHelp : MonoBehaviour  {

    }
}
