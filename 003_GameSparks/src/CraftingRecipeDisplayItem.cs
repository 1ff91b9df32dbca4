/*
 * Shows one ingredient of a crafting recipe, picked by m_IngredientIndex, as an icon and an
 * owned/required count. The recipe comes from the forge's current recipe at Start and on its
 * change event, or from a direct Populate call. The last stored recipe is shown again on every
 * inventory change. Every path ends in RefreshUI, which hides this object when there is no such
 * ingredient and otherwise fills in the count, icon and colours.
 */
using System;

using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CraftingRecipeDisplayItem : MonoBehaviour
{
    public TextMeshProUGUI m_RequireItemsCountText;
    public Image m_ItemIconImage;
    public ColourSetter m_StatusColourSetter;
    public ColourSetter m_RarityColourSetter;

    /// <summary>
    /// Zero-based index into recipe.m_Ingredients.
    /// </summary>
    public int m_IngredientIndex;

    private CraftingRecipe m_Recipe;

    void Start()
    {
        // With no forge in the scene the item starts hidden, because a null recipe deactivates it.
        var forge = FindObjectOfType<ForgeController>();

        if (forge)
        {
            forge.OnForgeRecipeChanged += OnForgeSelectedRecipeChange;
            OnForgeSelectedRecipeChange(forge.CurrentRecipe);
        }
        else
        {
            OnForgeSelectedRecipeChange(null);
        }

        var user = BrickWarsUser.GetLocalUser();
        user.OnInventoryChanged += new BrickWarsUser.UserDataChanged(OnInventoryChanged);
    }

    void OnDestroy()
    {
        var user = BrickWarsUser.GetLocalUser();
        user.OnInventoryChanged -= OnInventoryChanged;

        var forge = FindObjectOfType<ForgeController>();
        if (forge)
        {
            forge.OnForgeRecipeChanged -= new ForgeController.OnForgeRecipeChangedCallback(OnForgeSelectedRecipeChange);
        }
    }

    public void Populate(CraftingRecipe recipe)
    {
        m_Recipe = recipe;
        RefreshUI(recipe);
    }

    private void OnForgeSelectedRecipeChange(CraftingRecipe recipe)
    {
        m_Recipe = recipe;
        RefreshUI(m_Recipe);
    }

    private void OnInventoryChanged(BrickWarsUser user)
    {
        RefreshUI(m_Recipe);
    }

    private void RefreshUI(CraftingRecipe recipe)
    {
        // Hides the item for a null recipe or an index past the end; e.g. index 3 on a recipe with
        // three ingredients hides it.
        if (recipe == null || m_IngredientIndex >= recipe.m_Ingredients.Count)
        {
            gameObject.SetActive(false);
            return;
        }

        int requiredCount = recipe.m_Ingredients[m_IngredientIndex].m_RequiredAmount;
        int requiredItemId = recipe.m_Ingredients[m_IngredientIndex].m_ItemId;
        // An ingredient that needs zero of an item is treated as absent and hidden.
        if (requiredCount == 0)
        {
            gameObject.SetActive(false);
            return;
        }

        // Reactivated before the lookups, so when item details or the user are missing it stays
        // visible with whatever text and icon it showed last.
        gameObject.SetActive(true);
        
        var itemDetails = GlobalConfig.Instance.GetItemDetails(requiredItemId);
        if (itemDetails == null)
            return;

        var localUser = BrickWarsUser.GetLocalUser();
        if (localUser == null)
            return;

        int itemCount = localUser.GetItemCount(requiredItemId);

        // E.g. owning 2 of 5 required shows "2/5".
        m_RequireItemsCountText.text = string.Format("{0}/{1}", itemCount, requiredCount);
        m_ItemIconImage.sprite = itemDetails.Sprite;

        if (m_RarityColourSetter != null)
        {
            m_RarityColourSetter.SetColour(GlobalConfig.Instance.GetRaritySettings(itemDetails.Rarity).m_ColourName);
        }

        // Red while short, e.g. 2/5; white once the owned count reaches the requirement, e.g. 5/5
        // or 7/5.
        m_StatusColourSetter.SetColour((itemCount < requiredCount) ? "TextRed" : "TextWhite");
    }
}
