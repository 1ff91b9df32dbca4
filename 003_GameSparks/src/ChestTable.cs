using System.Collections.Generic;
using FullSerializer;

public class ChestTable
{
    public class Row
    {
        public struct CurrencyReward
        {
            public int min;
            public int max;
        }

        // ID of chest
        public int chest_id = 0;

        // Time in seconds to open chest
        public int opening_time = 0;

        // Currency cost to open chest via timer speedup
        public float opening_cost = 0;

        // Currency rewards when chest opened
        public Dictionary<string, CurrencyReward> currency_rewards;

        // Gacha ids and counts
        public Dictionary<string, int> gachas;
    }

    private Dictionary<int, Row> m_Table;

    public ChestTable()
    {}

    /// <summary>
    /// Later rows with the same chest_id overwrite earlier ones.
    /// </summary>
    public void Load(string jsonString)
    {
        var serializer = new fsSerializer();
        var rows = new List<Row>();
        fsResult r = serializer.TryDeserialize(fsJsonParser.Parse(jsonString), ref rows);

        m_Table = new Dictionary<int, Row>();
        foreach (var row in rows) 
        {
            m_Table[row.chest_id] = row;
        }
    }

    /// <summary>
    /// Returns null both before any load and for an unknown id.
    /// </summary>
    public Row GetChest(int chestId)
	{
        if(m_Table == null)
            return null;

        Row row = null;
        m_Table.TryGetValue(chestId, out row);

		return row;
	}
}
