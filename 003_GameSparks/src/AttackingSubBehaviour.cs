/*
 * Runs one attack cycle for a unit through three phases, timed in fixed-point simulation time
 * instead of by animator events. Begin starts the Attack animation and arms two countdowns.
 * UpdateAttack, called each tick, runs the contact step when the first countdown expires and the
 * completion step when the second one expires. The contact step asks the attack method to hit the
 * parent behaviour's current target, plays hit or miss audio, moves to PostAttack and can spawn an
 * object. Completion then enters Cooldown, whose length comes from the unit, and UpdateAttack
 * returns true once that time has run out.
 */
using FixMath.NET;
using UnityEngine;

[AddComponentMenu("Unit Behaviour/Sub Behaviours/Attacking Sub-Behaviour")]
public class AttackingSubBehaviour : UnitSubBehaviour
{
    public IUnitAttackMethod m_AttackMethod;

    public GameObject m_SpawnOnContactGameObject;

    [Header("Audio")]
    [Tooltip("Triggered when the attack animation begins")]
    public ISound m_BeginAttackSound;
    [Tooltip("Triggered on contact frame if attack hits (or always for projectile attacks)")]
    public ISound m_ContactFrameHitSound;
    [Tooltip("Triggered on contact frame if attack misses")]
    public ISound m_ContactFrameMissSound;

    /// <summary>
    /// Countdown until the contact step. It only ticks while positive, so the step fires once per
    /// Begin.
    /// </summary>
    Fix64 m_ContactFrameTimer;
    Fix64 m_AnimCompleteTimer;

    public enum AttackPhase
    {
        Attacking,
        PostAttack,
        Cooldown
    }
    /// <summary>
    /// Starts in Cooldown with a zero timer, so UpdateAttack returns true on its first call even if
    /// Begin has never run.
    /// </summary>
    protected AttackPhase m_AttackPhase = AttackPhase.Cooldown;
    protected Fix64 m_AttackCooldownTimer = Fix64.Zero;

    public override void Begin()
    {
        base.Begin();

        m_AttackPhase = AttackPhase.Attacking;
        m_ParentBehaviour.TriggerAnimation("Attack");

        // These timings replace animator events: contact comes about 0.2 s and completion about
        // 0.4 s of simulated time after the attack begins.
        m_ContactFrameTimer = (Fix64)0.2f;
        m_AnimCompleteTimer = (Fix64)0.4f;

        if (m_BeginAttackSound != null)
        {
            m_BeginAttackSound.Play(AudioManager.Instance, transform.position);
        }
    }

    public GameObject GetBestEnemy(Fix64 rangeCells)
    {
        return m_AttackMethod.GetBestEnemy(rangeCells);
    }

    public Block GetBestBlock(Fix64 rangeCells)
    {
        return m_AttackMethod.GetBestBlockTarget(rangeCells);
    }

    public bool InAttackPhase
    {
        get { return m_AttackPhase == AttackPhase.Attacking; }
    }

    /// <summary>
    /// Called from UpdateAttack when the contact countdown expires. The phase becomes PostAttack
    /// even when no attack method is assigned, so the cycle still reaches completion.
    /// </summary>
    public void AnimCallbacks_OnContactFrame(SimulationTick simTick)
    {
        if (m_AttackMethod)
        {
            bool contact = m_AttackMethod.PerformAttack(m_ParentBehaviour.CurrentAttackingTarget, simTick);

            if (contact)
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

        m_AttackPhase = AttackPhase.PostAttack;

        if(m_SpawnOnContactGameObject != null)
        {
            // The spawn takes its position from the unit's simulated fixed-point position but its
            // rotation from the rendered transform.
            simTick.m_Simulation.Spawn(m_SpawnOnContactGameObject, m_ParentBehaviour.GetUnit().m_FixedTransform.m_Position, transform.rotation);
        }
    }

    /// <summary>
    /// Only the name Zap_Down starts the cooldown, and UpdateAttack passes exactly that name when
    /// the completion countdown expires.
    /// </summary>
    public void AnimCallbacks_OnAnimationComplete(string animationName)
    {
        if (animationName == "Zap_Down")
        {
            BeginAttackCooldown();
        }
    }

    protected void BeginAttackCooldown()
    {
        m_AttackPhase = AttackPhase.Cooldown;
        // The cooldown length is read from the unit each time the cooldown starts, so a change to
        // it applies from the next cooldown.
        m_AttackCooldownTimer = m_ParentBehaviour.GetUnit().m_AttackCooldownTime;
    }

    /// <summary>
    /// Returns true only in Cooldown, once the cooldown timer has reached zero or below. The timer
    /// keeps decreasing on later calls, so the method keeps returning true until Begin changes the
    /// phase.
    /// </summary>
    public virtual bool UpdateAttack(SimulationTick simTick)
    {
        if(m_ContactFrameTimer > Fix64.Zero)
        {
            m_ContactFrameTimer -= simTick.m_FixedDeltaTime;
            if(m_ContactFrameTimer <= Fix64.Zero)
            {
                AnimCallbacks_OnContactFrame(simTick);
            }
        }

        if(m_AnimCompleteTimer > Fix64.Zero)
        {
            m_AnimCompleteTimer -= simTick.m_FixedDeltaTime;
            if(m_AnimCompleteTimer <= Fix64.Zero)
            {
                AnimCallbacks_OnAnimationComplete("Zap_Down");
            }
        }

        // Target dead? Reset.
        if(m_AttackPhase != AttackPhase.Cooldown && m_ParentBehaviour.CurrentAttackingTarget == null)
        {
            BeginAttackCooldown();
        }

        // The cooldown starts draining on the same tick the phase was entered, whether it was
        // entered through completion or because the target was lost.
        if(m_AttackPhase == AttackPhase.Cooldown)
        {
            m_AttackCooldownTimer -= simTick.m_FixedDeltaTime;
            if(m_AttackCooldownTimer <= Fix64.Zero)
            {
                return true;
            }
        }

        return false;
    }
}
