using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Replaces the local player's block layout and the BlockCardScene view with a layout parsed from
/// Formation.
/// </summary>
public class ForceBlockFormation : TutorialStep {

    [TextArea(5, 5)]
    public string Formation = "-1,-1,-1,-1,-1\r\n-1,-1,-1,-1,-1\r\n-1,-1,-1,-1,-1\r\n-1,-1,-1,-1,-1\r\n-1,-1,-1,-1,-1";

    public override void PerformStep() {
        //Configure Player block formation (real sources) and visual BlockCardScene as well
        //This may not be totally safe if there is animation setup already (like the unlocking sequence)
        //but is totally fine for when the formation should be used from the start
        Player player = Player.GetLocalPlayer();
        BlockLayout newLayout = new BlockLayout();
        newLayout.Configure(ParseFormation(), false);
        player.ForceBlockLayout(newLayout);
        BlockCardScene.Instance.SetFormation(newLayout);
    }

    //Convert formation string to succinct array that can be passed to BlockFormation.Configure
    private int[] ParseFormation() {
        // Rows are split on newline only; a trailing carriage return is left for int.TryParse,
        // which accepts surrounding whitespace.
        string[] mixedRows = Formation.Trim().Split(new char[] { '\n' });       //Split by rows
        List<int> formationContents = new List<int>();                          //Create list to store cell 'Indices'
        
        //Iterate reverse so that the BlockLayout indices are as expected, we want to fill index 0 first
        for(int row = mixedRows.Length - 1; row >= 0; row--) {
            string currentRow = mixedRows[row];
            string[] splitRow = currentRow.Split(new char[] { ',' });
            foreach(string index in splitRow) {
                int parsedIndex = -1;
                // An entry that fails to parse yields 0 from TryParse, not the -1 it starts with.
                int.TryParse(index, out parsedIndex);
                formationContents.Add(parsedIndex);
            }
        }

        return formationContents.ToArray();
    }
}
