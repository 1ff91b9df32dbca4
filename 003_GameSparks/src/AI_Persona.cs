using System;
using GameSparks.Core;
using UnityEngine;

// Personalities and difficulty of a particular AI
[CreateAssetMenu(fileName = "AI_Persona", menuName = "AI/Personas/AI_Persona")]
public class AI_Persona : ScriptableObject
{
    [Header("Id")]
    [Tooltip("Identifier for this Persona (7000 - 7999)")]
    public int m_PersonaId;
    [Tooltip("Name shown to player when vs this AI. Leave empty for a random name")]
    public string m_DisplayName;

    // NOTE: If any of the following fields are added to from GameSparks then this scriptable object needs to be recreated in editor.
    [Header("Difficulty")]
    [Tooltip("Player starts with this many hitpoints, use to handicap/fix tutorial")]
    public int m_StartingHitpoints;
    [Tooltip("Delay after making any move before considering another move.")]
    public RangedFloat m_MoveSnoozeRange = new RangedFloat(0.1f, 1.0f);
    [Tooltip("Delay between being able to place blocks and actually placing blocks")]
    public RangedFloat m_BlockSnoozeRange = new RangedFloat(0.25f, 1.0f);
    [Tooltip("Delay between being able to place unit and actually placing units")]
    public RangedFloat m_UnitSnoozeRange = new RangedFloat(0.25f, 1.0f);
    [Tooltip("How many units the AI is allowed to have on the board.")]
    public int m_MaxLiveUnits;
    /// <summary>
    /// Weights are relative, not percentages; the default holds a single lane weight of 0.
    /// </summary>
    [Tooltip("Chance weight of playing each lane. first is the highest priority lane, second is second highest priority lane etc.")]
    public int[] m_LanePlayChance = new int[1];
    [Tooltip("How ai chooses to place blocks")]
    public BlockStrategy m_BlockStrategy = BlockStrategy.BasedOnThreat;
    
    public enum BlockStrategy
    {
        Random,
        BasedOnThreat
    };
    
    [Header("Deck")]
    [Tooltip("AI Card Levels will be average players card level +/- random in this range")]
    public RangedInt m_CardLevelRange = new RangedInt(-1, 1);
    [Tooltip("AI will select this many magic cards for its deck")]
    public RangedInt m_MagicCardsCount = new RangedInt(0, 3);
    [Tooltip("Cards that are available to the AI. Leave empty for default selection")]
    public int[] m_ForcedDeckCards;

    [Header("Personality")]
    [Tooltip("How aggressive this AI is with units, 0 for only defensive play, 1 for only offensive play")]
    [Range(0.0f, 1.0f)]
    public float m_UnitAggression;

    [Header("Taunting")]
    [Tooltip("Chance out of 100 of taunting when hurt")]
    public int m_ChanceOfHurtTaunt;
    [Tooltip("Which taunts to use when hurt")]
    public int[] m_HurtTaunts;
    [Tooltip("Chance out of 100 of taunting when scoring")]
    public int m_ChanceOfScoreTaunt;
    [Tooltip("Which taunts to use when scoring")]
    public int[] m_ScoreTaunts;

    [Tooltip("Current SkillRating for this Persona")]
    public int m_SkillRating = 1000;
    [Tooltip("Name for this persona. Note: Only for Dev - Not shown to player.")]
    public string m_PersonaName = string.Empty;

    // Helper function, allows for letting gamesparks override code defaults
    RangedFloat GetRangedFloat(GSData data, string name)
    {
        GSData a = data.GetGSData(name);
        if (a == null)
        {
            return new RangedFloat(1.0f, 2.0f);
        }
        // A present object missing one key falls back to 1.0, so {"min":0.5} gives a range of 0.5
        // to 1.0, unlike the 1.0 to 2.0 used when the whole object is absent.
        return new RangedFloat(a.GetFloat("min") ?? 1.0f, a.GetFloat("max") ?? 1.0f);
    }
    // Helper function, allows for letting gamesparks override code defaults
    RangedInt GetRangedInt(GSData data, string name)
    {
        GSData a = data.GetGSData(name);
        if (a == null)
        {
            return new RangedInt(1, 2);
        }
        // Same rule as the float version: a missing "min" or "max" becomes 1, while an absent
        // object gives 1 to 2.
        return new RangedInt(a.GetInt("min") ?? 1, a.GetInt("max") ?? 1);
    }

    // Load personality data from Gamesparks if possible, defaulting to the values in this class if not.
    public void LoadFromGameSparks(GSData data)
    {
        // Display name is always replaced with a random one here, ignoring any value set in the
        // asset. Random.Range(0, 100) yields 0..99, so values 51..99 (49 of 100) pick a name from
        // the list and the rest a guest name.
        m_DisplayName = PlayerAINames.GetRandomName((UnityEngine.Random.Range(0, 100) > 50) ? PlayerAINames.Type.FromNameList : PlayerAINames.Type.RandomGuestName);

        // General
        m_PersonaId = data.GetInt("persona_id") ?? 0;
        m_PersonaName = data.GetString("name");
        // A missing "skill" yields 0 rather than the 1000 default.
        m_SkillRating = data.GetInt("skill") ?? 0;
        m_StartingHitpoints = data.GetInt("start_hp") ?? 0;
        m_MoveSnoozeRange = GetRangedFloat(data, "move_snooze");
        m_BlockSnoozeRange = GetRangedFloat(data, "block_snooze");
        m_UnitSnoozeRange = GetRangedFloat(data, "unit_snooze");
        // The list is copied to a new array, replacing the asset default; its order sets lane
        // priority, first being highest.
        m_LanePlayChance = data.GetIntList("lane_chance").ToArray();
        m_MaxLiveUnits = data.GetInt("max_live_units") ?? 0;
        // A missing "block_strategy" keeps the current value. Values 0 and 1 map to Random and
        // BasedOnThreat in declaration order.
        m_BlockStrategy = (BlockStrategy)(data.GetInt("block_strategy") ?? (int)m_BlockStrategy);

        // Deck
        m_CardLevelRange = GetRangedInt(data, "card_level");
        m_MagicCardsCount = GetRangedInt(data, "magic_cards");
        // An empty list keeps the default card selection, per the field's tooltip.
        m_ForcedDeckCards = data.GetIntList("forced_deck").ToArray();

        // Personality
        m_UnitAggression = data.GetFloat("aggression") ?? 0.0f;
        m_ChanceOfHurtTaunt = data.GetInt("hurt_taunt_chance") ?? 0;
        m_HurtTaunts = data.GetIntList("hurt_taunts").ToArray();
        m_ChanceOfScoreTaunt = data.GetInt("score_taunt_chance") ?? 0;
        m_ScoreTaunts = data.GetIntList("score_taunts").ToArray();
    }
}
