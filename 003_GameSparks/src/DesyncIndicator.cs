/*
 * Shows m_DesyncIssuesObject each frame while the simulation reports a desync, and hides it
 * whenever there is no local player, game manager or simulation.
 */
using UnityEngine;

public class DesyncIndicator : MonoBehaviour
{
    public GameObject m_DesyncIssuesObject;

    private bool m_WasShowing = false;

    // Update is called once per frame
    void Update()
    {
        if (m_DesyncIssuesObject == null)
            return;

        var localPlayer = Player.GetLocalPlayer();
        var gameManager = GameManager.s_Instance;

        if (localPlayer == null || gameManager == null || gameManager.m_Simulation == null)
        {
            Show(false);
            return;
        }

        Show(GameManager.s_Instance.m_Simulation.IsDesync);
    }

    private void Show(bool show)
    {
        m_DesyncIssuesObject.SetActive(show);

        // Only the change from hidden to shown rewinds and replays the object's tweens, so they
        // run once per appearance instead of restarting every frame.
        if (show && !m_WasShowing)
        {
            DG.Tweening.DOTweenAnimation[] animations = m_DesyncIssuesObject.GetComponents<DG.Tweening.DOTweenAnimation>();

            foreach (DG.Tweening.DOTweenAnimation anim in animations)
            {
                anim.DORewind();
                anim.DOPlay();
            }
        }

        m_WasShowing = show;
    }
}
