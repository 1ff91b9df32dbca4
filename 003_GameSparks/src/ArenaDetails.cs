/*
 * Wraps one arena table row and its matching asset-link entry as a read-only view: gameplay
 * numbers come from the row, while name, sprite and background prefab come from the assets.
 */
using UnityEngine;

public class ArenaDetails
{
    private ArenaTable.Row m_Data;
    private ArenaAssetLinks.Item m_Assets;

    /// <summary>
    /// Neither argument is checked, and every property dereferences one of them, so both must be
    /// non-null.
    /// </summary>
    public ArenaDetails(ArenaTable.Row data, ArenaAssetLinks.Item assets)
    {
        m_Data = data;
        m_Assets = assets;
    }

    public string Name { get { return m_Assets.m_DisplayName; } }
    public int ArenaId { get { return m_Data.arena_id; } }
    /// <summary>
    /// Entry cost and win reward expose only the coins part of each currency field.
    /// </summary>
    public int CostOfEntry { get { return m_Data.entry_cost_currency.coins; } }
    public int RewardForWin { get { return m_Data.win_reward_currency.coins; } }
    public Sprite PreviewImage { get { return m_Assets.m_PreviewImage; } }
    public int RequiredArenaXPToComplete { get { return m_Data.complete_requirement; } }
    public int ArenaXPGainForWinMin { get { return m_Data.win_arena_xp.min; } }
    public int ArenaXPGainForWinMax { get { return m_Data.win_arena_xp.max; } }
    public int ArenaXPLoseForLossMin { get { return m_Data.lose_arena_xp.min; } }
    public int ArenaXPLoseForLossMax { get { return m_Data.lose_arena_xp.max; } }
    public int[] UnlockCardIds { get { return m_Data.card_unlocks; } }
    public bool IsHidden { get { return m_Data.is_hidden; } }
    public GameObject BackgroundPrefab { get { return m_Assets.m_BackgroundPrefab; } }

}
