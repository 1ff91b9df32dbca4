/*
 * A pooled square block of the mining grid that owns one pooled cell object per local cell. Init
 * places the chunk at its world offset and fills a [local x, local z] array, asking the view for
 * each cell's content type and object. RefreshCellContent rebuilds a single cell in place.
 * OnRecycled returns every cell object to its pool. Cells are parented to the chunk, so their
 * positions are relative to the chunk's origin.
 */
using UnityEngine;

public class MiningMapChunk : PooledObject
{
	public int ChunkX {
		get;
		private set;
	}

	public int ChunkZ {
		get;
		private set;
	}

	public int m_WidthCells;
	public int m_DepthCells;
	float m_CellSize;

	MiningMapCell[,] m_Cells;

	public void Init(MiningMap map, MiningMapView view, int chunkX, int chunkZ, int widthCells, int depthCells, float cellSize)
	{
		ChunkX = chunkX;
		ChunkZ = chunkZ;
		m_WidthCells = widthCells;
		m_DepthCells = depthCells;
		m_CellSize = cellSize;

		// The world offset is the chunk index times the chunk size in world units. For example,
		// chunk (2,1) with 8×8 cells of size 1.5 sits at x 24, z 12.
		transform.localPosition = new Vector3(ChunkX * m_WidthCells * m_CellSize, 0.0f, ChunkZ * m_DepthCells * m_CellSize);

		// These are the global cell indices of local cell (0,0). They are needed to ask the view
		// about the correct map cells.
		int cellOriginX = chunkX * widthCells;
		int cellOriginZ = chunkZ * depthCells;

		// Cells are indexed [local x, local z].
		m_Cells = new MiningMapCell[m_WidthCells, m_DepthCells];
		for (int x = 0; x < m_WidthCells; x++)
		{
			for (int z = 0; z < m_DepthCells; z++)
			{
				PopulateCell(map, view, cellOriginX, cellOriginZ, x, z);
			}
		}
	}

	/// <summary>
	/// Returns each cell object to its pool when the chunk itself is recycled. It skips an array
	/// that was never built and any slot that is empty.
	/// </summary>
	public override void OnRecycled()
	{
		if (m_Cells == null)
		{
			return;
		}

		for (int x = 0; x < m_WidthCells; ++x)
		{
			for (int z = 0; z < m_DepthCells; ++z)
			{
				if (m_Cells[x, z] != null)
				{
					m_Cells[x, z].Recycle();
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds one cell using its local coordinates. The chunk origin is recomputed from ChunkX,
	/// ChunkZ and the stored width and depth.
	/// </summary>
	public void RefreshCellContent(MiningMap map, MiningMapView view, int localCellX, int localCellZ)
	{
		int cellOriginX = ChunkX * m_WidthCells;
		int cellOriginZ = ChunkZ * m_DepthCells;
		PopulateCell(map, view, cellOriginX, cellOriginZ, localCellX, localCellZ);
	}

	void PopulateCell(MiningMap map, MiningMapView view, int chunkOriginCellX, int chunkOriginCellZ, int localCellX, int localCellZ)
	{
		int cellX = chunkOriginCellX + localCellX;
		int cellZ = chunkOriginCellZ + localCellZ;

		// The half-cell offset puts objects at cell centres. For example, local cell (3,0) with
		// cell size 2 lands at x 7, z 1.
		float cellOffset = m_CellSize * 0.5f;

		// (Fetch content instance)
		MiningMap.CellContentType contentType = view.GetCellViewContent(cellX, cellZ);
		GameObject contentInstance = view.GetContentInstance(contentType);
		contentInstance.transform.SetParent(transform);
		contentInstance.transform.localPosition = new Vector3(localCellX * m_CellSize + cellOffset, 0.0f, localCellZ * m_CellSize + cellOffset);

		MiningMapCell cell = contentInstance.GetComponent<MiningMapCell>();
		cell.CellX = cellX;
		cell.CellZ = cellZ;
		cell.MapView = view;

		// Any object already in this slot goes back to its pool before it is replaced, so
		// refreshing a cell leaves no object behind.
		if (m_Cells[localCellX, localCellZ] != null)
		{
			m_Cells[localCellX, localCellZ].Recycle();
		}
		m_Cells[localCellX, localCellZ] = cell;
	}
}
