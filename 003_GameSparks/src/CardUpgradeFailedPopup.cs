/*
 * Shows why a card can't be upgraded to the next level: it lists only the item costs the local
 * user lacks, shows the coin requirement, and opens the popup. Nothing is shown when there is no
 * user or no level data for the next level.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CardUpgradeFailedPopup : MonoBehaviour
{
    [Header("GameObject Links")]
    public CraftingRecipeDisplay m_RecipeDisplay;
    public PopupBase m_PopupBase;
    public TextMeshProUGUI m_CoinRequirementText;

    void Awake()
    {
        m_PopupBase.OnClosed += OnClosed;
    }
    public void Display(Deck.Card card)
    {
        var user = BrickWarsUser.GetLocalUser();
        if(user == null)
            return;

        int levelUpIndex = card.Level + 1;
        if(!card.Details.m_LevelData.ContainsKey(levelUpIndex))
            return;

        var recipe = new CraftingRecipe();
        recipe.m_Ingredients = new List<CraftingRecipe.Ingredient>();
        var levelData = card.Details.m_LevelData[levelUpIndex];
        // Item ids are stored as string keys and parsed. Needing 5 while holding 3 adds an
        // ingredient for the full 5.
        foreach(var k in levelData.item_cost)
        {
            var itemId = int.Parse(k.Key);
            var playerCount = user.GetItemCount(itemId);
            var required = k.Value; 
            if(playerCount < required)
            {
                var ingredient = new CraftingRecipe.Ingredient(itemId, required);
                recipe.m_Ingredients.Add(ingredient);
            }
        }
        m_RecipeDisplay.Populate(recipe);


        var coinBalance = user.CoinBalance;
        var coinCost = levelData.CurrencyCost(Constants.CoinId);
        m_CoinRequirementText.text = string.Format("Coins {0} / {1}", coinBalance.ToString("N0"), coinCost.ToString("N0"));
        // The coin line is shown only when the balance is below the cost.
        m_CoinRequirementText.gameObject.SetActive(coinBalance < coinCost);


        m_PopupBase.ShowPopup();
    }
    void OnClosed()
    {
    }
}
