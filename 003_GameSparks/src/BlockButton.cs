/*
 * Deploy card that places a block formation once the local player's formation timer has run down
 * to zero or below. It drives the shared BlockPlaceIndictor and the placement-area UI, and on use
 * passes the player's current layout to BlockCardScene.
 */
using UnityEngine;

public class BlockButton : BaseDeployButton
{
	public UIFormationLayout m_Layout;

	private BlockPlaceIndictor m_PlacementIndicator = null;

	protected override void ShowPlacementIndicator()
	{
		// Reposition calls this on every frame over the line; the stored reference means only the
		// first call initialises the shared indicator.
		if(m_PlacementIndicator == null)
		{
			BlockPlaceIndictor.s_Instance.Init(Player.GetLocalPlayer().CurrentBlockLayout.AsFlatArray(), this);
			m_PlacementIndicator = BlockPlaceIndictor.s_Instance;
			m_PlacementIndicator.Update();
		}
	}

	protected override void HidePlacementIndicator()
	{
		if(m_PlacementIndicator != null)
		{
			BlockPlaceIndictor.s_Instance.Cancel();
			m_PlacementIndicator = null;
		}
	}

	protected override bool WantCallToAction()
	{
		var player = Player.GetLocalPlayer();
		if(player == null)
			return false;

		return player.FormationTimer <= FixMath.NET.Fix64.Zero;
	}

	protected override float GetReadyFraction()
    {
        var player = Player.GetLocalPlayer();
        if( player == null )
            return 0;

        if(GameManager.s_Instance == null)
            return 0;

        // E.g. a timer of 5 against a formation time of 20 gives a fill of 0.25.
        return (float)(player.FormationTimer / GameManager.s_Instance.FormationTime);
	}


    protected override void OnSelectCard()
    {
		GameInputManager.Instance.ShowPlacementAreaUI( true, false );
	}

    protected override void OnDeselectCard()
	{
		GameInputManager.Instance.HidePlacementAreaUI();
	}

    protected override bool CanAffordToCast()
    {
        var player = Player.GetLocalPlayer();
        return player && player.FormationTimer <= FixMath.NET.Fix64.Zero;
    }

	public override void OnUsed()
	{
		// The formation is set before the base call clears the selection.
		BlockCardScene.Instance.SetFormation(Player.GetLocalPlayer().CurrentBlockLayout);
		base.OnUsed();
	}
}
