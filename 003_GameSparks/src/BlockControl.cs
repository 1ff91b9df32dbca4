/*
 * Loads 5x5 block formations from a JSON text asset and builds the 25-cell layouts that players
 * receive. In these layouts, -1 marks an empty cell and any other value is an index into
 * m_BlockDictionary. GenerateRandomFormation picks a formation with the supplied random source and
 * sometimes swaps one block for a mana block or a block drawn from the hand as a card. Card ids
 * and block types convert by a fixed offset, and InstantiateBlock turns a type and card into a
 * simulated Block with its four health-band visuals. Other classes reach it through the lazily
 * found s_Instance.
 */
using System;
using Boomlagoon.JSON;
using UnityEngine;
using System.Collections.Generic;
using FixMath.NET;

public class BlockControl : MonoBehaviour
{
    /// <summary>
    /// One formation template: m_Blocks holds 25 cells in row order, each -1 for empty or 0 for a
    /// plain block, and m_NumBlocks counts the non-empty cells.
    /// </summary>
    public class FormationData
    {
        public int m_NumBlocks;
        public int m_NumSpecials;
        public string m_FormationName = "Block";
        public int m_ChanceOfSpecials = 10;
        public int[] m_Blocks = new int[25];
    }
    [Serializable]
    public class BlockData
    {
        [Space][Header("Visuals")]
        public GameObject m_Prefab;
        public GameObject m_Prefab75;
        public GameObject m_Prefab50;
        public GameObject m_Prefab25;

        public GameObject m_PlacementPrefab;

        public bool m_DisableBlockShadow;

        [Space][Header("Destruction")]
        public GameObject m_DeathEffect;
        public GameObject m_DeathResidual;
        public int m_DeathResidualRadius;
        [Range(0.0f, 1.0f), Tooltip("How much defence this block offers, when AI is considering it")]
        public float m_AIDefenceFactor;

        [Space][Header("Audio")]
        public ISound m_DestroyedSound;
        public ISound m_DamagedSound;
		public ISound m_SpawnSound;

        public String m_BlockName = "BLOCK";

        [Space][Header("Gameplay")]
        public bool m_AllowInUserPlacedBlocks = true;
    }
    public GameObject m_BlockPrefab;
    /// <summary>
    /// Indexed by block type: GetBlockType returns a position in this list, and GetBlockData,
    /// InstantiateBlock and the formation layouts all use that position as the type.
    /// </summary>
    public List<BlockData> m_BlockDictionary = new List<BlockData>();
    private List<FormationData> m_Formations = new List<FormationData>();
    public TextAsset m_FormationConfig;
    public GameObject m_CannotPlaceBlockIndicatorObject;

    static BlockControl _Instance;

    /// <summary>
    /// -1 means no forced block; SetTestBlock sets a dictionary index that GenerateRandomFormation
    /// then places alone at the centre.
    /// </summary>
    private int m_TestBlockIndex = -1;

    public void LoadConfig()
    {
        m_Formations.Clear();

        // Expects a top-level blocks array whose entries carry name, numSpecials, chanceOfSpecials
        // and a layout string.
        JSONObject config = JSONObject.Parse(m_FormationConfig.text);
        JSONArray blocks = config.GetArray("blocks");

        for (int i = 0; i < blocks.Length; i++)
        {
            JSONValue block = blocks[i];

            FormationData data = new FormationData();
            data.m_FormationName = block.Obj.GetString("name");
            data.m_NumSpecials = (int)block.Obj.GetNumber("numSpecials");
            // GenerateRandomFormation compares this chance against a roll of 0-99.
            data.m_ChanceOfSpecials = (int)block.Obj.GetNumber("chanceOfSpecials");
            String blockstring = block.Obj.GetString("layout");

            // Line breaks and tabs become spaces so a layout can span several lines, and Trim
            // below strips them from each entry.
            blockstring = blockstring.Replace('\r', ' ');
            blockstring = blockstring.Replace('\n', ' ');
            blockstring = blockstring.Replace('\t', ' ');

            // Only the first 25 comma-separated entries are read, so a layout needs at least 25 of
            // them.
            String[] layoutCells = blockstring.Split(',');

            data.m_NumBlocks = 0;
            for (int a = 0; a < 25; a++)
            {
                string str = layoutCells[a].Trim();
				// Any entry other than 0 becomes a plain type-0 block; for example 0,1,0 gives
				// cells -1, 0, -1 and adds 1 to the count.
				bool isBlockCell = (str != "0");
                if (isBlockCell)
                {
                    data.m_Blocks[a] = 0;
                    data.m_NumBlocks++;
                }
                else
                {
                    data.m_Blocks[a] = -1;
                }
            }

            //add to all formations
            m_Formations.Add(data);
        }

        // With no formations from the config, two three-block fallbacks are added so random picks
        // still have something to choose. Indices 11, 12 and 13 make a horizontal line through the
        // centre, and 16, 12 and 8 make a diagonal through it.
        if (m_Formations.Count < 1) //Load up local default test formations.
        {
            FormationData data = new FormationData();
            for (int i = 0; i < 25; i++)
            {
                data.m_Blocks[i] = -1;
            }

            data.m_Blocks[11] = 0;
            data.m_Blocks[12] = 0;
            data.m_Blocks[13] = 0;
            data.m_NumBlocks = 3;
            data.m_NumSpecials = 1;
            data.m_ChanceOfSpecials = 10;

            m_Formations.Add(data);

            data = new FormationData();
            for (int i = 0; i < 25; i++)
            {
                data.m_Blocks[i] = -1;
            }

            data.m_Blocks[16] = 0;
            data.m_Blocks[12] = 0;
            data.m_Blocks[8] = 0;
            data.m_NumBlocks = 3;
            data.m_NumSpecials = 1;
            data.m_ChanceOfSpecials = 10;
            m_Formations.Add(data);
        }
    }

    public void SetTestBlock(string testBlockName)
    {
        m_TestBlockIndex = GetBlockType(testBlockName);
        if (m_TestBlockIndex == -1)
        {
            Debug.Log("Unknown Block: " + testBlockName);
        }
        else
        {
            Debug.Log("Forcing Block: " + testBlockName);
        }
    }

    public int[] GenerateRandomFormation(Hand fromHand, ref fgRandom randomSource)
    {
        // Cells use the same row order as FormationData.m_Blocks; index 12 is the centre of the
        // grid.
        int[] blocks = new int[25];

        //User requested block:        
        if (m_TestBlockIndex != -1)
        {
            //start by generating a blank zone, this make sure the environmental hazards still spawn on the edge of avaliable space
            for (int i = 0; i < 25; i++)
            {
                blocks[i] = -1;
            }

            //then enter our test block
            blocks[12] = m_TestBlockIndex;

            return blocks;
        }

        //No RNG present, so we can generate deterministic default blocks
        if (randomSource == null)
        {
            //start by generating a blank zone, this make sure the environmental hazards still spawn on the edge of avaliable space
            for (int i = 0; i < 25; i++)
            {
                blocks[i] = -1;
            }

            //then enter our test block
            blocks[12] = 0;

            return blocks;
        }

        //pick a formation from our config
        int formationId = randomSource.NextInt(0, m_Formations.Count);
        FormationData selectedFormation = m_Formations[formationId];

        //copy the block formation
        blocks = (int[])selectedFormation.m_Blocks.Clone();

        //determine which blocks replace it in special formations        
        if (randomSource.NextInt(0, 100) <= selectedFormation.m_ChanceOfSpecials)
        {
            // chosenBlock counts down over non-empty cells in index order, and the cell where it
            // reaches zero is replaced. With three blocks and a roll of 2, the second block cell
            // is swapped.
            int chosenBlock = randomSource.NextInt(1, selectedFormation.m_NumBlocks);

            for (int i = 0; i < 25; i++)
            {
                if (blocks[i] >= 0)
                {
                    chosenBlock--;
                    if (chosenBlock == 0)
                    {
                        // A due special block becomes the mana block and advances the match's
                        // sequence; otherwise a card drawn from the hand is turned into a block
                        // type.
                        if (VsMatch.Instance.IsSpecialBlockDue()) //Are we in a special block encounter? If so... use a deck block prioritisation
                        {
                            VsMatch.Instance.AdvanceSpecialBlockSequence();
                            blocks[i] = GetBlockType("ManaBlock");
                        }
                        else
                        {
                            //pull a block out of the deck, pass back the ID for tracking
                            int blockCardId = fromHand.DrawBlockCard(ref randomSource);
                            int blockType = GetBlockTypeFromCardId(blockCardId);

                            blocks[i] = blockType;
                        }
                    }
                }
            }
        }

        return blocks;
    }

    private int PickRandomMagicBlock(Deck fromDeck, ref fgRandom randomSource)
    {
        if (fromDeck == null)
            return 0;

        return 0;
    }

    /// <summary>
    /// Found with FindObjectOfType on first use and cached; while no BlockControl exists, it stays
    /// null and each access searches again.
    /// </summary>
    public static BlockControl s_Instance
    {
        get 
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<BlockControl>();
            }

            return _Instance;
        }
    }

    public BlockData GetBlockData(int type)
    {
        return m_BlockDictionary[type];
    }

    public bool LoadBlockData()
    {
        return false;
    }

    public int GetCardIdForBlockType(int blockType)
    {
        // Types and block card ids differ by Identifiers.BlockCardId_Begin; type 3 maps to that
        // base plus 3, and GetBlockTypeFromCardId subtracts it back.
        int blockCardId = blockType + Identifiers.BlockCardId_Begin;

        return blockCardId;
    }
    public int GetBlockTypeFromCardId(int blockCardId)
    {
        int blockType = blockCardId - Identifiers.BlockCardId_Begin;

        return blockType;
    }

    public Block InstantiateBlock(Deck.Card card, int type)
    {
        //This is a dummy object for deterministic simulation.
        GameObject blockObj = GameManager.s_Instance.m_Simulation.Spawn(m_BlockPrefab, FixVector3.Zero, Quaternion.identity);

        //the UnityGameObject in the above dummy will handle rendering, we instantiate our real instance inside to allow for data separation.
        Block block = blockObj.GetComponent<Block>();
        block.m_Type = type;

        // Each health-band visual is a fresh copy of the type's prefab, parented at the block's
        // origin. Only the full-health copy stays active, matching what SetVisual picks at full
        // health.
        block.m_Visual100 = Instantiate(m_BlockDictionary[type].m_Prefab);
        block.m_Visual100.transform.SetParent(block.transform);
        block.m_Visual100.transform.localPosition = Vector3.zero;

        block.m_Visual75 = Instantiate(m_BlockDictionary[type].m_Prefab75);
        block.m_Visual75.transform.SetParent(block.transform);
        block.m_Visual75.transform.localPosition = Vector3.zero;
        block.m_Visual75.SetActive(false);

        block.m_Visual50 = Instantiate(m_BlockDictionary[type].m_Prefab50);
        block.m_Visual50.transform.SetParent(block.transform);
        block.m_Visual50.transform.localPosition = Vector3.zero;
        block.m_Visual50.SetActive(false);

        block.m_Visual25 = Instantiate(m_BlockDictionary[type].m_Prefab25);
        block.m_Visual25.transform.SetParent(block.transform);
        block.m_Visual25.transform.localPosition = Vector3.zero;
        block.m_Visual25.SetActive(false);

        block.m_DestroyedSound = m_BlockDictionary[type].m_DestroyedSound;
        block.m_DamagedSound = m_BlockDictionary[type].m_DamagedSound;
        block.m_SpawnSound = m_BlockDictionary[type].m_SpawnSound;

        // Health starts full at the card's hit points.
        block.m_MaxHealth = card.HitPoints;
        block.m_Health = block.m_MaxHealth;

        block.m_DisableBlockShadow = m_BlockDictionary[type].m_DisableBlockShadow;
        block.m_AIDefenceFactor = m_BlockDictionary[type].m_AIDefenceFactor;
        block.m_Card = card;

        return block;
    }

    public int GetBlockType(string name)
    {
        // Linear search by name: with duplicate names the first index wins, and an unknown name
        // gives -1.
        for (int i = 0; i < m_BlockDictionary.Count; i++)
        {
            if (m_BlockDictionary[i].m_BlockName == name)
            {
                return i;
            }
        }

        return -1;
    }
}
