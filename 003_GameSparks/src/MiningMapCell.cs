/*
 * A pooled cell that stores its grid coordinates and owning view, and passes a tap delivered by
 * SendMessage on to MapView.PlayerMineCell.
 */
using UnityEngine;

public class MiningMapCell : PooledObject
{
    public int CellX
    {
        get;
        set;
    }

    public int CellZ
    {
        get;
        set;
    }

    public MiningMapView MapView
    {
        get;
        set;
    }

    private void OnMiningInputTapped()
    {
        if( MapView != null )
        {
            MapView.PlayerMineCell( CellX, CellZ );
        }
    }
}
