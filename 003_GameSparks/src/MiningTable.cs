/*
 * Parses mining settings from JSON with FullSerializer into a Data object, which each call to Load
 * replaces.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MiningTable
{
    public MiningTable()
    {
    }

    public void Load(string jsonString)
    {
        fsSerializer serializer = new fsSerializer();
        MiningTable.Data deserialized = new MiningTable.Data();
        fsResult result = serializer.TryDeserialize(fsJsonParser.Parse(jsonString), ref deserialized);
        MiningData = deserialized;
    }

    public Data MiningData { get; private set; }

    public class Data
    {
        /// <summary>
        /// These starting values stay in place when the JSON leaves out the key.
        /// </summary>
        public int map_id = 9000;
        public int width = -1;
        public int depth = -1;
        public int reset_time_hours = -1;
        /// <summary>
        /// Block settings, keyed by int block type.
        /// </summary>
        public Dictionary<int, MiningTable.Data.Block> block_types = new Dictionary<int, MiningTable.Data.Block>();

        [Serializable]
        public class Reward
        {
            public string name;
            public int amount;
        }

        /// <summary>
        /// Block is a struct, so reading it from block_types gives a copy. Changing that copy
        /// leaves the table as it was.
        /// </summary>
        [Serializable]
        public struct Block
        {
            public MiningTable.Data.Reward reward;
            public int spawn_chance;
            public int stamina_cost;
        }
    }
}
