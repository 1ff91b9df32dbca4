/*
 * A named group of steps that Tutorial performs together and destroys together when advancing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialStage {
    public string Name;
    public List<TutorialStep> Steps = new List<TutorialStep>();
}
