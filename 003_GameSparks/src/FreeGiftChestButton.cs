/*
 * Shows the free gift chest as locked or unlocked with a countdown, refreshed at Start and then
 * once a second. A press does nothing until the unlock time has passed. Then it shows the reward
 * popup for the free chest and asks the backend to open it. On reply it hands the reward to the
 * popup and sends analytics for the opened chest and for any coins or gems earned.
 */
using System;

using UnityEngine;
using TMPro;

public class FreeGiftChestButton : MonoBehaviour
{
    public GameObject m_LockedStateObject;
    public GameObject m_UnlockedStateObject;

    public TextMeshProUGUI m_UnlockInTimeText;

    public ChestRewardPopup m_ChestRewardPopup;

    private float m_RefreshTimer;

    void Start()
    {
        RefreshUI();
    }

    void Update()
    {
        m_RefreshTimer -= Time.deltaTime;
        if (m_RefreshTimer <= 0.0f)
        {
            RefreshUI();
            m_RefreshTimer = 1.0f;
        }
    }

    void RefreshUI()
    {
        var user = BrickWarsUser.GetLocalUser();

        // With no unlock time the button stays locked and shows "<No GS>" instead of a countdown.
        DateTime? unlockTime = user.NextFreeChestUnlockTime();
        if (unlockTime.HasValue)
        {
            // Unlocked only once the unlock time is strictly in the past.
            bool b_IsComplete = (unlockTime.HasValue && unlockTime.Value < DateTime.UtcNow);

            TimeSpan timeRemaining = unlockTime.Value - DateTime.UtcNow;

            m_LockedStateObject.gameObject.SetActive(!b_IsComplete);
            m_UnlockedStateObject.gameObject.SetActive(b_IsComplete);
            m_UnlockInTimeText.text = TimeUtil.FormatRemainingTime(timeRemaining);
        }
        else
        {
            m_LockedStateObject.gameObject.SetActive(true);
            m_UnlockedStateObject.gameObject.SetActive(false);
            m_UnlockInTimeText.text = "<No GS>";
        }
    }

    public void UI_OnPressed()
    {
        BrickWars.Analytics.Events.ui_interact_main_screen.Submit(BrickWars.Analytics.Events.ui_interact_main_screen.location.chest_free);
        var user = BrickWarsUser.GetLocalUser();

        DateTime? unlockTime = user.NextFreeChestUnlockTime();
        if (!unlockTime.HasValue)
            return;

        bool b_IsComplete = (unlockTime.HasValue && unlockTime.Value < DateTime.UtcNow);
        if (!b_IsComplete)
            return;

        // The popup is shown before the backend replies and is filled in by OnGetReward inside the
        // callback.
        m_ChestRewardPopup.Show(Constants.FreeChestId);

        Backend.Instance.OpenFreeChest((PlayerRewardUpdate reward) =>
        {
            m_ChestRewardPopup.OnGetReward(reward);

            // Collects each reward item's Code, in reward order, for the open_chest event.
            int[] itemIds = new int[reward.m_Items.Count];
            for (int i = 0; i < reward.m_Items.Count; i++)
            {
                itemIds[i] = reward.m_Items[i].Code;
            }
            new BrickWars.Analytics.Events.open_chest().Submit(BrickWars.Analytics.Events.open_chest.chest_type.free_chest, Constants.FreeChestId, itemIds, 0);

            //Share stats~
            const int ChestId = Constants.FreeChestId;
            int coinCount = reward.GetCurrencyCount(Constants.CoinId);
            int gemCount = reward.GetCurrencyCount(Constants.GemsId);
            // An earn_gacha event is sent only for a currency with a positive amount; e.g. 50
            // coins and 0 gems sends a single event.
            if(coinCount > 0)
            {
                new BrickWars.Analytics.Events.earn_gacha(Constants.CoinId, coinCount, ChestId).Submit();
            }

            if (gemCount > 0)
            {
                new BrickWars.Analytics.Events.earn_gacha(Constants.GemsId, gemCount, ChestId).Submit();
            }

        });
    }
}
