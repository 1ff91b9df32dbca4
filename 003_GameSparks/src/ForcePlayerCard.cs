using UnityEngine;

/// <summary>
/// Places CardId at CardLevel into the local player's hand at Slot.
/// </summary>
public class ForcePlayerCard : TutorialStep {

	public int CardId;
    [Tooltip("Slot 3 is the players next card")]
    [Range(0, 3)]
	public int Slot;
    public int CardLevel = 1;

	public override void PerformStep () {
        Player player = Player.GetLocalPlayer();
        if(player == null) {
            Debug.LogError("Unable to find local player");
            return;
        }

        //This will break the progression stat system when true tutorial is added since the player's deck isn't changing so new card must be added and old one removed in cleanup
        player.CurrentHand.ForceCardInSlot(CardId, CardLevel, Slot);
	}

    public override void DestroyStep() { }
}
