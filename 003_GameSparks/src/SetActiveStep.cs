/*
 * Sets every listed object active or inactive, saving each object's activeSelf so DestroyStep can
 * restore them when RestoreOnEndOfStep is true.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetActiveStep : TutorialStep {

    public List<GameObject> objects = new List<GameObject>();
    public bool Active = true;
    public bool RestoreOnEndOfStep = true;

    private List<bool> m_oldStates = new List<bool>();

    public override void PerformStep() {
        m_oldStates.Clear();
        foreach(GameObject obj in objects) {
            m_oldStates.Add(obj.activeSelf);
            obj.SetActive(Active);
        }
    }

    public override void DestroyStep() {
        if(!RestoreOnEndOfStep) {
            return;
        }
        // Saved states are restored by index, so objects must keep the same order and length until
        // the step ends.
        for(int i=0; i<m_oldStates.Count; i++) {
            objects[i].SetActive(m_oldStates[i]);
        }
    }
}
