/*
 * Holds the local user's mining map and works out each cell's content without storing it. Mined
 * cells are Ground. Any other cell's type comes from a die seeded by the map's base seed plus the
 * cell's index, weighted by the map's block-type spawn chances. The class rebuilds the die
 * whenever the user's map changes, decides whether a cell may be dug, and asks the backend to dig
 * it. It reports success through OnCellContentChanged and the caller's callback.
 */
using UnityEngine;
using System;


public class MiningMap : MonoBehaviour
{
    /// <summary>
    /// Ground means a cell that is already mined. Rolled block-type keys are cast straight to these
    /// values.
    /// </summary>
    public enum CellContentType
    {
        Dirt,
        Gold,
        Gems,
        Stone,
        Ground,
        NotVisible,
        Max
    }

    public Action<int, int> OnCellContentChanged;

    BrickWarsUser.MiningMapDetails m_MapDetails;
    XorShift m_XORRandom = new XorShift();
    WeightedDie m_BlockGacha = new WeightedDie();

    public int WidthCells { get { return m_MapDetails.m_Width; } }

    public int DepthCells { get { return m_MapDetails.m_Depth; } }

    public static MiningMap Instance { get; private set; }

    /// <summary>
    /// Calling OnMapChanged here loads the current map before any change event arrives, so queries
    /// work straight away.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        var localUser = BrickWarsUser.GetLocalUser();
        localUser.OnMiningMapChanged += OnMapChanged;
        OnMapChanged( localUser );
    }

    private void OnDestroy()
    {
        var localUser = BrickWarsUser.GetLocalUser();
        localUser.OnMiningMapChanged -= OnMapChanged;
    }

    /// <summary>
    /// The die's faces are rebuilt from the block types on every map change.
    /// </summary>
    private void OnMapChanged( BrickWarsUser user )
    {
        m_MapDetails = user.m_MiningMap;

        // Add all the weights...
        m_BlockGacha.Clear();
        foreach( var kvp in m_MapDetails.m_BlockTypes )
        {
            m_BlockGacha.AddWeight( kvp.Value.spawn_chance );
        }
    }

    /// <summary>
    /// Row-major index: with a width of 20, cell (3,2) is 2*20+3 = 43.
    /// </summary>
    public int GetCellIndex( int cellX, int cellZ )
    {
        return (cellZ * m_MapDetails.m_Width) + cellX;
    }

    public bool IsCellMined( int x, int z )
    {
        // Find cell in list of mines...
        return m_MapDetails.m_MinedCells.Contains( GetCellIndex( x, z ) );
    }

    public void GetLastDugBlock( out int cellX, out int cellZ )
    {
        cellX = 0;
        cellZ = 0;
        int minedCellCount = m_MapDetails.m_MinedCellsArray.Length;
        if( minedCellCount > 0 )
        {
            // The last entry is treated as the most recent dig. With a width of 20, entry 43 gives
            // z=2 and x=3. With no mined cells, both outputs stay 0.
            var cellId = m_MapDetails.m_MinedCellsArray[ minedCellCount-1 ];
            cellZ = cellId / m_MapDetails.m_Width;
            cellX = cellId - ( m_MapDetails.m_Width * cellZ );
        }
    }

	public void MineCell( int cellX, int cellZ, Action<bool, PlayerRewardUpdate> onComplete )
    {
		// Ask the backend to mine...
		Backend.Instance.Dig( cellX, cellZ, ( Backend.DigResult digResult, PlayerRewardUpdate reward) => 
		{
			if ( digResult == Backend.DigResult.DigSuccess)
			{
				Debug.Log("dug " + cellX + ", " + cellZ);

				// Listeners hear of the change before the caller's callback runs.
				if (OnCellContentChanged != null)
				{
					OnCellContentChanged(cellX, cellZ);
				}

                if( onComplete != null )
                {
                    onComplete( true, reward );
                }
			}
			else
			{
				// Report failure....
				Debug.Log("failed to dig...");
                if( onComplete != null )
                {
                    onComplete( false, reward );
                }
			}
		});
    }

    public bool CanMineCell( int cellX, int cellZ, out CellContentType cellContent )
    {
		cellContent = GetCellContent( cellX, cellZ );
		
        // Can't dig already mined (empty) cells
		if ( cellContent == CellContentType.Ground )
		{
			return false;
		}
		
		// Get content from some surrounding blocks
		CellContentType cellNorth = GetCellContent( cellX, cellZ+1 );
		CellContentType cellSouth = GetCellContent( cellX, cellZ-1 );
		CellContentType cellWest = GetCellContent( cellX-1, cellZ );
		CellContentType cellEast = GetCellContent( cellX+1, cellZ );

		// Do we have any adjacent empty blocks?
		Boolean hasAdjacentEmptyBlocks = 
			(cellNorth == CellContentType.Ground) || 
			(cellSouth == CellContentType.Ground) ||
			(cellWest == CellContentType.Ground) ||
			(cellEast == CellContentType.Ground);
		
        // We can only dig cells that are linked to dug cells
		if (!hasAdjacentEmptyBlocks)
		{
			return false;
		}
		
		// We can go ahead and dig this block
		return true;
    }

    public CellContentType GetCellContent( int x, int z )
    {
        if ( IsCellMined( x, z ) )
        {
            return CellContentType.Ground;
        }

        // Reseeding for each cell means the same cell always rolls the same content for a given
        // base seed.
        m_XORRandom.Seed( m_MapDetails.m_BaseSeed + GetCellIndex( x, z ) );
        int value = m_BlockGacha.Roll( ( int min, int max ) =>
        {
            return m_XORRandom.next() % max;
        } );

        // A rolled key that is in the block types but beyond the enum maps to Dirt. So does any
        // key that is not present.
        if ( m_MapDetails.m_BlockTypes.ContainsKey( value ) )
        {
            if ( value < 0 || value >= (int)CellContentType.Max )
            {
                value = 0;
            }

            return (CellContentType)value;
        }

        return CellContentType.Dirt;
    }

    public int GetRequiredStamina( CellContentType contentType )
    {
        var localUser = BrickWarsUser.GetLocalUser();
        // A type without a block-type entry costs 10000. This reads the user's current map rather
        // than the cached m_MapDetails.
        if( !localUser.m_MiningMap.m_BlockTypes.ContainsKey( (int)contentType ) )
        {
            return 10000;
        }
        return localUser.m_MiningMap.m_BlockTypes[(int)contentType].stamina_cost;
    }
}
