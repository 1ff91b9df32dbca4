/*
 * Holds per-card upgrade data read from JSON, keyed by card_id, with each card's levels keyed by
 * level as a string. Load replaces the whole table, and the getters read it afterwards.
 */
using FullSerializer;
using System.Collections.Generic;
using FixMath.NET;

public class CardUpgradeTable
{
    public class Row
    {
		public class LevelData 
		{
			public Dictionary<string, int> currency_cost;
			public Dictionary<string, int> item_cost;
			public int attack;
			public int hit_points;
			public int duration_1;
			public int duration_2;

			/// <summary>
			/// A missing cost map or currency id yields 0, so a missing entry reads as free.
			/// </summary>
			public int CurrencyCost(string currencyId) 
			{
				if (currency_cost == null || !currency_cost.ContainsKey(currencyId))
					return 0;
				return currency_cost [currencyId];
			}

			/// <summary>
			/// Item keys in the JSON are strings, so the id is turned into text first: 7 looks up
			/// "7".
			/// </summary>
			public int ItemCost(int itemId)
			{
				var itemKey = itemId.ToString();
				if (item_cost == null || !item_cost.ContainsKey(itemKey))
					return 0;
				return item_cost [itemKey];
			}

			/// <summary>
			/// Durations are stored in thousandths, so 2500 gives 2.5.
			/// </summary>
			public Fix64 Duration1
			{
				get { return (Fix64)duration_1 / (Fix64)1000; }
			}
			public Fix64 Duration2
			{
				get { return (Fix64)duration_2 / (Fix64)1000; }
			}
		}

		// ID of the card
		public int card_id;

		// Level as key value
		public Dictionary<string, LevelData> levels;
    }

	private Dictionary<int, Row> m_Table;

    public CardUpgradeTable()
    {}

    public void Load(string jsonString)
	{
		var serializer = new fsSerializer();
		var rows = new List<Row>();
		fsResult r = serializer.TryDeserialize(fsJsonParser.Parse(jsonString), ref rows);

		// When a card_id repeats, the last row read is kept.
		m_Table = new Dictionary<int, Row>();
		foreach (var row in rows) {
			m_Table [row.card_id] = row;
		}
	}

	public Row GetCard(int cardId)
	{
        if(!m_Table.ContainsKey(cardId))
            return null;

		return m_Table [cardId];
	}

    public int[] CardIds()
    {
        int[] ids = new int[m_Table.Keys.Count];
        m_Table.Keys.CopyTo(ids, 0);
        return ids;
    }
}
