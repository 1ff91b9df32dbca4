/*
 * Holds a formation as a 5x5 grid of block types centred on a pivot cell, with -1 for empty cells,
 * plus the bounds of its filled cells as offsets from -2 to 2. Configure fills it from the
 * 25-value flat form, and AsFlatArray writes it back. CanPlaceAt and SpawnBlocks test it against
 * the board and place it there.
 */
using UnityEngine;

public class BlockLayout
{
    public int m_MinX;
    public int m_MaxX;
    public int m_MinZ;
    public int m_MaxZ;

    /// <summary>
    /// Indexed [x, z]; flat index z*5+x maps to cell [x, z], so index 12 is the centre.
    /// </summary>
    public int[,] m_Blocks = new int[5, 5];

    public void Configure(int[] formationData, bool rotate)
    {
        int index;
        if (rotate == false)
        {
            index = 0;
            for (int i = 0; i < 5; ++i)
            {
                for (int j = 0; j < 5; ++j)
                {
                    int block = formationData[index++];
                    // Unrotated, flat index 16 lands at [1, 3], an offset of (-1, 1) from the
                    // pivot.
                    m_Blocks[j, i] = block;
                }
            }
        }
        else
        {
            index = 0;

            for (int i = 4; i >= 0; --i)
            {
                for (int j = 4; j >= 0; --j)
                {
                    int block = formationData[index++];
                    // Rotated, index 0 fills [4, 4] and index 24 fills [0, 0], a 180-degree turn
                    // about the centre.
                    m_Blocks[j, i] = block;
                }
            }
        }


        // Start values lie outside -2 to 2, so any filled cell replaces them; a layout with no
        // blocks keeps min 10 and max -10.
        m_MinX = 10;
        m_MaxX = -10;

        m_MinZ = 10;
        m_MaxZ = -10;

        for (int i = 0; i < 5; ++i)
        {
            for (int j = 0; j < 5; ++j)
            {
                int blockType = m_Blocks[j, i];
                if (blockType >= 0)
                {
                    m_MinX = Mathf.Min(j - 2, m_MinX);
                    m_MaxX = Mathf.Max(j - 2, m_MaxX);

                    m_MinZ = Mathf.Min(i - 2, m_MinZ);
                    m_MaxZ = Mathf.Max(i - 2, m_MaxZ);
                }
            }
        }
    }

    public int[] AsFlatArray()
    {
        int index = 0;

        int[] formationData = new int[25];

        for (int i = 0; i < 5; ++i)
        {
            for (int j = 0; j < 5; ++j)
            {
                // Reads in the unrotated Configure order, so after a rotated Configure this
                // returns the rotated data.
                formationData[index] = m_Blocks[j, i];
                ++index;
            }
        }

        return formationData;
    }


    public bool CanPlaceAt(BoardCell pivotcell, int playerId)
    {
        for (int z = 0; z < 5; ++z)
        {
            for (int x = 0; x < 5; ++x)
            {
                int blockType = m_Blocks[x, z];

                if(blockType >= 0)
                {
                    BoardCell cell = GameBoard.s_Instance.GetCell((x - 2) + pivotcell.m_CellX, (z - 2) + pivotcell.m_CellZ);

                    bool canPlace = GameBoard.s_Instance.CanPlaceBlockInCell(cell, playerId);

                    if (canPlace == false)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    public void GetMagicBlockCoord(out int xOffsetOut, out int zOffsetOut)
    {
        xOffsetOut = 0;
        zOffsetOut = 0;

        for (int z = 0; z < 5; ++z)
        {
            for (int x = 0; x < 5; ++x)
            {
                int blockType = m_Blocks[x, z];

                if (blockType >= 0)
                {
                    int blockCardId = BlockControl.s_Instance.GetCardIdForBlockType(blockType);

                    // Returns the first cell, scanning z then x, whose card id differs from 1500;
                    // if none does, the offsets stay at the pivot (0, 0).
                    if (blockCardId != 1500) //bricks can be anywhere
                    {
                        xOffsetOut = x - 2;
                        zOffsetOut = z - 2;
                        return;
                    }
                }
            }
        }
    }

    public bool SpawnBlocks(BoardCell pivotcell, int playerId)
    {
        // Every cell is checked before any command is issued, so a formation is placed whole or
        // not at all.
        if (CanPlaceAt(pivotcell, playerId) == false)
        {
            return false;
        }

        Player player = GameManager.s_Instance.GetPlayerWithId(playerId);

        int blocksCreated = 0;

        for (int z = 0; z < 5; ++z)
        {
            for (int x = 0; x < 5; ++x)
            {
                int blockType = m_Blocks[x, z];

                if(blockType >= 0)
                {
                    BoardCell cell = GameBoard.s_Instance.GetCell((x - 2) + pivotcell.m_CellX, (z - 2) + pivotcell.m_CellZ);


                    int blockCardId = BlockControl.s_Instance.GetCardIdForBlockType(blockType);
                    
                    // The block's card takes the player's deck level for that id, or level 1 when
                    // the deck has no such card.
                    int cardLevel = 1;
                    Deck.Card deckCard = player.CurrentDeck.GetCardWithId(blockCardId);
                    if(deckCard != null)
                    {
                        cardLevel = deckCard.Level;
                    }

                    Deck.Card testCard = new Deck.Card(null, GlobalConfig.Instance.GetCardDetails(blockCardId), cardLevel);
                    
                    // Commands go through the local player; the last argument is true only for the
                    // block on the pivot cell.
                    Player.GetLocalPlayer().SpawnBlockUserCommand(testCard, blockType, cell.m_CellX, cell.m_CellZ, cell.m_Owner, true, cell == pivotcell);
                    ++blocksCreated;
                }
            }
        }

        return blocksCreated > 0;
    }
}
