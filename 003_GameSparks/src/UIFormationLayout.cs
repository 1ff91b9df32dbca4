using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class configures a layout of images.
/// Helps to show a layout of troops you desire to place on the grid
/// </summary>
public class UIFormationLayout : MonoBehaviour
{
    public Image[] m_LayoutBlocks;

    void Start()
    {
        for (int i = 0; i < m_LayoutBlocks.Length; ++i)
        {
            m_LayoutBlocks[i].enabled = false;
        }
    }

    public void Configure(int[] data)
    {
        // Each image shows whether its cell of the layout (flat index z * 5 + x) holds a block.
        BlockLayout layout = new BlockLayout();
        layout.Configure(data, false);
        for (int i = 0; i < m_LayoutBlocks.Length; ++i)
        {
            m_LayoutBlocks[i].enabled = layout.m_Blocks[i % 5, i / 5] >= 0;
        }
    }
}
