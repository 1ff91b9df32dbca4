/*
 * Damages blocks and units once, in a rectangle or cross of board cells centred on the cell under
 * the object. The amount comes from the card's Attack. On the first SimUpdate while enabled,
 * DoDamage gathers the cells and damages each block and unit there. A target owned by the attacker
 * is spared unless friendly fire for its kind is on. The component then disables itself so it
 * never fires again. The enabled flag is serialised with the position, so that state is part of
 * the simulation snapshot.
 */
using System.Collections.Generic;
using UnityEngine;
using FixMath.NET;

/// <summary>
/// Damages a square/cross-shaped area once
/// </summary>
[RequireComponent(typeof(FixedTransform))]
[RequireComponent(typeof(CardDetailsComponent))]
[AddComponentMenu("Game Components/Damage Area Of Effect")]
public class DamageAreaOfEffect : MonoBehaviour, ISimulatedObject
{
    public enum Shape
    {
        /// <summary>
        /// Causes damage in a square shape
        /// </summary>
        Rectangle,
        /// <summary>
        /// Causes damage in a cross shape
        /// </summary>
        Cross
    }

    /// <summary>
    /// How wide (i.e. how many lanes) the area is
    /// </summary>
    [Tooltip("How wide (i.e. how many lanes) the area is")]
    [Header("Dimensions")]
    [Range(1, 10)]
    public int m_WidthInCells;

    /// <summary>
    /// How deep (i.e. how many rows) the area is
    /// </summary>
    [Tooltip("How deep (i.e. how many rows) the area is")]
    [Range(1, 10)]
    public int m_DepthInCells;

    public Shape m_Shape = Shape.Rectangle;

    /// <summary>
    /// Should friendly Units be damaged
    /// </summary>
    [Tooltip("Should friendly Units be damaged")]
    public bool m_DamageFriendlyUnits;

    /// <summary>
    /// Should friendly blocks be damaged
    /// </summary>
    [Tooltip("Should friendly blocks be damaged")]
    public bool m_DamageFriendlyBlocks = true;

    /// <summary>
    /// How much damage is done. NOTE: If this is attached to a Unit, it will get the Units Attack value and use that instead.
    /// </summary>
    [Tooltip("How much damage is done. NOTE: If this is attached to a Unit, it will get the Units Attack value and use that instead.")]
    public Fix64 m_Damage = Fix64.Zero;
    /// <summary>
    /// Cached by the property below, so the lookup only happens on first use.
    /// </summary>
    private FixedTransform m_FixedTransform;
    protected FixedTransform FixedTransform
    {
        get
        {
            if (m_FixedTransform == null)
            {
                m_FixedTransform = GetComponent<FixedTransform>();
            }
            return m_FixedTransform;
        }
    }

    string ISimulatedObject.Name()
    {
        return gameObject.name + "|DamageAreaOfEffect";
    }

    void ISimulatedObject.SimOnAdded()
    {
        CardDetailsComponent card = GetComponent<CardDetailsComponent>();
        if (card != null)
        {
            // Whenever the card component exists, its Attack replaces any Inspector damage value.
            m_Damage = card.m_Card.Attack;
        }
    }

    void ISimulatedObject.SimOnRemoved()
    {
    }

    List<BoardCell> GetAffectedCells(FixVector3 position)
    {
        List<BoardCell> cells = new List<BoardCell>();

        // Integer halving turns a size into a radius around the centre cell. A width of 5 gives
        // radius 2, covering offsets -2 to 2; a width of 4 would also give radius 2 and so span 5
        // cells.
        int widthRadius = m_WidthInCells / 2;
        int depthRadius = m_DepthInCells / 2;

        GameBoard.CellCoord origin = GameBoard.s_Instance.GetCellCoordForPosition(position);
        switch (m_Shape)
        {
            case Shape.Rectangle:
                // The rectangle visits every offset pair, so width 3 and depth 5 visit 15
                // coordinates. Any coordinate for which GetCell gives no cell is skipped.
                for (int cx = -widthRadius; cx <= widthRadius; cx++)
                {
                    for (int cz = -depthRadius; cz <= depthRadius; cz++)
                    {
                        BoardCell cell = GameBoard.s_Instance.GetCell(origin.m_CellX + cx, origin.m_CellZ + cz);
                        if (cell)
                        {
                            cells.Add(cell);
                        }
                    }
                }
                break;
            case Shape.Cross:
                for (int cx = -widthRadius; cx <= widthRadius; cx++)
                {
                    BoardCell cell = GameBoard.s_Instance.GetCell(origin.m_CellX + cx, origin.m_CellZ);
                    if (cell)
                    {
                        cells.Add(cell);
                    }
                }
                for (int cz = -depthRadius; cz <= depthRadius; cz++)
                {
                    // The centre cell was already added by the horizontal arm, so skipping offset
                    // 0 keeps it from being listed and damaged twice. Width 5 and depth 3 give 5 +
                    // 2 = 7 cells.
                    if (cz == 0)
                        continue;
                    BoardCell cell = GameBoard.s_Instance.GetCell(origin.m_CellX, origin.m_CellZ + cz);
                    if (cell)
                    {
                        cells.Add(cell);
                    }
                }
                break;
        }

        return cells;
    }

    public void DoDamage(FixVector3 position)
    {
        // damage anything within the radius
        int attacker = -1;
        // Without a Unit component, attacker stays -1, and that value is used both as the damage
        // source id and in the owner comparisons below.
        var unit = GetComponent<Unit>();
        if (unit != null)
        {
            attacker = unit.m_Owner;
        }
        List<BoardCell> cells = GetAffectedCells(position);
        foreach (BoardCell cell in cells)
        {
            // Occupancy is looked up by the cell's coordinates, giving the block and the units in
            // that cell at this moment.
            GameBoard.CellOccupancy co = GameBoard.s_Instance.GetCellOccupancy(cell.m_CellX, cell.m_CellZ);
            if (co.m_Block)
            {
                // Blocks owned by someone else are always hit; the attacker's own blocks only when
                // m_DamageFriendlyBlocks is set.
                if (co.m_Block.m_Owner != attacker || m_DamageFriendlyBlocks)
                {
                    co.m_Block.Damage(attacker, m_Damage);
                }
            }
            foreach (Unit candidateUnit in co.m_Units)
            {
                UnitBehaviour unitBehaviour = candidateUnit.GetUnitBehaviour();
                // Units with no behaviour are skipped. Units are always hit with the Generic type,
                // with this GameObject as the source.
                if (unitBehaviour)
                {
                    if (unitBehaviour.GetUnit().m_Owner != attacker || m_DamageFriendlyUnits)
                    {
                        unitBehaviour.Damage(gameObject, m_Damage, DamageUtils.Type.Generic, false);
                    }
                }
            }
        }
    }

    void ISimulatedObject.SimUpdate(SimulationTick tick)
    {
        // once enabled, do the explosion
        if (enabled)
        {
            DoDamage(FixedTransform.m_Position);

            // Cleared right after the damage, so the burst happens once even though SimUpdate
            // keeps being called.
            enabled = false;
        }
    }

    void ISimulatedObject.SimLateUpdate(SimulationTick tick)
    {
    }

    void ISimulatedObject.SerialiseState(IBinarySerialiser serialiser)
    {
        serialiser.Serialise(FixedTransform.m_Position.x);
        serialiser.Serialise(FixedTransform.m_Position.z);
        serialiser.Serialise(enabled);
    }

    void OnValidate()
    {
        // Forces odd sizes so the area has a centre cell: 4 becomes 5, and 3 stays 3.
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
        // Editor preview only. The boxes are centred on the Unity transform, not the fixed
        // transform the simulation uses.
        float cellSize = (float)GameBoard.s_Instance.m_CellSize;
        Gizmos.color = new Color(0.6f, 0.2f, 0.2f, 0.6f);

        switch (m_Shape)
        {
            case Shape.Rectangle:
                Vector3 size = new Vector3(cellSize * m_WidthInCells, cellSize, cellSize * m_DepthInCells);
                Gizmos.DrawCube(transform.position, size);
                break;
            case Shape.Cross:
                Vector3 sizex = new Vector3(cellSize * m_WidthInCells, cellSize, cellSize);
                Vector3 sizez = new Vector3(cellSize, cellSize, cellSize * m_DepthInCells);
                Gizmos.DrawCube(transform.position, sizex);
                Gizmos.DrawCube(transform.position, sizez);
                break;
        }
    }
}
