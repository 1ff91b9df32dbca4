using System.Collections.Generic;
using FullSerializer;

public class ArenaTable
{
    public class Row
    {
        public struct CurrencyAmount
        {
            public int coins;    // soft currency
            public int gems;    // premium currency
        };

        public struct MinMax
        {
            public int min;
            public int max;
        };

        public int arena_id;

        // Cards unlocked when arena unlocked
        public int[] card_unlocks;

        // Arena unlocked after X victories in prev arena
        public int complete_requirement;

        // Cost for player to enter arena
        public CurrencyAmount entry_cost_currency;

        // Reward given for winning arena
        public CurrencyAmount win_reward_currency;

        // XP awarded after a match
        public MinMax win_arena_xp;
        public MinMax lose_arena_xp;

        // Only unlockable by purchase
        public bool is_hidden;
    }

    private Dictionary<int, Row> m_Table;

    public ArenaTable()
    {}

    /// <summary>
    /// Replaces the whole table on every load. When two rows share an arena_id the later one wins.
    /// The deserialize result is not checked, so bad JSON leaves the table empty.
    /// </summary>
    public void Load(string jsonString)
    {
        var serializer = new fsSerializer();
        var o = new List<Row>();
        fsResult r = serializer.TryDeserialize(fsJsonParser.Parse(jsonString), ref o);

        m_Table = new Dictionary<int, Row>();
        foreach (Row rowData in o) 
        {
            m_Table[rowData.arena_id] = rowData;
        }
    }

    /// <summary>
    /// Returns null for an unknown id rather than throwing.
    /// </summary>
    public Row GetArena(int arenaId)
    {
        if(!m_Table.ContainsKey(arenaId))
            return null;

        return m_Table[arenaId];
    }

    /// <summary>
    /// Ids come back in dictionary order, which is not guaranteed to be sorted.
    /// </summary>
    public int[] ArenaIds()
    {
        int[] ids = new int[m_Table.Keys.Count];
        m_Table.Keys.CopyTo(ids, 0);
        return ids;
    }
}
