/*
 * Removes the placement block that DisableBoardCells sets and empties its exception list.
 */
using UnityEngine;

public class EnableBoardCells : TutorialStep {

    public override void PerformStep() {
        GameInputManager.Instance.ForceNoPlacement = false;
        GameInputManager.Instance.ForceNoPlacementExceptions.Clear();

    }

}
