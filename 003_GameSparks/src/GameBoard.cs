/*
 * Builds and queries a grid of BoardCell objects laid out as two player halves separated by
 * no-man's-land rows, with an end-zone row at each far edge. Start creates the cells, or reuses
 * cells that GetCell built lazily, and applies the theme. Position lookups turn fixed-point
 * positions into lane and row indices measured from the board's lower corner. Placement, spawning,
 * destruction and full-line upgrades all read and write each cell's m_Block, which keeps cell and
 * block linked both ways.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameSparks.Core;
using FixMath.NET;

[RequireComponent(typeof(FixedTransform))]
public class GameBoard : MonoBehaviour {
	[Serializable]
	public struct CellCoord {
		public int m_CellX;
		public int m_CellZ;
	}
	/// <summary>
	/// Snapshot of one cell's contents built by GetCellOccupancy. For an out-of-range coordinate it
	/// stays empty with a null m_Cell.
	/// </summary>
	public class CellOccupancy {
		public BoardCell m_Cell;
		public Block m_Block;
		public List<Unit> m_Units = new List<Unit>();
		/// <summary>
		/// Units always occupy a cell; whether a block alone does depends on a GameManager setting.
		/// </summary>
		public bool IsOccupied {
			get {
				if (GameManager.s_Instance.m_BlocksMakeCellsOccupiedForUnitPlacement) {
					return (m_Block != null || m_Units.Count > 0);
				} else {
					return m_Units.Count > 0;
				}
			}
		}
		public bool IsValid {
			get {
				return m_Cell != null;
			}
		}
	}

	[Header("Configuration")]
	[Tooltip("How many lanes (columns) the game board is divided in to")]
	[SerializeField]
	private int m_NumLanes = 10;
	[SerializeField]
	private int m_NumRowsPerPlayer = 5;
	[SerializeField]
	private int m_NoMansDepth = 2;
	public Fix64 m_CellSize = Fix64.One;
	public FixVector3 m_Offset;
	public GameObject m_CellPrefab;
	private BoardCell[,] m_Cells;

	private Fix64 m_ScaleX = Fix64.One;
	private Fix64 m_ScaleZ = Fix64.One;
	public BoardTheme m_Theme;
	public FixedTransform m_FixedTransform;

	/// <summary>
	/// One more than the configured rows, because each player's half includes its end-zone row.
	/// </summary>
	public int RowsPerPlayer {
		get {
			return m_NumRowsPerPlayer + 1;
		}
	}
	public int NoMansDepth {
		get {
			return m_NoMansDepth;
		}
	}
	public int NumLanes {
		get {
			return m_NumLanes;
		}
	}
	private static GameBoard _Instance;
	public static GameBoard s_Instance {
		get {
			if (_Instance == null) {
				_Instance = GameObject.FindObjectOfType<GameBoard>();
			}
			return _Instance;
		}
	}



	/// <summary>
	/// Caches the lossy x/z scale and copies the transform position into the fixed transform, since
	/// cell placement and every lookup use these values. If GetCell already built cells lazily,
	/// only the theme is applied.
	/// </summary>
	private void Start() {
		m_ScaleX = (Fix64)transform.lossyScale.x;
		m_ScaleZ = (Fix64)transform.lossyScale.z;

		m_FixedTransform = GetComponent<FixedTransform>();
		m_FixedTransform.m_Position = FixVector3.FromVector3(transform.position);
		// Falls back to the first arena id when there is no match or current arena.
		int arenaId = Identifiers.ArenaId_Begin;
		if (VsMatch.Instance != null && VsMatch.Instance.m_CurrentArena != null) {
			arenaId = VsMatch.Instance.m_CurrentArena.ArenaId;
		}
		if (m_Cells == null)
			CreateBoardLayout(arenaId);
		else
			m_Theme.ApplyTheme(arenaId, ref m_Cells);
	}
	/// <summary>
	/// The range checks run before lazy creation, so an out-of-range query returns null without
	/// building cells. Lazy creation does not apply the theme.
	/// </summary>
	public BoardCell GetCell(int x, int z) {
		if (x < 0 || x >= m_NumLanes)
			return null;
		if (z < 0 || z >= m_NumRowsPerPlayer * 2 + m_NoMansDepth + 2)
			return null;
		if (m_Cells == null)
			CreateCells();
		return m_Cells[x, z];
	}
	/// <summary>
	/// Counts both player halves, the no-man's-land rows and two end-zone rows; for example, 5 rows
	/// per player and 2 no-man's rows give 14.
	/// </summary>
	public int TotalRows {
		get {
			return m_NumRowsPerPlayer * 2 + m_NoMansDepth + 2;
		}
	}
	public Fix64 CellDepthWorld {
		get {
			return m_CellSize * m_ScaleZ;
		}
	}


	/// <summary>
	/// Converts the position to indices the same way GetCellCoordForPosition does, then clamps them
	/// into a band shrunk by the border counts. With clampToPlayersArea set, the band is the lower
	/// player's rows, or the upper player's rows when flippedPlayer is set. Without it, the band
	/// spans both halves.
	/// </summary>
	public BoardCell GetClampPositionCell(FixVector3 position, bool clampToPlayersArea, bool flippedPlayer, int leftBorder, int rightBorder, int topBorder, int bottomBorder) {
		
		Fix64 w = m_CellSize * m_ScaleX;
		Fix64 h = m_CellSize * m_ScaleZ;
		Fix64 boardWidth = w * (Fix64)m_NumLanes;
		Fix64 boardHeight = h * (Fix64)((m_NumRowsPerPlayer * 2) + m_NoMansDepth + 2);
		FixVector3 gridMinPos = m_FixedTransform.m_Position - new FixVector3(boardWidth / (Fix64)2, FixVector3.Zero.y, boardHeight / (Fix64)2);
		FixVector3 relativePos = position - gridMinPos;
		int topBorderScale = topBorder;
		int botBorderScale = m_NumRowsPerPlayer - bottomBorder;

		// With 5 rows per player and 2 no-man's rows, unflipped gives rows
		// topBorder..5-bottomBorder and flipped gives 8+topBorder..13-bottomBorder. The
		// non-clamped case below overrides both and gives topBorder..13-bottomBorder.
		if (flippedPlayer) {
			topBorderScale = m_NumRowsPerPlayer + m_NoMansDepth + topBorder + 1;  //Need a 1 extra on the top because there is an extra top row for each player.
			botBorderScale = (m_NumRowsPerPlayer * 2) + (m_NoMansDepth * 2) - bottomBorder - 1;
		}

		if(!clampToPlayersArea) {
			topBorderScale = topBorder;
			botBorderScale = (m_NumRowsPerPlayer * 2) + (m_NoMansDepth * 2) - bottomBorder - 1;
		}

		int cellX = (int)(relativePos.x / w);
		int cellZ = (int)(relativePos.z / h);

		// Clamping lets positions off the board still resolve to the nearest allowed edge cell.
		cellX = Mathf.Clamp(cellX, leftBorder, m_NumLanes - rightBorder - 1);
		cellZ = Mathf.Clamp(cellZ, topBorderScale, botBorderScale);

		return GetCell(cellX, cellZ);
	}

	public enum SnapToGridOptions {
		ToCellCentre,
		ToCellMinXMinZ
	}
	private Fix64 CellWidth {
		get {
			return m_CellSize * m_ScaleX;
		}
	}
	private Fix64 CellDepth {
		get {
			return m_CellSize * m_ScaleZ;
		}
	}
	/// <summary>
	/// Snaps in scaled cell units from the world origin, not from the board's corner, and Floor
	/// makes negative values step down. For width 1, x 2.3 gives 2 (2.5 centred) and x -0.3 gives
	/// -1 (-0.5 centred); y is kept unchanged.
	/// </summary>
	public FixVector3 SnapPositionToGrid(FixVector3 unsnappedPos, SnapToGridOptions options) {
		Fix64 cellWidth = CellWidth;
		Fix64 cellDepth = CellDepth;

		Fix64 cellCoordRoundDownX = Fix64.Floor(unsnappedPos.x / cellWidth);
		Fix64 cellCoordRoundDownZ = Fix64.Floor(unsnappedPos.z / cellDepth);

		FixVector3 snappedPos = unsnappedPos;
		snappedPos.x = cellCoordRoundDownX * cellWidth;
		snappedPos.z = cellCoordRoundDownZ * cellDepth;

		if (options == SnapToGridOptions.ToCellCentre) {
			snappedPos.x += cellWidth / (Fix64)2;
			snappedPos.z += cellDepth / (Fix64)2;
		}

		return snappedPos;
	}

	public BoardCell GetCellForPosition(FixVector3 position) {
		CellCoord cellCoord = GetCellCoordForPosition(position);
		return GetCell(cellCoord.m_CellX, cellCoord.m_CellZ);
	}

	/// <summary>
	/// Measures from the board's lower corner, which is the board's centre minus half the scaled
	/// width and depth. Indices are not range-checked, so GetCell answers out-of-range results with
	/// null.
	/// </summary>
	public CellCoord GetCellCoordForPosition(FixVector3 position) {
		Fix64 w = m_CellSize * m_ScaleX;
		Fix64 h = m_CellSize * m_ScaleZ;
		Fix64 boardWidth = w * (Fix64)m_NumLanes;
		Fix64 boardHeight = h * (Fix64)((m_NumRowsPerPlayer * 2) + m_NoMansDepth + 2);
		FixVector3 gridMinPos = m_FixedTransform.m_Position - new FixVector3(boardWidth / (Fix64)2, FixVector3.Zero.y, boardHeight / (Fix64)2);
		FixVector3 relativePos = position - gridMinPos;
		int cellX = (int)(relativePos.x / w);
		int cellZ = (int)(relativePos.z / h);
		return new CellCoord {
			m_CellX = cellX,
			m_CellZ = cellZ
		};
	}




	/// <summary>
	/// The theme receives the finished array by reference, so the cells must be created first.
	/// </summary>
	public void CreateBoardLayout(int arenaId) {
		CreateCells();
		m_Theme.ApplyTheme(arenaId, ref m_Cells);
	}
	/// <summary>
	/// Places cells column by column from the centred grid corner in steps of m_CellSize, then adds
	/// m_Offset, applies the board's x/z scale and moves by the board position. Rows above
	/// m_NumRowsPerPlayer+1 get owner 1, and the rest keep the default of 0. No-man's rows then get
	/// owner -1, and the first and last rows become end zones while keeping their owners.
	/// </summary>
	private void CreateCells() {
		FixVector3 pos;
		GameObject go;

		int HEIGHT = m_NumRowsPerPlayer * 2 + m_NoMansDepth + 2;
		m_Cells = new BoardCell[m_NumLanes, HEIGHT];

		// For example, 10 lanes at size 1 give minX -5, so lane 0 starts at -5 before offset and
		// scale are applied.
		Fix64 minX = (Fix64)(-m_NumLanes) * (Fix64)0.5f * m_CellSize;
		Fix64 minZ = (Fix64)HEIGHT     * (Fix64) (-0.5f) * m_CellSize;

		for (int x = 0; x < m_NumLanes; x++) {
			Fix64 fixed_x = (Fix64)x;
			for (int z = 0; z < HEIGHT; z++) {
				Fix64 fixed_z = (Fix64)z;
				pos = new FixVector3(minX + fixed_x * m_CellSize, Fix64.Zero, minZ + fixed_z * m_CellSize);
				go = GameObject.Instantiate(m_CellPrefab, Vector3.zero, Quaternion.identity);
				// The real position is set below from the fixed-point value, so the rendered and
				// fixed positions come from one source.
				go.transform.SetParent(transform, true);
				go.transform.localScale = new Vector3((float)m_CellSize, (float)m_CellSize, (float)m_CellSize);
				go.name = "Cell(" + x + "," + z + ")";

				BoardCell bc = go.GetComponent<BoardCell>();
				FixVector3 finalPos = pos + m_Offset;
				finalPos.x = finalPos.x * m_ScaleX;
				finalPos.z = finalPos.z * m_ScaleZ;
				finalPos += m_FixedTransform.m_Position;
				go.transform.position = finalPos.ToVector3();
				
				bc.FixedTransform.m_Position = finalPos;
				bc.m_CellX = x;
				bc.m_CellZ = z;

				if (z > m_NumRowsPerPlayer + 1)
					bc.m_Owner = 1;
				
				m_Cells[x, z] = bc;
			}
		}

		// With 5 rows per player and 2 no-man's rows, this marks rows 6 and 7, leaving rows 0-5 to
		// owner 0 and rows 8-13 to owner 1.
		int noMansStart = m_NumRowsPerPlayer + 1;
		for (int x = 0; x < m_NumLanes; x++) {
			for (int z = noMansStart; z < noMansStart + m_NoMansDepth; z++) {
				m_Cells[x, z].name = "NoMansLand(" + x + "," + z + ")";
				m_Cells[x, z].m_Type = BoardCell.Type.NoMansLand;
				m_Cells[x, z].m_Owner = -1;
			}
		}

		for (int x = 0; x < m_NumLanes; x++) {
			m_Cells[x, 0].name = "EndZone(" + x + ",0)";
			m_Cells[x, 0].m_Type = BoardCell.Type.EndZone;
			m_Cells[x, HEIGHT - 1].name = "EndZone(" + x + "," + (HEIGHT - 1) + ")";
			m_Cells[x, HEIGHT - 1].m_Type = BoardCell.Type.EndZone;
		}
	}


	/// <summary>
	/// Only colliders tagged "Unit" with an enabled UnitBehaviour add a unit; other objects in the
	/// cell are ignored.
	/// </summary>
	public CellOccupancy GetCellOccupancy(int cellX, int cellZ) {
		CellOccupancy ret = new CellOccupancy();

		BoardCell cell = GameBoard.s_Instance.GetCell(cellX, cellZ);
		if (cell == null) {
			return ret;
		}

		// Store block
		ret.m_Block = cell.m_Block;
		ret.m_Cell = cell;

		// Store units
		foreach (IFixedCollider col in cell.m_Objects) {
			if (col.gameObject.tag == "Unit") {
				UnitBehaviour ub = col.GetComponent<UnitBehaviour>();
				if (ub == null || !ub.enabled)
					continue;
				ret.m_Units.Add(ub.GetUnit());
			}
		}

		return ret;
	}

	private void OnDrawGizmos()
    {
    }

	public enum PositionOnBoardOptions {
		Horizontally = 1 << 0,
		Vertically = 1 << 1,
		HorizontalAndVertical = (1 << 0) | (1 << 1)
	}
	/// <summary>
	/// Bounds are inclusive and centred on the board's fixed position. Each flag turns on one axis
	/// test, so options with neither flag return true.
	/// </summary>
	public bool IsPositionOnBoard(FixVector3 position, PositionOnBoardOptions options) {
		// Get board area in x-z plane

		Fix64 w = m_CellSize * m_ScaleX;
		Fix64 h = m_CellSize * m_ScaleZ;
		Fix64 boardWidth = w * (Fix64)m_NumLanes;
		Fix64 boardHeight = h * (Fix64)((m_NumRowsPerPlayer * 2) + m_NoMansDepth + 2);

		Fix64 halfBoardWidth = boardWidth / (Fix64)2;
		Fix64 halfBoardHeight = boardHeight / (Fix64)2;

		Fix64 boardLeft = m_FixedTransform.m_Position.x - halfBoardWidth;
		Fix64 boardRight = m_FixedTransform.m_Position.x + halfBoardWidth;
		Fix64 boardTop = m_FixedTransform.m_Position.z + halfBoardHeight;
		Fix64 boardBottom = m_FixedTransform.m_Position.z - halfBoardHeight;
		
		if ((options & PositionOnBoardOptions.Horizontally) != 0) {
			if (position.x < boardLeft || position.x > boardRight) {
				return false;
			}
		}
		if ((options & PositionOnBoardOptions.Vertically) != 0) {
			if (position.z < boardBottom || position.z > boardTop) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Normally a block fits only in a Player or EndZone cell owned by forPlayerId that has no
	/// block and no cast disablers. The debug setting drops every rule except the exclusion of
	/// no-man's land.
	/// </summary>
	public bool CanPlaceBlockInCell(BoardCell cell, int forPlayerId) {
		if (cell == null)
			return false;
		if (GlobalConfig.Debug.AllowPlacingEnemyBlocks) {
			// Debug
			if (cell.m_Type == BoardCell.Type.NoMansLand) {
				return false;
			} else {
				return true;
			}
		} else {
			if (cell.m_Type == BoardCell.Type.Player || cell.m_Type == BoardCell.Type.EndZone) {
				if (cell.m_Owner == forPlayerId) {
					if (cell.m_Block == null && cell.m_CastDisablers.Count == 0) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Finds this owner's full columns and rows, then, depending on GameManager settings, replaces
	/// the wood blocks in them with stone. Columns are processed first, so a cell in both a full
	/// column and a full row is already stone when the row pass reaches it, and it is skipped.
	/// </summary>
	public void CheckFullLines(int owner) {
		int numLanes = m_NumLanes;
		int numRows = m_NumRowsPerPlayer * 2 + m_NoMansDepth + 2;

		List<int> fullRows = new List<int>();
		List<int> fullColumn = new List<int>();

		//vertical check for full columns
		for (int lane = 0; lane < numLanes; lane++) {
			bool isFull = true;
			for (int row = 0; row < numRows; row++) {
				BoardCell cell = GetCell(lane, row);
				if (cell) {
					// Cells this owner does not hold are skipped, so a column counts as full once
					// every cell the owner holds in it has a block.
					if (cell.m_Owner != owner || cell.m_Type == BoardCell.Type.NoMansLand) continue;

					if (!cell.m_Block) {
						isFull = false;
						break;
					}					
				}
			}
			if (isFull) {
				fullColumn.Add(lane);
			}
		}

		//horizontal check for full rows
		for (int row = 0; row < numRows; row++) {
			bool isFull = true;
			for (int lane = 0; lane < numLanes; lane++) {
				BoardCell cell = GetCell(lane, row);
				if (cell) {
					// Unlike the column check, any foreign or no-man's cell makes the row not
					// full, so only rows lying wholly in this owner's half can count.
					if (cell.m_Owner != owner || cell.m_Type == BoardCell.Type.NoMansLand) { isFull = false; continue; }

					if (!cell.m_Block) {
						isFull = false;
						break;
					}
				}
			}
			if (isFull) {
				fullRows.Add(row);
			}
		}

		int stoneType = BlockControl.s_Instance.GetBlockType("StoneBlock");
		int woodType = BlockControl.s_Instance.GetBlockType("WoodBlock");

		int cardForDamageId = 1504;	//Half damage
		Deck.Card card = new Deck.Card(null, GlobalConfig.Instance.GetCardDetails(cardForDamageId), 1);

		if (GameManager.s_Instance.m_UpgradeBlocksWhenCompleteColumn) {
			foreach (int fixCol in fullColumn) {
				for (int row = 0; row < numRows; row++) {
					BoardCell cell = GetCell(fixCol, row);
					if (cell != null && cell.m_Block && cell.m_Block.m_Type != stoneType && cell.m_Owner == owner) {
						// Stone is excluded just above, so this test passes only for wood.
						bool woodOrStone = cell.m_Block.m_Type == woodType || cell.m_Block.m_Type == stoneType;
						if (woodOrStone) {
							// Removes the old block with a death effect but no residual, then
							// spawns stone in the same cell for the same owner.
							DestroyBlock(cell.m_Block, false, true);
							SpawnBlock(card, stoneType, fixCol, row, owner, false);
						}
					}
				}
			}
		}

		if (GameManager.s_Instance.m_UpgradeBlocksWhenCompleteRow) {
			foreach (int fullRow in fullRows) {
				for (int lane = 0; lane < numLanes; lane++) {
					BoardCell cell = GetCell(lane, fullRow);
					if (cell != null && cell.m_Block && cell.m_Block.m_Type != stoneType && cell.m_Owner == owner) {
						bool woodOrStone = cell.m_Block.m_Type == woodType || cell.m_Block.m_Type == stoneType;
						if (woodOrStone) {
							DestroyBlock(cell.m_Block, false, true);
							SpawnBlock(card, stoneType, lane, fullRow, owner, false);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Takes a new block from BlockControl, puts it at the cell's fixed position, tags its card
	/// details with the owner, links block and cell both ways and parents the block under the cell.
	/// Any previous m_Block reference on the cell is overwritten, so callers clear it first, as
	/// CheckFullLines does through DestroyBlock.
	/// </summary>
	public void SpawnBlock(Deck.Card card, int t, int x, int z, int owner, bool applyCost) {
		Block block = BlockControl.s_Instance.InstantiateBlock(card, t);

		//assign cell
		BoardCell cell = GetCell(x, z);
		FixedTransform blockTransform = block.GetComponent<FixedTransform>();
		blockTransform.m_Position = cell.m_FixedTransform.m_Position;

		CardDetailsComponent cardDetailsComponent = block.GetComponent<CardDetailsComponent>();
		if (cardDetailsComponent != null) {
			cardDetailsComponent.m_Card = card;
			cardDetailsComponent.m_PlayerId = owner;
		}

		block.m_Cell = cell;
		cell.m_Block = block;
		// Setting the local position to zero and then parenting with worldPositionStays false puts
		// the block at the cell's origin.
		cell.m_Block.transform.localPosition = Vector3.zero;
		cell.m_Block.transform.SetParent(cell.transform, false);
		cell.m_Block.m_Owner = owner;
		// owner is 0 for the local player or 1 for the remote player.
		cell.m_Block.gameObject.layer = LayerMask.NameToLayer("Player" + owner + "_Blocks");
		if (block.m_SpawnSound != null) {
			block.m_SpawnSound.Play(AudioManager.Instance, block.transform.position);
		}
	}
	/// <summary>
	/// Spawns residuals and a death effect through the simulation, then clears the cell's m_Block
	/// before destroying the object. Clearing that reference is what lets CanPlaceBlockInCell
	/// accept the cell again.
	/// </summary>
	public void DestroyBlock(Block block, bool spawnBlockDeathResidual, bool spawnDeathEffect) {

		BlockControl.BlockData bd = BlockControl.s_Instance.m_BlockDictionary[block.m_Type];
		int cellX = block.m_Cell.m_CellX;
		int cellZ = block.m_Cell.m_CellZ;

		if (spawnBlockDeathResidual && bd.m_DeathResidual != null) {
			// A positive radius covers a square of (2r+1)² cells around the block and skips any
			// that are off the board. For example, r 1 at lane 0 spans lanes -1..1, so only 6 of
			// the 9 cells get a residual.
			if (bd.m_DeathResidualRadius > 0) {
				int iRadius = bd.m_DeathResidualRadius;
				int left = (cellX - iRadius);
				int right = (cellX + iRadius);
				int bottom = (cellZ - iRadius);
				int top = (cellZ + iRadius);

				for (int x = left; x <= right; x++) {
					for (int z = bottom; z <= top; z++) {
						BoardCell cell = GameBoard.s_Instance.GetCell(x, z);
						if (!cell) continue;

						GameObject residual = GameManager.s_Instance.m_Simulation.Spawn(bd.m_DeathResidual, cell.m_FixedTransform.m_Position, Quaternion.identity);
						if (residual != null) {
							CardDetailsComponent card = residual.GetComponent<CardDetailsComponent>();
							if (card != null) {
								card.m_Card = block.m_Card;
								card.m_PlayerId = block.m_Owner;
							}
						}
					}
				}
			} else {
				GameObject residual = GameManager.s_Instance.m_Simulation.Spawn(bd.m_DeathResidual, block.m_Cell.m_FixedTransform.m_Position, Quaternion.identity);
				CardDetailsComponent card = residual.GetComponent<CardDetailsComponent>();
				if (card != null) {
					card.m_Card = block.m_Card;
					card.m_PlayerId = block.m_Owner;
				}
			}
		}

		if (spawnDeathEffect && bd.m_DeathEffect != null) {
			GameManager.s_Instance.m_Simulation.Spawn(bd.m_DeathEffect, block.m_Cell.m_FixedTransform.m_Position, Quaternion.identity);
		}

		block.m_Cell.m_Block = null;
		GameManager.s_Instance.m_Simulation.Destroy(block.gameObject);
	}
}
