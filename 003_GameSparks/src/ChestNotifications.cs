using System;

public class ChestNotifications
{
    /// <summary>
    /// Clears every pending local notification first, so calling this again replaces the old
    /// schedule instead of adding duplicates.
    /// </summary>
    public static void ScheduleNotifications()
    {
        BrickWarsUser user = BrickWarsUser.GetLocalUser();

        NotificationManager.Instance.ClearPendingLocal();

        // The number of chest slots checked. It must match the slots the user actually has.
        const int MAX_CHESTS = Constants.NumChestSlots;

        //Schedule notifications for chests that are unlocking
        for (int i = 0; i < MAX_CHESTS; ++i)
        {
            if (user.GetChestSlotState(i) == BrickWarsUser.ChestSlotState.Unlocking)
            {
                NotificationManager.Instance.ScheduleLocal(user.GetChestSlotTimeToUnlock(i), "Chest Unlocked!", "Your Chest is ready to open!");
            }
        }
        //Schedule a notification for when the player's stamina is fully recharged
        if (GlobalConfig.Instance.m_GameTable != null && GlobalConfig.Instance.m_MiningTable != null)
        {
            float currentStamina = user.GetMiningStamina();
            float maxStamina = (float)GlobalConfig.Instance.m_GameTable.GameData.max_mining_stamina;
            float rechargeRate = (float)GlobalConfig.Instance.m_GameTable.GameData.mining_stamina_recharge_time;
            float staminaIncrementsToFullStamina = maxStamina - currentStamina;
            // Clamped at zero, since stamina above the maximum would otherwise give a negative
            // delay. For example, 3 missing increments at 1800 s each gives 5400 s, which is 1.5
            // h.
            float totalSecondsToFullStamina = Math.Max(0f, staminaIncrementsToFullStamina * rechargeRate);
            TimeSpan timeToFullStamina = new TimeSpan(0, 0, (int)totalSecondsToFullStamina);
            
            //If the time to full stamina is less than an hour, don't send the notification
            if (timeToFullStamina.TotalHours > 1)
            {
                NotificationManager.Instance.ScheduleLocal(timeToFullStamina, "Stamina Recharged", "Your mining stamina is now fully charged. Time to get digging!");
            }
        }
    }
}
