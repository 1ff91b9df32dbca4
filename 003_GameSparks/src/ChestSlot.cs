/*
 * Drives one chest slot on the main screen from the local user's data for m_SlotIndex: slot state,
 * chest id, unlock time and open-now cost. The UI refreshes on Start, whenever the user raises
 * OnChestsChanged, and once a second from Update so the countdown text keeps moving. A click first
 * logs an analytics event. Empty slots then stop there; otherwise the chest popup opens while
 * unlock time remains, or the chest is opened directly once the timer has run out.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ChestSlot : MonoBehaviour
{
    [Header("Common")]
    public int m_SlotIndex;

    public ChestPopup m_ChestPopup;
    public Image m_ChestIcon;
    public ChestRewardPopup m_ChestRewardPopup;

    [Header("Empty State")]
    [Tooltip("This component will be enabled when this slot is empty")]
    public GameObject m_EmptyContent;

    [Header("Locked State")]
    [Tooltip("This component will be enabled when this slot contains a locked chest")]
    public GameObject m_LockedContent;
    public TextMeshProUGUI m_TotalUnlockTimeString;

    [Header("Unlocking State")]
    [Tooltip("This component will be enabled when this slot contains a chest that is unlocking")]
    public GameObject m_UnlockingContent;
    public TextMeshProUGUI m_RemainingTimeString;
    public TextMeshProUGUI m_CostToOpenNowString;
    [Header("Ready to Open")]
    [Tooltip("This component will be enabled when this slot contains a chest that is ready to open")]
    public GameObject m_ReadyToOpenContent;

    /// <summary>
    /// Seconds until the next periodic refresh; it starts at 0, so the first Update refreshes at
    /// once.
    /// </summary>
    private float m_RefreshTimer;

    void Start()
    {
        var userData = BrickWarsUser.GetLocalUser();
        // Subscribed here and removed in OnDestroy, so the user does not call back into a
        // destroyed slot.
        userData.OnChestsChanged += OnChestsChanged;
        RefreshUI();
    }

    private void OnDestroy()
    {
        var userData = BrickWarsUser.GetLocalUser();
        userData.OnChestsChanged -= OnChestsChanged;
    }

    public void UI_OnClickedSlot()
    {
        var user = BrickWarsUser.GetLocalUser();
        var state = user.GetChestSlotState(m_SlotIndex);
        // The location is computed as chest_slot_1 plus the slot index, so slot 2 maps to the
        // value two past chest_slot_1. This needs the slot locations to be consecutive in the
        // enum.
        BrickWars.Analytics.Events.ui_interact_main_screen.Submit(
                (BrickWars.Analytics.Events.ui_interact_main_screen.location)(
                    (int)BrickWars.Analytics.Events.ui_interact_main_screen.location.chest_slot_1 + m_SlotIndex));

        if (state == BrickWarsUser.ChestSlotState.Empty)
        {
            return;
        }
        var remainingTimeToUnlock = user.GetChestSlotTimeToUnlock(m_SlotIndex);
        // Any positive remaining time, even a fraction of a second, goes to the popup; zero or
        // negative opens the chest directly.
        if (remainingTimeToUnlock.TotalSeconds > 0)
        {
            m_ChestPopup.Show(m_SlotIndex);
        }
        else
        {
            m_ChestPopup.OpenChest(m_SlotIndex);
        }
    }

    void Update()
    {
        m_RefreshTimer -= Time.deltaTime;
        if (m_RefreshTimer <= 0.0f)
        {
            RefreshUI();
            // Reset only after a refresh, so at most one refresh happens per frame even when a
            // frame takes longer than a second.
            m_RefreshTimer = 1.0f;
        }
    }

    void OnChestsChanged(BrickWarsUser user)
    {
        RefreshUI();
    }

    private void RefreshUI()
    {
        var user = BrickWarsUser.GetLocalUser();
        var state = user.GetChestSlotState(m_SlotIndex);

        var chestId = user.GetChestIdInSlot(m_SlotIndex);
        // The icon and total-unlock text change only for a valid chest id with details; otherwise
        // they keep their previous values.
        if (Identifiers.IsChestId(chestId))
        {
            var chestDetails = GlobalConfig.Instance.GetChestDetails(chestId);
            if (chestDetails != null)
            {
                m_TotalUnlockTimeString.text = TimeUtil.FormatRemainingTime(user.GetChestSlotTimeToUnlock(m_SlotIndex));
                m_ChestIcon.sprite = chestDetails.SpriteFront;
            }
        }

        // Exactly one of the four state objects is active when the state is one of these four
        // values.
        m_EmptyContent.SetActive(state == BrickWarsUser.ChestSlotState.Empty);
        m_LockedContent.SetActive(state == BrickWarsUser.ChestSlotState.Locked);
        m_UnlockingContent.SetActive(state == BrickWarsUser.ChestSlotState.Unlocking);
        m_ReadyToOpenContent.SetActive(state == BrickWarsUser.ChestSlotState.ReadyToOpen);

        // The icon is hidden only for an empty slot; every other state shows it.
        m_ChestIcon.gameObject.SetActive(state != BrickWarsUser.ChestSlotState.Empty);

        var costToOpenNow = user.GetChestSlotCostToOpenNow(m_SlotIndex);
        // A cost of zero displays "Free" instead of "0".
        if (costToOpenNow != 0)
        {
            m_CostToOpenNowString.text = costToOpenNow.ToString();
        }
        else
        {
            m_CostToOpenNowString.text = "Free";
        }

        m_RemainingTimeString.text = TimeUtil.FormatRemainingTime(user.GetChestSlotTimeToUnlock(m_SlotIndex));
    }
}
