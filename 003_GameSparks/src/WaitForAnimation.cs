/*
 * Moves the tutorial on when the given animation event fires, and removes the listener when the
 * step ends.
 */
using UnityEngine;

public class WaitForAnimation : TutorialStep {

	public AnimationEvent Event;
    
	public override void PerformStep() {
		Event.m_OnFired.AddListener(Eventfired);
	}
	
	public override void DestroyStep() {
        Event.m_OnFired.RemoveListener(Eventfired);
	}

	private void Eventfired() {
        SourceTutorial.Next(false);
	}
}
