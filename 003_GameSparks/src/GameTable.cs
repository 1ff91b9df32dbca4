/*
 * Holds the game's numeric tuning values. Load parses them from a JSON string with FullSerializer
 * and replaces the whole Data object.
 */
using FixMath.NET;
using FullSerializer;
using UnityEngine;

public class GameTable
{
    public GameTable()
    {
    }

    public void Load(string jsonString)
    {
        fsSerializer serializer = new fsSerializer();
        Data deserialized = new Data();
        // Fields whose keys are absent from the JSON keep their defaults: zero for ints and null
        // for the array.
        fsResult result = serializer.TryDeserialize(fsJsonParser.Parse(jsonString), ref deserialized);
        GameData = deserialized;
    }

    public Data GameData { get; private set; }

    public class Data
    {
        public int game_time;
        public int rush_period_time;
        public int rush_recharge_speed_multiplier;
        public int starting_mana;
        public int max_mana;
        public int base_unit_move_speed;
        public int block_recharge_time;
        public int mana_recharge_time;
        public int starting_player_hit_points;
        public int free_chest_stack_limit;
        public int special_brick_chest_progression;
        public int chest_opening_limit;
        public int[] special_block_schedule;
        public int mining_stamina_recharge_time;
        public int starting_mining_stamina;
        public int max_mining_stamina;

        public Fix64 base_unit_move_speed_fixed
        {
            // The value is stored in tenths and converted to fixed point, so 25 becomes 2.5.
            get { return (Fix64)base_unit_move_speed / (Fix64)10L; }
        }
    }
}
