/*
 * Collects the recipe item components under an item root on Awake and forwards a recipe to all of
 * them. Populate only stores the recipe. The next Update pushes it to each child item, marks the
 * root's layout for rebuild, then clears the pending value, so each stored recipe is applied once.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class CraftingRecipeDisplay : MonoBehaviour
{
    public GameObject m_ItemRoot;

    private CraftingRecipe m_PendingRecipe;
    private List<CraftingRecipeDisplayItem> m_ChildItems = new List<CraftingRecipeDisplayItem>();

    void Awake()
    {
        // Falls back to this object when no item root is assigned. Only direct children are
        // scanned, and each adds at most the first item found in its own hierarchy.
        GameObject itemRoot = gameObject;
        if (m_ItemRoot != null)
            itemRoot = m_ItemRoot;

        for (int i = 0, iEnd = itemRoot.transform.childCount; i < iEnd; i++)
        {
            var childGameObj = itemRoot.transform.GetChild(i).gameObject;
            var childItem = childGameObj.GetComponentInChildren<CraftingRecipeDisplayItem>();
            if (childItem != null)
            {
                m_ChildItems.Add(childItem);
            }
        }
    }

    public void Populate(CraftingRecipe recipe)
    {
        // Calling this twice before the next frame applies only the last recipe; null does
        // nothing, since Update skips a null pending recipe.
        m_PendingRecipe = recipe;
    }

    private void PopulateInternal(CraftingRecipe recipe)
    {
        for(int i = 0; i < m_ChildItems.Count; i++)
        {
            var child = m_ChildItems[i];
            child.Populate(recipe);
        }

        {
            // The child items show or hide themselves while populating, so the root's layout is
            // marked for rebuild afterwards.
            var rectTransform = (m_ItemRoot != null ? m_ItemRoot : gameObject).transform as RectTransform;
            if (rectTransform != null)
                UnityEngine.UI.LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }
    }

    void Update()
    {
        if (m_PendingRecipe != null)
        {
            PopulateInternal(m_PendingRecipe);
            m_PendingRecipe = null;
        }
    }
}
