/*
 * Builds a crafting recipe from a recipe table row: the forged item id plus one ingredient per
 * entry, each an item id with a required amount.
 */
using System;
using System.Collections.Generic;

public class CraftingRecipe
{
	public int m_RecipeId;
	public int m_ForgedItemId;
	public List<Ingredient> m_Ingredients;

	public CraftingRecipe()
	{
		m_Ingredients = new List<Ingredient>();
    }

	public CraftingRecipe(RecipeTable.Row data)
	{
		m_RecipeId = data.recipe_id;
		m_ForgedItemId = data.forge_item;
		m_Ingredients = new List<Ingredient>();
		foreach ( KeyValuePair<string, int> kv in data.ingredients )
		{
			// Ingredient keys arrive as strings; a non-numeric key makes Int32.Parse throw and
			// aborts the constructor.
			m_Ingredients.Add(new Ingredient(System.Int32.Parse(kv.Key), kv.Value));
		}
	}

	public class Ingredient
	{
		public int m_ItemId;
		public int m_RequiredAmount;

		public Ingredient(int id, int amount)
		{
			m_ItemId = id;
			m_RequiredAmount = amount;
		}
	}
}
