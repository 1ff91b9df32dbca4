using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base trigger: advances the sibling Tutorial when every TutorialCondition on the same object is
/// satisfied.
/// </summary>
[RequireComponent(typeof(Tutorial))]
public class TutorialTrigger : MonoBehaviour {

    public bool forceImmediate = false;

    private List<TutorialCondition> m_conditions;
    private Tutorial m_target;
    private bool m_componentsInitialised;

    public void Awake() {
        GetComponentLinks();    //Link object components
    }

    //Polls conditions to check if target tutorial can be advanced
    public bool Trigger() {
        // Subclasses can call Trigger from their own Awake before this Awake runs, so links are
        // resolved lazily here as well.
        GetComponentLinks();    //Safety for some implementations

        //Safety condition, in case this tutorial has no conditions
        bool conditionsSatisfied = true;
        // With no conditions the loop is skipped and the trigger always succeeds.
        foreach(TutorialCondition condition in m_conditions) {
            if(!condition.Satisfied) {
                conditionsSatisfied = false;
                break;
            }
        }

        if(conditionsSatisfied) {
            m_target.Next(forceImmediate);
            return true;
        }

        return conditionsSatisfied;
    }

    private void GetComponentLinks() {
        // Components are cached once; conditions added after the first call are not seen.
        if(!m_componentsInitialised) {
            m_target = GetComponent<Tutorial>();
            m_conditions = new List<TutorialCondition>(GetComponents<TutorialCondition>());
            m_componentsInitialised = true;
        }
    }
}
