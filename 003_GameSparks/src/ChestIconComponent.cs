/*
 * Shows a chest's sprite on UI images. The sprite comes from the chest's details in the global
 * config, looked up whenever the chest id is set, on Awake and on inspector validation. A refresh
 * ignores ids that are not chest ids and falls back to the free chest's details when the id has
 * none. It then picks a path by variant: the animated side-open variant fills the array of frame
 * images, and every other variant sets one sprite on the single target image.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class ChestIconComponent : MonoBehaviour
{
    public Image m_TargetImage;
    public Image[] m_TargetImagesForAnim;

    public enum Variant
    {
        Front,
        FrontOpen,
        Side,
        SideOpen,
        SideOpenAnim
    }
    /// <summary>
    /// Chooses which sprite set a refresh writes; SideOpenAnim writes only to m_TargetImagesForAnim
    /// and leaves m_TargetImage alone.
    /// </summary>
    public Variant m_Variant;

    [SerializeField]
    [Tooltip("4000 - Free Chest\n" +
             "4001 - Special Block Chest\n" +
             "4002 - Copper Chest\n" +
             "4003 - Silver Chest\n" +
             "4004 - Gold Chest")]
    private int m_ChestId = Constants.FreeChestId;

    public int ChestId
    {
        get
        {
            return m_ChestId;
        }
        set
        {
            // Setting the id refreshes straight away, so m_Variant and the target images should
            // already be assigned when this runs.
            m_ChestId = value;
            RefeshImages();
        }
    }

    private void RefeshImages()
    {
        if (!Identifiers.IsChestId(m_ChestId))
            return;

        var details = GlobalConfig.Instance.GetChestDetails(m_ChestId);
        if (details == null)
            details = GlobalConfig.Instance.GetChestDetails(Constants.FreeChestId); // Free chest

        if (details == null)
            return;

        if (m_Variant == Variant.SideOpenAnim)
            UpdateAnimImages(details);
        else
            UpdateImage(details);
    }

    private void UpdateAnimImages(ChestDetails details)
    {
        // Frames are copied pairwise up to the shorter of the two arrays; e.g. 6 sprites and 4
        // images set only images 0 to 3, and with 3 sprites and 5 images images 3 and 4 keep their
        // old sprites.
        int count = Mathf.Min(details.SpritesSideOpenAnim.Length, m_TargetImagesForAnim.Length);
        for (int i = 0; i < count; i++)
        {
            m_TargetImagesForAnim[i].sprite = details.SpritesSideOpenAnim[i];
        }
    }

    private void UpdateImage(ChestDetails details)
    {
        if (m_TargetImage == null)
            return;

        switch (m_Variant)
        {
            case Variant.Front:
                m_TargetImage.sprite = details.SpriteFront;
                break;
            case Variant.FrontOpen:
                m_TargetImage.sprite = details.SpriteFrontOpen;
                break;
            case Variant.Side:
                m_TargetImage.sprite = details.SpriteSide;
                break;
            case Variant.SideOpen:
                m_TargetImage.sprite = details.SpriteSideOpen;
                break;
        }
    }

    void Awake()
    {
        RefeshImages();
    }

    /// <summary>
    /// Runs in the editor when inspector values change, so the shown sprite follows edits to the id
    /// or variant.
    /// </summary>
    void OnValidate()
    {
        RefeshImages();
    }
}
