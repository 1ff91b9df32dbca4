using UnityEngine;
using System.Collections.Generic;
using FixMath.NET;
using BrickWars.Analytics.Events;

/// <summary>
/// Registers itself in every board cell its bounds cover, so contact checks only look at colliders
/// that share a cell.
/// </summary>
[RequireComponent(typeof(FixedTransform))]
public abstract class IFixedCollider : MonoBehaviour
{
    ///////////////////////////////////////////////////////////////////////////////////////////
    // Extents of the collider in the cell grid, make this as small as possible for efficiency.
    // Make sure the collider doesn't touch any cells outside those specified here.
    [Range(0, 10)]
    public int m_WidthInCells = 1;
    [Range(0, 10)]
    public int m_DepthInCells = 1;

    ///////////////////////////////////////////////////////////////////////////////////////////
    // Maintained internally, for quick removal of the collider from the grid when it moves.
    // Should not be accessed outside the owning collider.
    protected List<BoardCell> m_CurrentCells = new List<BoardCell>( );

    ///////////////////////////////////////////////////////////////////////////////////////////
    // Object position which corresponds to current cells.  Used in determining when the 
    // object has moved from a cell, and since this position can only change within the 
    // simulation, it should always start at zero for each match.
    private FixVector3 m_PreviousPosition = new FixVector3( Fix64.Zero, Fix64.Zero, Fix64.Zero );


    private FixedTransform m_FixedTransform;
    /// <summary>
    /// Fetched once on first use and cached.
    /// </summary>
    public FixedTransform FixedTransform
    {
        get
        {
            if ( m_FixedTransform == null )
            {
                m_FixedTransform = GetComponent<FixedTransform>( );
            }

            return m_FixedTransform;
        }
    }

    /// <summary>
    /// This is the live list, not a copy. Changing it changes the cells this collider is removed
    /// from later.
    /// </summary>
    public List<BoardCell> CurrentCells {  get { return m_CurrentCells; } }

    private FixedBoxCollider m_BoxCollider;
    /// <summary>
    /// Null when this collider is not a FixedBoxCollider. In that case the cast is retried on every
    /// access.
    /// </summary>
    public FixedBoxCollider BoxCollider
    {
        get
        {
            if ( m_BoxCollider == null )
            {
                m_BoxCollider = this as FixedBoxCollider;
            }

            return m_BoxCollider;
        }
    }

    public abstract Fix64 GetLeftPos( );
    public abstract Fix64 GetRightPos( );
    public abstract Fix64 GetForwardPos( );
    public abstract Fix64 GetBackPos( );

    ///////////////////////////////////////////////////////////////////////////////////////////
    public void OnRemoved( )
    {
        // Clears both sides of the link: the cells' object lists and this collider's own cell
        // list.
        foreach ( var cell in m_CurrentCells )
        {
            cell.m_Objects.Remove( this );
        }

        m_CurrentCells.Clear( );
    }

    ///////////////////////////////////////////////////////////////////////////////////////////
    // Called before any collision checks are performed.  Ensures the occupied game board cells
    // stay up to date with the simulation.
    public void ColliderUpdate()
    {
        FixVector3 currentPosition = FixedTransform.m_Position;

        // Only x and z decide the cells, so a change in height alone never rebuilds the cell
        // lists.
        if ( currentPosition.x == m_PreviousPosition.x && currentPosition.z == m_PreviousPosition.z )
        {
            // The collider hasn't changed or moved since the cell lists were last update, no
            // further work is necessary for this object.
            return;
        }

        // Recorded before rebuilding, so the next call compares against the position the new cells
        // were built for.
        m_PreviousPosition.x = currentPosition.x;
        m_PreviousPosition.z = currentPosition.z;


        // Remove the collider from the existing cells it occupies.
        foreach ( var cell in m_CurrentCells )
        {
            // Old registrations are removed first so a collider that stays in a cell is not listed
            // there twice.
            cell.m_Objects.Remove( this );
        }

        m_CurrentCells.Clear( );


        Fix64 leftPos = GetLeftPos( );
        Fix64 rightPos = GetRightPos( );
        Fix64 forwardPos = GetForwardPos( );
        Fix64 backPos = GetBackPos( );

        // Determine and add to the currently occupied cells
        GameBoard.CellCoord topLeft = GameBoard.s_Instance.GetCellCoordForPosition( new FixVector3( leftPos, Fix64.Zero, forwardPos ) );
        // The forward edge gives topLeft and the back edge gives bottomRight. The z loop below
        // runs from bottomRight up to topLeft, so forward must map to the higher cell z or no
        // cells are added. Example: x cells 2..4 and z cells 1..3 register 9 cells.
        GameBoard.CellCoord bottomRight = GameBoard.s_Instance.GetCellCoordForPosition( new FixVector3( rightPos, Fix64.Zero, backPos ) );

        for ( int i = topLeft.m_CellX; i <= bottomRight.m_CellX; ++i )
        {
            for ( int j = bottomRight.m_CellZ; j <= topLeft.m_CellZ; ++j )
            {
                BoardCell cell = GameBoard.s_Instance.GetCell( i, j );

                // Cells that GetCell returns null for are skipped, so a collider partly off the
                // grid registers fewer cells.
                if ( cell == null )
                {
                    continue;
                }

                cell.m_Objects.Add( this );
                m_CurrentCells.Add( cell );

                Debug.DrawLine( transform.position, cell.transform.position );
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////
    public List<FixedContact> Contacts()
    {
        // A collider can meet the same neighbour in several shared cells, so results are
        // de-duplicated below.
        List<FixedContact> contacts = new List<FixedContact>();

        foreach ( var cell in m_CurrentCells )
        {
            foreach ( var otherCollider in cell.m_Objects )
            {
                if ( otherCollider == this )
                {
                    continue;
                }

                // Check layer collision first since it's quick and can save us a load of
                // unnecessary checks.
                if ( Physics.GetIgnoreLayerCollision( gameObject.layer, otherCollider.gameObject.layer ) )
                {
                    // Pairs whose layers are set to ignore each other in the physics layer matrix
                    // never reach IsColliding.
                    continue;
                }

                // Find returns default(FixedContact) when nothing matches, and this check relies
                // on its m_Collider being null then. The search is linear, so the cost grows with
                // the square of the number of contacts.
                bool otherAlreadyFound = contacts.Find( contact => contact.m_Collider == otherCollider ).m_Collider != null;

                if ( otherAlreadyFound )
                {
                    // We already found this collider already from a previous cell.
                    continue;
                }

                // The cells and layers were possible candidates, now we can use the specific
                // collider code to check whether they're colliding or not.

                bool isColliding = IsColliding( otherCollider );

                if ( isColliding )
                {
                    contacts.Add( new FixedContact( otherCollider ) );
                }
            }
        }

        return contacts;
    }

    /////////////////////////////////////////////////////////////////////////////////////////////
    public abstract bool IsColliding( IFixedCollider other );

    /////////////////////////////////////////////////////////////////////////////////////////////
    // Ensure the sizes are odd, otherwise the entity would be exactly between the cells and 
    // may straddle multiple cells, which might not be the intention.
    void OnValidate()
    {
        // Even sizes are bumped to the next odd value: 0 becomes 1, 2 becomes 3, and 10 becomes
        // 11, which is above the slider's range.
        if ( ( m_WidthInCells & 1 ) == 0 )
        {
            ++m_WidthInCells;
        }

        if ( ( m_DepthInCells & 1 ) == 0 )
        {
            ++m_DepthInCells;
        }
    }
}
