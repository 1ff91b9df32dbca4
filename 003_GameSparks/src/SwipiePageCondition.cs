/*
 * Tutorial condition that holds when the main frame's swipe view has a current page within 0.01 of
 * PageIndex; false when there is no MainFrameController.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwipiePageCondition : TutorialCondition
{
    public int PageIndex;

    protected override bool IsSatisfied
    {
        get
        {
            if (MainFrameController.Instance == null)
            {
                return false;
            }
            return Mathf.Abs(MainFrameController.Instance.m_Swipie.CurrentPage - PageIndex) < 0.01f;
        }
    }
}
