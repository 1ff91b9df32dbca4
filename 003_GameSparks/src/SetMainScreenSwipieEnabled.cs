/*
 * Turns input on the main screen swipe control on or off, saving its earlier InputEnabled value
 * and restoring it at step end unless ResetOnStepEnd is cleared.
 */
using UnityEngine;

public class SetMainScreenSwipieEnabled : TutorialStep {


    public bool Enabled;

    private bool m_initialState;
    public bool ResetOnStepEnd = true;

    public override void PerformStep() {
        Swipie swipe = MainFrameController.Instance.m_Swipie;
        m_initialState = swipe.InputEnabled;
        swipe.InputEnabled = Enabled;
    }

    public override void DestroyStep() {
        if(!ResetOnStepEnd) {
            return;
        }
        Swipie swipe = MainFrameController.Instance.m_Swipie;
        swipe.InputEnabled = m_initialState;
    }
}
