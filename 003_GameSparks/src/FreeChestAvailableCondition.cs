/*
 * Tutorial condition that holds once the local user has a next free chest time and that UTC time
 * is already in the past.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FreeChestAvailableCondition : TutorialCondition
{
    protected override bool IsSatisfied
    {
        get
        {
            BrickWarsUser user = BrickWarsUser.GetLocalUser();
            DateTime? nextFreeChestTime = user.NextFreeChestUnlockTime();
            return (nextFreeChestTime != null) && (nextFreeChestTime < DateTime.UtcNow);
        }
    }
}
