using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for tutorial conditions. Negate inverts the result of IsSatisfied.
/// </summary>
public class TutorialCondition : MonoBehaviour
{
	public bool Negate;

    protected virtual bool IsSatisfied { get; set; }

    public bool Satisfied
    {
        get
        {
            // Equal to IsSatisfied XOR Negate.
            return !(IsSatisfied == Negate);
        }
    }
}
