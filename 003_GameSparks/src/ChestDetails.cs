/*
 * Combines one chest table row with its asset entry: Id, name and sprites come from the asset
 * entry, while currency rewards, opening cost and item count come from the table row. Nothing is
 * cached, so each getter reads the current row or entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChestDetails
{
    ChestTable.Row m_data;
    ChestAssetLinks.Item m_Assets;

    public ChestDetails(ChestTable.Row data, ChestAssetLinks.Item assets)
    {
        m_data = data;
        m_Assets = assets;
    }

    /// <summary>
    /// Read from the asset entry; the table row is not consulted for the id.
    /// </summary>
    public int Id
    {
        get { return m_Assets.m_Id; }
    }

    public Sprite SpriteFront
    {
        get { return m_Assets.m_SpriteFront; }
    }

    public Sprite SpriteFrontOpen
    {
        get { return m_Assets.m_SpriteFrontOpen; }
    }

    public Sprite SpriteSide
    {
        get { return m_Assets.m_SpriteSide; }
    }

    public Sprite SpriteSideOpen
    {
        get { return m_Assets.m_SpriteSideOpen; }
    }

    public Sprite[] SpritesSideOpenAnim
    {
        get { return m_Assets.m_SpritesSideOpenAnim; }
    }
    
    public string Name
    {
        get { return m_Assets.m_DisplayName; }
    }
    
    /// <summary>
    /// Looks up the reward entry under Constants.CoinId; GemRewards does the same with
    /// Constants.GemsId.
    /// </summary>
    public ChestTable.Row.CurrencyReward CoinRewards
    {
        get { return m_data.currency_rewards[Constants.CoinId]; }
    }

    public ChestTable.Row.CurrencyReward GemRewards
    {
        get { return m_data.currency_rewards[Constants.GemsId]; }
    }

    public float OpeningCost
    {
        get { return m_data.opening_cost; }
    }

    public int ItemCount
    {
        get
        {
            // Sums the counts in gachas, e.g. entries of 3 and 2 give 5; an empty gachas yields 0,
            // since new int() is 0.
            int count = new int();
            foreach(KeyValuePair<string,int> pair in m_data.gachas)
                count += pair.Value;

            return count;
        }
    }
}
