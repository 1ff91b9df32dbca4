/*
 * Counts how many crafting recipes the local user can currently afford and shows that number on
 * the button's notification badge. Update does the count and then disables the component, so it
 * runs once after each enable. Each inventory change re-enables it, which makes the recount happen
 * on the next frame.
 */
using UnityEngine;

[RequireComponent(typeof(BasicButton))]
public class ForgeItemNotificationSetter : MonoBehaviour
{
    public BasicButton m_TargetButton;

    void Awake()
    {
        m_TargetButton = GetComponent<BasicButton>();
        BrickWarsUser.GetLocalUser().OnInventoryChanged += OnInventoryChanged;
    }

    void OnDestroy()
    {
        BrickWarsUser.GetLocalUser().OnInventoryChanged -= OnInventoryChanged;
    }

    void OnInventoryChanged(BrickWarsUser user)
    {
        enabled = true;
    }

    void Update()
    {
        var user = BrickWarsUser.GetLocalUser();

        int notificationCount = 0;
        var globalConfig = GlobalConfig.Instance;
        var recipeIds = GlobalConfig.Instance.GetRecipieIds();
        foreach (var recipeId in recipeIds)
        {
            var recipe = globalConfig.GetRecipe(recipeId);
            if (recipe == null)
                continue;

            bool recipeMet = true;
            foreach (var ingredient in recipe.m_Ingredients)
            {
                // A recipe counts only if every ingredient is met, and the first short ingredient
                // ends its check; a recipe with no ingredients counts as met.
                if (user.GetInventoryItemCountById(ingredient.m_ItemId) < ingredient.m_RequiredAmount)
                {
                    recipeMet = false;
                    break;
                }
            }

            if (recipeMet)
                ++notificationCount;
        }

        m_TargetButton.NotificationCount = notificationCount;
        enabled = false;
    }
}
