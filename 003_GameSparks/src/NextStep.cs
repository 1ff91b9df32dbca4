using UnityEngine;

/// <summary>
/// Advances the tutorial as soon as the step runs.
/// </summary>
public class NextStep : TutorialStep {

    //Simple for situations where the naming convention would be helpful
	public override void PerformStep () {
        SourceTutorial.Next(false);
	}

}
