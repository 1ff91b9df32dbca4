/*
 * Runs an ordered list of stages for one named tutorial. Each call to Next destroys the current
 * stage's steps, moves on and performs the following stage's steps, and each step calls Next back
 * once its condition is met. Completion is stored through TutorialManager under Name, and begin,
 * progress, timing and completion analytics events are submitted along the way.
 */
using System.Collections.Generic;
using BrickWars.Analytics.Events;
using UnityEngine;

/// <summary>
/// A Tutorial component that can be dropped into a scene to perform a tutorial
/// </summary>
public class Tutorial : MonoBehaviour {
    [Tooltip("A Name for the tutorial")]
    public string Name = string.Empty;

    [SerializeField]
    public List<TutorialStage> Stages = new List<TutorialStage>();

    /// <summary>
    /// -1 means not started; after the last stage it equals Stages.Count, which DestroyCurrentStep
    /// treats as nothing to destroy.
    /// </summary>
    private int m_currentStep = -1;
    private bool m_doNext;

    private tutorial_time m_timedEvent;

    private void Update() {
        if (m_doNext) {
            m_doNext = false;
            DoNext();
        }
    }

    private void OnCompleted() {
        TutorialManager.Instance.SetComplete(Name, true);
        tutorial_time.Submit(m_timedEvent);
        tutorial_complete.Submit(Name);
    }

    public bool IsComplete() {
        return TutorialManager.Instance.IsComplete(Name);
    }

    /// <summary>
    /// Without force the advance waits for the next Update, and several calls before then advance
    /// only one stage because they set the same flag.
    /// </summary>
    public void Next(bool force=false) {
        if (force) {
            DoNext();
        } else {
            m_doNext = true;
        }
    }

    private void DoNext() {
        // If this tutorial has already been completed, just cycle through all the remaining steps
        if (IsComplete()) {
            // An already-complete tutorial that never started does nothing; one already mid-run
            // performs and tears down every remaining stage at once, with no analytics events.
            if (m_currentStep == -1 || m_currentStep >= Stages.Count) {
                return;
            }
            DestroyCurrentStep();

            m_currentStep++;
            while(m_currentStep < Stages.Count) {
                TutorialStage stage = Stages[m_currentStep];
                foreach (TutorialStep step in stage.Steps) {
                    step.SourceTutorial = this;
                    step.PerformStep();
                }
                DestroyCurrentStep();

                m_currentStep++;
            }

            return;
        }

        if (m_currentStep == -1) {
            tutorial_begin.Submit(Name);
            m_timedEvent = tutorial_time.Begin(Name);
        }

        DestroyCurrentStep();

        m_currentStep++;
        // Example: with two stages, the first Next shows stage 0, the second stage 1, and the
        // third reaches 2 and completes; an empty list completes on the first call.
        if (m_currentStep >= Stages.Count) {
            OnCompleted();
            return;
        }

        TutorialStage nextStage = Stages[m_currentStep];

        tutorial_progress.Submit(Name, m_currentStep, nextStage.Name);

        foreach (TutorialStep step in nextStage.Steps) {
            step.SourceTutorial = this;
            step.PerformStep();
        }

    }

    private void DestroyCurrentStep() {
        if (m_currentStep != -1 && m_currentStep < Stages.Count) {
            foreach (TutorialStep step in Stages[m_currentStep].Steps) {
                step.DestroyStep();
            }
        }
    }
}
