/*
 * Turns a JSON array of card rows into a lookup of cards by id, converting scaled integer columns
 * into Fix64 values. Load parses the text with FullSerializer into SerializedRow objects, builds
 * one Row from each and keys it by card_id. GetCard and CardIds read that dictionary afterwards,
 * so Load must run before either of them is called.
 */
using System.Collections.Generic;
using FullSerializer;
using FixMath.NET;

public class CardTable
{
    /// <summary>
    /// Raw shape of one JSON row: every numeric column is an integer, and fractional values are
    /// stored scaled up.
    /// </summary>
    public class SerializedRow
    {
        public int card_id;
        public bool enabled;
        public int card_type;
        public int rarity;
        public int cost;       
        public int attack_cooldown_time;
        public int min_attack_range;
        public int max_attack_range;
        public int move_speed_multiplier;
        public int deploy_time;
        public int wall_damage;
        public int fire_resistance;
        public int ice_resistance;
        public int poison_resistance;
    }

    public class Row 
    {
        public int card_id;
        public bool enabled;
        public int card_type;
        public int rarity;
        public int cost;

        public Fix64 attack_cooldown_time;

        public Fix64 min_attack_range;
        public Fix64 max_attack_range;

        public Fix64 move_speed_multiplier;
        public int deploy_time;

        public int wall_damage;

        public Fix64 fire_resistance;
        public Fix64 ice_resistance;
        public Fix64 poison_resistance;

        public Row(SerializedRow src)
        {
            card_id = src.card_id;
            enabled = src.enabled;
            card_type = src.card_type;
            rarity = src.rarity;
            cost = src.cost;

            // Stored in thousandths, so 1500 becomes 1.5.
            attack_cooldown_time = (Fix64)src.attack_cooldown_time / (Fix64)1000;

            // Ranges are stored in tenths, so 45 becomes 4.5.
            min_attack_range = (Fix64)src.min_attack_range / (Fix64)10;
            max_attack_range = (Fix64)src.max_attack_range / (Fix64)10;

            // Stored as a percentage, so 150 becomes 1.5.
            move_speed_multiplier = (Fix64)src.move_speed_multiplier / (Fix64)100;
            deploy_time = src.deploy_time;

            wall_damage = src.wall_damage;

            // Resistances are percentages too, so 25 becomes 0.25.
            fire_resistance = (Fix64)src.fire_resistance / (Fix64)100;
            ice_resistance = (Fix64)src.ice_resistance / (Fix64)100;
            poison_resistance = (Fix64)src.poison_resistance / (Fix64)100;
        }
    }

    public Dictionary<int, Row> m_Table;

    public CardTable()
    {
    }

    public void Load(string jsonString)
	{
		var serializer = new fsSerializer();
		var o = new List<SerializedRow>();
		fsResult r = serializer.TryDeserialize(fsJsonParser.Parse(jsonString), ref o);

		// Each Load builds a new dictionary that replaces any earlier table; when a card_id
		// repeats, the last row read is kept.
		m_Table = new Dictionary<int, Row>();
		foreach (var row in o) 
		{
            m_Table[row.card_id] = new Row(row);
		}
	}

    /// <summary>
    /// Returns null for an unknown id instead of throwing.
    /// </summary>
    public Row GetCard(int cardId)
    {
        if(!m_Table.ContainsKey(cardId))
            return null;

        return m_Table[cardId];
    }

    public int[] CardIds()
    {
        int[] ids = new int[m_Table.Keys.Count];
        m_Table.Keys.CopyTo(ids, 0);
        return ids;
    }
}
