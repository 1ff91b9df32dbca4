/*
 * Indexes item rows parsed from a JSON array by item_id. Load must run before GetItem or ItemIds,
 * since both read the table it builds.
 */
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;

public class ItemTable
{
    private Dictionary<int, Row> m_Table;

    public ItemTable()
    {
    }

    public void Load(string jsonString)
    {
        fsSerializer serializer = new fsSerializer();
        List<Row> deserialized = new List<Row>();
        fsResult result = serializer.TryDeserialize(fsJsonParser.Parse(jsonString), ref deserialized);
        m_Table = new Dictionary<int, Row>();
        foreach (Row row in deserialized)
        {
            // If an item_id repeats, the last row read is kept.
            m_Table[row.item_id] = row;
        }
    }

    public Row GetItem(int itemId)
    {
        // An unknown id returns null rather than throwing.
        if (!m_Table.ContainsKey(itemId))
        {
            return null;
        }
        return m_Table[itemId];
    }

    public int[] ItemIds()
    {
        // Returns a new copy of the keys, in the dictionary's enumeration order.
        int[] keys = new int[m_Table.Keys.Count];
        m_Table.Keys.CopyTo(keys, 0);
        return keys;
    }

    public class Row
    {
        public int item_id;
        public string display_name;
        public string description;
        public int rarity;
    }
}
