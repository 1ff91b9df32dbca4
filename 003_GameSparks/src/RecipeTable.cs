/*
 * Indexes recipe rows from a JSON array by recipe_id. Load must run before GetRecipe or RecipeIds.
 */
using FullSerializer;
using System.Collections.Generic;
using UnityEngine;

public class RecipeTable
{
    private Dictionary<int, Row> m_Table;

    public RecipeTable()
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
            // If a recipe_id repeats, the last row read is kept.
            m_Table[row.recipe_id] = row;
        }
    }

    public Row GetRecipe(int recipeId)
    {
        // An unknown id returns null rather than throwing.
        if (!m_Table.ContainsKey(recipeId))
        {
            return null;
        }
        return m_Table[recipeId];
    }

    public int[] RecipeIds()
    {
        // Returns a new array of ids, in the dictionary's enumeration order.
        int[] keys = new int[m_Table.Keys.Count];
        m_Table.Keys.CopyTo(keys, 0);
        return keys;
    }

    public class Row
    {
        public int recipe_id;
        public int forge_item;
        /// <summary>
        /// Each string ingredient key maps to an int quantity.
        /// </summary>
        public Dictionary<string, int> ingredients;
    }
}
