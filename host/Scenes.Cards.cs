using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	/// <summary>The cards page (scn_Cards): the deck editor with its card prefabs, the card info popup and its upgrade popups.</summary>
	internal static partial class Scenes
	{
		static partial void BuildCardsPage(GameObject root)
		{
			var body = PageParts.Body(root);
			var screen = body.gameObject.AddComponent<CardSelectScreenManager>();
			var visuals = CardVisualsPrefab();

			for (int i = 0; i < 6; i++)
			{
				var slot = PageParts.Button("DeckSlot" + (i + 1), body, screen, "UI_SelectDeckIndex", i, typeof(BasicButton), typeof(RadioButton));
				var radio = slot.GetComponent<RadioButton>();
				radio.m_GroupName = "DeckSlot";
				radio.m_Index = i;
				PageParts.Place(slot.gameObject, -450 + i * 180, 880, 160, 60);
			}
			PageParts.Place(PageParts.Button("TroopsTab", body, screen, "UI_SelectCardCategory", 0).gameObject, -400, 780, 200, 60);
			PageParts.Place(PageParts.Button("BlocksTab", body, screen, "UI_SelectCardCategory", 1).gameObject, -180, 780, 200, 60);
			var sort = PageParts.Button("SortButton", body, screen, "UI_CycleCardSortMode");
			PageParts.Place(sort.gameObject, 400, 780, 200, 60);
			screen.m_CurrentSortModeText = PageParts.Text("SortMode", sort.transform);
			screen.m_CurrentDeckAverageCostText = PageParts.Text("AverageCost", body);
			screen.m_CurrentCardCollectionTotalText = PageParts.Text("CollectionTotal", body);

			screen.m_DeckArea = PageParts.Place(UI("DeckArea", body, typeof(GridLayoutGroup)), 0, 500, 1000, 420).GetComponent<GridLayoutGroup>();
			screen.m_DeckArea.cellSize = new Vector2(150, 200);
			screen.m_DeckArea.spacing = new Vector2(16, 16);
			screen.m_AvailableCardsAreaRoot = UI("Collection", body, typeof(ScrollRect));
			PageParts.Stretch(screen.m_AvailableCardsAreaRoot);
			screen.m_ScrollRect = screen.m_AvailableCardsAreaRoot.GetComponent<ScrollRect>();
			screen.m_AvailableCardsArea = PageParts.Place(UI("AvailableCardsArea", screen.m_AvailableCardsAreaRoot.transform, typeof(GridLayoutGroup)), 0, -250, 1000, 800).GetComponent<GridLayoutGroup>();
			screen.m_AvailableCardsArea.cellSize = new Vector2(150, 200);
			screen.m_AvailableCardsArea.spacing = new Vector2(16, 16);
			screen.m_SelectedCardAreaRoot = UI("SelectedCardArea", body);
			PageParts.Stretch(screen.m_SelectedCardAreaRoot);
			screen.m_SelectedCardSlot = PageParts.Place(UI("SelectedCardSlot", screen.m_SelectedCardAreaRoot.transform, typeof(CardSlot)), 0, -300, 150, 200).GetComponent<CardSlot>();
			PageParts.Place(PageParts.Button("CancelButton", screen.m_SelectedCardAreaRoot.transform, screen, "UI_CancelSelectCardMode").gameObject, 0, -600, 200, 60);
			screen.m_DraggingCardParent = UI("DraggingCards", body).transform;

			screen.m_CardSlotPrefab = PageParts.Prefab(() => UI("CardSlot", null, typeof(CardSlot)));
			screen.m_CardPrefab = PageParts.Prefab(() => CardPrefab(visuals));
			screen.m_CardInfoPopup = CardInfoPopup(body, screen, visuals);

			var upgraded = PageParts.Popup("CardUpgradedPopup", body, true, typeof(CardUpradedPopup));
			upgraded.GetComponent<CardUpradedPopup>().m_CardVisual = UnityEngine.Object.Instantiate(visuals, upgraded.m_Body.transform).GetComponent<CardVisuals>();
			PageParts.Button("OKButton", upgraded.m_Body.transform, upgraded, "OnDismiss");
			screen.m_CardUpgradedPopup = upgraded.gameObject;
		}

		/// <summary>What a card shows: level (or the arena that unlocks it), mana cost, art, rarity border, an upgrade hint.</summary>
		static GameObject CardVisualsPrefab()
		{
			return PageParts.Prefab(() =>
			{
				var go = UI("CardVisuals", null, typeof(CardVisuals), typeof(ColourSetter));
				var visuals = go.GetComponent<CardVisuals>();
				visuals.m_CardLevelText = PageParts.Text("Level", go.transform);
				visuals.m_CardManaCostText = PageParts.Text("Cost", UI("ManaBadge", go.transform).transform);
				visuals.m_CardImage = UI("Art", go.transform, typeof(Image)).GetComponent<Image>();
				visuals.m_UnlockText = PageParts.Text("Unlock", go.transform, "Unlocks in");
				visuals.m_BorderColourSetter = go.GetComponent<ColourSetter>();
				visuals.m_EnableIfCanUpgrade = new List<GameObject> { UI("UpgradeArrow", go.transform) };
				return go;
			});
		}

		/// <summary>A card of the deck editor: tapped it shows Info and Use; dragged (in use mode) it drops onto a deck slot.</summary>
		static GameObject CardPrefab(GameObject visuals)
		{
			var go = UI("Card", null, typeof(Image), typeof(AvailableCard));
			var card = go.GetComponent<AvailableCard>();
			card.m_CardVisualsPrefab = visuals;
			card.m_CardVisualsRoot = UI("Visuals", go.transform);
			card.m_SelectedExtrasControl = UI("Extras", go.transform);
			PageParts.Button("InfoButton", card.m_SelectedExtrasControl.transform, card, "OnShowInfo");
			card.m_UseButton = PageParts.Button("UseButton", card.m_SelectedExtrasControl.transform, card, "OnUseCard").gameObject;
			PageParts.Trigger(go, card, (EventTriggerType.PointerClick, "OnPressed"), (EventTriggerType.BeginDrag, "OnBeginDrag"),
				(EventTriggerType.Drag, "OnDrag"), (EventTriggerType.PointerUp, "OnTouchReleased"), (EventTriggerType.EndDrag, "OnDragFinished"));
			return go;
		}

		/// <summary>The card info popup: header, stats table, upgrade cost and recipe, the Upgrade and Use buttons, and the upgrade-failed popup.</summary>
		static CardInfoPopup CardInfoPopup(Transform parent, CardSelectScreenManager screen, GameObject visuals)
		{
			var popup = PageParts.Popup("CardInfoPopup", parent, true, typeof(CardInfoPopup));
			var info = popup.GetComponent<CardInfoPopup>();
			var body = popup.m_Body.transform;
			info.m_Title = PageParts.Text("Title", body);
			info.m_CardTypeText = PageParts.Text("Type", body);
			info.m_CardRarityText = PageParts.Text("Rarity", body);
			info.m_Description = PageParts.Text("Description", body);
			info.m_CardPrefab = visuals;
			info.m_CardContainer = UI("CardContainer", body);
			var stats = UI("Stats", body, typeof(VerticalLayoutGroup));
			info.m_LayoutGroup = stats.GetComponent<VerticalLayoutGroup>();
			info.m_AttackData = Stat("Attack", stats.transform);
			info.m_AttackSpeedData = Stat("AttackSpeed", stats.transform);
			info.m_WallDamageData = Stat("WallDamage", stats.transform);
			info.m_HitPointsData = Stat("HitPoints", stats.transform);
			info.m_MoveSpeedData = Stat("MoveSpeed", stats.transform);
			info.m_RadiusData = Stat("Radius", stats.transform);
			info.m_DurationData1 = Stat("Duration1", stats.transform);
			info.m_DurationData2 = Stat("Duration2", stats.transform);
			info.m_brickLevelData = Stat("BrickLevel", stats.transform);
			info.m_CraftingRecipeDisplay = RecipeDisplay("Recipe", body);
			var upgrade = PageParts.Button("UpgradeButton", body, info, "UI_UpgradeCard", null, typeof(BasicButton));
			info.m_UpgradeButton = upgrade.GetComponent<BasicButton>();
			info.m_UpgradeCostText = PageParts.Text("Cost", upgrade.transform);
			info.m_UseButton = PageParts.Button("UseButton", body, info, "UI_UseCard", null, typeof(BasicButton)).GetComponent<BasicButton>();
			PageParts.Button("CloseButton", body, popup, "OnDismiss");

			var failed = PageParts.Popup("CardUpgradeFailedPopup", parent, true, typeof(CardUpgradeFailedPopup));
			info.m_UpgradeFailedPopup = failed.GetComponent<CardUpgradeFailedPopup>();
			info.m_UpgradeFailedPopup.m_PopupBase = failed;
			info.m_UpgradeFailedPopup.m_RecipeDisplay = RecipeDisplay("Missing", failed.m_Body.transform);
			info.m_UpgradeFailedPopup.m_CoinRequirementText = PageParts.Text("Coins", failed.m_Body.transform);
			PageParts.Button("OKButton", failed.m_Body.transform, failed, "OnDismiss");
			return info;
		}

		static CardInfoPopupDataItem Stat(string name, Transform parent)
		{
			var row = UI(name, parent, typeof(CardInfoPopupDataItem)).GetComponent<CardInfoPopupDataItem>();
			row.m_ValueText = PageParts.Text("Value", row.transform);
			row.m_UpgradeValueText = PageParts.Text("Upgrade", row.transform);
			return row;
		}

		/// <summary>A recipe's ingredients: two rows, each "owned/required" with the item's icon and colours.</summary>
		static CraftingRecipeDisplay RecipeDisplay(string name, Transform parent)
		{
			var display = UI(name, parent, typeof(CraftingRecipeDisplay)).GetComponent<CraftingRecipeDisplay>();
			for (int i = 0; i < 2; i++)
			{
				var item = UI("Ingredient" + (i + 1), display.transform, typeof(CraftingRecipeDisplayItem), typeof(ColourSetter)).GetComponent<CraftingRecipeDisplayItem>();
				item.m_IngredientIndex = i;
				item.m_RequireItemsCountText = PageParts.Text("Count", item.transform);
				item.m_ItemIconImage = UI("Icon", item.transform, typeof(Image)).GetComponent<Image>();
				item.m_StatusColourSetter = item.GetComponent<ColourSetter>();
				item.m_RarityColourSetter = item.GetComponent<ColourSetter>();
			}
			return display;
		}
	}
}
