/*
 * A fixed-point axis-aligned box centred on the transform position, extending m_HalfWidth on x,
 * m_HalfDepth on z and m_HalfHeight on y. IsColliding tests overlap against other box colliders.
 * In the editor, OnValidate keeps every half extent at least 0.1 and recomputes the footprint in
 * board cells, which OnDrawGizmos draws beside the box.
 */
using UnityEngine;
using FixMath.NET;

public class FixedBoxCollider : IFixedCollider
{
    public Fix64 m_HalfWidth;
    public Fix64 m_HalfDepth;
    public Fix64 m_HalfHeight;

    public override Fix64 GetLeftPos()
    {
        return FixedTransform.m_Position.x - m_HalfWidth;
    }

    public override Fix64 GetRightPos()
    {
        return FixedTransform.m_Position.x + m_HalfWidth;
    }

    public override Fix64 GetForwardPos()
    {
        return FixedTransform.m_Position.z + m_HalfDepth;
    }

    public override Fix64 GetBackPos()
    {
        return FixedTransform.m_Position.z - m_HalfDepth;
    }

    /// <summary>
    /// Checks z, then x, then y, and returns false at the first gap. The comparisons are strict, so
    /// boxes that only touch still collide: x=0 with half-width 1 against x=3 with half-width 2
    /// gives thisR=1 and otherL=1, which is not a gap.
    /// </summary>
    public override bool IsColliding(IFixedCollider other)
    {
        var otherBoxCollider = other.BoxCollider;
        // An other collider without a box is never reported as colliding.
        if (otherBoxCollider == null)
        {
            return false;
        }

        FixVector3 thisPos = FixedTransform.m_Position;
        FixVector3 otherPos = other.FixedTransform.m_Position;

        Fix64 thisF = thisPos.z + m_HalfDepth;
        Fix64 otherB = otherPos.z - otherBoxCollider.m_HalfDepth;
        if (thisF < otherB)
        {
            return false;
        }

        Fix64 thisB = thisPos.z - m_HalfDepth;
        Fix64 otherF = otherPos.z + otherBoxCollider.m_HalfDepth;
        if (thisB > otherF)
        {
            return false;
        }

        Fix64 thisR = thisPos.x + m_HalfWidth;
        Fix64 otherL = otherPos.x - otherBoxCollider.m_HalfWidth;
        if (thisR < otherL)
        {
            return false;
        }

        Fix64 thisL = thisPos.x - m_HalfWidth;
        Fix64 otherR = otherPos.x + otherBoxCollider.m_HalfWidth;
        if (thisL > otherR)
        {
            return false;
        }

        Fix64 thisT = thisPos.y + m_HalfHeight;
        Fix64 otherBottom = otherPos.y - otherBoxCollider.m_HalfHeight;
        if (thisT < otherBottom)
        {
            return false;
        }

        Fix64 thisBottom = thisPos.y - m_HalfHeight;
        Fix64 otherT = otherPos.y + otherBoxCollider.m_HalfHeight;
        if (thisBottom > otherT)
        {
            return false;
        }

        return true;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // The full size is twice each half extent, and the drawing is lifted by half its height.
        Vector3 scale = new Vector3((float)m_HalfWidth * 2, (float)m_HalfHeight * 2, (float)m_HalfDepth * 2);
        Gizmos.DrawWireCube(transform.position + new Vector3(0f, scale.y / 2, 0), scale);
        Gizmos.color = Color.white;
        float cellSize = (float)GameBoard.s_Instance.m_CellSize;
        Vector3 cells = new Vector3(cellSize * (float)m_WidthInCells, cellSize, cellSize * (float)m_DepthInCells);
        Gizmos.DrawWireCube(transform.position + new Vector3(0f, cells.y / 2, 0), cells);
    }

    private void OnValidate()
    {
        // The 0.1 floor keeps every extent positive.
        m_HalfWidth = MathFixed.Max(m_HalfWidth, (Fix64)0.1f);
        m_HalfHeight = MathFixed.Max(m_HalfHeight, (Fix64)0.1f);
        m_HalfDepth = MathFixed.Max(m_HalfDepth, (Fix64)0.1f);

        // Cell counts need the board's cell size, so they are updated only while a board instance
        // exists.
        if (GameBoard.s_Instance != null)
        {
            UpdateCellsSize();
        }
    }

    private void UpdateCellsSize()
    {
        // Rounds the full extent up to whole cells: half-width 0.75 with cell size 1 gives
        // ceil(1.5) = 2.
        Fix64 widthInCells = Fix64.Ceiling(m_HalfWidth * (Fix64)2 / GameBoard.s_Instance.m_CellSize);
        Fix64 depthInCells = Fix64.Ceiling(m_HalfDepth * (Fix64)2 / GameBoard.s_Instance.m_CellSize);

        m_WidthInCells = (int)widthInCells;
        m_DepthInCells = (int)depthInCells;
    }
}
