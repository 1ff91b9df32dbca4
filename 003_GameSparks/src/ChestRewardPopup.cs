/*
 * Plays a chest-opening timeline whose callbacks hold it at two points: it pauses for the reward
 * if the reward hasn't arrived yet, and pauses again until the user presses Done. Show starts the
 * timeline and sets the chest visuals. OnGetReward fills the currency and item displays, records
 * the item count for reveal sounds and resumes the timeline. UI_Done resumes and dismisses, and
 * AnimCallback_OnDone finishes the popup's animate-out.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

[RequireComponent(typeof(ScriptEventListener))]
public class ChestRewardPopup : MonoBehaviour 
{
    [Header("GameObject Links")]
    public TextMeshProUGUI m_CoinsAmountText;
    public TextMeshProUGUI m_GemsAmountText;
    public TextMeshProUGUI m_ChestNameText;
    public Image m_ChestImage;
    public PopupBase m_PopupBase;
    public PlayableDirector m_ScreenAnimationDirector;
    public SoundCue m_ItemRevealSound; 

    /// <summary>
    /// Set by OnGetReward and cleared by Show; it decides whether the timeline waits at the reward
    /// point.
    /// </summary>
    bool m_HasReward;

    int m_RevealItemIndex;
    int m_ItemCount;
    public void AnimCallback_WaitForReward()
    {
        if(!m_HasReward)
        {
            // director will just continue on its own
            m_ScreenAnimationDirector.Pause();
        }
    }
    public void AnimCallback_WaitForDone()
    {
        m_ScreenAnimationDirector.Pause();
    }
    public void AnimCallback_OnDone()
    {
        m_PopupBase.OnAnimateOutComplete();
    }
    public void AnimCallback_RevealItem()
    {
        m_RevealItemIndex++;
        // Each reveal call counts up, and the sound plays only for the first m_ItemCount calls;
        // with 3 items the fourth call is silent.
        if(m_RevealItemIndex <= m_ItemCount && m_ItemRevealSound != null)
        {
            m_ItemRevealSound.Play(AudioManager.Instance, transform.position);
        }
    }
    public void UI_Done()
    {
        // HACK: this causes director to stop paused at the current point, 
        // because screen is also paused, the screen won't animate out until we can call this next line
        m_ScreenAnimationDirector.Resume();
        m_PopupBase.OnDismiss();
    }
    public void Show(int chestId)
    {
        // Rewinding and resetting the counters lets the same popup be shown again for another
        // chest.
        m_ScreenAnimationDirector.time = 0;
        m_ScreenAnimationDirector.Play();
        m_RevealItemIndex = 0;
        m_HasReward = false;

        m_PopupBase.ShowPopup();

        var details = GlobalConfig.Instance.GetChestDetails(chestId);
        if(m_ChestNameText != null) m_ChestNameText.text = details.Name;
        if(m_ChestImage != null) m_ChestImage.sprite = details.SpriteSideOpen;

        // populate any chest icons
        var chestIcons = GetComponentsInChildren<ChestIconComponent>();
        foreach(var c in chestIcons)
        {
            c.ChestId = chestId;

        }
    } 
    public void OnGetReward(PlayerRewardUpdate reward)
    {
        if(m_CoinsAmountText != null)
        {
            int amount = reward.GetCurrencyCount(Constants.CoinId);
            m_CoinsAmountText.text = amount.ToString("N0");
        }

        if(m_GemsAmountText != null)
        {
            int amount = reward.GetCurrencyCount(Constants.GemsId);
            m_GemsAmountText.text = amount.ToString("N0");
        }

        var itemSet = new ItemSet();
        foreach(var item in reward.m_Items)
        {
            itemSet.AddItem(item.Code, item.Quantity);
        }
        // Counts the entries in the item set, which sets how many reveals play a sound.
        m_ItemCount = itemSet.m_Items.Count;

        var display = GetComponentInChildren<ItemDisplayComponent>();
        if(display != null) display.PopulateUI(itemSet);

        var display2 = GetComponentInChildren<ItemDisplayPremadeComponent>();
        if(display2 != null)
        {
            display2.PopulateUI(itemSet);
        }

        m_HasReward = true;
        // Resuming covers the case where the timeline has already paused to wait for the reward.
        m_ScreenAnimationDirector.Resume();
    }
}
