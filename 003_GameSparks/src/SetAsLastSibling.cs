/*
 * Moves the child at OldChildIndex under m_parent to the end of its sibling order.
 */
using UnityEngine;

public class SetAsLastSibling : TutorialStep {

	public Transform m_parent;
	public int OldChildIndex;
	
	public override void PerformStep() {
		//Shorthand
		Transform child = m_parent.GetChild(OldChildIndex);
		child.SetAsLastSibling();
	}
}
