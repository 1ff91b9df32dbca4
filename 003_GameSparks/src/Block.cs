/*
 * Represents one placed block in the deterministic simulation: it holds owner, type and
 * fixed-point health, switches between four damage-band visuals, and plays spawn, hurt and heal
 * effects. BlockControl.InstantiateBlock fills its visuals, sounds and health before Unity calls
 * Start, which picks the full-health visual and shrinks it to zero so the SimUpdate drop-in
 * animation can grow it. Damage and SetHealth clamp health, choose the visual, and start a flash
 * timer that SimUpdate fades. When health reaches zero, the block reports to VsMatch and passes
 * itself to GameBoard for removal. A mana-type block raises its owner's mana multiplier while it
 * exists.
 */
using UnityEngine;
using FixMath.NET;

[RequireComponent(typeof(FixedTransform))]
public class Block : MonoBehaviour, ISimulatedObject
{
    /// <summary>
    /// Length in seconds of a hurt or heal flash; SimUpdate divides the time left by this to get
    /// the blend weight.
    /// </summary>
    private const float c_FlashDuration = 0.25f;
    /// <summary>
    /// Seconds the drop-in animation takes; SimUpdate caps m_SpawnTime here, so progress reaches 1
    /// after 0.5 s of ticks.
    /// </summary>
    private const float c_SpawnDuration = 0.5f;

    public BoardCell m_Cell;
    public float m_AIDefenceFactor;

    [Space][Header("GameObject Links")]
    public GameObject m_Visual100;
    public GameObject m_Visual75;
    public GameObject m_Visual50;
    public GameObject m_Visual25;
    public GameObject m_BlockShadow;
    public bool m_DisableBlockShadow;

    [Space][Header("Audio")]
    public ISound m_DestroyedSound;
    public ISound m_DamagedSound;
    public ISound m_SpawnSound;

    /// <summary>
    /// The single visual SetVisual left active, or null once health reaches zero; SimUpdate skips
    /// flash and spawn work while it is null.
    /// </summary>
    private GameObject m_CurrentVisual;
    private IFixedCollider m_Collider;
    private float m_SpawnTime;
    private float m_HurtFlashTime;
    private float m_HealFlashTime;

    [HideInInspector]
    public Deck.Card m_Card;

    protected FixedTransform m_FixedTransform;
    /// <summary>
    /// Colour a flash fades back to; it stays white until CacheDefaultColour reads the full-health
    /// visual's material.
    /// </summary>
    private Color m_DefaultColor;
    private bool m_HasDefaultColour;

    [Header("Configuration")]
    public int m_Owner = -1;
    public Fix64 m_Health = Fix64.One;
    public Fix64 m_MaxHealth = Fix64.One;

    [Space][Header("State")]
    public int m_Type = -1;

    public IFixedCollider fixedCollider
    {
        get { return m_Collider; }
    }

    public FixedTransform FixedTransform
    {
        get { return m_FixedTransform; }
    }

    string ISimulatedObject.Name()
    {
        return gameObject.name + "|Block";
    }

    private void Start()
    {
        m_HasDefaultColour = false;
        m_FixedTransform = GetComponent<FixedTransform>();
        m_Collider = GetComponent<IFixedCollider>();

        // Player 1 sees the block unrotated and any other local player sees it turned 180 degrees
        // about Y, so each side views it from its own end.
        if (Player.GetLocalPlayer().PlayerID == 1)
        {
            transform.rotation = Quaternion.identity;
        }
        else
        {
            transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
        }

        m_DefaultColor = Color.white;
        // Full health selects m_Visual100, so m_CurrentVisual is set before its scale is zeroed
        // below; the zero scale hides the block until the drop-in animation grows it.
        SetVisual(1.0f);

        if (m_BlockShadow && m_DisableBlockShadow)
        {
            m_BlockShadow.SetActive(false);
        }

        m_CurrentVisual.transform.localScale = Vector3.zero;

        //the mana block boosts its owner's mana while it stands
        if (IsSpecialManaBlock)
        {
            // This +5 is matched by the -5 in SimOnRemoved, so the owner's multiplier returns to
            // its earlier value when the block is removed.
            Player owner = GameManager.s_Instance.GetPlayerWithId(m_Owner);
            if (owner != null)
            {
                owner.ManaBoostMultiplier += (Fix64)5;
            }
        }
    }

    void ISimulatedObject.SimOnAdded()
    {
    }

    void ISimulatedObject.SimOnRemoved()
    {
        if (IsSpecialManaBlock)
        {
            Player owner = GameManager.s_Instance.GetPlayerWithId(m_Owner);
            if (owner != null)
            {
                owner.ManaBoostMultiplier -= (Fix64)5;
            }
        }
    }

    private void CacheDefaultColour()
    {
        // Only the first call reads the material, and it runs before the first tint is applied, so
        // the cached colour is the untinted one.
        if (m_HasDefaultColour)
            return;

        if (m_Visual100 != null && m_Visual100.GetComponent<Renderer>() != null && m_Visual100.GetComponent<Renderer>().material != null)
        {
            m_DefaultColor = m_Visual100.GetComponent<Renderer>().material.color;
        }

        m_HasDefaultColour = true;
    }

    void ISimulatedObject.SimUpdate(SimulationTick tick)
    {
        if (m_CurrentVisual && m_HurtFlashTime > 0.0f)
        {
            m_HurtFlashTime -= tick.m_DeltaTime;

            Renderer hurtRenderer = m_CurrentVisual.GetComponent<Renderer>();
            if (hurtRenderer)
            {
                CacheDefaultColour();
                // The weight is time left over 0.25 s: fully red when the flash starts and halfway
                // at 0.125 s left. Once the timer drops below zero, Color.Lerp clamps the weight
                // to 0 and leaves the default colour.
                hurtRenderer.material.color = Color.Lerp(m_DefaultColor, Color.red, m_HurtFlashTime / c_FlashDuration);
            }
        }

        if (m_CurrentVisual && m_HealFlashTime > 0.0f)
        {
            m_HealFlashTime -= tick.m_DeltaTime;

            Renderer healRenderer = m_CurrentVisual.GetComponent<Renderer>();
            if (healRenderer)
            {
                CacheDefaultColour();
                healRenderer.material.color = Color.Lerp(m_DefaultColor, Color.green, m_HealFlashTime / c_FlashDuration);
            }
        }

        //drop-in animation when the block appears
        if (m_CurrentVisual && m_SpawnTime < 1.0f)
        {
            // The cap keeps progress at 1 after 0.5 s, so the curves keep returning their end
            // values.
            m_SpawnTime = Mathf.Min(m_SpawnTime + tick.m_DeltaTime, c_SpawnDuration);

            float progress = Mathf.Clamp01(m_SpawnTime / c_SpawnDuration);
            // The three curves on UnitControl are sampled at the same progress; height is scaled
            // to four units, and the other two set horizontal and vertical scale.
            float height = UnitControl.s_Instance.m_UnitFallHeightCurve.Evaluate(progress) * 4.0f;
            float scaleXZ = UnitControl.s_Instance.m_UnitFallXZCurve.Evaluate(progress);
            float scaleY = UnitControl.s_Instance.m_UnitFallYCurve.Evaluate(progress);

            Vector3 baseScale = Vector3.one;
            Vector3 localPos = m_CurrentVisual.transform.localPosition;
            m_CurrentVisual.transform.localPosition = new Vector3(localPos.x, height, localPos.z);
            m_CurrentVisual.transform.localScale = new Vector3(baseScale.x * scaleXZ, baseScale.y * scaleY, baseScale.z * scaleXZ);
        }
    }

    void ISimulatedObject.SimLateUpdate(SimulationTick tick)
    {
    }

    void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
    {
        // Owner, health and type are written in this fixed order, so reordering or adding fields
        // changes the serialised state.
        serialiser.Serialise(m_Owner);
        serialiser.Serialise(m_Health);
        serialiser.Serialise(m_Type);
    }

    public void SetVisual(float healthFrac)
    {
        // Comparisons are strict: 0.8 picks the full visual, exactly 0.75 picks m_Visual75, 0.3
        // picks m_Visual50, 0.1 picks m_Visual25, and 0 or less picks none.
        if (healthFrac > 0.75f)
        {
            m_CurrentVisual = m_Visual100;
        }
        else if (healthFrac > 0.5f)
        {
            m_CurrentVisual = m_Visual75;
        }
        else if (healthFrac > 0.25f)
        {
            m_CurrentVisual = m_Visual50;
        }
        else if (healthFrac > 0.0f)
        {
            m_CurrentVisual = m_Visual25;
        }
        else
        {
            m_CurrentVisual = null;
        }

        // All four visual links must be set, since each one is toggled here; a null
        // m_CurrentVisual hides all four.
        m_Visual100.SetActive(m_CurrentVisual == m_Visual100 && m_CurrentVisual != null);
        m_Visual75.SetActive(m_CurrentVisual == m_Visual75 && m_CurrentVisual != null);
        m_Visual50.SetActive(m_CurrentVisual == m_Visual50 && m_CurrentVisual != null);
        m_Visual25.SetActive(m_CurrentVisual == m_Visual25 && m_CurrentVisual != null);

        if (m_CurrentVisual != null)
        {
            // Only the newly chosen visual is tinted for m_Owner.
            TeamMaterialSetter[] setters = m_CurrentVisual.GetComponentsInChildren<TeamMaterialSetter>();
            foreach (TeamMaterialSetter setter in setters)
            {
                setter.SetTeam(m_Owner);
            }
        }
    }

    public void HurtFlash()
    {
        m_HurtFlashTime = c_FlashDuration;
    }

    public void HealFlash()
    {
        m_HealFlashTime = c_FlashDuration;
    }

    public void Damage(int attackerOwnerId, Fix64 damage)
    {
        SetHealth(attackerOwnerId, m_Health - damage);
    }

    public void SetHealth(int attackerOwnerId, Fix64 newHealth)
    {
        // Equal health counts as healed, so setting the current value gives a green flash and no
        // damage sound.
        bool healed = newHealth >= m_Health;

        // Example: with max 4 and health 4, a damage of 3 gives 1, a fraction of 0.25. That is not
        // above 0.25, so it selects m_Visual25 with a red flash.
        m_Health = MathFixed.Clamp(newHealth, Fix64.Zero, m_MaxHealth);

        float healthFrac = Mathf.Clamp01((float)(m_Health / m_MaxHealth));

        // The damage sound is skipped on the killing hit, where the destroyed sound below plays
        // instead.
        if (healthFrac > 0.0f && !healed && m_DamagedSound != null)
        {
            m_DamagedSound.Play(AudioManager.Instance, transform.position);
        }

        SetVisual(healthFrac);

        if (healed)
        {
            HealFlash();
        }
        else
        {
            HurtFlash();
        }

        if (m_Health <= Fix64.Zero)
        {
            // The match is told of the loss, with the attacker's id, before GameBoard destroys the
            // block.
            VsMatch.Instance.OnBlockDestroyed(m_Card, attackerOwnerId);
            GameBoard.s_Instance.DestroyBlock(this, true, true);

            if (m_DestroyedSound != null)
            {
                m_DestroyedSound.Play(AudioManager.Instance, transform.position);
            }
        }
    }

    private bool IsSpecialManaBlock
    {
        // Looks the type up by name on each call and takes the first dictionary entry named
        // ManaBlock.
        get { return m_Type == BlockControl.s_Instance.GetBlockType("ManaBlock"); }
    }
}
