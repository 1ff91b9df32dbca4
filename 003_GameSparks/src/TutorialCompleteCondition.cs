/*
 * Tutorial condition that holds when every tutorial id in PriorTutorials is complete, checked in
 * order and stopping at the first incomplete one; an empty list counts as satisfied.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialCompleteCondition : TutorialCondition
{
    public List<string> PriorTutorials = new List<string>();

    protected override bool IsSatisfied
    {
        get
        {
            foreach (string tutorialId in PriorTutorials)
            {
                if (TutorialManager.Instance.IsComplete(tutorialId) == false)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
