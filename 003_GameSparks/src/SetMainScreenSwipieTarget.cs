/*
 * Sets which page the main screen swipe control should move to.
 */
using UnityEngine;

public class SetMainScreenSwipieTarget : TutorialStep {

    public int TargetPage;

    public override void PerformStep() {
        MainFrameController.Instance.m_Swipie.TargetPage = TargetPage;
    }
}
