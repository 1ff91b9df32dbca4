/*
 * Holds one side's match state: mana, hit points, formation cooldown, deck, hand and block layout.
 * Name, rating, avatar and level live in GameManager's player details, looked up by m_PlayerId.
 * Init must run first: it sets the id, starting mana and hit points, builds a hand from the
 * shuffled deck and, for the local player, registers console commands. SetBlockRandomSeed then
 * seeds the formation source and builds the first layout. Tick advances cooldown and mana once per
 * simulation step, and placing a formation queues a UserCommand into the simulation.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using FixMath.NET;

public class Player : MonoBehaviour
{
    public delegate void ManaBoostMultiplierChanged(Fix64 prevValue, Fix64 newValue);
    /// <summary>
    /// Filled on first use by GetLocalPlayer and GetRemotePlayer; ClearCachedPlayerReferences
    /// resets both, so the next call scans the scene again.
    /// </summary>
    private static Player s_localPlayer;
    private static Player s_remotePlayer;

    // The ids of the two sides: player 0 plays from the bottom (its units advance towards +Z),
    // player 1 from the top and sees the board turned 180 degrees.
    public const int PlayerBottom = 0;
    public const int PlayerTop = 1;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ManaBoostMultiplierChanged m_OnManaBoostMultiplierChanged;
    public event ManaBoostMultiplierChanged OnManaBoostMultiplierChanged
    {
        add => m_OnManaBoostMultiplierChanged += value;
        remove => m_OnManaBoostMultiplierChanged -= value;
    }
    public Action<string> OnNameChanged;

    /// <summary>
    /// Stays -1 until Init, and every player-details lookup in this class keys on it, so those
    /// properties need Init first.
    /// </summary>
    protected int m_PlayerId = -1;
    protected BrickWarsUser m_User;
    private bool m_IsLocalPlayer;
    /// <summary>
    /// Fractional mana; ManaInt floors it, so 3.9 gives 3.
    /// </summary>
    protected Fix64 m_Mana = Fix64.Zero;
    /// <summary>
    /// A percentage: Tick scales recharge by 1 + value/100, so 50 means 50% faster.
    /// </summary>
    protected Fix64 m_ManaBoostMultiplier = Fix64.Zero;
    protected uint m_BlockFormationRandomSeed;
    /// <summary>
    /// Remaining formation cooldown: set to FormationTime or raised by ChargeBlockTime, and lowered
    /// by Tick and RefundBlockTime, neither of which takes it below zero.
    /// </summary>
    protected Fix64 m_FormationTimer = Fix64.Zero;
    /// <summary>
    /// -1 until Init copies StartingPlayerHitPoints; TakeDamage floors it at zero.
    /// </summary>
    protected int m_HitPoints = -1;

    protected Hand m_CurrentHand;
    protected Deck m_CurrentDeck;

    protected BlockLayout m_CurrentBlockLayout;
    public fgRandom m_BlockRandomSource;

    public bool m_IsAI;
    public PlayerAI m_AI;

    public int PlayerID => m_PlayerId;
    public BlockLayout CurrentBlockLayout => m_CurrentBlockLayout;
    public int HitPoints => m_HitPoints;
    public Fix64 Mana => m_Mana;
    public int ManaInt => (int)FixMath.NET.Fix64.Floor(m_Mana);
    public Fix64 FormationTimer => m_FormationTimer;
    public int FormationTimerInt => (int)FixMath.NET.Fix64.Floor(m_FormationTimer);

    public string PlayerName
    {
        // The name is stored in GameManager's details for m_PlayerId, not on this component.
        get => GameManager.s_Instance.GetPlayerDetailsWithPlayerId(m_PlayerId).m_PlayerName;
        set
        {
            GameManager.s_Instance.GetPlayerDetailsWithPlayerId(m_PlayerId).m_PlayerName = value;
            if (OnNameChanged != null)
            {
                OnNameChanged(value);
            }
        }
    }

    public int SkillRating
    {
        get => GameManager.s_Instance.GetPlayerDetailsWithPlayerId(m_PlayerId).m_SkillRating;
        set => GameManager.s_Instance.GetPlayerDetailsWithPlayerId(PlayerID).m_SkillRating = value;
    }

    public int PlayerAvatarId
    {
        get => GameManager.s_Instance.GetPlayerDetailsWithPlayerId(m_PlayerId).m_AvatarId;
        set => GameManager.s_Instance.GetPlayerDetailsWithPlayerId(m_PlayerId).m_AvatarId = value;
    }

    public int PlayerLevel => GameManager.s_Instance.GetPlayerDetailsWithPlayerId(m_PlayerId).m_Level;

    public bool IsLocalPlayer => m_IsLocalPlayer;

    public Fix64 ManaBoostMultiplier
    {
        get => m_ManaBoostMultiplier;
        set
        {
            // The old value is kept so handlers get both the previous and the new multiplier; the
            // event fires on every set, even when the value is unchanged.
            Fix64 prev = m_ManaBoostMultiplier;
            m_ManaBoostMultiplier = value;
            if (m_OnManaBoostMultiplierChanged != null)
                m_OnManaBoostMultiplierChanged(prev, m_ManaBoostMultiplier);
        }
    }
    public Hand CurrentHand  => m_CurrentHand;
    public Deck CurrentDeck => m_CurrentDeck;
    public GameManager.PlayerDetails PlayerDetails => GameManager.s_Instance.GetPlayerDetailsWithPlayerId(m_PlayerId);

    public static void ClearCachedPlayerReferences()
    {
        s_localPlayer = null;
        s_remotePlayer = null;
    }

    /// <summary>
    /// The cache test uses Unity's object truth check, so a destroyed cached player triggers a
    /// fresh scan. The scan takes the first player marked local whose m_AI is unset; if none
    /// matches, it returns null and caches nothing.
    /// </summary>
    public static Player GetLocalPlayer()
    {
        if (s_localPlayer)
        {
            return s_localPlayer;
        }
        Player[] players = FindObjectsOfType<Player>();
        foreach(Player p in players)
        {
            if (p.IsLocalPlayer && !p.m_AI)
            {
                s_localPlayer = p;
                return p;
            }
        }
        return null;
    }
    /// <summary>
    /// Same caching as GetLocalPlayer, but picks the first player not marked local, whether or not
    /// it is AI-controlled.
    /// </summary>
    public static Player GetRemotePlayer()
    {
        if (s_remotePlayer)
        {
            return s_remotePlayer;
        }
        Player[] players = FindObjectsOfType<Player>();
        foreach (Player p in players)
        {
            if (!p.IsLocalPlayer)
            {
                s_remotePlayer = p;
                return p;
            }
        }
        return null;
    }

    /// <summary>
    /// Not cached: scans the scene on every call and returns the first player whose m_AI is set.
    /// </summary>
    public static Player GetAIPlayer()
    {
        Player[] players = FindObjectsOfType<Player>();
        foreach (Player p in players)
        {
            if (p.m_AI)
            {
                return p;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a new layout from the current hand and m_BlockRandomSource, passed by ref so any
    /// random state the generator uses is written back to this player's source. Needs
    /// SetBlockRandomSeed and a hand first.
    /// </summary>
    public void GenerateBlockLayout()
    {
        BlockLayout layout = new BlockLayout();

        layout.Configure(BlockControl.s_Instance.GenerateRandomFormation(m_CurrentHand, ref m_BlockRandomSource), false);
        m_CurrentBlockLayout = layout;
    }

    public void ForceBlockLayout(BlockLayout layout)
    {
        m_CurrentBlockLayout = layout;
    }

    public void TakeDamage(int damageAmount)
    {
        // Clamped at zero: 30 hit points taking 100 damage leaves 0.
        m_HitPoints = Mathf.Max(m_HitPoints - damageAmount, 0);

        if (m_AI != null)
        {
            m_AI.OnTakeDamage();
        }
    }

    /// <summary>
    /// Assigns directly, with no clamp and no AI notification.
    /// </summary>
    public void SetHitPoints(int newHitPoints)
    {
        m_HitPoints = newHitPoints;
    }

    /// <summary>
    /// Only tells the AI, if any, that this player dealt damage; hit points are unchanged.
    /// </summary>
    public void ScoreDamage(int damageAmount)
    {
        if (m_AI != null)
        {
            m_AI.OnDoDamage();
        }
    }

    public void Init(int playerId, Deck useDeck, bool isLocalPlayer)
    {
        m_IsLocalPlayer = isLocalPlayer;
        m_Mana = GameManager.s_Instance.StartingMana;
        m_HitPoints = GameManager.s_Instance.StartingPlayerHitPoints;

        m_PlayerId = playerId;
        // Without a deck the hand stays null, and SetBlockRandomSeed then skips building a layout.
        if (useDeck != null)
        {
            // The deck is shuffled before the Hand is created, so the hand is built from the
            // shuffled order.
            useDeck.Shuffle();

            m_CurrentHand = new Hand(useDeck);
            m_CurrentDeck = useDeck;
        }
        else
        {
            m_CurrentHand = null;
            m_CurrentDeck = null;
        }
        // Returns early for non-local players, so only the local side adds console commands.
        RegisterConsoleCommands();
    }

    public void SetBlockRandomSeed(uint newSeed)
    {
        m_BlockFormationRandomSeed = newSeed;
        // A new source from this seed restarts the formation sequence; the seed itself is also
        // stored.
        m_BlockRandomSource = new fgRandom(newSeed);

        if (m_CurrentDeck != null && m_CurrentHand != null)
        {
            GenerateBlockLayout();

            if (IsLocalPlayer)
            {
                BlockCardScene.Instance.SetFormation(m_CurrentBlockLayout);
            }
        }
    }

    public void AddMana(Fix64 amount)
    {
        // Capped at MaxMana: 9 plus 3 with a max of 10 gives 10.
        m_Mana = MathFixed.Min(m_Mana + amount, GameManager.s_Instance.MaxMana);
    }

    public void SetDeck(Deck newDeck)
    {
        // Unlike Init there is no null branch; the deck is shuffled, then a fresh hand is built
        // from it.
        newDeck.Shuffle();

        m_CurrentDeck = newDeck;
        m_CurrentHand = new Hand(m_CurrentDeck);
    }

    public void MakeAI()
    {
        m_AI = gameObject.AddComponent<PlayerAI>();
        m_AI.Attach(this);
    }

    private void Update()
    {
        // Waits for GameManager, then keeps the AI component in step with the m_IsAI flag every
        // frame, so flipping the flag adds or removes the AI.
        if (GameManager.s_Instance != null)
        {
            if (m_IsAI && m_AI == null)
            {
                // If we havent made the AI yet, do so now
                MakeAI();
            }
            else if (!m_IsAI && m_AI != null)
            {
                // Disable the AI component if its not enabled
                Destroy(m_AI);
                m_AI = null;
            }
        }
    }

    public void Tick(SimulationTick simTick)
    {
        GameManager gm = simTick.m_GameManager;

        // Formation timer
        m_FormationTimer = MathFixed.Clamp(m_FormationTimer - gm.RechargeMultiplier * simTick.m_FixedDeltaTime, Fix64.Zero, m_FormationTimer);

        // Recharge
        Fix64 rechargeDelta = simTick.m_FixedDeltaTime * gm.RechargeMultiplier / gm.TimePerPoint;

        // A multiplier of 50 adds 0.5, turning 0.05 into 0.075.
        Fix64 manaBoost = m_ManaBoostMultiplier / (Fix64)100;
        rechargeDelta *= Fix64.One + manaBoost;

        // Clamping both ends also pulls mana back to zero if ChargeMana left it negative.
        m_Mana = MathFixed.Clamp(m_Mana + rechargeDelta, Fix64.Zero, gm.MaxMana);


        // Debug that makes it so you dont ever have to wait for your formation to come off cooldown
        if (GlobalConfig.Debug.InstantBlocks && this == Player.GetLocalPlayer())
        {
            m_FormationTimer = Fix64.Zero;
        }

        // Applied after the recharge clamp, so with InstantUnits the local player's mana is
        // refilled to MaxMana every tick.
        if (GlobalConfig.Debug.InstantUnits && this == Player.GetLocalPlayer())
        {
            m_Mana = gm.MaxMana;
        }

        // The AI runs last and sees this tick's updated mana and timer.
        if (m_AI)
        {
            m_AI.Tick();
        }
    }

    public void SpawnUnit(int cardId, int cardLevel, int spawnCellX, int spawnCellZ, int ownerId, int markerId)
    {
        // An unknown card id logs an error and spawns nothing.
        CardDetails cardDetails = GlobalConfig.Instance.GetCardDetails(cardId);
        if (cardDetails == null)
        {
            Debug.LogError("Null cardDetails for " + cardId + ", cannot spawn");
            return;
        }

        // Built without a deck, at the given level.
        Deck.Card cardData = new Deck.Card(null, cardDetails, cardLevel);

        // An invalid cell falls back to cell (0,0) for the spawn position; Unit.Init still
        // receives the requested coordinates.
        BoardCell spawnCell = GameBoard.s_Instance.GetCell(spawnCellX, spawnCellZ);
        if (spawnCell == null)
        {
            spawnCell = GameBoard.s_Instance.GetCell(0, 0);
        }

        // Spawn the new deployed unit
        GameObject deployedObject = GameManager.s_Instance.m_Simulation.Spawn(
                                                        cardData.Details.Prefab,
                                                        spawnCell.m_FixedTransform.m_Position,
                                                        Quaternion.identity);

        // Initialize the unit component
        Unit deployedUnit = deployedObject.GetComponent<Unit>();
        if (deployedUnit != null)
        {
            deployedUnit.Init(spawnCellX, spawnCellZ, ownerId, cardData);
        }

        // Work-around: set the cardData on the CardDetailsComponent so we can inherit stats through it
        CardDetailsComponent cardDetailsComponent = deployedObject.GetComponent<CardDetailsComponent>();
        if (cardDetailsComponent != null)
        {
            cardDetailsComponent.m_Card = cardData;
            cardDetailsComponent.m_PlayerId = ownerId;
        }

        // Remove the cell marker from the ground
        if (markerId != -1)
        {
            // -1 is the no-marker value SpawnBlockUserCommand puts in its commands when the owner
            // is not this player.
            GameManager.s_Instance.RemoveDeployMarker(ownerId, markerId);
        }
    }

    public void ChargeMana(Fix64 manaAmount)
    {
        // No floor here; mana may go negative until the next Tick clamps it to zero.
        m_Mana -= manaAmount;
    }

    public void RefundMana(Fix64 manaAmount)
    {
        m_Mana = MathFixed.Min(m_Mana + manaAmount, GameManager.s_Instance.MaxMana);
    }

    public void ChargeBlockTime(Fix64 timeAmount)
    {
        // Adds to any remaining cooldown, unlike SpawnBlockUserCommand, which overwrites it.
        m_FormationTimer += timeAmount;
    }

    public void RefundBlockTime(Fix64 timeAmount)
    {
        // Floors at zero: 1 second left minus a 3-second refund gives 0.
        m_FormationTimer = MathFixed.Max(m_FormationTimer - timeAmount, Fix64.Zero);
    }

    /// <summary>
    /// Starts the owner's cooldown, shows a deploy marker when the owner is this player, and queues
    /// a Block command; no block is created here. Parameter t becomes the command's block type.
    /// </summary>
    public void SpawnBlockUserCommand(Deck.Card card, int t, int x, int z, int owner, bool applyCost, bool showClock)
    {
        // The cost goes on the player matching owner, which need not be this one; an unknown owner
        // skips it.
        Player targetPlayer = GameManager.s_Instance.GetPlayerWithId(owner);
        if (targetPlayer != null)
        {
            // Start formation timer
            if (applyCost)
            {
                targetPlayer.m_FormationTimer = GameManager.s_Instance.FormationTime;
            }
        }

        int deployMarkerId = -1;
        // Compares the owner with this component's id, not with the IsLocalPlayer flag.
        bool isLocalPlayer = owner == m_PlayerId;
        if (isLocalPlayer)
        {
            GameObject markerObject = Instantiate(GameInputManager.Instance.m_UnitDeployMarker, GameManager.s_Instance.m_DynamicObjectsRoot);
            UnitDeployMarker marker = markerObject.GetComponentInChildren<UnitDeployMarker>();

            GameObject blockPreviewObject = Instantiate(GameInputManager.Instance.m_BlockMarkerPreview, markerObject.transform);
            marker.Configure(blockPreviewObject, showClock);

            marker.transform.position = GameBoard.s_Instance.GetCell(x, z).transform.position;

            // The marker id travels in the command; it stays -1 when no marker was made.
            deployMarkerId = marker.MarkerID;
        }

        UserCommand spawnCommand = new UserCommand();
        spawnCommand.m_Type = UserCommand.Type.Block;
        spawnCommand.m_CellX = x;
        spawnCommand.m_CellZ = z;
        spawnCommand.m_PlayerId = owner;
        spawnCommand.m_BlockType = t;
        spawnCommand.m_ApplyCost = applyCost;
        spawnCommand.m_MarkerId = deployMarkerId;

        // Cached data used for replays
        spawnCommand.m_CardId = card.Details.Id;
        spawnCommand.m_CardLevel = card.Level;

        GameManager.s_Instance.m_Simulation.AddUserCommand(spawnCommand);
    }

    /// <summary>
    /// Each toggle handler flips one global debug flag and logs the result.
    /// </summary>
    static void ToggleInstantBlocks(string parameters)
    {
        GlobalConfig.Debug.InstantBlocks = !GlobalConfig.Debug.InstantBlocks;

        Debug.Log("Instant Blocks " + (!GlobalConfig.Debug.InstantBlocks ? "Disabled" : "Enabled"));
    }

    static void ToggleInstantUnits(string parameters)
    {
        GlobalConfig.Debug.InstantUnits = !GlobalConfig.Debug.InstantUnits;

        Debug.Log("Instant Units " + (!GlobalConfig.Debug.InstantUnits ? "Disabled" : "Enabled"));
    }

    static void ToggleAIBlocks(string parameters)
    {
        GlobalConfig.Debug.EnableAIBlocks = !GlobalConfig.Debug.EnableAIBlocks;

        Debug.Log("AI Blocks " + (!GlobalConfig.Instance.m_DebugParams.m_EnableAIBlocks ? "Disabled" : "Enabled"));
    }

    static void ToggleAIUnits(string parameters)
    {
        GlobalConfig.Debug.EnableAIUnits = !GlobalConfig.Debug.EnableAIUnits;

        Debug.Log("AI Units " + (!GlobalConfig.Instance.m_DebugParams.m_EnableAIUnits ? "Disabled" : "Enabled"));
    }

    public static void ToggleEndGame(string parameters)
    {
        GlobalConfig.Debug.DisableEndGame = !GlobalConfig.Debug.DisableEndGame;

        Debug.Log("End game is " + (!GlobalConfig.Debug.DisableEndGame ? "enabled" : "disabled"));
    }

    /// <summary>
    /// The card id is the second space-separated word, and a non-number parses to 0. Besides
    /// forcing that card at level 1 through CurrentHand.ForceUnitCard, it switches off AI blocks
    /// and end game and switches on instant units and blocks.
    /// </summary>
    static void ForceDeckForPlayer(Player player, string parameters)
    {
        string[] args = parameters.Split(' ');
        if (args.Length < 2)
        {
            Debug.Log("usage: force_player/ai_deck <cardId>");
            return;
        }

        GlobalConfig.Debug.EnableAIBlocks = false;

        string cardIdStr = parameters.Split(' ')[1].ToLower();
        int cardId = 0;
        Int32.TryParse(cardIdStr, out cardId);
        int cardLevel = 1;

        player.CurrentHand.ForceUnitCard(cardId, cardLevel);
        GlobalConfig.Debug.InstantUnits = true;

        GlobalConfig.Debug.InstantBlocks = true;
        GlobalConfig.Debug.DisableEndGame = true;

        Debug.Log("Disabled end-game");
    }

    public static void ForceAICard(string parameters)
    {
        Player aiPlayer = GetAIPlayer();
        if (aiPlayer == null)
        {
            Debug.Log("Error: no ai player?");
            return;
        }

        ForceDeckForPlayer(aiPlayer, parameters);
    }

    public static void ForcePlayerCard(string parameters)
    {
        Player localPlayer = GetLocalPlayer();
        if (localPlayer == null)
        {
            Debug.Log("Error: No local player?");
            return;
        }

        ForceDeckForPlayer(localPlayer, parameters);
    }


    /// <summary>
    /// Applies 5 damage to every Block in the scene; ClearBlocks below does the same with 5000.
    /// </summary>
    public static void DamageBlocks(string parameters)
    {
        // Damage blocks
        Block[] blocks = FindObjectsOfType<Block>();
        foreach (Block block in blocks)
        {
            block.Damage(0, (Fix64)5);
        }
    }

    public static void ClearBlocks(string parameters)
    {
        // Damage blocks
        Block[] blocks = FindObjectsOfType<Block>();
        foreach (Block block in blocks)
        {
            block.Damage(0, (Fix64)5000);
        }
    }

    public static void TestBlock(string parameters)
    {
        string[] args = parameters.Split(' ');
        if (args.Length < 2)
        {
            Debug.Log("usage: test_block <blockname>");
            return;
        }

        BlockControl.s_Instance.SetTestBlock(args[1]);
    }

    /// <summary>
    /// Seconds left come from the second word; a non-number sets 0.
    /// </summary>
    public static void SetGameTime(string parameters)
    {
        string[] args = parameters.Split(' ');
        if (args.Length < 2)
        {
            Debug.Log("usage: set_time <seconds left in game>");
            return;
        }

        int newTime = 0;
        Int32.TryParse(
            args[1],
            out newTime);

        GameManager.s_Instance.SetGameTime((Fix64)newTime);
    }

    /// <summary>
    /// 100 damage, clamped at zero by TakeDamage, so a side with 100 hit points or fewer is
    /// emptied.
    /// </summary>
    public static void DebugWinMatch(string parameters)
    {
        GetRemotePlayer().TakeDamage(100);
    }

    public static void DebugLoseMatch(string parameters)
    {
        GetLocalPlayer().TakeDamage(100);
    }

    public static void DebugDrawMatch(string parameters)
    {
        GetLocalPlayer().TakeDamage(100);
        GetRemotePlayer().TakeDamage(100);
    }

    /// <summary>
    /// Queues a Taunt command with the index from the second word (a non-number gives 0), tagged
    /// with the remote player's id, then closes the console.
    /// </summary>
    public static void Taunt(string parameters)
    {
        string[] args = parameters.Split(' ');
        if (args.Length < 2)
        {
            Debug.Log("usage: taunt <taunt index>");
            return;
        }

        int tauntIndex = 0;
        Int32.TryParse(args[1], out tauntIndex);

        UserCommand tauntCommand = new UserCommand();
        tauntCommand.m_Type = UserCommand.Type.Taunt;
        tauntCommand.m_TauntIndex = tauntIndex;
        tauntCommand.m_PlayerId = GetRemotePlayer().PlayerID;
        GameManager.s_Instance.m_Simulation.AddUserCommand(tauntCommand);

        SmartConsole.Close();
    }

    /// <summary>
    /// Two passes over every lane and row, skipping cells with owner -1: first one Block command
    /// per owned cell, then one Unit command per owned cell, each for that cell's owner at level 1.
    /// </summary>
    public static void Stress(string parameters)
    {
        for (int x = 0; x < GameBoard.s_Instance.NumLanes; x++)
        {
            for (int z = 0; z < GameBoard.s_Instance.TotalRows; z++)
            {
                int owner = GameBoard.s_Instance.GetCell(x, z).m_Owner;
                if (owner == -1)
                {
                    continue;
                }

                UserCommand cmd = new UserCommand();

                cmd.m_PlayerId = owner;
                // Integer Random.Range excludes the maximum, so ids run from 1500 to 1508.
                cmd.m_CardId = UnityEngine.Random.Range(1500, 1509);
                cmd.m_CardLevel = 1;
                cmd.m_Type = UserCommand.Type.Block;
                cmd.m_CellX = x;
                cmd.m_CellZ = z;
                cmd.m_BlockType = BlockControl.s_Instance.GetBlockTypeFromCardId(cmd.m_CardId);

                GameManager.s_Instance.m_Simulation.AddUserCommand(cmd);
            }
        }

        for (int x = 0; x < GameBoard.s_Instance.NumLanes; x++)
        {
            for (int z = 0; z < GameBoard.s_Instance.TotalRows; z++)
            {
                int owner = GameBoard.s_Instance.GetCell(x, z).m_Owner;
                if (owner == -1)
                {
                    continue;
                }

                UserCommand cmd = new UserCommand();

                cmd.m_Type = UserCommand.Type.Unit;
                cmd.m_CellX = x;
                cmd.m_CellZ = z;
                cmd.m_PlayerId = GameBoard.s_Instance.GetCell(x, z).m_Owner;
                // Ids run from 1000 to 1014; the two replaced below become 1001, so 1001 comes up
                // three times as often as any other id.
                cmd.m_CardId = UnityEngine.Random.Range(1000, 1015);

                // Rare units break things
                if (cmd.m_CardId == 1012)
                {
                    cmd.m_CardId = 1001;
                }

                // Mediks break things
                if (cmd.m_CardId == 1014)
                {
                    cmd.m_CardId = 1001;
                }

                cmd.m_CardLevel = 1;

                GameManager.s_Instance.m_Simulation.AddUserCommand(cmd);
            }
        }
    }

    /// <summary>
    /// Called at the end of Init; each name string is what is typed in the console and maps to one
    /// static handler above.
    /// </summary>
    private void RegisterConsoleCommands()
    {
        if (!IsLocalPlayer)
        {
            return;
        }

        SmartConsole.RegisterCommand("instant_blocks", ToggleInstantBlocks);
        SmartConsole.RegisterCommand("instant_units", ToggleInstantUnits);
        SmartConsole.RegisterCommand("ai_blocks", ToggleAIBlocks);
        SmartConsole.RegisterCommand("ai_units", ToggleAIUnits);
        SmartConsole.RegisterCommand("toggle_end_game", ToggleEndGame);
        SmartConsole.RegisterCommand("force_player_card", ForcePlayerCard);
        SmartConsole.RegisterCommand("force_ai_card", ForceAICard);
        SmartConsole.RegisterCommand("damage_blocks", DamageBlocks);
        SmartConsole.RegisterCommand("clear_blocks", ClearBlocks);
        SmartConsole.RegisterCommand("test_block", TestBlock);
        SmartConsole.RegisterCommand("set_time", SetGameTime);
        SmartConsole.RegisterCommand("taunt", Taunt);
        SmartConsole.RegisterCommand("stress", Stress);
        SmartConsole.RegisterCommand("win", DebugWinMatch);
        SmartConsole.RegisterCommand("lose", DebugLoseMatch);
        SmartConsole.RegisterCommand("draw", DebugDrawMatch);
    }
}
