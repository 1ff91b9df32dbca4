/*
 * Drives a chest-slot popup. Show records which slot the popup describes and displays it. Update
 * then re-reads the local user's slot once a second, so the title, rewards, state panel, timers
 * and open-now price follow changes made elsewhere. At most one of four state panels is shown,
 * chosen from the slot state and whether any slot is unlocking. The UI_ handlers log an analytics
 * event and then either ask the backend to start unlocking or go through OpenChest, which checks
 * the gem price, shows the reward popup and submits reward analytics once the backend reports what
 * the chest gave.
 */
using System;
using BrickWars.Analytics;
using Events = BrickWars.Analytics.Events;
using UnityEngine;
using TMPro;

[RequireComponent(typeof(PopupBase))]
public class ChestPopup : MonoBehaviour
{
    [Header("Common")]
    public TextMeshProUGUI m_ChestTitle;
    public ChestIconComponent m_ChestIcon;
    public ChestRewardPopup m_ChestRewardPopup;
    public TextMeshProUGUI CoinRewardText;
    public TextMeshProUGUI ForgeRewardText;

    [Header("Locked State")]
    [Tooltip("This object will be enabled when the Chest is Locked")]
    public GameObject m_LockedContent;
    [Tooltip("Shows how long it will take to open, once unlocked")]
    public TextMeshProUGUI m_TotalUnlockTime;

    [Header("Cannot unlock State")]
    [Tooltip("This object will be enabled when this chest cannot be unlocked (because another chest is already unlocking)")]
    public GameObject m_CannotUnlockContent;

    [Header("Unlocking State")]
    [Tooltip("This object will be enabled when the Chest is Unlocked")]
    public GameObject m_UnlockingContent;
    [Tooltip("How much it will cost to open this chest now")]
    public TextMeshProUGUI m_OpenNowCostText;
    public TextMeshProUGUI m_OtherUnlockingOpenNowCostText;
    public GameObject      m_gemIcon;
    [Tooltip("Amount of time remaning before this chest opens")]
    public TextMeshProUGUI m_RemainingUnlockTimeString;

    [Header("Ready to Open state")]
    [Tooltip("This object will be enable when the Chest can be opened")]
    public GameObject m_OpenNowContent;

    [HideInInspector]
    public int SlotIndex;
    /// <summary>
    /// Seconds left until the next refresh. Show and each refresh reset it to 1, so the UI is
    /// rebuilt about once a second while the object is active.
    /// </summary>
    private float m_RefreshDelay;

    public void Show(int slotIndex)
    {
        SlotIndex = slotIndex;
        m_RefreshDelay = 1f;
        // The texts are filled before ShowPopup is called, so they already hold this slot's values
        // when the popup opens.
        RefreshUI();
        var basePopUp = GetComponent<PopupBase>();
        basePopUp.ShowPopup();
    }

    private void Update()
    {
        // Time.deltaTime adds up frame time; at 60 fps, about 60 frames pass before the delay
        // reaches zero.
        m_RefreshDelay -= Time.deltaTime;
        if (m_RefreshDelay <= 0f)
        {
            RefreshUI();
            m_RefreshDelay = 1f;
        }
    }

    private void RefreshUI()
    {
        BrickWarsUser user = BrickWarsUser.GetLocalUser();
        int id = user.GetChestIdInSlot(SlotIndex);
        // For id 0 the method returns at once and leaves every text and panel as it was.
        if (id == 0)
            return;

        // Chest details
        ChestDetails details = GlobalConfig.Instance.GetChestDetails(id);
        if (details != null)
        {
            m_ChestTitle.text = details.Name;
            m_ChestIcon.ChestId = details.Id;
            // Equal bounds show a single number; otherwise a range is shown, so min 50 and max 120
            // give "50 - 120".
            if (details.CoinRewards.min == details.CoinRewards.max)
                CoinRewardText.text = details.CoinRewards.min.ToString();
            else
                CoinRewardText.text = string.Format("{0} - {1}", details.CoinRewards.min, details.CoinRewards.max);

            ForgeRewardText.text = string.Format("x{0}", details.ItemCount);
        }

        // Check if any slot is currently unlocking our chest.  If so, we will display a special message to the player
        bool IsAnythingUnlocking = false;
        // The scan includes this popup's own slot, so the flag is also true when this slot is
        // Unlocking; that only matters for the Locked case below.
        for (int i = 0; i < Constants.NumChestSlots; i++)
        {
            if (user.GetChestSlotState(i) == BrickWarsUser.ChestSlotState.Unlocking)
            {
                IsAnythingUnlocking = true;
                break;
            }
        }

        // Update the state of the popup
        BrickWarsUser.ChestSlotState state = user.GetChestSlotState(SlotIndex);
        // A Locked slot shows the locked panel when no unlock is in progress and the cannot-unlock
        // panel otherwise. At most one of the four panels is active.
        m_LockedContent.SetActive(state == BrickWarsUser.ChestSlotState.Locked && !IsAnythingUnlocking);
        m_UnlockingContent.SetActive(state == BrickWarsUser.ChestSlotState.Unlocking);
        m_OpenNowContent.SetActive(state == BrickWarsUser.ChestSlotState.ReadyToOpen);
        m_CannotUnlockContent.SetActive(state == BrickWarsUser.ChestSlotState.Locked && IsAnythingUnlocking);

        // Unlock time
        TimeSpan time = user.GetChestSlotTimeToUnlock(SlotIndex);
        // This one formatted string feeds both the total-unlock text and, at the end, the
        // remaining-time text.
        string text = TimeUtil.FormatRemainingTime(time);
        m_TotalUnlockTime.text = text;

        // Cost to open now
        int cost = user.GetChestSlotCostToOpenNow(SlotIndex);
        // The cost text's object must carry a ColourSetter; otherwise GetComponent returns null
        // and the SetColour calls throw.
        ColourSetter costColour = m_OpenNowCostText.gameObject.GetComponent<ColourSetter>();
        // A cost of 0 hides the gem icon and shows Free in white. Any other cost, for example 25,
        // turns the icon on and shows "25" in TextRed.
        if (cost == 0)
        {
            m_gemIcon.SetActive(false);
            m_OpenNowCostText.text = "Free";
            costColour.SetColour("TextWhite");

        }
        else
        {
            m_gemIcon.SetActive(true);
            m_OpenNowCostText.text = cost.ToString();
            costColour.SetColour("TextRed");
        }

        // The second cost text is optional and mirrors whatever the main cost text was just set
        // to.
        if(m_OtherUnlockingOpenNowCostText != null)
            m_OtherUnlockingOpenNowCostText.text = m_OpenNowCostText.text;

        m_RemainingUnlockTimeString.text = text;
    }

    // UI Events
    public void UI_BeginUnlocking()
    {
        Events.ui_interact_chest_popup.Submit(Events.ui_interact_chest_popup.location.unlock);
        // The callback is null, so nothing here reacts to the result; a change in slot state
        // reaches the popup through the once-a-second refresh.
        Backend.Instance.BeginUnlockingSlotChest(SlotIndex, null);
    }

    public void UI_UnlockNow()
    {
        // Unlock-now and open-now differ only in the analytics location. Both dismiss the popup
        // before OpenChest runs its gem check.
        Events.ui_interact_chest_popup.Submit(Events.ui_interact_chest_popup.location.open_spend);
        DismissPopup();
        OpenChest();
    }

    public void UI_OpenNow()
    {
        Events.ui_interact_chest_popup.Submit(Events.ui_interact_chest_popup.location.open);
        DismissPopup();
        OpenChest();
    }

    private void OnDisable()
    {
        // Logged whenever the object is disabled, whatever caused it.
        Events.ui_interact_chest_popup.Submit(Events.ui_interact_chest_popup.location.close);
    }

    /// <summary>
    /// Opens a slot chest without going through Show. It points SlotIndex at the slot and runs the
    /// same gem check and reward flow.
    /// </summary>
    public void OpenChest(int slotIndex)
    {
        SlotIndex = slotIndex;
        OpenChest();
    }

    private void OpenChest()
    {
        BrickWarsUser user = BrickWarsUser.GetLocalUser();

        // Check if we can spend enough gems to open this chest now
        int gemSpend = user.GetChestSlotCostToOpenNow(SlotIndex);
        // If the price exceeds the gem balance, nothing is sent to the backend. The
        // not-enough-gems popup appears only when a MainFrameController instance exists.
        if (gemSpend > user.GemBalance)
        {
            MainFrameController mainFrame = MainFrameController.Instance;
            if (mainFrame != null)
            {
                mainFrame.ShowNotEnoughGemsPopup();
            }
            return;
        }

        // Save this for analytics
        int secondsToUnlock = (int)user.GetChestSlotTimeToUnlock(SlotIndex).TotalSeconds;
        int chestId =  user.GetChestIdInSlot(SlotIndex);

        // The reward popup opens with the chest id right away and gets the actual reward later
        // through OnGetReward in the callback.
        m_ChestRewardPopup.Show(chestId);
        Backend.Instance.OpenSlotChest(SlotIndex, delegate(PlayerRewardUpdate reward)
        {
            if (gemSpend > 0)
            {
                // A speed-up spend is recorded only when the open-now cost was above zero.
                new Events.spend_speed_up(Events.spend.currency.gems, gemSpend, chestId).Submit();
            }

            m_ChestRewardPopup.OnGetReward(reward);

            // Collects the reward's item codes in order for the open_chest event; an empty item
            // list gives an empty array.
            int[] rewardItemIds = new int[reward.m_Items.Count];
            for(int i = 0; i < reward.m_Items.Count; i++)
            {
                rewardItemIds[i] = reward.m_Items[i].Code;
            }

            new Events.open_chest().Submit(Events.open_chest.chest_type.slot_chest, chestId,rewardItemIds, secondsToUnlock);

            int coins = reward.GetCurrencyCount(Constants.CoinId);
            int gems = reward.GetCurrencyCount(Constants.GemsId);

            // Coin and gem earn events are each sent only for a positive count, so a reward with
            // neither sends neither.
            if (coins > 0)
            {
                new Events.earn_gacha(Constants.CoinId, coins, chestId).Submit();
            }

            if (gems > 0)
            {
                new Events.earn_gacha(Constants.GemsId, gems, chestId).Submit();
            }
        });
    }

    public void DismissPopup()
    {
        var basePopUp = GetComponent<PopupBase>();
        // The implicit bool check on a Unity object skips the call when no PopupBase is found or
        // it has been destroyed.
        if (basePopUp)
        {
            basePopUp.OnDismiss();
        }
    }
}
