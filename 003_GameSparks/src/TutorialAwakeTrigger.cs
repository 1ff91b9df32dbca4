using UnityEngine;

//Fires immediately upon activation or creation
public class TutorialAwakeTrigger : TutorialTrigger {
	/// <summary>
	/// Fires during Awake, so conditions are checked before other components have run Start.
	/// </summary>
	void Awake () {
        Trigger();
	}
}
