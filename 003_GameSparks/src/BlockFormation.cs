/*
 * Shows a formation as placement indicators while the local player aims it at the board. Configure
 * rebuilds the child indicators from a 25-cell layout: one placement indicator and, optionally,
 * one cannot-place indicator per block cell, each stored at the cell's flat index. UpdatePlacement
 * checks each block cell against the board around a pivot cell and shows or hides the indicators.
 * It returns false when the formation may not be placed now.
 */
using UnityEngine;
using FixMath.NET;

public class BlockFormation : MonoBehaviour
{
    public BlockLayout m_Layout = new BlockLayout();

    public GameObject[] m_CellIndicators = new GameObject[25];
    public GameObject[] m_CellCannotPlaceIndicators = new GameObject[25];

    public void Configure(int[] formationData, bool flipFormation, bool haveCannotPlaceIndicators)
    {
        int a;

        //Kill old indicators first
        for (a = transform.childCount; a > 0; --a)
            DestroyImmediate(transform.GetChild(a - 1).gameObject);

        // The layout turns the flat data, rotated 180 degrees if requested, into the m_Blocks grid
        // read below.
        m_Layout.Configure(formationData, flipFormation);

        a = 0; //reset this to hacky re-use for our indicator iteration
        // a walks 0 to 24 in step with the j-then-i loops, so indicator a matches the flat index
        // BlockLayout uses for cell (i, j).
        for (int j = 0; j < 5; ++j)
        {
            for (int i = 0; i < 5; ++i)
            {
                int blockType = m_Layout.m_Blocks[i, j];

                if (blockType < 0)
                {
                    m_CellIndicators[a] = null;
                    m_CellCannotPlaceIndicators[a] = null;
                }
                else
                {
                    m_CellIndicators[a] = Instantiate(BlockControl.s_Instance.GetBlockData(blockType).m_PlacementPrefab, GameManager.s_Instance.m_DynamicObjectsRoot);
                    m_CellIndicators[a].transform.SetParent(transform);

                    // Offsets of -2 to 2 centre the grid on this object, matching the
                    // pivot-relative offsets UpdatePlacement checks.
                    m_CellIndicators[a].transform.localPosition = new Vector3(i - 2, 0, j - 2);

                    m_CellIndicators[a].layer = gameObject.layer; //Assumes our parent has been set up as a valid placement layer while instantiating!

                    if (haveCannotPlaceIndicators)
                    {
                        m_CellCannotPlaceIndicators[a] = Instantiate(BlockControl.s_Instance.m_CannotPlaceBlockIndicatorObject, GameManager.s_Instance.m_DynamicObjectsRoot);
                        m_CellCannotPlaceIndicators[a].transform.SetParent(transform);
                        m_CellCannotPlaceIndicators[a].transform.localPosition = new Vector3(i - 2, 0, j - 2);
                        m_CellCannotPlaceIndicators[a].layer = gameObject.layer;
                    }
                    else
                    {
                        m_CellCannotPlaceIndicators[a] = null;
                    }
                }

                ++a;
            }
        }
    }

    public bool UpdatePlacement(BoardCell pivotcell)
    {
        int a = 0; //Hacks
        bool anyCellBlocked = false; //Hacks

        bool hasActiveCells = true;

        for (int j = 0; j < 5; ++j)
        {
            for (int i = 0; i < 5; ++i)
            {
                int blockType = m_Layout.m_Blocks[i, j];
                if (blockType >= 0)
                {
                    bool active = false;
                    // With no pivot cell, every placement indicator is hidden and no cell counts
                    // as blocked.
                    if (pivotcell != null)
                    {
                        BoardCell cell = GameBoard.s_Instance.GetCell((i - 2) + pivotcell.m_CellX, (j - 2) + pivotcell.m_CellZ);
                        bool canPlace = GameBoard.s_Instance.CanPlaceBlockInCell(cell, GameManager.s_LocalPlayerID);

                        if (canPlace)
                        {
                            active = true;
                        }
                        else
                        {
                            anyCellBlocked = true;
                        }
                    }

                    // Configure must have run first, since it creates the indicators that block
                    // cells use here.
                    m_CellIndicators[a].SetActive(active);

                    if (active)
                    {
                        if (Player.GetLocalPlayer() && Player.GetLocalPlayer().PlayerID == 1)
                        {
                            m_CellIndicators[a].transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                        }
                        else
                        {
                            m_CellIndicators[a].transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
                        }
                    }

                    if (m_CellCannotPlaceIndicators[a] != null)
                        m_CellCannotPlaceIndicators[a].SetActive(false);
                }
                ++a;
            }
        }

        // Placement is also blocked while the local player's formation timer is above zero.
        bool placementBlocked = Player.GetLocalPlayer().FormationTimer > Fix64.Zero;

        // Blocked cells stop placement only when the game disallows block overlap.
        if (anyCellBlocked && !GameManager.s_Instance.m_AllowBlockOverlap)
        {
            placementBlocked = true;
        }

        // When blocked, every placement indicator is hidden, every cannot-place one is shown, and
        // the method returns false; otherwise it returns true, even for a null pivot.
        if (placementBlocked)
        {
            hasActiveCells = false;

            foreach (GameObject placementIndicator in m_CellIndicators)
            {
                if (placementIndicator != null)
                {
                    placementIndicator.SetActive(false);
                }
            }

            foreach (GameObject cannotPlaceIndicator in m_CellCannotPlaceIndicators)
            {
                if (cannotPlaceIndicator != null)
                {
                    cannotPlaceIndicator.SetActive(true);
                }
            }
        }

        //HACK!!!!!
        foreach (GameObject cannotPlaceIndicator in m_CellCannotPlaceIndicators)
        {
            if (cannotPlaceIndicator != null && cannotPlaceIndicator.activeSelf == true)
            {
                // Each shown cannot-place indicator is dropped onto the block or cell beneath it.
                // A ray starts 10 units above and runs up to 200 units down on these three layers,
                // and the indicator is set 0.01 above the hit.
                LayerMask raycastLayerMask = 1 << LayerMask.NameToLayer("Player0_Blocks") | 1 << LayerMask.NameToLayer("Player1_Blocks") | 1 << LayerMask.NameToLayer("Cell");
                Ray ray = new Ray(cannotPlaceIndicator.transform.position + new Vector3(0.0f, 10.0f, 0.0f), Vector3.down);
                RaycastHit rayInfo;
                if (Physics.Raycast(ray, out rayInfo, 200.0f, raycastLayerMask))
                {
                    Vector3 blockPos = cannotPlaceIndicator.transform.position;
                    blockPos.y = rayInfo.point.y + 0.01f;
                    cannotPlaceIndicator.transform.position = blockPos;
                }
            }
        }

        return hasActiveCells;
    }
}
