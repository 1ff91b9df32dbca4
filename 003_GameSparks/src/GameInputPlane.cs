using UnityEngine;

//
// This script assumes it is attached to an invisible Quad that is larger than the screen (stretches to the edges)
// It will filter all taps with this, making sure you can't click further away than this quad, while also
// enabling us to use TouchPhase.Canceled to properly cancel dragging.
//


/// <summary>
/// This script assumes it is attached to an invisible Quad that is larger than the screen (stretches to the edges).
/// It will filter all taps with this so you can't click further away than this quad, while also
/// enabling us to use TouchPhase.Canceled to properly cancel dragging.
/// </summary>
public class GameInputPlane : MonoBehaviour
{
    /// <summary>
    /// Cell centre chosen by the last successful unit raycast, read again when the unit is placed.
    /// </summary>
    Vector3 m_PlacementPosition;

    void Start()
    {
    }

    /// <summary>
    /// True only when the pointer ray hits the input plane at a point vertically over the board.
    /// </summary>
    private bool IsScreenPositionOnBoard(Vector3 screenPos)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPos);

        RaycastHit hit;
        int layer = 1 << LayerMask.NameToLayer("InputPlane"); // only hit input plane
        if (Physics.Raycast(ray, out hit, 200, layer))
        {
            return GameBoard.s_Instance.IsPositionOnBoard(FixVector3.FromVector3(hit.point), GameBoard.PositionOnBoardOptions.Vertically);
        }

        return false;
    }

    /// <summary>
    /// Tap-to-place path: a press on the board with a deploy button selected tries a placement,
    /// then always deselects the button, whether or not the placement succeeded.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // for initiating the unit spawning
            BaseDeployButton selectedButton = BaseDeployButton.s_SelectedButton;
            // A press with no selected button is ignored here, leaving other input handling to
            // run.
            if (selectedButton == null)
            {
                return;
            }

            if (!IsScreenPositionOnBoard(Input.mousePosition))
            {
                return;
            }

            {
                var unitButton = selectedButton as UnitButton;
                if (unitButton != null)
                {
                    TryPlaceUnit( unitButton.m_DeckCard);
                    }
            }

            {
                var blockButton = selectedButton as BlockButton;
                if (blockButton != null)
                {
                    TryPlaceBlock();
                }
            }

            // release button
            BaseDeployButton.SelectButton(null);

        }
    }

    /// <summary>
    /// Builds a fresh layout from the local player's current formation, mirrored for the top
    /// player, and places it at the clamped cell under the pointer.
    /// </summary>
    private void TryPlaceBlock()
    {
        BlockLayout layout = new BlockLayout();
        layout.Configure(
            Player.GetLocalPlayer().CurrentBlockLayout.AsFlatArray(),
            GameManager.s_LocalPlayerID == Player.PlayerTop
            );

        BoardCell cell = null;

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;
        int layer = 1 << LayerMask.NameToLayer("InputPlane"); // only hit input plane
        if (Physics.Raycast(ray, out hit, 200, layer))
        {
            bool constructForOpponent = (GameManager.s_LocalPlayerID == Player.PlayerTop);

            int leftRange = layout.m_MinX;
            int rightRange = layout.m_MaxX;
            int backRange = layout.m_MinZ;
            int frontRange = layout.m_MaxZ;

            if (!GameBoard.s_Instance.IsPositionOnBoard(FixVector3.FromVector3(hit.point), GameBoard.PositionOnBoardOptions.Vertically))
            {
                return;
            }

            // Clamped using the layout extents, in the same way the drag indicator does it, so
            // both paths pick the same anchor cell.
            cell = GameBoard.s_Instance.GetClampPositionCell(FixVector3.FromVector3(hit.point), true, constructForOpponent, 
                -leftRange, rightRange, -backRange, frontRange);
        }
        else
        {
            transform.position = ray.origin + ray.direction * 2;
            cell = null;
        }

        if (cell != null)
        {
            var success = GameInputManager.Instance.TryPlaceBlocks(Player.GetLocalPlayer(), cell, layout);

            if (success)
            {
                // OnUsed is called on the button that is still selected, before Update clears the
                // selection.
                BaseDeployButton.s_SelectedButton.OnUsed();
            }
        }
    }

    /// <summary>
    /// Works out a valid cell for the card under the pointer. Only if one is found does it build a
    /// preview and request placement; a refused request destroys the preview.
    /// </summary>
    void TryPlaceUnit(Deck.Card deckCard)
    {
        bool doPlacement = false;
        
        Vector3 mouseScreenOffset = Vector3.zero;
        mouseScreenOffset.x *= Screen.width;
        mouseScreenOffset.y *= Screen.height;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition + mouseScreenOffset);

        RaycastHit hit;
        int layer = 1 << LayerMask.NameToLayer("InputPlane"); // only hit input plane
        if (Physics.Raycast(ray, out hit, 200, layer))
        {
            // The side to clamp to starts as the local player's own side. Cards that can go on the
            // enemy side flip it.
            bool constructForOpponent = (GameManager.s_LocalPlayerID == Player.PlayerTop);

            // can this spawn on the front?
            if (deckCard.Details.PlacementOptions.m_CanPlaceOnEnemySide)
            {
                constructForOpponent = !constructForOpponent;
            }

            bool onlyPlayerSide = true;

            // if you can place on both sides, never limit the location
            if (deckCard.Details.PlacementOptions.m_CanPlaceOnEnemySide && deckCard.Details.PlacementOptions.m_CanPlaceOnOwnSide)
            {
                onlyPlayerSide = false;
            }

            // optionally required to be in the centre
            Vector3 hitPosition = hit.point;
            if (deckCard.Details.PlacementOptions.m_PlaceInHorzCentreOnly)
            {
                Vector3 boardPos = GameBoard.s_Instance.transform.position;
                hitPosition.x = boardPos.x;
            }

            if (!GameBoard.s_Instance.IsPositionOnBoard(FixVector3.FromVector3(hitPosition), GameBoard.PositionOnBoardOptions.Vertically))
            {
                return;
            }

            var hitCell = GameBoard.s_Instance.GetClampPositionCell(FixVector3.FromVector3(hitPosition), onlyPlayerSide, constructForOpponent, 0, 0, 0, 0);
            if (hitCell != null)
            {
                m_PlacementPosition = hitCell.transform.position;
                doPlacement = true;
            }
        }

        if (doPlacement)
        {
            var previewObject = UnitPlaceIndictor.MakePreviewObject(deckCard, transform);

            // Spawn
            previewObject.transform.position = m_PlacementPosition;
            var player = Player.GetLocalPlayer();

            var success = GameInputManager.Instance.TryPlaceUnit(player, m_PlacementPosition, deckCard, previewObject);

            if (success)
            {
                BaseDeployButton.s_SelectedButton.OnUsed();
            }
            else
            {
                // A refused placement leaves the preview unattached, so it is destroyed here. On
                // success the deploy marker owns it.
                Destroy(previewObject);
            }
        }

    }
}
