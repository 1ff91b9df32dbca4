using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for tutorial conditions. Negate inverts the result of m_isSatisfied.
/// </summary>
public class TutorialCondition : MonoBehaviour
{
	public bool Negate;

    protected virtual bool m_isSatisfied { get; set; }

    public bool Satisfied
    {
        get
        {
            // Equal to m_isSatisfied XOR Negate.
            return !(m_isSatisfied == Negate);
        }
    }
}
