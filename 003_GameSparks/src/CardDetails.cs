/*
 * Wraps one card's fixed data by combining three sources: the asset entry for sprites, prefabs,
 * text and AI script, the card table row for cost, ranges, rarity and resistances, and the upgrade
 * row, whose per-level stats are copied into a dictionary keyed by integer level. Most properties
 * read straight through to the asset entry or table row and none write back. Level-based getters
 * treat level 0 as an unowned card and return zero, while any other level must be present in the
 * upgrade data. The type constants are the values compared against the table's card_type.
 */
using System.Collections.Generic;
using FixMath.NET;

/// <summary>
/// Class that encapsulates the "constant" properties of a card, as loaded from the game
/// spreadsheets and links to Unity assets
/// </summary>
public class CardDetails
{
    /// <summary>
    /// Compared against CardType; CardTypeText maps each to a label and Hand uses CardTypeBlock to
    /// collect block cards.
    /// </summary>
    public const int CardTypeUnit = 0;
    public const int CardTypeMagic = 1;
    public const int CardTypeBuilding = 2;
    public const int CardTypeBlock = 3;

    /// <summary>
    /// The same card types by the names the AI builds its deck with; Deployable cards are the
    /// blocks a player deploys on the board.
    /// </summary>
    public static class Type
    {
        public const int Unit = CardTypeUnit;
        public const int Magic = CardTypeMagic;
        public const int Deployable = CardTypeBlock;
    }

	CardAssetLinks.Card m_Assets;
    CardTable.Row m_Data;
    /// <summary>
    /// Keys are the upgrade row's string keys parsed to integers, e.g. "3" becomes 3; Deck.Card
    /// reads stats for its level through the getters below.
    /// </summary>
    public Dictionary<int, CardUpgradeTable.Row.LevelData> m_LevelData;
    DamageUtils.Resistance m_DamageResistance;

	public CardDetails( CardAssetLinks.Card assets, CardTable.Row data, CardUpgradeTable.Row cardUpgradeData )
	{
		m_Assets = assets;
		m_Data = data;

        m_LevelData = new Dictionary<int, CardUpgradeTable.Row.LevelData>();
        // Each key must parse as an integer or int.Parse throws and construction fails; keys such
        // as "1" and "01" land on the same level, the later one overwriting.
        foreach(KeyValuePair<string, CardUpgradeTable.Row.LevelData> kvp in cardUpgradeData.levels)
        {
            int level = int.Parse(kvp.Key);
            m_LevelData[level] = cardUpgradeData.levels[kvp.Key];
        }

        // The three resistance columns are gathered once here into a single value that
        // DamageResistance returns.
        m_DamageResistance = new DamageUtils.Resistance();
        m_DamageResistance.m_FireResist = data.fire_resistance;
        m_DamageResistance.m_IceResist = data.ice_resistance;
        m_DamageResistance.m_PoisonResist = data.poison_resistance;
	}

    public int Id
	{
        get { return m_Data.card_id; }
	}

    public bool Enabled
	{
		get { return m_Data.enabled; }
	}
    
	public string DisplayName
	{
		get { return m_Assets.m_DisplayName; }
	}

    public string DescriptionText
	{
		get { return m_Assets.m_DescriptionText; }
	}

	public float HealthBarHeight
	{
		get { return m_Assets.m_HealthBarHeight; }
	}

    public bool CanBeTargeted
	{
		get { return m_Assets.m_CanBeTargeted; }
	}

	public UnitControl.UnitPlacementOptions PlacementOptions
	{
		get { return m_Assets.m_PlacementOptions; }
	}

    public UnityEngine.Sprite Card
	{
		get { return m_Assets.m_Card; }
	}

	public UnityEngine.GameObject Prefab
	{
		get { return m_Assets.m_Prefab; }
	}

	public UnityEngine.GameObject PreviewPrefab
	{
		get
		{
			// Uses the preview prefab when one is set and otherwise the placement prefab, so a
			// card with only m_Prefab assigned still has a preview.
			return m_Assets.m_PreviewPrefab != null ?
				m_Assets.m_PreviewPrefab : m_Assets.m_Prefab;
		}
	}

    public int ManaCost
	{
		get { return m_Data.cost; }
	}

    public int WallDamage
    {
        get { return m_Data.wall_damage; }
    }

    public DamageUtils.Resistance DamageResistance
	{
        get { return m_DamageResistance; }
	}

	public Fix64 AttackCooldownTime
	{
		get { return m_Data.attack_cooldown_time; }
	}

    public Fix64 AttackRange
	{
		get { return m_Data.max_attack_range; }
	}

    public Fix64 MinAttackRange
	{
		get { return m_Data.min_attack_range; }
	}

    /// <summary>
    /// Returns zero whatever the card data holds.
    /// </summary>
    public Fix64 HealthDecayPerSecond
    {
        get { return Fix64.Zero; }
    }

    public Fix64 MoveSpeedMultiplier
	{
        get { return m_Data.move_speed_multiplier; }
	}

    public int Rarity
    {
        get { return m_Data.rarity;  }
    }

    public int CardType
    {
        get { return m_Data.card_type;  }
    }

    public bool AllowedInDeck
    {
        get { return m_Assets.m_CanGoInDeck; }
    }

    public BaseAICardScript AIScript
    {
        get { return m_Assets.m_AIScript; }
    }
    

    /// <summary>
    /// Maps card_type to a label, e.g. 2 gives "Building"; any value outside 0 to 3 gives
    /// "Unknown".
    /// </summary>
    public string CardTypeText
    {
        get
        {
            switch(CardType)
            {
                case CardTypeUnit: return "Troop";
                case CardTypeMagic: return "Magic";
                case CardTypeBuilding: return "Building";
                case CardTypeBlock: return "Block";
                default: return "Unknown";
            }
        }
    }

    public List<CardStat> VisibleStats
    {
        get
        {
            return m_Assets.m_visibleStats.Stats;
        }
    }

    /// <summary>
    /// Level 0 returns zero with no lookup; any other level missing from m_LevelData makes the
    /// dictionary indexer throw KeyNotFoundException.
    /// </summary>
    public Fix64 GetAttack(int atLevel)
    {
        if (atLevel == 0) return Fix64.Zero;
        return (Fix64)m_LevelData[atLevel].attack;
    }

    public Fix64 GetHitPoints(int atLevel)
    {
        if (atLevel == 0) return Fix64.Zero;
        return (Fix64)m_LevelData[atLevel].hit_points;
    }

    /// <summary>
    /// Same level-0 rule as GetAttack; Duration1 is returned without a cast.
    /// </summary>
    public Fix64 GetDuration_1(int atLevel)
    {
        if(atLevel == 0) return Fix64.Zero;
        return m_LevelData[atLevel].Duration1;
    }

    public Fix64 GetDuration_2(int atLevel)
    {
        if(atLevel == 0) return Fix64.Zero;
        return m_LevelData[atLevel].Duration2;
    }
}
