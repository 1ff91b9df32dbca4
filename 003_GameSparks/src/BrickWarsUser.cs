using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;
using TMPro;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Boomlagoon.JSON;

public class BrickWarsUser 
{
    public struct Chest
    {
        public int ChestId;
        public long UnlockTime;
        public long TotalOpeningTime;

        public Chest(int id, long unlockTime, long totalOpeningTime)
        {
            ChestId = id;
            UnlockTime = unlockTime;
            TotalOpeningTime = totalOpeningTime;
        }
    }

    public class Item
    {
        public int m_ItemId = 0;
        public int m_ItemCount = 0;

        public Item(int id, int count)
        {
            m_ItemId = id;
            m_ItemCount = count;
        }
    }

    public class MiningBlock
    {
        public int spawn_chance = 0; // Chance for the block to spawn
        public int stamina_cost = 0; // Amount of stamina that must be expended for the cell

        public MiningBlock()
        {
        }

        public MiningBlock(int spawnChance, int staminaCost)
        {
            spawn_chance = spawnChance;
            stamina_cost = staminaCost;
        }
    }

    public class MiningMapDetails
    {
        public int m_Width = 0;
        public int m_Depth = 0;
        public int m_BaseSeed = 0;

        public DateTime m_ExpiryTime;

        public HashSet<int> m_MinedCells = new HashSet<int>(); // Cells that were already mined for this user
        public int[] m_MinedCellsArray = new int[0];

        // Each blocktype defines different blocks that can be mined and the chance for that block to spawn
        public Dictionary<int, MiningBlock> m_BlockTypes = new Dictionary<int, MiningBlock>();

        /// <summary>
        /// Provide a default test map for testing
        /// </summary>
        public MiningMapDetails()
        {
            m_Width = 10;
            m_Depth = 10;
            m_BaseSeed = 42;

            m_MinedCells.Add(3);
            m_MinedCellsArray = new[] { 3 };

            m_ExpiryTime = (DateTime.UtcNow + new TimeSpan(0, 5, 0));

            m_BlockTypes[0] = new MiningBlock(80, 1);
            m_BlockTypes[1] = new MiningBlock(20, 2);
            m_BlockTypes[2] = new MiningBlock(20, 3);
        }
    }

    public enum ChestSlotState
    {
        Empty,      // No chest is in this slot
        Locked,     // Chest needs to be unlocked
        Unlocking,  // Chest is unlocking
        ReadyToOpen // Chest is ready to be opened
    }

    // Used when there are changes to inventory
    public delegate void InventoryItemChanged(Item item);

    // Used when user data is changed or updated
    public delegate void InvokeChangedCallback();
    public delegate void UserDataChanged(BrickWarsUser user);
    public event UserDataChanged OnDetailsChanged;
    public event UserDataChanged OnBankChanged;
    public event UserDataChanged OnChestsChanged;
    public event UserDataChanged OnInventoryChanged;
    public event UserDataChanged OnDeckChanged;
    public event UserDataChanged OnMiningMapChanged;
    public event UserDataChanged OnMiningStateChanged;

    static BrickWarsUser s_LocalUser = null;

    /// <summary>
    /// Lazily creates the single shared user on first call; this is not guarded for concurrent
    /// callers.
    /// </summary>
    public static BrickWarsUser GetLocalUser()
    {
        if (s_LocalUser == null)
        {
            s_LocalUser = new BrickWarsUser();
        }
        return s_LocalUser;
    }

    public BrickWarsUser()
    {
        // Every instance subscribes to the backend events and never unsubscribes, so extra
        // instances keep receiving updates.
        Backend.OnUserDetailsUpdated += OnUserDetailsUpdated;
        Backend.OnUserBankUpdated += OnUserBankUpdated;
        Backend.OnUserChestsUpdated += OnUserChestsUpdated;
        Backend.OnUserInventoryUpdated += OnUserInventoryUpdated;
        Backend.OnUserDecksUpdated += OnUserDecksUpdated;
        Backend.OnUserMiningMapUpdated += OnUserMiningMapUpdated;
        Backend.OnUserMiningStateUpdated += OnUserMiningStateUpdated;

        // Default values
        DisplayName = String.Empty;
        AvatarId = 7000;
    }

    public void InvokeDetailsChanged()
    {
        if (OnDetailsChanged != null)
        {
            // Tell everyone else that they need to update
            OnDetailsChanged(this);
        }
    }

    public void InvokeBankChanged()
    {
        if (OnBankChanged != null)
        {
            // Tell everyone else that they need to update
            OnBankChanged(this);
        }
    }

    public void InvokeChestsChanged()
    {
        if (OnChestsChanged != null)
        {
            // Tell everyone else that they need to update
            OnChestsChanged(this);
        }
    }

    public void InvokeInventoryChanged()
    {
        if (OnInventoryChanged != null)
        {
            // Tell everyone else that they need to update
            OnInventoryChanged(this);
        }
    }

    public void InvokeDeckChanged()
    {
        if (OnDeckChanged != null)
        {
            // Tell everyone else that they need to update
            OnDeckChanged(this);
        }
    }

    public void InvokeMiningMapChanged()
    {
        if (OnMiningMapChanged != null)
        {
            // Tell everyone else that they need to update
            OnMiningMapChanged(this);
        }
    }

    public void InvokeMiningStateChanged()
    {
        if (OnMiningStateChanged != null)
        {
            // Tell everyone else that they need to update
            OnMiningStateChanged(this);
        }
    }

    public int CoinBalance { get; private set; }
    public int GemBalance { get; private set; }
    /// <summary>
    /// Special blocks are kept as the inventory count of item 2999 rather than as a currency.
    /// </summary>
    public int SpecialBlocksBalance { get { return GetItemCount(Constants.ManaBlockInventoryId); } }

    public int CurrencyBalance(string currencyCode) {
        if (currencyCode == Constants.CoinId)
        {
            return CoinBalance;
        }

        if (currencyCode == Constants.GemsId)
        {
            return GemBalance;
        }

        // Unknown currency codes give 0 rather than an error.
        return 0;
    }

    private void OnUserBankUpdated(GSData data)
    {
        // A missing field sets the balance to 0 rather than keeping the old value; OnBankChanged
        // is not raised here.
        CoinBalance = data.GetInt(Constants.CoinId) ?? 0;
        GemBalance = data.GetInt(Constants.GemsId) ?? 0;
    }

    // Handle chests
    public void OnUserChestsUpdated(GSData data)
    {
        // Parse the data
        JSONObject chestData = JSONObject.Parse(data.JSON);

        // Using Boomlagoon, go through the json object for chests: { freeChests: {}, slotChests: {} }
        // Read the information into the map

        // Read free chests
        if (chestData.ContainsKey("freeChests"))
        {
            // Each list is replaced only when its key is present, so an update carrying just one
            // list leaves the other unchanged.
            m_FreeChests = ReadChestList(chestData.GetObject("freeChests"));
        }

        // Read slot chests
        if (chestData.ContainsKey("slotChests"))
        {
            m_SlotChests = ReadChestList(chestData.GetObject("slotChests"));
        }
    }

    // Read a list of chests by parsing json object
    //      Key = chest slot index 
    //      Value = { chest_id, opening_time, total_opening_time }
    static Dictionary<int, Chest> ReadChestList(JSONObject chestList)
    {
        // Return value
        Dictionary<int, Chest> chests = new Dictionary<int, Chest>();

        // Loop over all chests
        foreach(var kv in chestList)
        {
            /// Get the index of the chest from the key
            int index = int.Parse(kv.Key);

            // Get the database data
            var value = kv.Value.Obj;

            // If the free chest does not exist then assume it is empty
            if (value == null)
            {
                continue;
            }

            // Get the chest id
            int id = value.ContainsKey("chest_id") ? (int)value.GetNumber("chest_id") : 0;

            // Get the opening time of free chests
            long openingTime = value.ContainsKey("opening_time") ? (long)value.GetNumber("opening_time") : 0;

            // Get the total opening time for slot chests
            long totalOpeningTime = value.ContainsKey("total_opening_time") ? (long)value.GetNumber("total_opening_time") : 0;

            // Add the chest to the map
            chests[index] = new Chest(id, openingTime, totalOpeningTime);
        }

        return chests;
    }

    public int GetChestIdInSlot(int slotIndex)
    {
        if (!m_SlotChests.ContainsKey(slotIndex))
        {
            return 0;
        }

        // Get the chest type based on whether it is in a slot or is free
        Chest chest = m_SlotChests[slotIndex];

        return chest.ChestId;
    }

    public ChestSlotState GetChestSlotState(int slotIndex)
    {
        // If the slot is empty, then reutrn ChestSlotState.Empty
        if (!m_SlotChests.ContainsKey(slotIndex))
        {
            return ChestSlotState.Empty;
        }

        // Get the chest id shown within the slot
        var chest = m_SlotChests[slotIndex];

        // Check whether the chest id is not set, if so, then the slot is empty
        if (chest.ChestId == 0)
        {
            return ChestSlotState.Empty;
        }

        // If the unlock time is 0, that means the chest isn't unlocking and is in the locked state
        if (m_SlotChests[slotIndex].UnlockTime == 0)
        {
            return ChestSlotState.Locked;
        }

        // Check whether the chest is still unlocking or no longer locked
        // Get the current time
        DateTime now = Backend.ServerUTCDateTime;
        // Get the chest unlock time
        DateTime unlockTime = TimeUtil.FromUnixTimeSeconds(m_SlotChests[slotIndex].UnlockTime);

        // If the chest hasn't considered unlocked act as if it will unlock soon
        if (now < unlockTime)
        {
            return ChestSlotState.Unlocking;
        } 

        // If the chest is not locking, because it never was, or is unlocking and has been unlocked
        // return the ReadyToOpen state
        return ChestSlotState.ReadyToOpen;
    }

    public TimeSpan GetChestSlotTimeToUnlock(int slotIndex)
    {
        // If there is no chest in the slot, then we cannot obtain the unlock time
        if (!m_SlotChests.ContainsKey(slotIndex))
        {
            return new TimeSpan();
        }

        // Get the chest id shown within the slot
        var chest = m_SlotChests[slotIndex];

        // If the unlock time is 0, that means the chest isn't unlocking and is in the locked state
        // During this time, the TotalOpeningTime contains the unlock time
        if (chest.UnlockTime == 0)
        {
            // Get the unlock time datetime
            DateTime unlockTimeDiff = TimeUtil.FromUnixTimeSeconds(m_SlotChests[slotIndex].TotalOpeningTime);

            // Calculate the TimeSpan from the date time's offset from the epoch
            return unlockTimeDiff - TimeUtil.FromUnixTimeSeconds(0);
        }

        // If none of the conditions are hit above, then the time to unlock is current time - unlock time
        DateTime now = DateTime.UtcNow;

        // Convert the unlock time from epoch time to datetime
        DateTime unlockTime = TimeUtil.FromUnixTimeSeconds(m_SlotChests[slotIndex].UnlockTime);

        // Calculate the difference between now and unlock time
        TimeSpan diff = unlockTime - now; 

        // Return the timespan
        return diff;
    }

    // Most of the unlocking time calculations have been performed on the server.  
    // After a chest is put into the chest slot and the state is changed to 'Unlocking' we won't need to tick anything.
    // This function returns the gem cost to open the chest in the current slot provided
    // The cost is considered to be the remaining minutes this slot should be unlocked in
    public int GetChestSlotCostToOpenNow(int slotIndex)
    {
        if(!m_SlotChests.ContainsKey(slotIndex))
        {
            return 0;
        }

        // Get the remaining time till next unlock
        TimeSpan unlockTime = GetChestSlotTimeToUnlock(slotIndex);

        // Get the configuration for the current chest
        ChestDetails chestDetails = GlobalConfig.Instance.GetChestDetails(m_SlotChests[slotIndex].ChestId);

        // Can't find that chest, return free
        if (chestDetails == null)
        {
            return 0;
        }

        // Get the gem cost to open the chest per hour
        float costPerHour = chestDetails.OpeningCost; 

        // Find the number of hours remaining till unlock
        // each hour costs costPerHour gems
        float hoursRemaining = (float) unlockTime.TotalHours;

        // If unlocking is complete, then it's free to open
        if(hoursRemaining <= 0)
        {
            return 0; 
        }

        // Calculate the cost to open the chest now
        return Mathf.CeilToInt(costPerHour * hoursRemaining);
    }

    // The next time at which the next free chest will be ready to be opened
    public DateTime? NextFreeChestUnlockTime()
    {
        // Temp, find the minimum from the map of free chests
        long minTime = long.MaxValue;

        // Loop through the free chests
        foreach(var kv in m_FreeChests)
        {
            // Get the current free chest
            var chest = kv.Value;

            // If the unlock time is less than the current minimum unlock time set it
            // to the minimum time.
            if(chest.UnlockTime < minTime)
            {
                minTime = kv.Value.UnlockTime;
            }
        }

        // If we can't find any chests, return null
        if(minTime == long.MaxValue)
        {
            return null;
        }

        // Convert from server seconds to datetime
        return TimeUtil.FromUnixTimeSeconds(minTime);
    }

    // Create a new deck from the given deck index
    public Deck CreateDeck(int fromSlot)
    {
        // Get the card ids stored in the deck slot
        int[] cardIds = GetDeckCards(fromSlot);

        Deck deck = new Deck();
        deck.m_Cards = new List<Deck.Card>();

        // Now we need to find the cards for each card id
        foreach (int cardId in cardIds)
        {
            // Find the card details from this id using the global config
            CardDetails details = GlobalConfig.Instance.GetCardDetails(cardId);

            // Find the card level of this id using the current user's inventory
            int cardLevel = GetCardLevel(cardId);

            // Add a deck card from this data
            deck.m_Cards.Add(new Deck.Card(this, details, cardLevel));
        }

        return deck;
    }

    // Create the current deck from the currently selected deck slot
    public Deck CreateCurrentDeck()
    {
        return CreateDeck(GetCurrentDeckSlot());
    }

    // Will check if there are sufficient gold & stock to upgrade the card level
    // Return True if the card can be upgraded
    // Return False if gold or stock is insufficient
    public bool CanAffordCardUpgrade(Deck.Card card)
    {
        // Card can't be null and cannot have a level of 0
        if (card == null || card.Level == 0)
        {
            return false;
        }
        // Get the next card's level and get the appropriate row details
        int nextLevel = card.Level + 1;

        // If the next card level doesn't exist then the card cannot be upgraded
        if (!card.Details.m_LevelData.ContainsKey(nextLevel))
        {
            return false;
        }

        // Get the next-level upgrade data
        var upgradeData = card.Details.m_LevelData[nextLevel];

        // Check that the user has sufficient gold to upgrade
        foreach (var currencyCost in upgradeData.currency_cost)
        {
            // Currency codes other than coins and gems read as a balance of 0, so any positive
            // cost in them blocks the upgrade.
            if(CurrencyBalance(currencyCost.Key) < currencyCost.Value)
            {
                return false;
            }
        }

        // Check that the user has sufficient cards in stock to upgrade
        foreach (var itemCost in upgradeData.item_cost)
        {
            // Item cost keys are parsed as inventory ids; a non-numeric key throws.
            if(GetInventoryItemCountById(int.Parse(itemCost.Key)) < itemCost.Value)
            {
                return false;
            }
        }

        // If all these checks pass, the card can be upgraded
        return true;
    }

    // Return the array of cards in the current deck
    // Invalid ids are returned for empty slots
    // Cards can be empty if the slot hasn't been filled
    public int[] GetDeckCards(int deckSlot)
    {
        if (!m_Decks.ContainsKey(deckSlot))
        {
            Debug.LogWarning("No deck in this slot, returning default. You can ignore this warning if you did NOT start the game from the Bootstrap scene.");
            // This built-in deck is returned when the slot was never loaded from the server, so
            // callers always get a card list.
            return new[] { 1001, 1002, 1005, 1007, 1008, 1011, 1501, 1502, 1507 };
        }

        return m_Decks[deckSlot];   
    }

    public void SetDeckCards(int deckSlot, int[] cardIds)
    {
        m_Decks[deckSlot] = cardIds;
        // The deck is written to the slot given here, and the backend is told about the same slot.
        Backend.Instance.ChangeDeck(deckSlot, m_Decks[deckSlot], null);
    }

    // Get the current deck slot and set the current deck slot
    public int GetCurrentDeckSlot()
    {
        return m_CurrentDeckIndex;
    }

    public void SetCurrentDeckSlot(int slot)
    {
        m_CurrentDeckIndex = slot;
        Backend.Instance.ChangeDeckSlot(slot, null);
    }

    // Decks and inventory
    public int m_CurrentDeckIndex = 0; // Store the current deck index instead of the array index

    // Mapping of slot_index(int) -> Chest(id, openingTime) 
    public Dictionary<int, Chest> m_FreeChests = new Dictionary<int, Chest>();

    // Mapping of slot_index(int) -> Chest(chest, unlockTime, totalOpeningTime)
    public Dictionary<int, Chest> m_SlotChests = new Dictionary<int, Chest>();

    // Our decks, in the format { id -> int[] } 
    public Dictionary<int, int[]> m_Decks = new Dictionary<int, int[]>();

    // Our inventory, in the format { id -> count }
    public Dictionary<int, Item> m_Inventory = new Dictionary<int, Item>();


    private void OnUserDecksUpdated(GSData data)
    {
        // Parse the data
        JSONObject decksJson = JSONObject.Parse(data.JSON);

        // Decks are replaced wholesale on each update, so slots missing from the update disappear;
        // a duplicate slot key throws from Add.
        m_CurrentDeckIndex = (int)decksJson.GetNumber("selected_deck_index");

        // Fetch all of the decks
        m_Decks = new Dictionary<int, int[]>();

        // Attempt to read from decks
        JSONObject decks = decksJson.ContainsKey("decks") ? decksJson.GetObject("decks") : null;

        // Check if valid
        if (decks != null)
        {
            // Forearch deck Array
            foreach (var kv in decks)
            {
                // Fetch the deck as an array
                JSONArray deck = decks.GetArray(kv.Key);

                // Get the key
                int slotKey = Int32.Parse(kv.Key);

                // Register the key to the map
                m_Decks.Add(slotKey, new int[deck.Length]);

                // Assign the items to the cards, going through the json array and then casting
                // the number to an integer
                for (int i = 0; i < deck.Length; ++i)
                {
                    // JSON numbers arrive as doubles and are truncated to int card ids.
                    m_Decks[slotKey][i] = (int)deck[i].Number;
                }
            }
        }
    }

    #region Player stats
    public string DisplayName { get; private set; }
    public int AvatarId { get; private set; }
    public int CurrentLevel { get; private set; }
    public int CurrentXP { get; private set; }
    public int NextLevelXP { get; private set; }
    public int SkillRating { get; private set; }
    public string PlayerId { get; private set; }
    public int WinCount { get; private set; }
    public int LoseCount { get; private set; }
    public int DrawCount { get; private set; }
    public bool IsDeveloper { get; private set; }

    // Map of arena ids -> xp obtained in that arena
    Dictionary<int, int> m_CurrentArenaXP = new Dictionary<int, int>();

    // Array of arenas id's that we have completed by beating their 1v1 battle
    int[] m_CompletedArenas = new int[0];


    public int GetArenaXP(int arenaId)
    {
        if(!m_CurrentArenaXP.ContainsKey(arenaId))
        {
            return 0;
        }

        return m_CurrentArenaXP[arenaId];
    }

    public bool HasCompletedArena(int arenaId)
    {
        // Check the completed arenas to see if any match the given arena id
        foreach (var completedArenaId in m_CompletedArenas)
        {
            if (completedArenaId == arenaId)
            {
                return true;
            }
        }

        return false;
    }

    public bool HasUnlockedArena(int arenaId)
    {
        // Any other arena is unlocked if the preceding arena has been completed
        int preceedingArenaId = arenaId - 1;

        // The first arena is always unlocked
        if (preceedingArenaId < Identifiers.ArenaId_Begin)
        {
            return true;
        }

        foreach (var completedArenaId in m_CompletedArenas)
        {
            if (completedArenaId == preceedingArenaId)
            {
                return true;
            }
        }

        return false;
    }

    // Called when user details have been updated from the server
    private void OnUserDetailsUpdated(GSData data)
    {
        // Data sample: {"@class":".LogEventResponse","scriptData":{"elo":0,"random_name":false,"lose_count":0,"player_id":"<player id>","draw_count":0,"current_level":1,"avatar_id":7000,"current_xp":0,"next_level_xp":25,"current_arena_xp":{},"completed_arenas":[10001],"validUser":true,"is_developer":false,"win_count":0,"display_name":"Guest00000"},"scriptError":null,"requestId":"99","scriptName":"getPlayerData","durationMS":44}
        DisplayName = data.GetString("display_name");       
        AvatarId = data.GetInt("avatar_id") ?? 0;

        // {"10001":10,"10002" : 20}
        {
            // If the update has no current_arena_xp object this reference is null and the loop
            // throws.
            GSData current_arena_xp = data.GetGSData("current_arena_xp");
            foreach (var arenaId in current_arena_xp.BaseData.Keys)
            {
                // Arena XP entries are merged into the existing map and never cleared, so an arena
                // missing from an update keeps its old value.
                m_CurrentArenaXP[int.Parse(arenaId)] = int.Parse(current_arena_xp.BaseData[arenaId].ToString());
            }
        }

        CurrentXP = data.GetInt("current_xp") ?? 0;
        CurrentLevel = data.GetInt("current_level") ?? 0;
        NextLevelXP = data.GetInt("next_level_xp") ?? 0;
        SkillRating = data.GetInt("elo") ?? 0;
        PlayerId = data.GetString("player_id");
        WinCount = data.GetInt("win_count") ?? 0;
        LoseCount = data.GetInt("lose_count") ?? 0;
        DrawCount = data.GetInt("draw_count") ?? 0;
        // A missing completed_arenas list leaves an empty array, so no arena beyond the first
        // counts as completed.
        m_CompletedArenas = data.GetIntList("completed_arenas") == null ? new int[0] : data.GetIntList("completed_arenas").ToArray();
        IsDeveloper = data.GetBoolean("is_developer") ?? false;
    }

    public static string GenerateGuestName()
    {
        string guestName = "Guest";
        for (int i = 0; i < 5; ++i)
        {
            // Random.Range with int arguments excludes the upper bound, so each digit is 0 to 8
            // and 9 never appears.
            guestName += String.Format("{0}", UnityEngine.Random.Range(0, 9));
        }
        return guestName;
    }
    #endregion
    #region Inventory
    // Refresh the local inventory with that from the GSData object
    private void OnUserInventoryUpdated(GSData data)
    {
        // Clear the inventory
        m_Inventory = new Dictionary<int, Item>();

        // Parse the data
        JSONObject inventory = JSONObject.Parse(data.JSON);

        // Attempt to read from the items section
        JSONObject items = inventory.ContainsKey("items") ? inventory.GetObject("items") : null;

        // Check if valid
        if (items != null)
        {
            // Foreach item
            foreach (var kv in items)
            {
                // Get the key
                int itemID = int.Parse(kv.Key);

                // Fetch the item count
                int itemCount = (int)kv.Value.Number;

                // Add the item to the map
                m_Inventory[itemID] = new Item(itemID, itemCount);
            }
        }
    }

    public int GetItemCount(int itemId)
    {
        var item = GetInventoryItemById(itemId);

        if(item == null)
        {
            return 0;
        }

        return item.m_ItemCount;
    }

    public int GetInventorySize()
    {
        return m_Inventory.Count;
    }

    public int[] GetAllInventoryItems()
    {
        int[] values = new int[m_Inventory.Keys.Count];
        m_Inventory.Keys.CopyTo(values, 0);

        return values;
    }

    public BrickWarsUser.Item GetInventoryItemById(int id)
    {
        if (!m_Inventory.ContainsKey(id))
        {
            return null;
        }

        return m_Inventory[id];
    }

    public int GetInventoryItemCountById(int id)
    {
        BrickWarsUser.Item item = GetInventoryItemById(id);
        if (item == null)
        {
            return 0;
        }

        return item.m_ItemCount;
    }

    public int GetCardLevel(int cardId)
    {
        return GetItemCount(cardId);
    }
    #endregion
    // Mining-related functionality
    #region Mining
    int m_MiningStamina = 0;
    /// <summary>
    /// Starts at the device time so stamina shows no elapsed recharge until the server state
    /// arrives.
    /// </summary>
    DateTime m_MiningStaminaLastRecharged = DateTime.UtcNow;

    public MiningMapDetails m_MiningMap = new MiningMapDetails();

    public void OnMinedCell(int cellX, int cellZ)
    {
        // Convert coordinates to indices
        int cell = cellZ * m_MiningMap.m_Width + cellX;

        // Add cell to mined cells
        m_MiningMap.m_MinedCells.Add(cell);

        // Update mined cells array
        int[] mined_blocks = new int[m_MiningMap.m_MinedCellsArray.Length + 1];

        // Copy the old mined cells array onto the new one
        m_MiningMap.m_MinedCellsArray.CopyTo(mined_blocks, 0);

        // Append the cell that was mined to the array
        mined_blocks[mined_blocks.Length - 1] = cell;

        // Set the mined cells array to the expanded copy of the mined blocks array
        m_MiningMap.m_MinedCellsArray = mined_blocks;
    }

    public float GetMiningStamina()
    {
        int staminaLevel = m_MiningStamina; // Fetch the level from the remote
        int staminaMax = GlobalConfig.Instance.m_GameTable.GameData.max_mining_stamina;
        // Backend.ServerUTCSeconds is compared with whole seconds taken from Ticks, which count
        // from year 1 rather than the Unix epoch, so both values must share one origin for the
        // difference to be the elapsed time.
        int secondsPassed = (int)(Backend.ServerUTCSeconds - (m_MiningStaminaLastRecharged.Ticks / TimeSpan.TicksPerSecond));
        float staminaRechargeTime = GlobalConfig.Instance.m_GameTable.GameData.mining_stamina_recharge_time;

        // Calculate the recharge ratio
        float recharge = secondsPassed / staminaRechargeTime;

        // Return the minimum of the computed stamina and the max stamina  
        return (float)(System.Math.Min(staminaLevel + recharge, staminaMax));
    }

    // Get when the stamina was last recharged
    public DateTime MiningStaminaLastRechargedTime { get { return m_MiningStaminaLastRecharged; } }

    private void OnUserMiningMapUpdated(GSData data)
    {
        // Parse the map size
        m_MiningMap.m_Width = data.GetInt("width") ?? 0;
        m_MiningMap.m_Depth = data.GetInt("depth") ?? 0;
        m_MiningMap.m_BaseSeed = data.GetInt("base_seed") ?? 0;
        // The expiry and last refresh fields are read as Unix milliseconds, while chest times are
        // read as Unix seconds.
        m_MiningMap.m_ExpiryTime = TimeUtil.FromUnixTimeMS(data.GetLong("expiry") ?? 0);

        // Parse the mined blocks array
        var mined_blocks = data.GetIntList("mined_blocks");

        // Reset and track all the mined blocks
        m_MiningMap.m_MinedCells.Clear();
        // Throws if the update has no mined_blocks list, since GetIntList can return null.
        foreach (var mining in mined_blocks)
        {
            m_MiningMap.m_MinedCells.Add(mining);
        }

        // The set and the array are both rebuilt from the same list so they stay in step and keep
        // the server's order.
        m_MiningMap.m_MinedCellsArray = mined_blocks.ToArray();

        // Cache all the block types
        m_MiningMap.m_BlockTypes = new Dictionary<int, MiningBlock>();
        var blockTypes = data.GetGSData("block_types");
        {
            if (blockTypes != null)
            {
                foreach (var typeKey in blockTypes.BaseData.Keys)
                {
                    // Parse the given type from the string  
                    int type;
                    if (!int.TryParse(typeKey, out type))
                    {
                        Debug.LogError(string.Format("Failed to get block type from '{0}'", typeKey));
                        continue;
                    }

                    // Get the block type  
                    var blockType = blockTypes.GetGSData(typeKey);
                    if (blockType == null)
                    {
                        Debug.LogErrorFormat("Failed to get block type from '{0}'", typeKey);
                        continue;
                    }

                    // Read values for the block type  
                    int spawnChance = blockType.GetInt("spawn_chance") ?? 0;
                    int staminaCost = blockType.GetInt("stamina_cost") ?? 0;

                    // Store the block type  
                    m_MiningMap.m_BlockTypes[type] = new MiningBlock(spawnChance, staminaCost);
                }
            }
        }
    }
    #region Mining-stamina
    /// <summary>
    /// Refresh local mining state information from GSData object
    /// </summary>
    private void OnUserMiningStateUpdated(GSData miningState)
    {
        m_MiningStamina = miningState.GetInt("stamina") ?? 0;
        m_MiningStaminaLastRecharged = TimeUtil.FromUnixTimeMS(miningState.GetLong("last_refresh") ?? 0);
    }
    #endregion // Mining-stamina
    #endregion // Mining
    public void GetLastDugCoords(out int cellX, out int cellZ)
    {
        // Default to zero
        cellX = 0;
        cellZ = 0;

        // If there are no cells then exit
        int size = m_MiningMap.m_MinedCellsArray.Length;
        if (size > 0)
        {
            // Convert the cell index into a pair of coordinates
            int idx = m_MiningMap.m_MinedCellsArray[size - 1];
            // Integer division recovers the row and the remainder the column; index 23 on a
            // 10-wide map gives z = 2, x = 3. A width of zero throws here.
            cellZ = idx / m_MiningMap.m_Width;
            cellX = idx - m_MiningMap.m_Width * cellZ;
        }
    }

    public void GetMineEntryPosition(out int cellX, out int cellZ)
    {
        // Default to zero
        cellX = 0;
        cellZ = 0;

        // Get the first mined cell
        int size = m_MiningMap.m_MinedCellsArray.Length;
        if (size > 0)
        {
            // Convert the cell index into a pair of coordinates
            int idx = m_MiningMap.m_MinedCellsArray[0];
            cellZ = idx / m_MiningMap.m_Width;
            cellX = idx - m_MiningMap.m_Width * cellZ;
        }
    }


    // Application launch count calculation. 
    // For this we need to save and load app launch count after every application restart.
    public int GetApplicationLaunchCount()
    {
        return PlayerPrefs.GetInt("launch_count", 0);
    }

    /// <summary>
    /// Saves straight away so the count survives the app being killed before PlayerPrefs would
    /// otherwise be written.
    /// </summary>
    public void IncrementApplicationLaunchCount()
    {
        // First get the existing launch count
        int launchCount = GetApplicationLaunchCount();

        // Then increment it by 1
        PlayerPrefs.SetInt("launch_count", launchCount + 1);
        PlayerPrefs.Save();
    }
}
