using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FixMath.NET;

using CellCoord = GameBoard.CellCoord;

/// <summary>
/// Central validation for unit and block placement requests. Accepted units are queued as
/// UserCommands for the simulation and paid for with mana, and on-board feedback markers are
/// spawned.
/// </summary>
public class GameInputManager : MonoBehaviour
{
    // singleton
    private static GameInputManager s_Instance;
    public static GameInputManager Instance { get { return s_Instance; } }

    [Header("GameObject Links")]
    [Tooltip("Shows (locally) immediately when player places a Unit, to give instant feedback. Removed once the spawn is returned from the Host")]
    public GameObject m_UnitDeployMarker;
    [Tooltip("Shows red marker over the players area when they cannot place selected unit there")]
    public GameObject m_CannotCastAreaPlayer;
    [Tooltip("Shows red marker over the opponents area when the player cannot place selected unit there")]
    public GameObject m_CannotCastAreaOpponent;
    public GameObject m_BlockMarkerPreview;

    /// <summary>
    /// When set, every placement is refused unless the target cells are all in
    /// ForceNoPlacementExceptions.
    /// </summary>
    public bool ForceNoPlacement = false;
    public HashSet<GameBoard.CellCoord> ForceNoPlacementExceptions = new HashSet<GameBoard.CellCoord>();


    /// <summary>
    /// Called when the script instance is being loaded
    /// </summary>
    private void Awake()
    {
        // assign singleton simply
        s_Instance = this;
    }

    /// <summary>
    /// Called when script instance is first created. Called after Awake
    /// </summary>
    private void Start()
    {
        // always need to start with these hidden. Hide the no cast indicators
        m_CannotCastAreaOpponent.SetActive(false);
        m_CannotCastAreaPlayer.SetActive(false);
    }



    public void ShowPlacementAreaUI(bool canPlaceOwnSide, bool canPlaceOpponentSide)
    {
        // if the opponent side is available, then don't show the cannot - cast indicator
        m_CannotCastAreaOpponent.SetActive(!canPlaceOpponentSide);

        // if the player side is available, then don't show the cannot - cast indicator
        m_CannotCastAreaPlayer.SetActive(!canPlaceOwnSide);
    }

    public void HidePlacementAreaUI()
    {
        // hide indicators
        m_CannotCastAreaOpponent.SetActive(false);
        m_CannotCastAreaPlayer.SetActive(false);
    }

    /// <summary>
    /// Checks run in order: forced restriction, null arguments, mana, board cell and cast
    /// disablers, side rules, occupancy. A true result means a command was queued and mana was
    /// charged, and previewObject has then been reparented under the new deploy marker.
    /// </summary>
    public bool TryPlaceUnit(Player forPlayer, Vector3 worldPosition, Deck.Card deckCard, GameObject previewObject)
    {
        bool updateQueueVisuals = true;

        // FOR CLIENTS, this is a request to place a unit.
        if (ForceNoUnitSpawn(worldPosition))
        {
            return false;
        }

        if (deckCard == null || forPlayer == null)
        {
            Debug.LogError("TryPlaceUnit() - required params are null");
            return false;
        }

        // is there enough mana.
        var hasEnoughMana = (forPlayer.ManaInt >= deckCard.Details.ManaCost);

        if (!hasEnoughMana)
        {
            // show indicator that you don't have enough mana.
            var inst = Instantiate(GameManager.s_Instance.m_NotEnoughMana, GameManager.s_Instance.m_DynamicObjectsRoot);
            inst.Spawn(worldPosition);

            return false;
        }


        // hit the board?
        BoardCell cell = GameBoard.s_Instance.GetCellForPosition(FixVector3.FromVector3(worldPosition));
        
        // A cell with any cast disabler rejects placement, even for cards that may go on both
        // sides.
        var canPlace = cell != null && cell.m_CastDisablers.Count == 0;

        // if the card can be placed on both sides, always allow
        var canPlaceOnBothSides = deckCard.Details.PlacementOptions.m_CanPlaceOnEnemySide && deckCard.Details.PlacementOptions.m_CanPlaceOnOwnSide;
        if (!canPlaceOnBothSides)
        {
            // Cards limited to one side also cannot go off the board or onto no man's land.
            if (cell == null || cell.m_Type == BoardCell.Type.NoMansLand)
            {
                // not in the cell
                canPlace = false;
            }
        }

        if (!canPlace)
        {
            return false;
        }

        // check if the position we hit, has a unit already in it (of ours, so we can go to the end of the queue)
        var occupancy = GameBoard.s_Instance.GetCellOccupancy(cell.m_CellX, cell.m_CellZ);
        var cellTaken = false;

        if (!deckCard.Details.PlacementOptions.m_IgnoreUnitQueue && occupancy.IsOccupied)
        {
            cellTaken = true;
        }

        if (!deckCard.Details.PlacementOptions.m_CanPlaceOnBlocks && occupancy.m_Block != null)
        {
            cellTaken = true;
        }

        // This check ends the request at once, before the occupied-cell behaviour is considered.
        if (!deckCard.Details.PlacementOptions.m_CanPlaceOnCellWithoutBlock && occupancy.m_Block == null)
        {
            var inst = Instantiate(GameManager.s_Instance.m_CannotPlaceHere, GameManager.s_Instance.m_DynamicObjectsRoot);
            inst.Spawn(transform.position + new Vector3(0f, 1.5f, 0f));

            return false;
        }

        // What happens on an occupied cell depends on the global setting in GameManager.
        if (cellTaken)
        {
            switch (GameManager.s_Instance.m_UnitPlacedOnOccupiedCellBehaviour)
            {
                case GameManager.UnitPlacedOnOccupiedCellBehaviour.DenySpawn:
                    {
                        var inst = Instantiate(GameManager.s_Instance.m_CannotPlaceHere, GameManager.s_Instance.m_DynamicObjectsRoot);
                        inst.Spawn(transform.position + new Vector3(0f, 1.5f, 0f));

                        return false;
                    }


                case GameManager.UnitPlacedOnOccupiedCellBehaviour.JoinEndOfQueue:
                    {
                        // go BACK until we reach one of our own units / blocks that is free
                        bool found = false;

                        // Walks away from the enemy: the bottom player steps towards lower Z, the
                        // top player towards higher Z.
                        int frontVector = (GameManager.s_LocalPlayerID == Player.PlayerBottom) ? -1 : 1;

                        // Scans at most TotalRows cells starting at the target itself; cells off
                        // the board are rejected by IsValid.
                        for (int backamount = 0; backamount < GameBoard.s_Instance.TotalRows; backamount++)
                        {
                            int startZ = cell.m_CellZ + (backamount * frontVector);

                            var toQueueTestOccupancy = GameBoard.s_Instance.GetCellOccupancy(cell.m_CellX, startZ);

                            bool canPlaceUnit = (toQueueTestOccupancy.IsValid);

                            // a cell holding one of our own units is not free
                            foreach (var unit in toQueueTestOccupancy.m_Units)
                            {
                                if (unit.m_Owner == GameManager.s_LocalPlayerID)
                                {
                                    canPlaceUnit = false;
                                    break;
                                }
                            }

                            // must have our own block in that row (dont count other player's blocks as valid)
                            if (toQueueTestOccupancy.m_Block != null && toQueueTestOccupancy.m_Block.m_Owner != GameManager.s_LocalPlayerID)
                            {
                                canPlaceUnit = false;
                            }

                            if (!deckCard.Details.PlacementOptions.m_CanPlaceOnBlocks)
                            {
                                if (toQueueTestOccupancy.m_Block != null)
                                {
                                    // can't place on lane with block!
                                    canPlaceUnit = false;
                                }
                            }

                            // The first free cell found becomes the new target, and the rest of
                            // the method uses it.
                            if (canPlaceUnit)
                            {
                                // found! Redo the cell and carry on.
                                BoardCell possibleCell = toQueueTestOccupancy.m_Cell;
                                transform.position = possibleCell.transform.position;

                                cell = possibleCell;
                                found = true;

                                break;
                            }
                        }


                        // No free cell in the whole column means the request is refused.
                        if (!found)
                        {
                            var inst = Instantiate(GameManager.s_Instance.m_CannotPlaceHere, GameManager.s_Instance.m_DynamicObjectsRoot);
                            inst.Spawn(transform.position + new Vector3(0f, 1.5f, 0f));

                            // cannot place down! another unit is in the way
                            return false;
                        }


                        break;
                    }


                case GameManager.UnitPlacedOnOccupiedCellBehaviour.SpawnWherePlaced:
                    {
                        break;
                    }
            }
        }



        // create marker
        {
            int markerId = -1;

            // spawn marker immediately
            if (updateQueueVisuals)
            {
                var go = Instantiate(m_UnitDeployMarker, GameManager.s_Instance.m_DynamicObjectsRoot);
                var indicator = go.GetComponentInChildren<UnitDeployMarker>();
                indicator.transform.position = cell.transform.position;
                indicator.Configure(previewObject);
                // The marker id lets the marker be matched with the spawn once the simulation
                // confirms it.
                markerId = indicator.MarkerID;
            }

            // Record the spawn into the simulation
            var player = Player.GetLocalPlayer();
            {
                var userCommand = new UserCommand();
                userCommand.m_Type = UserCommand.Type.Unit;
                userCommand.m_CellX = cell.m_CellX;
                userCommand.m_CellZ = cell.m_CellZ;
                userCommand.m_CardId = deckCard.Details.Id;
                userCommand.m_CardLevel = deckCard.Level;
                userCommand.m_PlayerId = player.PlayerID;
                userCommand.m_MarkerId = markerId;

                // if debug option enabled, and cell has occupant then put our unit be the owner instead (kind of like possessing it!)
                if (GlobalConfig.Instance.m_DebugParams.m_AllowPlacingEnemyUnits && cell.m_Owner != -1)
                {
                    userCommand.m_PlayerId = cell.m_Owner;
                }

                GameManager.s_Instance.m_Simulation.AddUserCommand(userCommand);

                // Mana is charged locally, right after the command is queued.
                player.ChargeMana((FixMath.NET.Fix64)deckCard.Details.ManaCost);

                // show spending mana on board
                {
                    var purchaseInst = Instantiate(GameManager.s_Instance.m_SpendMana, GameManager.s_Instance.m_DynamicObjectsRoot);
                    purchaseInst.Spawn(cell.transform.position, deckCard.Details.DisplayName, deckCard.Details.ManaCost);
                }


                return true;
            }
        }
    }

    /// <summary>
    /// Check inside the exceptions list to see if the spawn is allowed
    /// </summary>
    private bool ForceNoUnitSpawn(Vector3 position)
    {
        if (!ForceNoPlacement)
        {
            return false;
        }

        // Only the single cell under the position is checked against the exceptions.
        var cellCoord = GameBoard.s_Instance.GetCellCoordForPosition(FixVector3.FromVector3(position));
        return !ForceNoPlacementExceptions.Contains(cellCoord);
    }

    /// <summary>
    /// Checks the forced restriction, then the formation cooldown, then asks the layout to spawn. A
    /// new layout is generated only when spawning succeeds.
    /// </summary>
    public bool TryPlaceBlocks(Player forPlayer, BoardCell cell, BlockLayout layout)
    {
        if (ForceNoBlockSpawn(cell, layout))
        {
            return false;
        }

        // A positive FormationTimer means the cooldown is still running.
        if (forPlayer.FormationTimer > Fix64.Zero)
        {
            var inst = Instantiate(GameManager.s_Instance.m_TooSoonToPlace, GameManager.s_Instance.m_DynamicObjectsRoot);
            inst.Spawn(cell.transform.position +new Vector3(0f, 1.5f, 0f));

            return false;
        }


        // place block
        if (layout.SpawnBlocks(cell, forPlayer.PlayerID))
        {
            forPlayer.GenerateBlockLayout();
        }
        else
        {
            var inst = Instantiate(GameManager.s_Instance.m_CannotPlaceHere, GameManager.s_Instance.m_DynamicObjectsRoot);
            inst.Spawn(cell.transform.position + new Vector3(0f, 1.5f, 0f));

            return false;
        }

        return true;
    }

    /// <summary>
    /// Check inside the exceptions list to see if the spawn is allowed
    /// </summary>
    private bool ForceNoBlockSpawn(BoardCell cell, BlockLayout layout)
    {
        if (!ForceNoPlacement)
        {
            return false;
        }

        // The layout is a 5x5 grid centred on the anchor cell. Index 2 maps to offset 0, so x = 0
        // covers the cell two columns to the left.
        for (int x = 0; x < 5; x++)
        {
            for (int z = 0; z < 5; z++)
            {
                CellCoord testCoord = default(CellCoord);
                testCoord.m_CellX = cell.m_CellX + x - 2;
                testCoord.m_CellZ = cell.m_CellZ + z - 2;

                // Negative entries are empty slots; any occupied slot that falls outside the
                // exceptions blocks the whole formation.
                if (layout.m_Blocks[x, z] >= 0)
                {
                    if (!ForceNoPlacementExceptions.Contains(testCoord))
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }


    public void AddPlacementException(CellCoord exception)
    {
        ForceNoPlacementExceptions.Add(exception);
    }

    public void AddplacementExceptions(IEnumerable<CellCoord> exceptions)
    {
        ForceNoPlacementExceptions.UnionWith(exceptions);
    }
}
