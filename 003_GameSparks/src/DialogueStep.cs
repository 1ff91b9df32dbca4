using UnityEngine; 

//Note: This script requires a gameobject tagged with 'TutorialDialogue',
//      which acts as the container for activating/deactivating the dialogue
//      prefabs.
public class DialogueStep : TutorialStep {

    /// <summary>
    /// Fields here act as the configuration read by TutorialDialogue through SetConfig.
    /// </summary>
    public enum DialogueAnchoring { Top, Middle, Bottom }

    [TextArea]      public string   Text;
    public bool                     TapToDismiss;
    public bool                     ShouldAnimate;

    [Space()]
    [Header("Position")]
    public DialogueAnchoring    Anchoring;
    /// <summary>
    /// Range -1 to 1 moves the dialogue away from its anchored rest position.
    /// </summary>
    [Range(-1f, 1f)] public float   offset;     //Increment from rest position in the given direction

    [ConditionalHide("TapToDismiss")]   public bool BlocksInput = true; //When true, blocks input to parent tutorial stuff,
    [Range(0f, 1f)] [ConditionalHide("TapToDismiss")]   public float BlockerOpacity = 0.65f;

    private TutorialDialogue m_dialogue;

    public override void PerformStep() {
        //Fetch UI root object
        GameObject parent = GameObject.FindGameObjectWithTag("TutorialDialogue");
        if(parent == null) {
            return;
        }

        m_dialogue = null;

        //Iterate UI children until the TutorialDialogue script has been found
        foreach(Transform child in parent.transform) {
            // Every child is activated, not just the dialogue one, so the whole container becomes
            // visible.
            child.gameObject.SetActive(true);
            if(m_dialogue == null) {
                m_dialogue = child.GetComponent<TutorialDialogue>();
            }
        }

        //Using a tag rather than 'GetComponentInChildren<TutorialDialogue>' is
        //to avoid the obsolete search functions with the 'includeInactive' param

        //Check the required object is present and correct
        if(m_dialogue == null) {
            // If the tagged container has no TutorialDialogue child, m_dialogue stays null and
            // DestroyStep will then throw.
            Debug.LogError("Tutorial dialogue object is not setup correctly!");
            return;
        }

        m_dialogue.SetConfig(this);     //Pass configuration struct (this instance) for configuration
    }

    /// <summary>
    /// Called by the dialogue when tapped away; moves the tutorial to its next step.
    /// </summary>
    public void OnDismissed () {
        SourceTutorial.Next(false);     //This means tutorial will Destroy(this) regardless of fade since target has changed
    }

    public override void DestroyStep () {
        m_dialogue.Dismiss();   //Dismiss dialogue (InputBlocker handles own destruction)
    }
}
