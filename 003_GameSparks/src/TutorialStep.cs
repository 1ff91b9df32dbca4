using UnityEngine;

/// <summary>
/// Base step: PerformStep runs on entry, DestroyStep on exit; both are empty by default.
/// </summary>
public class TutorialStep : ScriptableObject {

    //Debug helper event good for making sure all of your internal variables
    //are in order, since they're good to set remotely
    public delegate void ValidationEvent();
    public ValidationEvent validate;

    /// <summary>
    /// Set by the owning Tutorial so steps can call Next.
    /// </summary>
    [HideInInspector]   public Tutorial SourceTutorial;       //Hacky link so I don't have to make everything Monobehavior for the FindObjectsOfType call to get linkage every time

    public void OnValidate() {
        if(validate != null) {
            validate();
        }
    }

    public virtual void PerformStep() { }

    public virtual void DestroyStep() { }
}
