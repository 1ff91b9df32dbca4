/*
 * Waits for a press on the AvailableCard found under the child at CardIndex of Parent, then moves
 * the tutorial on; DestroyStep unsubscribes from the press.
 */
using UnityEngine;

public class WaitForAvailableCardClicked : TutorialStep {

	AvailableCard m_target;

	public Transform Parent;
	public int CardIndex;

	public override void PerformStep() {
        Transform child = Parent.GetChild(CardIndex);

        if (child == null) {
            Debug.LogErrorFormat("Selected parent does not have a child at index {0}", CardIndex);
            return;
        }

        //Select Available card
        m_target = child.GetComponentInChildren<AvailableCard>();
        if(m_target == null)
        {
            Debug.LogError("target object is missing AvailableCard component");
            return;
        }
		m_target.OnButtonPressed += OnPressed;
	}

	public override void DestroyStep () {
        // This check is needed because PerformStep may have returned early without subscribing.
        if(m_target != null) {
		    m_target.OnButtonPressed -= OnPressed;
        }
	}

	private void OnPressed() {
        SourceTutorial.Next(false);
    }
}
