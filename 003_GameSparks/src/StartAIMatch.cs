/*
 * Sets up the chosen arena on the match object, then asks the connection manager to create a match
 * whose name is the local user's player id plus a tutorial suffix.
 */
using UnityEngine;

public class StartAIMatch : TutorialStep {

    public int ArenaId = Identifiers.ArenaId_Begin;

    public override void PerformStep() {
        //Setup arena properties
        VsMatch.Instance.OnEnteringArena(GlobalConfig.Instance.GetArenaDetails(ArenaId));

        BrickWarsUser user = BrickWarsUser.GetLocalUser();
        //Start match 
        ConnectionManager.Instance.CreateMatch(user.PlayerId + "_tutorial", true, OnMatchSuccess, OnMatchFailure);
    }

    private void OnMatchSuccess() {

    }

    private void OnMatchFailure() {

    }
}
