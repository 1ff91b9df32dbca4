/*
 * Moves a backing image and then a highlight target to the end of TargetRoot's children, so the
 * target draws above the image and everything else draws beneath it. Enable saves the target's
 * parent and sibling index, and Disable uses them to return the target to that slot. Enable must
 * run before Disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputBlocker : MonoBehaviour {

    public Transform HighlightTarget;
    public Transform TargetRoot;
    
    [Header("Internal object link")]
    public Transform BackingImage;

    public Transform DialogueRoot;


    private Transform m_oldTargetParent;
    private Vector3 m_oldTargetWorldPos;
    private int m_oldTargetSiblingIndex;
    private LayoutGroup m_parentLayoutGroup;
    public bool IsActive;

    public void Enable () {
        m_oldTargetParent = HighlightTarget.parent;
        // The parent's LayoutGroup is turned off so the remaining children do not reflow while the
        // target is away, and Disable turns it back on.
        m_parentLayoutGroup = m_oldTargetParent.GetComponent<LayoutGroup>();
        if(m_parentLayoutGroup != null) {
            m_parentLayoutGroup.enabled = false;
        }
        m_oldTargetSiblingIndex = HighlightTarget.GetSiblingIndex();


        BackingImage.SetParent(TargetRoot, true);
        BackingImage.gameObject.SetActive(true);
        BackingImage.SetAsLastSibling();

        // The target is moved after the image, so it ends up drawn on top of it.
        HighlightTarget.SetParent(TargetRoot, true);
        HighlightTarget.SetAsLastSibling();

        // The dialogue is raised above both, but only when it already sits under the same root.
        if(DialogueRoot != null && DialogueRoot.parent == TargetRoot) {
            DialogueRoot.SetAsLastSibling();
        }

        IsActive = true;
    }

    public void Disable() {
        //Return the image back to this object, since it'll ALWAYS be on the root canvas
        BackingImage.SetParent(transform, true);

        HighlightTarget.SetParent(m_oldTargetParent, true);
        HighlightTarget.SetSiblingIndex(m_oldTargetSiblingIndex);

        if(m_parentLayoutGroup != null) {
            m_parentLayoutGroup.enabled = true;
        }
        BackingImage.gameObject.SetActive(false);

        IsActive = false;
    }
}
