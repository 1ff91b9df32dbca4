/*
 * Highlights the child at m_childIndex under m_parent by making it TargetUI before the base
 * highlight step runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighlightChildObject : HighlightUI {

    public Transform m_parent;
    public int m_childIndex;

    public override void PerformStep() {
        TargetUI = m_parent.GetChild(m_childIndex);
        base.PerformStep();
    }

}
