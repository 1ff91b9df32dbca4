/*
 * Shows which ingredients a failed forge still lacks. Display copies the recipe, keeps only the
 * ingredients the local player does not have enough of, and shows that list. The battle button and
 * the popup's close both record forge-failed analytics.
 */
using UnityEngine;
using BrickWars.Analytics.Events;

public class ForgeFailedPopup : MonoBehaviour
{
	[Header("GameObject Links")]
	public CraftingRecipeDisplay m_RecipeDisplay;
	public PopupBase m_PopupBase;

	void Awake()
	{
		// Subscribes so that a close event is recorded whenever the popup raises OnClosed.
		m_PopupBase.OnClosed += OnClosed;
	} 

	public void Display(CraftingRecipe recipe)
	{
		var lUser = BrickWarsUser.GetLocalUser();
		// With no local user, the popup is not shown.
		if (lUser == null)
			return;

		var lForgeableRecipe = new CraftingRecipe();
		lForgeableRecipe.m_RecipeId 	= recipe.m_RecipeId;
		lForgeableRecipe.m_ForgedItemId = recipe.m_ForgedItemId;
		lForgeableRecipe.m_Ingredients 	= new System.Collections.Generic.List<CraftingRecipe.Ingredient>();

		foreach (var lIngredient in recipe.m_Ingredients)
		{
			int lItemCount = lUser.GetItemCount(lIngredient.m_ItemId);

			// For example, 6 required with 4 owned is listed, but 6 owned is skipped. A listed
			// entry keeps its full required amount, not the shortfall.
			if (lItemCount >= lIngredient.m_RequiredAmount) // enough of this ingredient already
				continue;

			lForgeableRecipe.m_Ingredients.Add(lIngredient);
		}

		m_RecipeDisplay.Populate(lForgeableRecipe);
		m_PopupBase.ShowPopup();
	}

	public void UI_Battle()
	{
		ui_interact_forge_failed.Submit(ui_interact_forge_failed.location.battle);
		m_PopupBase.OnDismiss();
	}

	void OnClosed()
	{
		ui_interact_forge_failed.Submit(ui_interact_forge_failed.location.close);
	}
}
