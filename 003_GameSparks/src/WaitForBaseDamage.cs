/*
 * Creates a helper object that checks the remote player's hit points every frame and moves the
 * tutorial on when they change. DestroyStep destroys the helper.
 */
using UnityEngine;

public class WaitForBaseDamage : TutorialStep {

    GameObject m_objectRef;

    public override void PerformStep() {
        m_objectRef = new GameObject();
        WaitHelper helper = m_objectRef.AddComponent<WaitHelper>();
        helper.OnBaseDamage += () => SourceTutorial.Next(false);
    }

    public override void DestroyStep() {
        Destroy(m_objectRef);
    }

    private class WaitHelper : MonoBehaviour {
        public delegate void BaseDamageEvent();
        public BaseDamageEvent OnBaseDamage;

        private int m_initialHealth;
        private Player m_otherPlayer;

        private void Awake() {
            m_otherPlayer = Player.GetRemotePlayer();
            // Awake runs during AddComponent, so the starting health is taken when PerformStep
            // runs, and only changes after that point count.
            m_initialHealth = m_otherPlayer.HitPoints;
        }

        //Probably not the best way to do this, but works as intended
        private void Update() {
            if(m_otherPlayer.HitPoints != m_initialHealth) {
                OnBaseDamage();
                // The starting health is reset after each change, so any later change fires the
                // event again while the helper still exists.
                m_initialHealth = m_otherPlayer.HitPoints;
            }
        }
    }
}
