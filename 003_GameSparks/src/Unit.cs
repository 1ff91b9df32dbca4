/*
 * Holds a unit's board position, owner and combat stats, plus fixed-point helpers for facing and
 * spacing. Init must run after spawning: it caches FixedTransform and UnitBehaviour, sets lane,
 * row and layer, copies stats from the Deck.Card, and then raises OnUnitPlaced. The optional
 * health bar is a child object rotated to face the local player. GetZDistance measures a signed
 * gap along z to another unit or a block.
 */
using UnityEngine;
using FixMath.NET;

[RequireComponent(typeof(FixedTransform))]
public class Unit : MonoBehaviour
{
    public delegate void UnitPlaced(Unit unit);
    public delegate void UnitScored(Unit unit);
    /// <summary>
    /// These events are static, so one subscription hears every unit, and handlers receive the unit
    /// concerned.
    /// </summary>
    public static event UnitPlaced OnUnitPlaced;
    public static event UnitScored OnUnitScored;

    //Varaibles set up by unit in inspector
    public int m_TargetLane;
    public int m_TargetRow;
    public int m_Owner;
    public Fix64 m_Duration;
    public float m_HealthBarHeight;
    public int m_CardId;
    public FixVector3 m_TargetPosition;
    public bool m_IgnoreQueues = false;
    public FixedTransform m_FixedTransform;
    [Header("Debug Only")]
    [Header("Do not modify")]
    public int m_CurrentLane = -1;
    public int m_CurrentRow = -1;
    public Fix64 m_Attack = Fix64.One;
    public Fix64 m_MaxHealth = Fix64.One;
    public Fix64 m_MoveSpeed = Fix64.Zero;
    public Fix64 m_AttackRange = Fix64.One;
    public Fix64 m_MinAttackRange = Fix64.Zero;
    public Fix64 m_AttackCooldownTime = Fix64.One;
    public Fix64 m_Health = Fix64.One;
    public Fix64 m_HealthDecayPerSecond = Fix64.Zero;
    public int m_CardLevel = 1;
    public bool m_WantHealthbar = true;
    public bool m_CanBeTargeted = true;
    public int m_WallDamage = 1;
    public DamageUtils.Resistance m_DamageResistance = new DamageUtils.Resistance();

    UnitBehaviour m_Behaviour;
    GameObject m_HealthBar;

    /// <summary>
    /// Stored ranges are scaled by 1.44 when read through these properties, so an m_AttackRange of
    /// 2 reads as 2.88.
    /// </summary>
    public Fix64 AttackRange { get { return m_AttackRange * (Fix64)1.44f; } }
    public Fix64 MinAttackRange { get { return m_MinAttackRange * (Fix64)1.44f; } }

    // Logic to show a healthbar above the unit's head
    public void AddHealthBar()
    {
        // The method does nothing if the bar is unwanted or already exists, so repeat calls never
        // add a second bar.
        if (!m_WantHealthbar || m_HealthBar != null)
            return;

        GameObject healthBarObj = Instantiate(UnitControl.s_Instance.m_HealthBarPrefab);
        healthBarObj.transform.SetParent(transform, false);
        // The bar is parented without keeping its world position and sits m_HealthBarHeight above
        // the unit's origin.
        healthBarObj.transform.localPosition = new Vector3(0.0f, m_HealthBarHeight, 0.0f);

        UnitHealthBar healthBarScript = healthBarObj.GetComponentInChildren<UnitHealthBar>();
        healthBarScript.m_Unit = this;
        m_HealthBar = healthBarObj;

        SetHealthbarRotationForOwner(m_Owner);
    }

    public void RemoveHealthBar()
    {
        if (m_HealthBar != null)
        {
            Destroy(m_HealthBar);
            m_HealthBar = null;
        }
    }

    public void ChangeOwner(int newOwner)
    {
        m_Owner = newOwner;
        SetHealthbarRotationForOwner(newOwner);
        UnitBehaviour behaviour = GetUnitBehaviour();
        if (behaviour)
        {
            // This uses the cached m_Behaviour, which the GetUnitBehaviour call above has just
            // filled.
            m_Behaviour.SetRotationForPlayerId(newOwner);
        }
        // The layer name is built from the owner id, so owner 1 gives "Player1_Units".
        gameObject.layer = LayerMask.NameToLayer("Player" + newOwner + "_Units");
    }

    void SetHealthbarRotationForOwner(int owner)
    {
        if (m_HealthBar != null)
        {
            // Bars on units the local player does not own are turned 180 degrees about Y.
            if (GameManager.s_LocalPlayerID != owner)
            {
                m_HealthBar.transform.localRotation = Quaternion.Euler(0, 180, 0);
            }
            else
            {
                m_HealthBar.transform.localRotation = Quaternion.identity;
            }
        }
    }

    public void Init(int x, int z, int ownerId, Deck.Card card)
    {
        m_FixedTransform = GetComponent<FixedTransform>();
        // This call is made to cache m_Behaviour, because GetZDistance reads that field directly.
        GetUnitBehaviour();

        m_CurrentLane = x;
        m_CurrentRow = z;
        m_TargetLane = x;
        m_TargetRow = z;
        m_Owner = ownerId;
        gameObject.layer = LayerMask.NameToLayer("Player" + ownerId + "_Units");
        GetCell();

        m_TargetPosition = m_FixedTransform.m_Position;
        m_Attack = card.Attack;
        m_MaxHealth = card.HitPoints;
        m_Health = card.HitPoints;
        m_Duration = card.Duration_1;
        m_AttackCooldownTime = card.Details.AttackCooldownTime;
        m_AttackRange = card.Details.AttackRange;
        m_MinAttackRange = card.Details.MinAttackRange;
        m_HealthDecayPerSecond = card.Details.HealthDecayPerSecond;
        m_HealthBarHeight = card.Details.HealthBarHeight;
        m_IgnoreQueues = card.Details.PlacementOptions.m_IgnoreUnitQueue;
        m_CanBeTargeted = card.Details.CanBeTargeted;
        m_WallDamage = card.Details.WallDamage;
        m_DamageResistance = card.Details.DamageResistance;
        // Move speed is the base speed times the card's multiplier, so a base of 1 with a
        // multiplier of 1.5 gives 1.5.
        m_MoveSpeed = GameManager.s_Instance.BaseUnitMoveSpeed * card.Details.MoveSpeedMultiplier;
        m_CardLevel = card.Level;
        m_CardId = card.Details.Id;

        if (OnUnitPlaced != null)
            OnUnitPlaced(this);
    }

    public UnitBehaviour GetUnitBehaviour()
    {
        if (m_Behaviour == null)
        {
            // The search includes children, and the result is cached once found; while none is
            // found, every call searches again.
            m_Behaviour = GetComponentInChildren<UnitBehaviour>();
        }
        return m_Behaviour;
    }

    public BoardCell GetCell()
    {
        return GameBoard.s_Instance.GetCell(m_CurrentLane, m_CurrentRow);
    }

    public BoardCell GetTargetCell()
    {
        return GameBoard.s_Instance.GetCell(m_TargetLane, m_TargetRow);
    }

    public int GetDirection()
    {
        // Owner 0 advances toward +z and every other owner toward -z.
        return m_Owner == 0 ? 1 : -1;
    }

    /// <summary>
    /// Take a facing +z at z 0 with half-depth 0.5, and b facing -z at z 3 with half-depth 0.5.
    /// Then aFront is -0.5 and bFront is 3.5, so the raw distance is 4. Subtracting twice each
    /// half-depth gives 2, which is the edge gap from 0.5 to 2.5. That value stays positive because
    /// aFront is not past bFront along a's direction.
    /// </summary>
    static Fix64 GetZDistance(Unit a, int bDirection, FixedBoxCollider bBox)
    {
        FixedBoxCollider aBox = a.m_Behaviour.FixedCollider.BoxCollider;
        Fix64 aFront = aBox.FixedTransform.m_Position.z - (Fix64)a.GetDirection() * aBox.m_HalfDepth;
        Fix64 bFront = bBox.FixedTransform.m_Position.z - (Fix64)bDirection * bBox.m_HalfDepth;

        Fix64 distance = Fix64.Abs(aFront - bFront);

        bool front = false;
        if (a.GetDirection() > 0)
        {
            front = aFront > bFront;
        }
        else
        {
            front = aFront < bFront;
        }

        // Don't measure from center
        distance -= aBox.m_HalfDepth;
        distance -= aBox.m_HalfDepth;
        distance -= bBox.m_HalfDepth;
        distance -= bBox.m_HalfDepth;

        // Clamp at 0
        distance = MathFixed.Max(distance, Fix64.Zero);

        if (front)
        {
            // A negative result means a's front point lies beyond b's along a's direction of
            // travel.
            distance *= -Fix64.One;
        }

        return distance;
    }

    public static Fix64 GetZDistance(Unit a, Unit b)
    {
        return GetZDistance(a, b.GetDirection(), b.m_Behaviour.FixedCollider.BoxCollider);
    }

    public static Fix64 GetZDistance(Unit a, Block b)
    {
        // A block is measured as if it faces opposite to a, that is, toward it.
        return GetZDistance(a, a.GetDirection() * -1, b.fixedCollider.BoxCollider);
    }

    public void OnScored()
    {
        // With no subscribers the event is null and scoring raises nothing.
        if (OnUnitScored != null)
            OnUnitScored(this);
    }
}
