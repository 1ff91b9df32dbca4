/*
 * Flashes an Image when the local player's hit points drop. Each frame it compares HitPoints with
 * the previous frame's value. A drop starts a one-second timer and restarts any DOTweenAnimation,
 * and the image stays enabled while the timer is positive.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIHurtFlash : MonoBehaviour
{
    int m_PrevHitPoints;
    Image m_Image;

    float m_PlayTime;

    void Awake()
    {
        m_Image = GetComponent<Image>();
        m_PlayTime = 0.0f;
    }

    void Update()
    {
        Player player = Player.GetLocalPlayer();
        if (player)
        {
            if (m_PlayTime > 0.0f)
                m_PlayTime -= Time.deltaTime;

            int hitPoints = player.HitPoints;
            // A drop from 20 to 18 triggers the flash, but a reading of -1 never does.
            // m_PrevHitPoints starts at 0, so the first frame only triggers on a negative value
            // other than -1.
            if (hitPoints < m_PrevHitPoints && hitPoints != -1)
            {
                m_PlayTime = 1.0f;
                m_Image.enabled = true;

                DOTweenAnimation tween = GetComponent<DOTweenAnimation>();
                if (tween)
                {
                    tween.DORestart();
                    tween.DOPlay();
                }
            }
            m_PrevHitPoints = hitPoints;

            // Use a timer to ensure that animations remain smooth
            m_Image.enabled = m_PlayTime > 0.0f;
        }
    }
}
