/*
 * Drives the reward chest widget. The local user's count of the item under ManaBlockInventoryId is
 * compared with the configured chest progression to set a progress bar, an n/required label and
 * the locked or unlocked objects. PopulateUI refreshes this each second and whenever the user's
 * chests change. UI_Open opens the chest only when it is unlocked: it shows the reward popup, asks
 * the backend, then hands the reward to the popup and submits analytics.
 */
using BrickWars.Analytics.Events;
using UnityEngine;

public class RewardChestComponent : MonoBehaviour
{
    [Header("GameObject Links")]
    public TMPro.TextMeshProUGUI m_RequiredToOpenCounterText;

    [Tooltip("This Component will be scaled based on progress, to function as a progress bar")]
    public RectTransform m_ProgressBarTransform;

    [Tooltip("The popup that shows when chests are opened")]
    public ChestRewardPopup m_ChestRewardPopup;

    public GameObject m_LockedStateObject;
    public GameObject m_UnlockedStateObject;

    float m_RefreshDelay = 1.0f;

    /// <summary>
    /// The interaction analytics event is sent before the lock check, so it is recorded even for
    /// taps on a locked chest.
    /// </summary>
    public void UI_Open()
    {
        ui_interact_main_screen.Submit(ui_interact_main_screen.location.chest_reward);
        
        BrickWarsUser user = BrickWarsUser.GetLocalUser();
        int currentChests = user.GetItemCount(Constants.ManaBlockInventoryId);
        int requiredChests = GlobalConfig.Instance.GetGameConfig().SpecialBrickChestProgression;

        bool isLocked = (currentChests < requiredChests);

        if(isLocked)
        {
            return;
        }

        // The popup is shown before the backend replies; OnGetReward fills it in when the callback
        // runs.
        m_ChestRewardPopup.Show(Constants.RewardChestId);

        Backend.Instance.OpenRewardChest((PlayerRewardUpdate reward) =>
        {
            m_ChestRewardPopup.OnGetReward(reward);
       
           // Collects the reward's item codes in order for the open_chest event.
           int[] items = new int[reward.m_Items.Count];

            for (int i = 0; i < reward.m_Items.Count; i++)
            {
                items[i] = reward.m_Items[i].Code;
            }

            new BrickWars.Analytics.Events.open_chest().Submit(open_chest.chest_type.reward_chest, Constants.RewardChestId, items, 0);

            // Track all the coins and gems from the reward chest as earn_gacha events

            int chestItem = Constants.RewardChestId;
            // Each currency is reported as its own earn_gacha event, and only when the reward
            // holds a positive amount of it.
            int coins = reward.GetCurrencyCount(Constants.CoinId);
            int gems = reward.GetCurrencyCount(Constants.GemsId);

            if (coins > 0)
            {
                new BrickWars.Analytics.Events.earn_gacha(Constants.CoinId, coins, chestItem).Submit();
            }

            if (gems > 0)
            {
                new BrickWars.Analytics.Events.earn_gacha(Constants.GemsId, gems, chestItem).Submit();
            }
        });

    }

    // Start is called before the first frame update
    void Start()
    {
        var user = BrickWarsUser.GetLocalUser();
        user.OnChestsChanged += OnChestsChanged;

        PopulateUI();
    }

    // Update is called once per frame
    void Update()
    {
        // to spare CPU we update the UI ocasionally instead
        m_RefreshDelay -= Time.deltaTime;
        // Polling each second catches changes that do not raise OnChestsChanged, while the event
        // gives an immediate refresh.
        if(m_RefreshDelay <= 0.0f)
        {
            m_RefreshDelay = 1.0f;
            PopulateUI(); 
        }
    }

    void OnChestsChanged(BrickWarsUser user)
    {
        PopulateUI();
    }

    void PopulateUI()
    {
        BrickWarsUser user = BrickWarsUser.GetLocalUser();
        int currentChests = user.GetItemCount(Constants.ManaBlockInventoryId);
        int requiredChests = GlobalConfig.Instance.GetGameConfig().SpecialBrickChestProgression;

        // Clamped to 0..1, so 3 of 10 gives 0.3 and 12 of 10 gives 1.
        float progress = Mathf.Clamp01((float)currentChests / requiredChests);

        if(m_ProgressBarTransform != null)
        {
            // Width is set to the raw fraction and height to 1.
            m_ProgressBarTransform.sizeDelta = new Vector2(progress, 1);
        }

        if(m_RequiredToOpenCounterText != null)
        {
            m_RequiredToOpenCounterText.text = string.Format("{0}/{1}", currentChests, requiredChests);
        }

        // The chest counts as unlocked once the count reaches the requirement, which is the same
        // test UI_Open uses.
        bool isLocked = (currentChests < requiredChests);

        if (m_LockedStateObject != null)
        {
            m_LockedStateObject.SetActive(isLocked);
        }

        if (m_UnlockedStateObject != null)
        {
            m_UnlockedStateObject.SetActive(!isLocked);
        }
    }
}
