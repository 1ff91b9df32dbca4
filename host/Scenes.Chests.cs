/*
 * Builds the battle page's chest UI in code, giving each object the components, references and
 * click handlers a scene would hold. BuildChests finds or adds the page's BattleScreen and adds
 * the mine entrance. It builds the reward popup before the chest popup, because the chest popup,
 * the free chest, the reward chest and all four slots each keep that one reward popup. The chest
 * popup is stored on BattleScreen before the slot loop, which copies it into every slot.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;

namespace Host
{
	/// <summary>The battle page's chests (scn_Battle): the free, reward and slot chests, the chest popup and the chest reward popup;
	/// and the way into the mine.</summary>
	internal static partial class Scenes
	{
		static partial void BuildChests(GameObject root)
		{
			// The body is the page's own object; when none is set, the chests go directly under
			// the root.
			var body = root.GetComponent<FrameContent>().m_BodyGameObject;
			var parent = body != null ? body.transform : root.transform;
			// Inactive children are searched too, so an existing BattleScreen is reused; only when
			// none exists is one added to the parent chosen above.
			var battle = root.GetComponentInChildren<BattleScreen>(true) ?? parent.gameObject.AddComponent<BattleScreen>();

			BuildMineEntrance(battle, parent, root.transform);
			// Built first: ChestPopup takes it as an argument, and every chest below keeps a
			// reference to it.
			var reward = ChestRewardPopup(root.transform);
			battle.m_ChestRewardPopup = reward.m_PopupBase;
			battle.m_ChestPopup = ChestPopup(root.transform, reward);

			// Each chest is a button whose own component is the click target, e.g. the free
			// chest's click calls FreeGiftChestButton.UI_OnPressed; its Locked and Ready children
			// are the two state objects the component is given.
			var free = PageParts.Button<FreeGiftChestButton>("FreeChest", parent, "UI_OnPressed");
			free.m_ChestRewardPopup = reward;
			free.m_LockedStateObject = UI("Locked", free.transform);
			free.m_UnlockInTimeText = PageParts.Text("UnlockIn", free.m_LockedStateObject.transform);
			free.m_UnlockedStateObject = UI("Ready", free.transform);
			PageParts.Text("Label", free.m_UnlockedStateObject.transform, "Free chest!");

			var special = PageParts.Button<RewardChestComponent>("RewardChest", parent, "UI_Open");
			special.m_ChestRewardPopup = reward;
			special.m_RequiredToOpenCounterText = PageParts.Text("Progress", special.transform);
			special.m_ProgressBarTransform = UI("ProgressBar", special.transform).GetComponent<RectTransform>();
			special.m_LockedStateObject = UI("Locked", special.transform);
			special.m_UnlockedStateObject = UI("Ready", special.transform);
			PageParts.Text("Label", special.m_UnlockedStateObject.transform, "Open!");

			// Four slots, named ChestSlot1 to ChestSlot4 while m_SlotIndex holds the zero-based 0
			// to 3.
			for (int i = 0; i < 4; i++)
			{
				var slot = PageParts.Button<ChestSlot>("ChestSlot" + (i + 1), parent, "UI_OnClickedSlot");
				slot.m_SlotIndex = i;
				// Needs battle.m_ChestPopup to be set already, which is why ChestPopup is built
				// before this loop.
				slot.m_ChestPopup = battle.m_ChestPopup;
				slot.m_ChestRewardPopup = reward;
				slot.m_ChestIcon = UI("Icon", slot.transform, typeof(Image)).GetComponent<Image>();
				slot.m_EmptyContent = UI("Empty", slot.transform);
				slot.m_LockedContent = UI("Locked", slot.transform);
				// The locked state shows the total unlock time; the unlocking state shows the
				// remaining time and the cost to open now.
				slot.m_TotalUnlockTimeString = PageParts.Text("UnlockTime", slot.m_LockedContent.transform);
				slot.m_UnlockingContent = UI("Unlocking", slot.transform);
				slot.m_RemainingTimeString = PageParts.Text("Remaining", slot.m_UnlockingContent.transform);
				slot.m_CostToOpenNowString = PageParts.Text("OpenNowCost", slot.m_UnlockingContent.transform);
				slot.m_ReadyToOpenContent = UI("Ready", slot.transform);
				PageParts.Text("Label", slot.m_ReadyToOpenContent.transform, "Open!");
			}
		}

		/// <summary>A slot chest's popup: what it holds, and its locked, cannot-unlock, unlocking and ready states with their buttons.</summary>
		static ChestPopup ChestPopup(Transform parent, ChestRewardPopup reward)
		{
			// Passing true gives the popup an AnimateOut tween that calls
			// PopupBase.OnAnimateOutComplete when it ends.
			var popup = PageParts.Popup("ChestPopup", parent, true, typeof(ChestPopup));
			var chest = popup.GetComponent<ChestPopup>();
			var body = popup.m_Body.transform;
			chest.m_ChestRewardPopup = reward;
			chest.m_ChestTitle = PageParts.Text("Title", body);
			chest.m_ChestIcon = UI("Icon", body, typeof(Image), typeof(ChestIconComponent)).GetComponent<ChestIconComponent>();
			// The icon component draws into the Image on its own object.
			chest.m_ChestIcon.m_TargetImage = chest.m_ChestIcon.GetComponent<Image>();
			chest.CoinRewardText = PageParts.Text("Coins", body);
			chest.ForgeRewardText = PageParts.Text("Items", body);

			chest.m_LockedContent = UI("Locked", body);
			chest.m_TotalUnlockTime = PageParts.Text("UnlockTime", chest.m_LockedContent.transform);
			PageParts.Button("UnlockButton", chest.m_LockedContent.transform, chest, "UI_BeginUnlocking");

			// CannotUnlock and Unlocking each get their own UnlockNowButton calling UI_UnlockNow,
			// and each keeps its own Cost text field.
			chest.m_CannotUnlockContent = UI("CannotUnlock", body);
			PageParts.Text("Message", chest.m_CannotUnlockContent.transform, "Another chest is unlocking");
			var other = PageParts.Button("UnlockNowButton", chest.m_CannotUnlockContent.transform, chest, "UI_UnlockNow");
			chest.m_OtherUnlockingOpenNowCostText = PageParts.Text("Cost", other.transform);

			chest.m_UnlockingContent = UI("Unlocking", body);
			chest.m_RemainingUnlockTimeString = PageParts.Text("Remaining", chest.m_UnlockingContent.transform);
			var now = PageParts.Button("UnlockNowButton", chest.m_UnlockingContent.transform, chest, "UI_UnlockNow");
			chest.m_OpenNowCostText = PageParts.Text("Cost", now.transform);
			chest.m_OpenNowCostText.gameObject.AddComponent<ColourSetter>();
			chest.m_gemIcon = UI("GemIcon", now.transform, typeof(Image));

			chest.m_OpenNowContent = UI("Ready", body);
			PageParts.Button("OpenButton", chest.m_OpenNowContent.transform, chest, "UI_OpenNow");
			// Close calls ChestPopup.DismissPopup, not PopupBase.OnDismiss.
			PageParts.Button("CloseButton", body, chest, "DismissPopup");
			return chest;
		}

		/// <summary>
		/// The chest reward popup: chest name, coins, gems and four item slots, played by a timeline whose script
		/// events wait for the reward, reveal the items one by one, wait for Done and close the popup.
		/// </summary>
		static ChestRewardPopup ChestRewardPopup(Transform parent)
		{
			// With animateOut false the AnimateOut tween gets no completion callback; the director
			// and the item display share the popup's object.
			var popup = PageParts.Popup("ChestRewardPopup", parent, false, typeof(ChestRewardPopup), typeof(PlayableDirector), typeof(ItemDisplayPremadeComponent));
			var reward = popup.GetComponent<ChestRewardPopup>();
			var body = popup.m_Body.transform;
			reward.m_PopupBase = popup;
			reward.m_ChestNameText = PageParts.Text("ChestName", body);
			reward.m_ChestImage = UI("Chest", body, typeof(Image)).GetComponent<Image>();
			reward.m_CoinsAmountText = PageParts.Text("Coins", body);
			reward.m_GemsAmountText = PageParts.Text("Gems", body);
			var items = popup.GetComponent<ItemDisplayPremadeComponent>();
			// A new list of four slots, Item1 to Item4, each holding its object, icon, count text
			// and the ColourSetter on the slot itself.
			items.m_ItemSlots = new List<ItemDisplayPremadeComponent.ItemSlot>();
			for (int i = 0; i < 4; i++)
			{
				var slot = UI("Item" + (i + 1), body, typeof(ColourSetter));
				items.m_ItemSlots.Add(new ItemDisplayPremadeComponent.ItemSlot
				{
					m_Object = slot,
					m_Icon = UI("Icon", slot.transform, typeof(Image)).GetComponent<Image>(),
					m_CountText = PageParts.Text("Count", slot.transform),
					m_RarityColourSetter = slot.GetComponent<ColourSetter>(),
				});
			}
			PageParts.Button("DoneButton", body, reward, "UI_Done");

			var timeline = ScriptableObject.CreateInstance<TimelineAsset>();
			var track = timeline.AddTrack<ScriptEventTrack>();
			var events = new List<(double, string)> { (0.3, "AnimCallback_WaitForReward") };
			// The full order is WaitForReward at 0.3, reveals at 0.5, 0.7, 0.9 and 1.1 (one per
			// item slot), WaitForDone at 1.5 and OnDone at 1.8.
			for (int i = 0; i < 4; i++) events.Add((0.5 + 0.2 * i, "AnimCallback_RevealItem"));
			events.Add((1.5, "AnimCallback_WaitForDone"));
			events.Add((1.8, "AnimCallback_OnDone"));
			foreach (var (time, name) in events)
			{
				var clip = ScriptableObject.CreateInstance<ScriptEventPlayableAsset>();
				clip.m_Template.m_EventName = name;
				// Each clip lasts 0.05 seconds, shorter than the 0.2-second gap between reveals,
				// so no two clips overlap.
				track.AddClip(clip, time, 0.05);
			}
			var director = popup.GetComponent<PlayableDirector>();
			director.playableAsset = timeline;
			// The director does not start when the popup is activated; it is kept in
			// m_ScreenAnimationDirector for code to play.
			director.playOnAwake = false;
			reward.m_ScreenAnimationDirector = director;
			return reward;
		}
	}
}
