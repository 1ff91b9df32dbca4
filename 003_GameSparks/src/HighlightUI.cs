/*
 * Dims the screen with the scene's InputBlocker and raises one UI element above the dimming. It
 * releases any highlight still active, can narrow TargetUI to a TutorialTarget with a matching
 * name, applies the opacity, and then enables the blocker. DestroyStep disables the blocker, which
 * puts the element back.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighlightUI : TutorialStep {

    public Transform       TargetRoot;
	public Transform	   TargetUI;

    public InputBlocker    Blocker;        //Object with blocker component, not the blocker image itself
    public bool            ByTarget = false;
    [ConditionalHide("ByTarget", true)] public string TargetName;
    public float           BlockerOpacity = 0.65f;

    public override void PerformStep() {

        //Check the current blocker is disabled to avoid target spam
        Blocker = FindObjectOfType<InputBlocker>();
        if(Blocker.IsActive) {
            Blocker.Disable();
        }

        if(ByTarget) {
            GetTarget();
        }

        //Configure source references
        Blocker.TargetRoot = Blocker.transform.parent;
        Blocker.HighlightTarget = TargetUI;

        Image blockerSrc = Blocker.BackingImage.GetComponent<Image>();
        Color srcColour = blockerSrc.color;
        srcColour.a = BlockerOpacity;
        blockerSrc.color = srcColour;

        //Show image
        blockerSrc.gameObject.SetActive(true);

        //Swap object in-line
        Blocker.Enable();
    }

    public override void DestroyStep() {
        Blocker.Disable();
    }

    private void GetTarget() {
        TutorialTarget[] options = TargetUI.GetComponentsInChildren<TutorialTarget>();

        if(options.Length == 0) {
            return;
        }

        // If no name matches, TargetUI is left as it was.
        foreach(TutorialTarget option in options) {
            if(option.Name == TargetName) {
                TargetUI = option.transform;
                break;
            }
        }
    }
}
