/*
 * Replaces the two timed steps with a single configurable delay. While Attacking, the delay counts
 * down; at zero the attack method is asked to hit the current target, audio plays, the delay is
 * rearmed and cooldown begins. After that it works like the base cooldown and returns true once
 * the unit's cooldown time has elapsed.
 */
using FixMath.NET;
using UnityEngine;

[AddComponentMenu("Unit Behaviour/Sub Behaviours/Attacking Sub-Behaviour (no animator)")]
public class AttackingSubBehaviourNoAnimator : AttackingSubBehaviour
{
    public Fix64 m_AttackDelay = Fix64.One;
    /// <summary>
    /// Reloaded from m_AttackDelay both in Begin and after each attack. For example, the default of
    /// one means the hit lands about one simulated second after Begin.
    /// </summary>
    Fix64 m_AttackDelayTimer;

    public override void Begin()
    {
        base.Begin();
        m_AttackDelayTimer = m_AttackDelay;
    }

    public override bool UpdateAttack(SimulationTick simTick)
    {
        if(m_AttackPhase == AttackPhase.Attacking)
        {
            m_AttackDelayTimer -= simTick.m_FixedDeltaTime;
            if(m_AttackDelayTimer <= Fix64.Zero)
            {
                if (m_AttackMethod)
                {
                    bool contact = m_AttackMethod.PerformAttack(m_ParentBehaviour.CurrentAttackingTarget, simTick);

                    // When no miss sound is assigned, a miss plays the hit sound instead.
                    if (contact || m_ContactFrameMissSound == null)
                    {
                        if (m_ContactFrameHitSound != null)
                        {
                            m_ContactFrameHitSound.Play(AudioManager.Instance, transform.position);
                        }
                    }
                    else
                    {
                        if (m_ContactFrameMissSound != null)
                        {
                            m_ContactFrameMissSound.Play(AudioManager.Instance, transform.position);
                        }
                    }
                }

                m_AttackDelayTimer = m_AttackDelay;
                BeginAttackCooldown();

                // Returns false on the attack tick itself, and the cooldown starts draining on the
                // next call.
                return false;
            }
        }

        if (m_AttackPhase == AttackPhase.Cooldown)
        {
            m_AttackCooldownTimer -= simTick.m_FixedDeltaTime;
            if (m_AttackCooldownTimer <= Fix64.Zero)
            {
                return true;
            }
        }

        return false;
    }
}
