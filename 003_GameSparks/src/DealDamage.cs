using UnityEngine;

/// <summary>
/// Removes Damage hit points from the AI player.
/// </summary>
public class DealDamage : TutorialStep {

    public int Damage;

    public override void PerformStep() {
        //Deal damage to AI player (re: vs training)
        Player.GetAIPlayer().TakeDamage(Damage);
    }
}
