/*
 * Forge panel logic. Start loads the recipe id list and sets quantity 1. Quantity changes and
 * recipe stepping all call UpdateRecipe, which reloads the chosen recipe, multiplies each
 * ingredient's m_RequiredAmount by the quantity, refreshes the name and slot, and raises
 * OnForgeRecipeChanged. UI_TryForge compares the local inventory with m_CurrentRecipeAtQuantity.
 * It then either sends a forge request, whose callback shows the success popup, or shows the
 * failed popup, and it logs analytics in both cases.
 */
using BrickWars.Analytics.Events;
using UnityEngine;
using TMPro;

public class ForgeController : MonoBehaviour
{
	public delegate void OnForgeRecipeChangedCallback(CraftingRecipe recipeData);
	public event OnForgeRecipeChangedCallback OnForgeRecipeChanged;

	[Header("Configuration")]
	[Tooltip("Currently selected recipe name will be set on this")]
	public TextMeshProUGUI m_RecipeNameText;

	[Tooltip("Recipe Details shown in this Inventory slot")]
	public InventorySlot m_RecipeDetails;

	[Tooltip("Current Quantity will be displayed on this")]
	public TextMeshProUGUI m_QuantityText;

	[Tooltip("Forge Success Popup")]
	public ForgeSuccessPopup m_ForgeSuccessPopup;

	[Tooltip("Cannot afford forge popup")]
	public ForgeFailedPopup m_ForgeFailedPopup;

	[Tooltip("Forging Animation Popup")]
	public PopupBase m_ForgingAnimationPopup;

	//inventory to be crafted
	int[] m_Recipies;

	//amount of items to be crafted
	int m_Quantity;
	/// <summary>
	/// Index into m_Recipies; the prev/next handlers wrap it so it stays within the array.
	/// </summary>
	int m_CurrentRecipeIndex;
	/// <summary>
	/// Recipe as last built by UpdateRecipe, read by UI_TryForge and passed to listeners.
	/// </summary>
	CraftingRecipe m_CurrentRecipeAtQuantity;

	public CraftingRecipe CurrentRecipe	{ get { return m_CurrentRecipeAtQuantity; } }

	public int Quantity
	{
		get { return m_Quantity;  }
		// Clamps to 1..99, for example 0 becomes 1 and 120 becomes 99. The display and recipe
		// refresh only when m_QuantityText is assigned.
		set {
			// Bound between 1 and 99
			m_Quantity = Mathf.Clamp(value, 1, 99);

			if (m_QuantityText != null)
			{
				m_QuantityText.text = m_Quantity.ToString();
				UpdateRecipe();
			}
		}
	}

	public void UI_TryForge()
	{
		var lUser = BrickWarsUser.GetLocalUser();
		if (lUser == null)
		{
			//should never land here... kind of critical error
			return;
		}

		bool playerCanAfford = true;

		// Checks every ingredient against the owned count and stops at the first one that falls
		// short.
		foreach (var lIngredient in m_CurrentRecipeAtQuantity.m_Ingredients)
		{
			int lItemCount = lUser.GetItemCount(lIngredient.m_ItemId);

			if (lItemCount < lIngredient.m_RequiredAmount)
			{
				playerCanAfford = false;
				break;
			}
		}

		if (playerCanAfford)
		{
			// The reward arrives later in the callback. Only the first reward item is shown, and
			// an empty reward list logs an error and shows nothing.
			Backend.Instance.ForgeItem(m_CurrentRecipeAtQuantity.m_RecipeId, m_Quantity,
			(PlayerRewardUpdate reward) => 
			{
				if (reward.m_Items.Count == 0)
				{
					Debug.LogError("ForgeItem() returned with 0 reward items");
					return;
				}

				BrickWarsUser.Item lCreatedItem;
				PlayerRewardUpdate.Item lReward = reward.m_Items[0];
				lCreatedItem = new BrickWarsUser.Item(lReward.Code, reward.m_Items[0].Quantity);
				
				m_ForgeSuccessPopup.Display(lCreatedItem);

				new forge().Submit(forge.event_type.success, m_CurrentRecipeAtQuantity.m_RecipeId, m_Quantity);
			});

			// Runs as soon as the request is sent, not when the backend answers.
			UpdateRecipe();
		}
		else
		{
			//failed to forge

			m_ForgeFailedPopup.Display(m_CurrentRecipeAtQuantity);

			new forge().Submit(forge.event_type.fail, m_CurrentRecipeAtQuantity.m_RecipeId, m_Quantity);
		}
	}

	public void UI_IncreaseQuantity()
	{
		Quantity++;
	}

	public void UI_DecreaseQuantity()
	{
		// At quantity 1, the clamp keeps it at 1.
		Quantity--;
	}

	public void UI_SelectPrevRecipe()
	{
		// Wraps from the first recipe to the last, for example with 5 recipes index 0 becomes 4.
		m_CurrentRecipeIndex--;

		if (m_CurrentRecipeIndex < 0)
			m_CurrentRecipeIndex = m_Recipies.Length - 1;

		UpdateRecipe();
	}

	public void UI_SelectNextRecipe()
	{
		// Wraps from the last recipe to the first, for example with 5 recipes index 4 becomes 0.
		m_CurrentRecipeIndex++;

		if (m_CurrentRecipeIndex >= m_Recipies.Length)
			m_CurrentRecipeIndex = 0;

		UpdateRecipe();
	}

	void Start()
	{
		m_Recipies = GlobalConfig.Instance.m_RecipeTable.RecipeIds();
		m_CurrentRecipeIndex = 0;
		// Must follow the m_Recipies assignment, because the Quantity setter can call
		// UpdateRecipe, which indexes m_Recipies.
		Quantity = 1;

		if (m_ForgeSuccessPopup != null)
			m_ForgeSuccessPopup.gameObject.SetActive(false);

		if (m_ForgeFailedPopup != null)
			m_ForgeFailedPopup.gameObject.SetActive(false);

		if (m_ForgingAnimationPopup != null)
			m_ForgingAnimationPopup.gameObject.SetActive(false);
	}

	void UpdateRecipe()
	{
		m_CurrentRecipeAtQuantity = GlobalConfig.Instance.GetRecipe(m_Recipies[m_CurrentRecipeIndex]);

		// Multiplies each ingredient's required amount by m_Quantity, for example 3 ore at
		// quantity 4 gives 12.
		for (int i = 0; i < m_CurrentRecipeAtQuantity.m_Ingredients.Count; i++)
		{
			CraftingRecipe.Ingredient ingredient = m_CurrentRecipeAtQuantity.m_Ingredients[i];
			ingredient.m_RequiredAmount *= m_Quantity;
		}

		var lItem = GlobalConfig.Instance.GetItemDetails(m_CurrentRecipeAtQuantity.m_ForgedItemId);

		//not applicable
		int quantity = -1;
		// Passes -1 as the quantity because a count does not apply to a recipe preview.
		m_RecipeDetails.Populate(m_CurrentRecipeAtQuantity.m_ForgedItemId, quantity);

		//append more details to the name

		string rarityName = string.Empty;
		// Rarity 1 to 4 adds a label to the name; any other value leaves the name bare.
		switch (lItem.Rarity)
		{
			case 1:
				rarityName = " (Common)";
				break;
			case 2:
				rarityName = " (Rare)";
				break;
			case 3:
				rarityName = " (Epic)";
				break;
			case 4:
				rarityName = " (Legendary)";
				break;
			//just to be safe
			default:
				break;
		}

		m_RecipeNameText.text = lItem.Name + rarityName;

		InvokeOnRecipeChanged();
	}

	void InvokeOnRecipeChanged()
	{
		// The null check skips raising the event when there are no subscribers.
		if (OnForgeRecipeChanged != null)
		{
			OnForgeRecipeChanged(m_CurrentRecipeAtQuantity);
		}
	}
}
