/*
 * Runs a computer-controlled opponent for one player. Attach must run first to bind the player and
 * record both wall positions. SetPersona then builds the deck, the lane-pick die and the snooze
 * timers. After that, each Tick mirrors the player's mana and hand, waits out its timers, rebuilds
 * a snapshot of every unit and ranks the lanes by threat and by attack opportunity. Block
 * placement and card play read those rankings. Chosen plays and taunts are queued as user commands
 * on the simulation rather than applied to the board directly.
 */
using FixMath.NET;
using GameSparks.Core;
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;

/// <summary>
/// Attach sets m_Player, which SetPersona, Tick and nearly every helper dereference. Tick stays
/// idle until both a player and a persona exist.
/// </summary>
public class PlayerAI : MonoBehaviour
{
    public BlockLayout m_BlockLayout;
    public int PlayerID { get { return m_Player.PlayerID; } }

    /// <summary>
    /// Records which player this AI drives and the world Z of each side's wall, read from lane 0
    /// cells at the first and last rows. Player 0 owns row 0 and any other id owns the last row.
    /// These two Z values are the reference points for every distance-to-wall and proximity measure
    /// below.
    /// </summary>
    public void Attach(Player toPlayer)
    {
        // Reseeds Unity's global random state from the clock's tick count, truncated to int. Every
        // later UnityEngine.Random call in this class therefore differs between runs.
        UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);
        m_Player = toPlayer;

        if (m_Player.PlayerID == 0)
        {
            m_WallPostionZ      = GameBoard.s_Instance.GetCell(0, 0).transform.position.z;
            m_EnemyWallPositionZ= GameBoard.s_Instance.GetCell(0, GameBoard.s_Instance.TotalRows-1).transform.position.z;
        }
        else
        {
            m_WallPostionZ      = GameBoard.s_Instance.GetCell(0, GameBoard.s_Instance.TotalRows-1).transform.position.z;
            m_EnemyWallPositionZ= GameBoard.s_Instance.GetCell(0, 0).transform.position.z;
        }
    }

    /// <summary>
    /// Returns 0 while no persona has been set.
    /// </summary>
    public int PersonaID { get { return m_Persona != null ? m_Persona.m_PersonaId : 0; } }
    public Hand     m_Hand { get { return m_Player.CurrentHand; } }
    public bool     Paused
    {
        get; set;
    }

    /// <summary>
    /// Mean attack of the current deck's cards, computed at the end of SetPersona.
    /// GetAttackLanePriority divides enemy health by it when scoring lanes.
    /// </summary>
    public Fix64    m_DeckAverageAttack;
    /// <summary>
    /// World Z of this AI's own home row. Threat proximity and GetNearestEnemyDist measure from
    /// here.
    /// </summary>
    public float    m_WallPostionZ;
    public float    m_EnemyWallPositionZ;
    /// <summary>
    /// Countdown timers in seconds, reduced by Time.deltaTime only while positive and reloaded from
    /// the persona's ranges after acting. The move snooze gates everything in Tick after the hand
    /// mirror. The unit and block snoozes gate only their own kind of play.
    /// </summary>
    public float    m_UnitSnooze;
    public float    m_BlockSnooze;
    public float    m_MoveSnooze;

    /// <summary>
    /// Copied from the player each Tick for inspector display. The Range attributes only shape the
    /// inspector slider and do not clamp what is stored.
    /// </summary>
    [Range(0, 10)]  [SerializeField]    private int m_Mana;
    [Range(0, 10)]  [SerializeField]    private float m_BlockTimer;
    /// <summary>
    /// Counts every unit in the snapshot owned by this player, whatever its health. TryPlayCard
    /// compares it with the persona's live-unit cap.
    /// </summary>
    public int      m_NumLiveUnits;

    [SerializeField]    private AI_Persona m_Persona;
    // Link to the player component
    private Player m_Player;

    /// <summary>
    /// Inspector-visible mirror of the hand: each slot's card name and whether current mana covers
    /// its cost.
    /// </summary>
    [SerializeField]    private HandDisplay m_HandDisplay = new HandDisplay();
    public List<Unit> m_AllUnits = new List<Unit>();

    /// <summary>
    /// A candidate play: the card, its score (only positive scores are kept), the hand slot it came
    /// from and the target cell. A coordinate of -1 means not chosen yet.
    /// </summary>
    public class Move
    {
        public Deck.Card    m_Card;
        public float        m_Value;
        public int          m_FromHandSlot = -1;    // ick
        public int          m_CellX = -1;
        public int          m_CellZ = -1;

        public Move() {}
    }

    [System.Serializable]
    public class HandDisplay
    {
        [System.Serializable]
        public struct Card
        {
            public string m_Name;
            public bool m_CanUse;
        }

        public Card[] m_Cards = new Card[Constants.HandSize];
    }

    /// <summary>
    /// Weight for one lane. Each factor feeding m_Weight is clamped to 0..1, and Normalise later
    /// rescales the array so its largest weight becomes 1.
    /// </summary>
    [System.Serializable]
    public struct LaneWeight
    {
        public int      m_Lane;
        [Range(0, 1)]
        public float    m_Weight;
        public Unit m_NearestUnit;
    }
    /// <summary>
    /// Both arrays hold 10 entries. RefreshBoardView overwrites the indices below NumLanes on each
    /// refresh, while sorting, shuffling, averaging and normalising act on all 10.
    /// </summary>
    public LaneWeight[] m_LaneThreat = new LaneWeight[10];
    public LaneWeight[] m_LaneAttackPriority = new LaneWeight[10];
    /// <summary>
    /// Filled in SetPersona from the persona's lane play chances. Its roll is used as a rank index
    /// into the sorted lane arrays, not as a lane number.
    /// </summary>
    private WeightedDie m_LanePickWeightDie = new WeightedDie();

    // Get details on threats:
    public List<int> m_PlayDefenceLane = new List<int>();
    public List<int> m_PlayAttackLane = new List<int>();

    /// <summary>
    /// Last positive score seen per hand slot, written by TryPlayCard. A slot with no positive move
    /// keeps its earlier value. The initializer lists three values, so it compiles only while
    /// Constants.HandSize is 3.
    /// </summary>
    public float[] m_SlotBestMoveValue = new float[Constants.HandSize] { 0f, 0f, 0f };

    /// <summary>
    /// Runs once per frame in this order: guard checks, wait for the clock to start, mirror mana
    /// and hand, move snooze, then board refresh, blocks and units. Blocks are tried first, so a
    /// block and a unit can both be placed in the same tick.
    /// </summary>
    public void Tick()
    {
        if ((m_Player == null) || Paused || m_Persona == null)
        {
            return;
        }

        Fix64 gameTime = GameManager.s_Instance.m_Simulation.GetGameTimeRemaining();
        // Does nothing while remaining time is still at or above the configured game length, that
        // is, before the countdown has begun.
        if (gameTime >= GlobalConfig.Instance.GetGameConfig().GameTime)
            return;

        m_Mana = m_Player.ManaInt;
        m_BlockTimer = (float)m_Player.FormationTimer;

        for (int handSlot = 0; handSlot < Constants.HandSize; handSlot++)
        {
            m_HandDisplay.m_Cards[handSlot].m_Name = m_Hand.GetUnitCard(handSlot).CardDisplayName;
            m_HandDisplay.m_Cards[handSlot].m_CanUse = m_Mana >= m_Hand.GetUnitCard(handSlot).Details.ManaCost;
        }

        // While snoozing, only the mana and hand mirror updates. The unit snapshot and lane
        // rankings keep their last values.
        if (m_MoveSnooze > 0f)
        {
            m_MoveSnooze -= Time.deltaTime;
            return;
        }

        RefreshBoardView();

        if (GlobalConfig.Debug.EnableAIBlocks == true)
        {
            TryPlaceBlocks();
        }
        if (GlobalConfig.Debug.EnableAIUnits == true)
        {
            TryPlayCard();
        }
    }

    /// <summary>
    /// Picks a card and a target cell from the lane rankings and queues a unit command. On most
    /// exits it then calls PostMove so the whole AI waits before acting again.
    /// </summary>
    private void TryPlayCard()
    {
        // Not enough mana, don't even bother:
        bool anyCardUsable = false;
        int i;
        // Scans every card rather than stopping at the first affordable one. The outcome is the
        // same; the loop only decides whether any card is playable at current mana.
        for (i = 0; i < m_Hand.NumUnitCards(); i++)
        {
            if (m_Player.ManaInt >= m_Hand.GetUnitCard(i).Details.ManaCost)
            {
                anyCardUsable = true;
            }
        }
        if (anyCardUsable == false)
        {
            return;
        }

        // A cap of 0 or less means no limit on live units.
        if (m_Persona.m_MaxLiveUnits > 0)
        {
            if (m_NumLiveUnits >= m_Persona.m_MaxLiveUnits)
            {
                // Too many units spawned already:
                return;
            }
        }
        // The unit snooze only counts down on ticks that get this far. It is frozen while mana is
        // short, while the unit cap is reached, and during move snoozes.
        if (m_UnitSnooze > 0f)
        {
            m_UnitSnooze -= Time.deltaTime;
            return;
        }

        // One roll indexes both sorted arrays, so the attack lane and the defence lane come from
        // the same rank. For example, a roll of 1 gives the second-best attack lane and the
        // second-most-threatened lane.
        int laneRank         = GetLaneRankToConsider();
        int attackLane       = m_LaneAttackPriority[laneRank].m_Lane;
        int defenceLane      = m_LaneThreat[laneRank].m_Lane;

        // Random.Range on floats includes both ends. An aggression of 1 always attacks, and an
        // aggression of 0 defends except on a roll of exactly 0.
        bool aggressivePlay = UnityEngine.Random.Range(0f, 1f) <= m_Persona.m_UnitAggression;

        List<Move> moveList = new List<Move>();
        // Sort through the entire hand or entire board and find the best plays
        for (i = 0; i < m_Hand.NumUnitCards(); i++)
        {
            if (m_Player.ManaInt < m_Hand.GetUnitCard(i).Details.ManaCost)
            {
                continue;
            }
            Move move = null;
            if (aggressivePlay == true)
            {
                move = GetBestAttackForCardOnLane(m_Hand.GetUnitCard(i), attackLane);
            }
            else
            {
                move = GetBestDefenceForCardOnLane(m_Hand.GetUnitCard(i), defenceLane);
            }

            // Any cast disabler on the target cell discards the move. A null cell, from
            // coordinates off the board, is not filtered here and is handled after a move is
            // chosen.
            if(move != null)
            {
                BoardCell cell = GameBoard.s_Instance.GetCell(move.m_CellX, move.m_CellZ);
                if(cell != null && cell.m_CastDisablers.Count > 0)
                {
                    move = null;
                }
            }

            // This drops the attack fallback for cards with no wall damage, because it returns a
            // move with no card and a score of 0.
            if (move != null && move.m_Card != null && move.m_Value > 0f)
            {
                move.m_FromHandSlot = i;
                moveList.Add(move);

                m_SlotBestMoveValue[i] = move.m_Value;
            }
        }

        // With no candidates, only the move snooze is set, so the unit snooze stays at zero for
        // the next attempt.
        if (moveList.Count == 0)
        {
            PostMove();
            return;
        }

        // The play is picked uniformly among the candidates. Score only decides which moves
        // qualify, not which one wins.
        Move usedMove = moveList[UnityEngine.Random.Range(0, moveList.Count)];
        usedMove.m_CellZ = Mathf.Clamp(usedMove.m_CellZ, 0, GameBoard.s_Instance.TotalRows);    // HARDCODED: clamp Z pos

        // Cards that may not be placed on the enemy side are pulled back into the owner's rows.
        // For player 1 with RowsPerPlayer 4 and NoMansDepth 2, the allowed rows are 6 to 9.
        if (usedMove.m_Card.Details.PlacementOptions.m_CanPlaceOnEnemySide == false)
        {
            if (m_Player.PlayerID == 0)
            {
                usedMove.m_CellZ = Mathf.Clamp(usedMove.m_CellZ, 0, GameBoard.s_Instance.RowsPerPlayer);    // HARDCODED: clamp Z pos
            }
            else
            {
                int minYRow = GameBoard.s_Instance.RowsPerPlayer + GameBoard.s_Instance.NoMansDepth;
                int maxYRow = minYRow + GameBoard.s_Instance.RowsPerPlayer;
                usedMove.m_CellZ = Mathf.Clamp(usedMove.m_CellZ, minYRow, maxYRow - 1);    // HARDCODED: clamp Z pos
            }
        }

        UserCommand userCommand = new UserCommand();
        userCommand.m_Type = UserCommand.Type.Unit;
        userCommand.m_CellX = usedMove.m_CellX;
        userCommand.m_CellZ = usedMove.m_CellZ;
        userCommand.m_CardId = usedMove.m_Card.Details.Id;
        userCommand.m_CardLevel = usedMove.m_Card.Level;
        userCommand.m_PlayerId = m_Player.PlayerID;
        userCommand.m_MarkerId = -1;

        // If the final cell is off the board, no command is sent and no mana is charged. Both the
        // unit and move snoozes are still applied.
        BoardCell focussedCell = GameBoard.s_Instance.GetCell(userCommand.m_CellX, userCommand.m_CellZ);
        if (focussedCell == null)
        {
            m_UnitSnooze = m_Persona.m_UnitSnoozeRange.GetRandomValue();
            PostMove();
            return;
        }

        // The command goes to the simulation queue, but the mana charge and the hand redraw below
        // happen locally at once.
        GameManager.s_Instance.m_Simulation.AddUserCommand(userCommand);

        // Played unit, do these:
        m_Player.ChargeMana((Fix64)usedMove.m_Card.Details.ManaCost);
        // The played slot is refilled, which is why the move recorded m_FromHandSlot.
        m_Hand.DrawUnitCard(usedMove.m_FromHandSlot);
        PutHandToUI();
        m_UnitSnooze = m_Persona.m_UnitSnoozeRange.GetRandomValue();

        PostMove();
    }
    private int GetLaneRankToConsider()
    {
        return m_LanePickWeightDie.Roll();
    }

    /// <summary>
    /// A card's own AI script, when present, replaces the generic rule completely. Generically, the
    /// score is attack divided by mana cost, clamped to 0..1. Attack 3 at cost 5 gives 0.6, and
    /// attack 6 at cost 4 gives 1.
    /// </summary>
    private Move GetBestAttackForCardOnLane(Deck.Card card, int lane)
    {
        BaseAICardScript cardScript = card.Details.AIScript;
        if (cardScript != null)
        {
            return cardScript.GetBestAttackingMove(this, card);
        }

        // Generic implementation:
        Move move = new Move();
        move.m_CellZ = -1;

        if (card.Details.WallDamage == 0)
        {
            // Card doesn't target the wall, so not attacking:
            return move;
        }
        move.m_Value = (float)MathFixed.Clamp01(card.Attack/*Mana vs mana cost*/  / (Fix64)card.Details.ManaCost);

        // Then take into account what units we already have on the field to decide the deploy cell:

        move.m_Card = card;
        move.m_CellX = lane;
        // Player 0 picks a random own row from 0 to RowsPerPlayer-1, then steps one row back for
        // each own unit on that lane at the current row. This is a single pass in list order, and
        // the row is floored at 0. Player 1 always uses its home row.
        if (m_Player.PlayerID == 0)
        {
            move.m_CellZ = 0;
            move.m_CellZ = UnityEngine.Random.Range(0, GameBoard.s_Instance.RowsPerPlayer);

            // Get a unit we own on same lane:
            foreach (Unit unit in m_AllUnits)
            {
                if (unit.m_Owner != m_Player.PlayerID)
                {
                    continue;
                }
                if (unit.m_CurrentLane != lane)
                {
                    continue;
                }
                if (move.m_CellZ == unit.m_CurrentRow)
                {
                    move.m_CellZ--;
                }
            }
            move.m_CellZ = Mathf.Max(move.m_CellZ, 0);
        }
        else
        {
            move.m_CellZ = this.HomeRow;
        }

        return move;
    }

    /// <summary>
    /// Needs a living enemy on the lane, the one nearest this AI's wall. Without one, or for any
    /// card type other than Unit, it returns null and no defence is played there.
    /// </summary>
    private Move GetBestDefenceForCardOnLane(Deck.Card card, int lane)
    {
        BaseAICardScript cardScript = card.Details.AIScript;
        if (cardScript != null)
        {
            return cardScript.GetBestDefensiveMove(this, card);
        }

        Unit nearest = null;
        GetNearestEnemyDist(lane, out nearest);
        if (nearest == null)
        {
            return null;
        }

        // Generic implementation:
        if (card.Details.CardType == CardDetails.Type.Unit)
        {
            Move move = new Move();
            move.m_Card = card;
            move.m_CellX = lane;
            move.m_CellZ = -1;
            move.m_Value = -1.0f;

            // Intercept the enemy a few moves ahead of it:
            float movesAhead = UnityEngine.Random.Range(2f, 4f);
            // Aims two to four moves ahead of the enemy, scaled by its direction and speed and
            // truncated toward zero. For example, row 8, direction -1, speed 1 and 2.5 moves ahead
            // gives 8 + (int)(-2.5) = 6.
            move.m_CellZ = nearest.m_CurrentRow + (int)(movesAhead * nearest.GetDirection() * (float)nearest.m_MoveSpeed);

            Fix64 attackValue = MathFixed.Clamp01(card.Attack/*vs other card attacks*/  / nearest.m_Health);

            // Prioritise higher cost cards for higher defence:
            Fix64 manaValue = Fix64.One - MathFixed.Clamp01((Fix64)card.Details.ManaCost / (GameManager.s_Instance.MaxMana + Fix64.One));
            move.m_Value = (float)(attackValue * manaValue);

            return move;
        }

        return null;
    }

    /// <summary>
    /// Counts this player's units on the lane, leaving out any unit with health of one or less.
    /// </summary>
    private int NumOwnUnitsOnLane(int lane)
    {
        int numOwnUnits = 0;
        foreach (Unit unit in m_AllUnits)
        {
            if (unit.m_Owner != m_Player.PlayerID)
            {
                continue;
            }
            if (unit.m_CurrentLane != lane)
            {
                continue;
            }
            if(unit.m_Health <= Fix64.One)
            {
                continue;
            }
            ++numOwnUnits;
        }
        return numOwnUnits;
    }

    /// <summary>
    /// Counts blocks owned by anyone other than this player in every row of the lane. Cells that
    /// come back null are skipped.
    /// </summary>
    private int NumEnemyBlocksOnLane(int lane)
    {
        int numEnemyBlocks = 0;
        int lastRow = GameBoard.s_Instance.TotalRows;
        for (int row = 0; row < lastRow; row++)
        {
            BoardCell cell = GameBoard.s_Instance.GetCell(lane, row);
            if (cell != null && cell.m_Block != null)
            {
                if (cell.m_Block.m_Owner != m_Player.PlayerID)
                {
                    numEnemyBlocks++;
                }
            }
        }
        return numEnemyBlocks;
    }

    /// <summary>
    /// Returns the lowest factor among blocks on the lane in cells not owned by this player. Fire
    /// and confuse give 0.1, poison and bomb 0.2, any other block 0.5, and a lane without such
    /// blocks gives 1.
    /// </summary>
    private float WorstBlockFactorOnLane(int lane)
    {
        int fireBlockType = BlockControl.s_Instance.GetBlockType("FireBlock");
        int poisonBlockType = BlockControl.s_Instance.GetBlockType("PoisonBlock");
        int confuseBlockType = BlockControl.s_Instance.GetBlockType("ConfuseBlock");
        int bombBlockType = BlockControl.s_Instance.GetBlockType("BombBlock");

        float worstFactor = 1f;
        int lastRow = GameBoard.s_Instance.TotalRows;
        for (int row = 0; row < lastRow; row++)
        {
            BoardCell cell = GameBoard.s_Instance.GetCell(lane, row);
            if (cell.m_Block == null || cell.m_Owner == m_Player.PlayerID)
            {
                continue;
            }
            
            if (cell.m_Block.m_Type == fireBlockType)
            {
                worstFactor = Mathf.Min(worstFactor, 0.1f);
            }
            else
            if (cell.m_Block.m_Type == poisonBlockType)
            {
                worstFactor = Mathf.Min(worstFactor, 0.2f);
            }
            else if (cell.m_Block.m_Type == confuseBlockType)
            {
                worstFactor = Mathf.Min(worstFactor, 0.1f);
            }
            else if (cell.m_Block.m_Type == bombBlockType)
            {
                worstFactor = Mathf.Min(worstFactor, 0.2f);
            }
            else
            {
                worstFactor = Mathf.Min(worstFactor, 0.5f);
            }
        }
        return worstFactor;
    }
    /// <summary>
    /// Replaces the caller's reference with a new list of the units that pass the filter and
    /// returns its size. The list object passed in is left unchanged.
    /// </summary>
    private int FilterUnitList(ref List<Unit> unitList, Func<Unit, bool> filter)
    {
        List<Unit> remainingList = new List<Unit>();
        foreach (Unit unit in unitList)
        {
            if (filter(unit) == true)
            {
                remainingList.Add(unit);
            }
        }
        unitList = remainingList;
        return unitList.Count;
    }

    /// <summary>
    /// Only the locally controlled player's hand is pushed to the shared unit buttons.
    /// </summary>
    private void PutHandToUI()
    {
        if (m_Player.PlayerID != GameManager.s_LocalPlayerID)
        {
            return;
        }
        m_Hand.PopulateUI(ref GameManager.s_Instance.m_UnitButtons, ref GameManager.s_Instance.m_NextUnit);
    }

    private void PostMove()
    {
        m_MoveSnooze = m_Persona.m_MoveSnoozeRange.GetRandomValue();
    }

    //
    // Taunts
    //
    public void OnTakeDamage()
    {
        // Range on ints excludes the upper bound, so rolls run from 0 to 99. With <=, a chance of
        // c fires with probability (c+1)/100, so even a chance of 0 taunts 1% of the time.
        if (UnityEngine.Random.Range(0, 100) <= m_Persona.m_ChanceOfHurtTaunt)
        {
            RandomTaunt(m_Persona.m_HurtTaunts);
        }
    }

    public void OnDoDamage()
    {
        if (UnityEngine.Random.Range(0, 100) <= m_Persona.m_ChanceOfScoreTaunt)
        {
            RandomTaunt(m_Persona.m_ScoreTaunts);
        }
    }

    /// <summary>
    /// fromSet lists taunt indices. One entry is picked uniformly and sent as a taunt command, and
    /// an empty set sends nothing.
    /// </summary>
    private void RandomTaunt(int[] fromSet)
    {
        if (fromSet.Length == 0)
        {
            return;
        }
        int tauntIndex = fromSet[UnityEngine.Random.Range(0, fromSet.Length)];

        UserCommand userCommand = new UserCommand();
        userCommand.m_Type = UserCommand.Type.Taunt;
        userCommand.m_TauntIndex = tauntIndex;
        userCommand.m_PlayerId = m_Player.PlayerID;
        GameManager.s_Instance.m_Simulation.AddUserCommand(userCommand);
    }

    //
    // Blocks
    //
    private void TryPlaceBlocks()
    {
        // Blocks are only considered once the player's formation timer has run down to zero or
        // below.
        if (m_Player.FormationTimer > Fix64.Zero)
        {
            return;
        }
        if (m_BlockSnooze > 0f)
        {
            m_BlockSnooze -= Time.deltaTime;
            return;
        }

        int[] formation;
        // The layout is generated once and kept across ticks until it is placed. The player's
        // block random source is passed by reference, so generating a layout advances it.
        if (m_BlockLayout == null)
        {
            m_BlockLayout = new BlockLayout();
            formation = BlockControl.s_Instance.GenerateRandomFormation(m_Player.CurrentHand, ref m_Player.m_BlockRandomSource);
            m_BlockLayout.Configure(formation, false);
        }

        BoardCell targetCell = null;
        // Tries a single random cell per tick. Integer Range excludes its upper bound, so the top
        // row of the span is never chosen. A failed fit just retries with the same layout on a
        // later tick.
        if (m_Persona.m_BlockStrategy == AI_Persona.BlockStrategy.Random)
        {
            int startZ, endZ;
            GetPlayerRows(out startZ, out endZ);
            int lane = UnityEngine.Random.Range(0, GameBoard.s_Instance.NumLanes);
            int row = UnityEngine.Random.Range(Mathf.Min(startZ, endZ), Mathf.Max(startZ, endZ));
            BoardCell cell = GameBoard.s_Instance.GetCell(lane, row);
            if (m_BlockLayout.CanPlaceAt(cell, m_Player.PlayerID))
            {
                targetCell = cell;
            }
        }
        if (m_Persona.m_BlockStrategy == AI_Persona.BlockStrategy.BasedOnThreat)
        {
            // Tries the four highest-ranked threat entries in order and stops at the first lane
            // that fits the layout.
            for (int i = 0; i < 4; i++)
            {
                int lane = m_LaneThreat[i].m_Lane;
                targetCell = TryPlaceBlockOnLane(m_BlockLayout, m_Player.PlayerID, lane);
                if (targetCell != null)
                {
                    break;
                }
            }
        }

        // After spawning, the layout is cleared so a new random formation is built next time, and
        // both the block and move snoozes restart.
        if (targetCell != null)
        {
            m_BlockLayout.SpawnBlocks(targetCell, m_Player.PlayerID);
            m_BlockLayout = null;
            m_BlockSnooze = m_Persona.m_BlockSnoozeRange.GetRandomValue();
            PostMove();
        }
    }

    /// <summary>
    /// Gives the span of this player's rows for walks from startZ toward endZ, where endZ itself is
    /// never visited. With RowsPerPlayer 4 and NoMansDepth 2, player 0 walks rows 0 to 2, and
    /// player 1 starts at 9 and walks down to 6.
    /// </summary>
    private void GetPlayerRows(out int startZ, out int endZ)
    {
        if (m_Player.PlayerID == 0)
        {
            startZ = 0;
            endZ = GameBoard.s_Instance.RowsPerPlayer - 1;
        }
        else
        {
            endZ = GameBoard.s_Instance.RowsPerPlayer + GameBoard.s_Instance.NoMansDepth - 1;
            startZ = endZ + GameBoard.s_Instance.RowsPerPlayer;
        }
    }

    /// <summary>
    /// Mirrors GetPlayerRows with the roles swapped. Any id other than 1 gets the high rows as its
    /// enemy rows.
    /// </summary>
    private void GetEnemyRows(out int startZ, out int endZ)
    {
        if (m_Player.PlayerID == 1)
        {
            startZ = 0;
            endZ = GameBoard.s_Instance.RowsPerPlayer - 1;
        }
        else
        {
            endZ = GameBoard.s_Instance.RowsPerPlayer + GameBoard.s_Instance.NoMansDepth - 1;
            startZ = endZ + GameBoard.s_Instance.RowsPerPlayer;
        }
    }

    /// <summary>
    /// Shifts the start 0 to 3 rows toward endZ, then aligns the layout's magic block with the
    /// target lane. It tries the aligned lane first, then shifts of half the layout width to each
    /// side in random order. For example, target 3, magicX 1 and width 2 with side -1 tries lanes
    /// 2, 1, 3. In each lane that is on the board it walks the rows and returns the first cell
    /// where the layout fits.
    /// </summary>
    private BoardCell TryPlaceBlockOnLane(BlockLayout layout, int playerId, int targetLane)
    {
        int startZ, endZ;
        GetPlayerRows(out startZ, out endZ);
        int delta = (int)Mathf.Sign(endZ - startZ);
        startZ += UnityEngine.Random.Range(0, 4) * delta;

        int magicX, magicZ;
        layout.GetMagicBlockCoord(out magicX, out magicZ);
        int baseLane = targetLane - magicX;
        int layoutWidth = layout.m_MaxX - layout.m_MinX;
        int halfWidth = layoutWidth / 2;
        // Rolls from 0 to 50 pick -1, so the left-first order is chosen 51% of the time.
        int side = UnityEngine.Random.Range(0, 100) <= 50 ? -1 : 1;

        int[] lanesToTry = new int[3];
        lanesToTry[0] = baseLane;
        lanesToTry[1] = baseLane + halfWidth * side;
        lanesToTry[2] = baseLane - halfWidth * side;

        foreach (int lane in lanesToTry)
        {
            if (lane < 0 || lane >= GameBoard.s_Instance.NumLanes)
            {
                continue;
            }
            int row = startZ;
            while (row != endZ)
            {
                BoardCell cell = GameBoard.s_Instance.GetCell(lane, row);
                if (layout.CanPlaceAt(cell, playerId))
                {
                    return cell;
                }
                row += delta;
            }
        }
        return null;
    }

    //
    // Evaluate
    //
    private void RefreshBoardView()
    {
        // Rebuilds the snapshot from the simulation's unit behaviours each refresh. Every scoring
        // helper reads m_AllUnits rather than the simulation.
        m_AllUnits.Clear();
        foreach (var unitBehaviour in GameManager.s_Instance.m_Simulation.Units)
        {
            m_AllUnits.Add(unitBehaviour.GetUnit());
        }

        m_NumLiveUnits = 0;
        foreach(Unit u in m_AllUnits)
        {
            if(u.m_Owner == this.PlayerID)
            {
                m_NumLiveUnits++;
            }
        }

        int numLanes = GameBoard.s_Instance.NumLanes;
        int numRows = GameBoard.s_Instance.TotalRows;

        // Evaluate the threat level across all the lanes:
        for (int lane = 0; lane < numLanes; lane++)
        {
            GetThreatOnLane(lane, out m_LaneThreat[lane]);
        }
        // Sorts descending, so index 0 holds the most threatened lane. The die's rank roll relies
        // on this ordering.
        Array.Sort(m_LaneThreat, (a, b) => b.m_Weight.CompareTo(a.m_Weight));
        float average = GetAverageWeight(m_LaneThreat);
        float highest = GetHighestWeight(m_LaneThreat);
        // When the top weight is within 10% of the mean, the order is scrambled. Mean 0.4 and
        // highest 0.43 is under 0.44, so it shuffles. All-zero weights also shuffle, because 0 <=
        // 0.
        if (highest <= average + (average * 0.1f))
        {
            // Scramble the weights to vary up the second picks
            Shuffle(m_LaneThreat);
        }

        for (int lane = 0; lane < numLanes; lane++)
        {
            m_LaneAttackPriority[lane].m_Lane = lane;
            m_LaneAttackPriority[lane].m_Weight = GetAttackLanePriority(lane);
        }
        Array.Sort(m_LaneAttackPriority, (a, b) => b.m_Weight.CompareTo(a.m_Weight));
        average = GetAverageWeight(m_LaneAttackPriority);
        highest = GetHighestWeight(m_LaneAttackPriority);
        if (highest <= average + (average * 0.1f))
        {
            Shuffle(m_LaneAttackPriority);
        }
        // Normalising happens after sorting and shuffling, so it changes only magnitudes and never
        // the order.
        Normalise(m_LaneAttackPriority);
        Normalise(m_LaneThreat);
    }

    /// <summary>
    /// The threat weight is the product of four 0..1 factors. They are: enemy count (living,
    /// wall-damaging enemies over 3), proximity, lack of block cover, and lack of own-unit cover in
    /// the rows ahead of the nearest enemy. A zero in any factor zeroes the lane.
    /// </summary>
    private void GetThreatOnLane(int lane, out LaneWeight laneWeight)
    {
        int ownerPlayerID = m_Player.PlayerID;
        Unit nearestEnemyUnit = null;

        float enemyUnitFactor = Mathf.Clamp01((float)NumEnemiesOnLane(lane) / 3f);
        // Distance is divided by the wall-to-wall span, then tripled and clamped. An enemy 15 from
        // the wall on a span of 20 gives (1 - 0.75) * 3 = 0.75. With no enemy, the 10000 distance
        // gives proximity 0.
        float proximity = 1f - Mathf.Clamp01(GetNearestEnemyDist(lane, out nearestEnemyUnit) / Mathf.Abs(m_EnemyWallPositionZ - m_WallPostionZ));

        // Closer units are more threatening:
        proximity = Mathf.Clamp01(proximity * 3);

        // Then look at the terrain in front of it:
        float blockDefenseFactor = 0f;
        float unitDefenseFactor = 0f;
        int infrontCellCount = 0;
        if (nearestEnemyUnit != null)
        {
            ForEachRowInfrontOf(nearestEnemyUnit, (row) =>
            {
                GameBoard.CellOccupancy occupancy = GameBoard.s_Instance.GetCellOccupancy(lane, row);
                if (occupancy.m_Block != null)
                {
                    // Blocks of any owner ahead of the enemy add their AI defence factor. A sum of
                    // 1 or more makes the block factor 0.
                    blockDefenseFactor += occupancy.m_Block.m_AIDefenceFactor;
                }
                foreach (var defendingUnit in occupancy.m_Units)
                {
                    infrontCellCount++;
                    if (defendingUnit.m_Owner == ownerPlayerID)
                    {
                        // Treats damage over a 3-unit window as a damage-per-second measure.
                        // Attack 2 with cooldown 1.5 gives 4, and against an enemy of health 8
                        // this adds 0.5.
                        Fix64 unitAttackDPS = defendingUnit.m_Attack * (((Fix64)3 /* fightLoopTIme*/) / defendingUnit.m_AttackCooldownTime);
                        unitDefenseFactor += (float)(unitAttackDPS / nearestEnemyUnit.m_Health);
                    }
                }
            });
        }
        blockDefenseFactor = 1f - Mathf.Clamp01(blockDefenseFactor);
        unitDefenseFactor = 1f - Mathf.Clamp01(unitDefenseFactor);

        laneWeight.m_Weight = enemyUnitFactor * proximity * blockDefenseFactor * unitDefenseFactor;
        laneWeight.m_Lane = lane;
        laneWeight.m_NearestUnit = nearestEnemyUnit;
    }

    /// <summary>
    /// Walks the enemy's rows from startZ toward endZ, stepping by the sign of their difference and
    /// leaving out endZ.
    /// </summary>
    public void ForEachEnemyRow(Action<int> func)
    {
        int startZ, endZ;
        GetEnemyRows(out startZ, out endZ);
        int delta = (int)Mathf.Sign(endZ - startZ);
        int currRow = startZ;
        while (currRow != endZ)
        {
            func(currRow);
            currRow += delta;
        }
    }
    public void ForEachRowInfrontOf(Unit unit, Action<int> func)
    {
        int delta = unit.GetDirection();
        int totalRows = GameBoard.s_Instance.TotalRows;
        int currRow = unit.m_CurrentRow + unit.GetDirection();
        // Stops on reaching row 0 or TotalRows, so row 0 itself is never visited when walking
        // downward, and a start row already past either end visits nothing.
        while (currRow > 0 && currRow < totalRows)
        {
            func(currRow);
            currRow += delta;
        }
    }

    /// <summary>
    /// Finds the living enemy on the lane nearest to this AI's own wall, in world Z. With no such
    /// enemy it returns 10000 and a null unit.
    /// </summary>
    private float GetNearestEnemyDist(int onLane, out Unit closestUnit)
    {
        float closestDist = 10000f;
        closestUnit = null;
        foreach (var unit in m_AllUnits)
        {
            if (unit.m_Owner == m_Player.PlayerID)
            {
                continue;
            }
            if (unit.m_CurrentLane != onLane)
            {
                continue;
            }
            if (unit.m_Health <= Fix64.Zero)
            {
                continue;
            }
            float distToWall = Mathf.Abs(unit.transform.position.z - m_WallPostionZ);
            if (distToWall < closestDist)
            {
                closestDist = distToWall;
                closestUnit = unit;
            }
        }
        return closestDist;
    }

    /// <summary>
    /// Scans every Unit object in the scene, not the snapshot, with no lane or health filter. It
    /// appends enemies closer to this AI's wall than the given number of cells, and returns 0
    /// however many it added.
    /// </summary>
    private int GetUnitsClosestToWall(ref List<Unit> list, int maxRangeCells)
    {
        float maxRange = maxRangeCells * (float)GameBoard.s_Instance.CellDepthWorld;
        Unit[] allUnits = GameObject.FindObjectsOfType<Unit>();
        foreach (var unit in allUnits)
        {
            if(unit.m_Owner == m_Player.PlayerID)
            {
                continue;
            }
            float distToWall = Mathf.Abs(unit.transform.position.z - m_WallPostionZ);
            if (distToWall < maxRange)
            {
                list.Add(unit);
            }
        }

        return 0;
    }

    public float DistanceToWall(Unit unit)
    {
        return Mathf.Abs(m_WallPostionZ - unit.transform.position.z);
    }
    /// <summary>
    /// Measured in rows, unlike DistanceToWall, which uses world units.
    /// </summary>
    public int DistanceToEnemyWall(Unit unit)
    {
        return Mathf.Abs(EnemyWallRow - unit.m_CurrentRow);
    }
    /// <summary>
    /// Any id other than 1 attacks toward the last row, while HomeRow gives the last row to any id
    /// other than 0.
    /// </summary>
    public int EnemyWallRow
    {
        get { return m_Player.PlayerID != 1 ? GameBoard.s_Instance.TotalRows - 1 : 0; }
    }
    public int HomeRow
    {
        get { return m_Player.PlayerID != 0 ? GameBoard.s_Instance.TotalRows - 1 : 0; }
    }

    /// <summary>
    /// Scores how open the lane is across the enemy's rows. Blocks of any owner add their defence
    /// factor, and each non-own unit adds its health divided by the deck's average attack. For
    /// example, one enemy of health 3 against an average attack of 6 adds 0.5, giving a priority of
    /// 0.5 when there are no blocks.
    /// </summary>
    private float GetAttackLanePriority(int lane)
    {
        int ownerPlayerID = m_Player.PlayerID;

        // Then look at the terrain in front of it:
        float blockDefenseFactor = 0f;
        float unitDefenseFactor = 0f;
        ForEachEnemyRow((row) =>
        {
            GameBoard.CellOccupancy occupancy = GameBoard.s_Instance.GetCellOccupancy(lane, row);
            if (occupancy.m_Block != null)
            {
                blockDefenseFactor += occupancy.m_Block.m_AIDefenceFactor;
            }
            foreach (var defendingUnit in occupancy.m_Units)
            {
                if (defendingUnit.m_Owner == ownerPlayerID)
                {
                    continue;
                }
                float unitDefenseFactorVal = (float)(defendingUnit.m_Health / m_DeckAverageAttack);
                unitDefenseFactor += unitDefenseFactorVal;
            }
        });

        blockDefenseFactor = 1f - Mathf.Clamp01(blockDefenseFactor);
        unitDefenseFactor = 1f - Mathf.Clamp01(unitDefenseFactor);

        return blockDefenseFactor * unitDefenseFactor;
    }

    /// <summary>
    /// Shuffles only the first numElements entries, or the whole list when given -1. A fresh
    /// System.Random is made on each call, so this ignores the UnityEngine.Random state seeded in
    /// Attach.
    /// </summary>
    public static void Shuffle<T>(IList<T> list, int numElements = -1)
    {
        System.Random rng = new System.Random();

        int last = list.Count;
        if (numElements != -1)
        {
            last = numElements;
        }
        while (last > 1)
        {
            last--;
            int k = rng.Next(last + 1);
            T value = list[k];
            list[k] = list[last];
            list[last] = value;
        }
    }

    /// <summary>
    /// Divides every weight by the largest, so [0.5, 0.25] becomes [1, 0.5]. A maximum below 0.0001
    /// in magnitude leaves the weights untouched rather than dividing by almost zero.
    /// </summary>
    public static void Normalise(LaneWeight[] list)
    {
        float maxWeight = float.MinValue;
        foreach (LaneWeight laneVal in list)
        {
            maxWeight = Mathf.Max(maxWeight, laneVal.m_Weight);
        }
        if (Mathf.Abs(maxWeight) < 0.0001f)
        {
            return;
        }
        for (int i = 0; i < list.Length; i++)
        {
            var value = list[i];
            value.m_Weight = value.m_Weight / maxWeight;
            list[i] = value;
        }
    }
    private float GetHighestWeight(LaneWeight[] list)
    {
        float largestWeight = float.MinValue;
        foreach (LaneWeight laneVal in list)
        {
            largestWeight = Mathf.Max(largestWeight, laneVal.m_Weight);
        }
        return largestWeight;
    }
    /// <summary>
    /// Divides by the full array length of 10, so entries beyond NumLanes lower the mean used by
    /// the shuffle test.
    /// </summary>
    private float GetAverageWeight(LaneWeight[] list)
    {
        float totalWeight = 0;
        foreach (LaneWeight laneVal in list)
        {
            totalWeight += laneVal.m_Weight;
        }
        return totalWeight / list.Length;
    }

    /// <summary>
    /// Counts living enemies on the lane, excluding any with zero wall damage.
    /// </summary>
    private int NumEnemiesOnLane(int lane)
    {
        int numEnemies = 0;
        foreach (Unit unit in m_AllUnits)
        {
            if (unit.m_Owner == m_Player.PlayerID)
            {
                continue;
            }
            if (unit.m_CurrentLane != lane)
            {
                continue;
            }
            if (unit.m_Health <= Fix64.Zero)
            {
                continue;
            }
            if (unit.m_WallDamage == 0)
            {
                // Not going to smash our walls, just a decoy:
                continue;
            }
            ++numEnemies;
        }
        return numEnemies;
    }

    /// <summary>
    /// This assumes you have that card in inventory
    /// Factors
    /// * Level range that player might have
    /// * Mostly magic cards vs attackers
    /// * Number of expensive cards (high health )
    /// </summary>
    /// <returns></returns>
    public Deck GenerateDeck()
    {
        List<CardDetails> cardsInArena = GetAvailableCards(GetCurrentArena());

        List<CardDetails> defenceCards = Where(cardsInArena, (card) => { return card.CardType == CardDetails.Type.Deployable; });
        List<CardDetails> magicCards = Where(cardsInArena, (card) => { return card.CardType == CardDetails.Type.Magic; });
        List<CardDetails> attackCards = Where(cardsInArena, (card) => { return card.CardType == CardDetails.Type.Unit; });
        List<CardDetails> resultCards = new List<CardDetails>();

        // Forced cards are drawn without repeats until nine are picked or the forced list runs
        // out. Five forced ids give a five-card deck.
        if (m_Persona.m_ForcedDeckCards != null && m_Persona.m_ForcedDeckCards.Length > 0)
        {
            List<CardDetails> forcedCardDetails = new List<CardDetails>();
            foreach (var id in m_Persona.m_ForcedDeckCards)
            {
                forcedCardDetails.Add(GlobalConfig.Instance.GetCardDetails(id));
            }
            const int numCards = 9;
            while (resultCards.Count < numCards)
            {
                int toPick = UnityEngine.Random.Range(0, forcedCardDetails.Count);
                resultCards.Add(GetCard(forcedCardDetails, toPick));
                if (forcedCardDetails.Count == 0)
                    break;
            }
        }
        else
        {
            // Until the deck is full:
            for (int i = 0; i < 3; i++)
            {
                // GetCard removes the picked card, so the deck holds no duplicates; an
                // already-empty list stops the loop before any pick.
                if (defenceCards.Count == 0)
                    break;
                int toPick = UnityEngine.Random.Range(0, defenceCards.Count);
                resultCards.Add(GetCard(defenceCards, toPick));
                if (defenceCards.Count == 0)
                    break;
            }
            // Integer Range excludes m_max, so the persona's magic count runs from m_min to
            // m_max-1.
            for (int i = UnityEngine.Random.Range(m_Persona.m_MagicCardsCount.m_min, m_Persona.m_MagicCardsCount.m_max); i > 0; i--)
            {
                if (magicCards.Count == 0)
                    break;
                int toPick = UnityEngine.Random.Range(0, magicCards.Count);
                resultCards.Add(GetCard(magicCards, toPick));
                if (magicCards.Count == 0)
                    break;
            }
            const int numCards = 9;
            // Fills the rest of the nine slots with unit cards, stopping early once none remain.
            while (resultCards.Count < numCards)
            {
                int toPick = UnityEngine.Random.Range(0, attackCards.Count);
                resultCards.Add(GetCard(attackCards, toPick));
                if (attackCards.Count == 0)
                    break;
            }
        }

        Deck newDeck = new Deck();
        newDeck.m_Cards = new List<Deck.Card>();

        int averageLevel = GetAveragePlayerCardLevel();

        foreach (CardDetails card in resultCards)
        {
            // Level is drawn from averageLevel-m_min up to, but not including, averageLevel+m_max.
            // It is then kept between 1 and the card's number of levels. An average of 5 with
            // range 1 and 2 gives 4 to 6.
            int deckLevel = Mathf.Max(1, UnityEngine.Random.Range(averageLevel - m_Persona.m_CardLevelRange.m_min, averageLevel + m_Persona.m_CardLevelRange.m_max));
            deckLevel = Mathf.Clamp(deckLevel, 1, card.m_LevelData.Count);
            newDeck.m_Cards.Add(new Deck.Card(null, card, deckLevel));
        }

        return newDeck;
    }

    private int GetCurrentArena()
    {
        if (VsMatch.Instance != null && VsMatch.Instance.m_CurrentArena != null)
        {
            return VsMatch.Instance.m_CurrentArena.ArenaId;
        }
        // Used when there is no match or the match has no current arena.
        return Identifiers.ArenaId_Begin;    // HARDCODED: Default to 1V1 deck
    }

    /// <summary>
    /// Keeps cards the local user owns at least one of. If that gives none, it falls back to every
    /// card, and in both cases it then drops cards not allowed in decks or not enabled.
    /// </summary>
    private List<CardDetails> GetAvailableCards(int inArena)
    {
        Dictionary<int, CardDetails> allCards = GlobalConfig.Instance.GetCardDetails();
        List<CardDetails> inEnabledArenaCards = new List<CardDetails>();

        BrickWarsUser localUser = BrickWarsUser.GetLocalUser();
        // Get cards in this arena if we have it unlocked:
        foreach(var card in allCards)
        {
            if(localUser.GetInventoryItemCountById(card.Key) == 0)
            {
                continue;
            }
            inEnabledArenaCards.Add(card.Value);
        }

        if(inEnabledArenaCards.Count == 0)
        {
            // Try everything:
            foreach (var card in allCards)
            {
                inEnabledArenaCards.Add(card.Value);
            }
        }

        inEnabledArenaCards = Where(inEnabledArenaCards, (card) => { return card.AllowedInDeck == true && card.Enabled == true; });
        return inEnabledArenaCards;
    }

    /// <summary>
    /// Returns the arena's unlock cards, skipping ids without details, and an empty list for an
    /// unknown arena.
    /// </summary>
    private List<CardDetails> GetCardsInArena(int arenaId)
    {
        List<CardDetails> allowedCards = new List<CardDetails>();
        ArenaDetails arenaDetails = GlobalConfig.Instance.GetArenaDetails(arenaId);
        if (arenaDetails == null)
        {
            return allowedCards;
        }

        foreach (int cardId in arenaDetails.UnlockCardIds)
        {
            CardDetails details = GlobalConfig.Instance.GetCardDetails(cardId);
            if (details != null)
            {
                allowedCards.Add(details);
            }
        }
        return allowedCards;
    }

    /// <summary>
    /// Builds a new list of matching cards and leaves the input unchanged.
    /// </summary>
    private List<CardDetails> Where(List<CardDetails> list, Func<CardDetails, bool> filter)
    {
        List<CardDetails> resultList = new List<CardDetails>();
        foreach (CardDetails cardDetails in list)
        {
            if (filter(cardDetails) == true)
            {
                resultList.Add(cardDetails);
            }
        }
        return resultList;
    }

    /// <summary>
    /// Convinience function that yanks a card from a list
    /// </summary>
    /// <param name="cardList"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private CardDetails GetCard(List<CardDetails> cardList, int index)
    {
        CardDetails result = cardList[index];
        cardList.Remove(result);
        return result;
    }

    /// <summary>
    /// Mean level of the local user's current deck, truncated. Levels 3, 4 and 4 give 11/3, which
    /// becomes 3.
    /// </summary>
    private int GetAveragePlayerCardLevel()
    {
        Deck playerDeck = BrickWarsUser.GetLocalUser().CreateDeck(BrickWarsUser.GetLocalUser().GetCurrentDeckSlot());
        int totalLevel = 0;
        foreach (var card in playerDeck.m_Cards)
        {
            totalLevel += card.Level;
        }
        return (int)((float)totalLevel / (float)playerDeck.m_Cards.Count);
    }

    /// <summary>
    /// Requires Attach first, because it writes the player's name, avatar, skill, deck and hit
    /// points. The deck is set before the average attack is computed because that loop reads the
    /// player's current deck.
    /// </summary>
    public void SetPersona(AI_Persona persona)
    {
        Debug.Log("AI now using persona: " + persona.m_PersonaName);

        m_Persona = persona;
        m_Player.PlayerName = m_Persona.m_DisplayName;
        // An empty display name is replaced with a random name from the name list.
        if (m_Player.PlayerName == string.Empty)
        {
            m_Player.PlayerName = PlayerAINames.GetRandomName(PlayerAINames.Type.FromNameList);
        }
        m_Player.PlayerAvatarId = UnityEngine.Random.Range(7000, 7007);
        if (BrickWarsUser.GetLocalUser().IsDeveloper == true)
        {
            m_Player.PlayerName += string.Format(" [{0}]", m_Persona.m_PersonaName);
        }
        m_Player.SkillRating = persona.m_SkillRating;

        // Deck     & Inventory with fake cards
        m_Player.SetDeck( GenerateDeck() );

        m_LanePickWeightDie.Clear();
        // Clears the die first, so repeated calls do not pile up weights. The persona's lane
        // chances are added in their listed order.
        foreach (int laceWeight in m_Persona.m_LanePlayChance)
        {
            m_LanePickWeightDie.AddWeight(laceWeight);
        }
        // Display the hand:
        PutHandToUI();

        m_UnitSnooze    = m_Persona.m_UnitSnoozeRange.GetRandomValue();
        m_BlockSnooze   = m_Persona.m_BlockSnoozeRange.GetRandomValue();
        m_MoveSnooze    = m_Persona.m_MoveSnoozeRange.GetRandomValue();

        // Hit points are only overridden when the persona gives a positive value.
        if (m_Persona.m_StartingHitpoints > 0)
        {
            m_Player.SetHitPoints(m_Persona.m_StartingHitpoints);
        }
        
        Fix64 averageAttack = Fix64.Zero;
        foreach (Deck.Card card in m_Player.CurrentDeck.m_Cards)
        {
            averageAttack += card.Attack;
        }

        m_DeckAverageAttack = averageAttack / (Fix64)m_Player.CurrentDeck.m_Cards.Count;
    }

    private void InvokeReadyAIPlayer()
    {
        float timeToReady = UnityEngine.Random.Range(0.5f, 2f);
        // Invoke finds the method by its string name, so renaming ReadyAIPlayer would stop the
        // player ever being marked ready, without a compile error.
        Invoke("ReadyAIPlayer", timeToReady);
    }

    private void ReadyAIPlayer()
    {
        Debug.Log("Readying AI player");
        GameManager.s_Instance.GetPlayerDetailsWithPlayerId(m_Player.PlayerID).m_IsReady = true;
    }

    /// <summary>
    /// A skill of 0 applies the default persona immediately. Any other value waits for the backend
    /// callback, and until it arrives Tick stays idle unless a persona was already set.
    /// </summary>
    public void SetPersonaFromServer(int skillRating)
    {
        if (skillRating == 0)
        {
            Debug.Log("Assuming run in editor, using default ai");
            this.SetPersona(GlobalConfig.Instance.m_DefaultAIPersona);
            InvokeReadyAIPlayer();
            return;
        }

        Debug.Log("Fetching persona for skill: " + skillRating);
        Backend.Instance.GetAIPersona(skillRating, (aiPersonaData) =>
            {
                AI_Persona newPersona = ScriptableObject.CreateInstance<AI_Persona>();
                newPersona.LoadFromGameSparks(aiPersonaData);
                SetPersona(newPersona);
                InvokeReadyAIPlayer();
            }
        );
    }
}
