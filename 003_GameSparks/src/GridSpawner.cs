using UnityEngine;

/// <summary>
/// Spawns copies of a specified GameObject in cells around it
/// </summary>
[RequireComponent(typeof(FixedTransform))]
[AddComponentMenu("Game Components/Grid Spawner")]
public class GridSpawner : MonoBehaviour, ISimulatedObject
{
    /// <summary>
    /// This object will be spawned in each Cell
    /// </summary>
    [Header("Spawn")]
    [Tooltip("This object will be spawned in each Cell")]
    public GameObject m_Prefab;

    /// <summary>
    /// How wide (i.e. how many lanes) the spawn area is
    /// </summary>
    [Header("Dimensions")]
    [Tooltip("How wide (i.e. how many lanes) the spawn area is")]
    [Range(1, 10)]
    public int m_WidthInCells;

    /// <summary>
    /// How deep (i.e. how many rows) the spawn area is
    /// </summary>
    [Tooltip("How deep (i.e. how many rows) the spawn area is")]
    [Range(1, 10)]
    public int m_DepthInCells;

    string ISimulatedObject.Name()
    {
        return gameObject.name + "|GridSpawner";
    }

    void ISimulatedObject.SimOnAdded()
    {
    }

    void ISimulatedObject.SimOnRemoved()
    {
    }

    void ISimulatedObject.SimUpdate(SimulationTick tick)
    {
        // spawn the prefab in cells around this one, only once
        if (enabled)
        {
            FixedTransform fixedTransform = GetComponent<FixedTransform>();
            Spawn(fixedTransform.m_Position, tick);

            enabled = false; // only do this once
        }
    }

    void ISimulatedObject.SimLateUpdate(SimulationTick tick)
    {
    }

    void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
    {
    }

    public void Spawn(FixVector3 position, SimulationTick tick)
    {
        // Both dimensions are odd, so halving gives a symmetric radius; a depth of 5 gives offsets
        // from -2 to 2.
        int widthRadius = m_WidthInCells / 2;
        int depthRadius = m_DepthInCells / 2;

        GameBoard.CellCoord origin = GameBoard.s_Instance.GetCellCoordForPosition(position);
        for (int cx = -widthRadius; cx <= widthRadius; cx++)
        {
            for (int cz = -depthRadius; cz <= depthRadius; cz++)
            {
                // Off-board cells are skipped, and the prefab is placed at each cell's own
                // position, not at an offset from this object.
                BoardCell cell = GameBoard.s_Instance.GetCell(origin.m_CellX + cx, origin.m_CellZ + cz);
                if (cell)
                {
                    // The centre cell gets a copy as well.
                    tick.m_Simulation.Spawn(m_Prefab, cell.m_FixedTransform.m_Position, Quaternion.identity);
                }
            }
        }
    }


    void OnValidate()
    {
        // Rounds even sizes up to the next odd number so the grid stays centred on the origin
        // cell.
        if ((m_WidthInCells & 1) == 0)
        {
            m_WidthInCells += 1;
        }
        if ((m_DepthInCells & 1) == 0)
        {
            m_DepthInCells += 1;
        }
    }

    void OnDrawGizmos()
    {
        float cellSize = (float)GameBoard.s_Instance.m_CellSize;
        Vector3 size = new Vector3(cellSize * m_WidthInCells, cellSize, cellSize * m_DepthInCells);
        Gizmos.color = new Color(0.6f, 0.2f, 0.2f, 0.6f);
        Gizmos.DrawCube(transform.position, size);
    }
}
