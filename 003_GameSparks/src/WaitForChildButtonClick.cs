/*
 * Waits for a click on the first Button under a fixed child of Parent; if no Button is found it
 * logs an error and never subscribes, so the stage cannot advance by click.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitForChildButtonClick : WaitForButtonClick
{
    public Transform Parent;
    public int ChildIndex;

    public override void PerformStep() {
        Transform target = Parent.GetChild(ChildIndex);
        if (target == null) {
            Debug.LogErrorFormat("Parent object has no child at index {0}", ChildIndex);
            return;
        }

        TargetButton = target.GetComponentInChildren<Button>();
        if (TargetButton==null) {
            Debug.LogErrorFormat("Target child object has no Button component");
            return;
        }

        base.PerformStep();
    }

}
