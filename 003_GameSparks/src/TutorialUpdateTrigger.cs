using UnityEngine;

//Polls trigger conditions each frame (until the condition is met)
//This is a potentially unoptimal solution, but target conditions should use very light logic
public class TutorialUpdateTrigger : TutorialTrigger {

    /// <summary>
    /// Guards against a second Trigger in the same frame, since Destroy takes effect only at frame
    /// end.
    /// </summary>
    private bool m_hasFired;

    private void Update() {
        if(m_hasFired) {
            return;
        }

        //Poll trigger, when successful, destroy this component
        if(Trigger()) {
            m_hasFired = true;
            Destroy(this);  //this is a component so can be used in this way
        }
		
	}
}
