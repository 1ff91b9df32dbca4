/*
 * Tutorial condition that holds once the user's mana block count reaches the configured special
 * brick chest progression threshold.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardChestAvailableCondition : TutorialCondition
{
    protected override bool IsSatisfied
    {
        get
        {
            BrickWarsUser user = BrickWarsUser.GetLocalUser();
            return user.GetItemCount(Constants.ManaBlockInventoryId) >= GlobalConfig.Instance.GetGameConfig().SpecialBrickChestProgression;
        }
    }
}
