/*
 * A tutorial step that forces a set of deploy buttons to be available or unavailable. PerformStep
 * saves each button's previous ForceUnavailable flag, and DestroyStep writes those saved values
 * back when RestoreOnStepEnd is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActivateDeployButtons : TutorialStep {

    public bool Active = true;
    public bool RestoreOnStepEnd = false;
    public List<BaseDeployButton> Buttons = new List<BaseDeployButton>();

    private List<bool> m_oldStates = new List<bool>();

    public override void PerformStep() {
        m_oldStates.Clear();

		//Process each target button
        foreach(BaseDeployButton button in Buttons) {
            m_oldStates.Add(button.ForceUnavailable);
            button.ForceUnavailable = !Active;
            button.m_DisableInput = !Active;
            button.OnTouchReleased();
		}
	}

    public override void DestroyStep() {
        if(!RestoreOnStepEnd) {
            return;
        }

        // Saved values are matched to Buttons by index, so the Buttons list must keep the same
        // order and length between PerformStep and DestroyStep.
        for(int i=0; i<m_oldStates.Count; i++) {
            Buttons[i].ForceUnavailable = m_oldStates[i];
            Buttons[i].m_DisableInput = m_oldStates[i];
        }
    }
}
