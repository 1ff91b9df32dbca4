/*
 * Advances the tutorial when a button is clicked. The button comes from TargetButton or, with
 * ByTarget, is found under a TutorialTarget whose Name matches TargetName.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WaitForButtonClick : TutorialStep {
    public Button TargetButton;
    /// <summary>
    /// True makes a click advance the tutorial at once, inside the click handler, instead of on the
    /// next Update.
    /// </summary>
    public bool ForceImmediate = false;

    public bool ByTarget;

    [ConditionalHideAttribute("ByTarget", true)]
    public Transform m_parent;
    [ConditionalHideAttribute("ByTarget", true)]
    public String TargetName;
    [ConditionalHideAttribute("ByTarget", true)]
    public int m_childIndex = -1;

    public override void PerformStep() {
        if (ByTarget) {
            GetTarget();
        }
        TargetButton.onClick.AddListener(OnButtonClicked);
    }

    public override void DestroyStep() {
        TargetButton.onClick.RemoveListener(OnButtonClicked);
    }

    void OnButtonClicked() {
        SourceTutorial.Next(ForceImmediate);
    }

    private void GetTarget() {
        Transform result = m_parent;
        // -1 searches from m_parent itself; any other value starts from that child.
        if (m_childIndex != -1) {
            result = m_parent.GetChild(m_childIndex);
        }

        // Searches active descendants including the start object; the first matching target
        // supplies its first Button, and with no match TargetButton keeps its inspector value.
        TutorialTarget[] targets = result.GetComponentsInChildren<TutorialTarget>();
        if (targets.Length==0) {
            Debug.LogError("No TutorialTarget component on any of the selected object's children");
            return;
        }

        foreach (TutorialTarget tg in targets) {
            if(tg.Name==TargetName) {
                Button button = tg.transform.GetComponentInChildren<Button>();
                if (button==null) {
                    Debug.LogError("Trying to wait for button by target, but target or its children does not have a button component");
                    return;
                }
                TargetButton = button;
                return;
            }
        }

        return;
    }

}
