using UnityEngine;
using DG.Tweening;

/// <summary>
/// Spawns a pulsing hand under Target, mirrored and rotated to point from the chosen corner.
/// </summary>
public class SpawnTappyHand : TutorialStep {

    public enum PointerDirection { TopLeft, TopRight, BottomLeft, BottomRight }

    public PointerDirection Direction;

    public GameObject HandPrefab;       //Instance here rather than pass a script too, since the prefab can have any mechanism
    public Transform Target;            //Target UI to spawn on

    [Header("Target is child")]
    public bool TargetChild;                                        //When true, target the child at ChildIndex
    [ConditionalHide("TargetChild", true)]
    public int ChildIndex;

    [Header("Target by script")]
    public bool ByTarget = false;

    [ConditionalHide("ByTarget")]   public string TargetName = string.Empty;

    private GameObject m_tappyHand;

    public override void PerformStep() {
        GetTarget();                    //Targetting corrected

        //Deduce target
        bool isRight = Direction == PointerDirection.TopRight || Direction == PointerDirection.BottomRight;
        bool isBottom = Direction == PointerDirection.BottomLeft || Direction == PointerDirection.BottomRight;

        //Instance the tappy hand and configure it correctly
        m_tappyHand = Instantiate(HandPrefab);                      //Create object
        // Parenting with worldPositionStays false keeps the prefab's local layout relative to
        // Target.
        m_tappyHand.transform.SetParent(Target, false);             //Set as target child

        //Configure size to shorthand
        Vector3 newScale = m_tappyHand.transform.localScale;
        Vector3 rotation = m_tappyHand.transform.localRotation.eulerAngles;

        //I don't like how order dependent this section is but it doesn't matter too much for this kinda script
        if(isRight) {
            // Right-pointing hands are mirrored on x, making newScale.x negative.
            newScale.x = newScale.x * -1f;
            m_tappyHand.transform.localScale = newScale;
        }

        if(isBottom) {
            // Rotation reads the already-flipped scale, so bottom-left gets +90 and bottom-right
            // -90 with a prefab scale of 1; the mirror step must run first.
            rotation.z = 90f * newScale.x;
            m_tappyHand.transform.localRotation = Quaternion.Euler(rotation);
        }
            
        //Configure animation, simple bounce effect
        Tweener animation = m_tappyHand.transform.DOScale(newScale * 1.5f, 1f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
        animation.Play();
		
	}

    public override void DestroyStep() {
        if(m_tappyHand != null) {
            Destroy(m_tappyHand);
        }
    }

    //GetTarget takes the tutorial's target, then checks for, in-order, 'TargetChild' and then 'ByTarget'
    //Any of these conditions will redirect the tutorial's target into a child of the current target
    private void GetTarget() {
        if(TargetChild) {
            // Both redirects apply in turn; ByTarget then searches under the chosen child.
            Target = Target.GetChild(ChildIndex);
        }

        if (ByTarget) {
            TutorialTarget[] options = Target.GetComponentsInChildren<TutorialTarget>();

            if (options.Length == 0) {
                return;
            }

            foreach (TutorialTarget option in options) {
                if (option.Name == TargetName) {
                    Target = option.transform;
                    break;
                }
            }
        }
    }
}
