/*
 * Blocks unit placement on all board cells except the listed Exceptions, by setting the input
 * manager's no-placement flag and replacing its exception list.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableBoardCells : TutorialStep {

    public List<GameBoard.CellCoord> Exceptions = new List<GameBoard.CellCoord>();

    public override void PerformStep() {

		//Tell game not to deploy at any cell
        GameInputManager input = GameInputManager.Instance;
        input.ForceNoPlacement = true;
        // Cleared first so exceptions left over from an earlier step do not carry into this one.
        input.ForceNoPlacementExceptions.Clear();
        input.AddplacementExceptions(Exceptions);
    }
}
