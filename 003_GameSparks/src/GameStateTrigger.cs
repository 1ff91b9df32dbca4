using UnityEngine;

/// <summary>
/// Advances the tutorial once the game reaches TargetState, then stops listening.
/// </summary>
public class GameStateTrigger : TutorialTrigger {

    public GameManager.GameState TargetState = GameManager.GameState.WAIT_FOR_PLAYERS_TO_READY;

    private void Awake() {
		//Monitor GameState changes
        GameManager.s_Instance.OnGameStateChanged += StateChanged;
    }

    private void OnDestroy() {
		//Unsubscribe
        if(GameManager.s_Instance != null) {
            GameManager.s_Instance.OnGameStateChanged -= StateChanged;
        }
    }

	//Invoked whenever the GameState changes
    private void StateChanged(GameManager.GameState newState) {
        // Only the first match fires; the handler is removed before Trigger so a later repeat of
        // the state can't advance again.
        if(newState == TargetState) {
			//We have achieved the given state, we don't need to keep monitoring
            GameManager.s_Instance.OnGameStateChanged -= StateChanged;
            Trigger();
		}
	}
}
