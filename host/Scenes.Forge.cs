/*
 * Builds the forge page in code: a body holding the inventory grid and its details panel, and a
 * forge popup whose controller keeps a success and a failure popup. The inventory is given slot
 * and empty-slot prefabs, made here outside any scene, to instantiate. Slot gives every item
 * display the same count, icon and rarity colour parts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>The forge page (scn_Forge): the inventory with its details panel, and the forge popup with its success and failure popups.</summary>
	internal static partial class Scenes
	{
		static partial void BuildForgePage(GameObject root)
		{
			// Stretches the root, adds a CanvasGroup body and registers it with FrameContent.
			var body = PageParts.Body(root);
			var screen = body.gameObject.AddComponent<InventoryScreen>();

			var inventory = UI("Inventory", body, typeof(ItemDisplayComponent), typeof(InventoryDisplay), typeof(ScrollRect)).GetComponent<ItemDisplayComponent>();
			inventory.m_ScrollRect = inventory.GetComponent<ScrollRect>();
			// At (0, 300) and 1000 by 800, the grid fits five 200-pixel cells across and four
			// down.
			var grid = PageParts.Place(UI("Items", inventory.transform, typeof(GridLayoutGroup)), 0, 300, 1000, 800);
			grid.GetComponent<GridLayoutGroup>().cellSize = new Vector2(200, 200);
			inventory.m_ContentRoot = grid;
			inventory.m_SlotPrefab = PageParts.Prefab(() =>
			{
				// Null parent: the slot is made inside the prefab callback and is placed only when
				// instantiated.
				var slot = PageParts.Button<InventorySlot>("InventorySlot", null, "UI_OnPressed");
				Slot(slot);
				slot.m_SelectionHighlight = UI("Selected", slot.transform);
				return slot.gameObject;
			});
			inventory.m_EmptySlotPrefab = PageParts.Prefab(() => UI("EmptySlot", null));

			var details = UI("Details", body, typeof(InventoryDetailsPanel)).GetComponent<InventoryDetailsPanel>();
			details.m_NameText = PageParts.Text("Name", details.transform);
			details.m_DescriptionText = PageParts.Text("Description", details.transform);
			details.m_QuantityText = PageParts.Text("Quantity", details.transform);
			details.m_RarityText = PageParts.Text("Rarity", details.transform);
			details.m_RarityTextColourSetter = details.m_RarityText.gameObject.AddComponent<ColourSetter>();
			// InventorySlot is added as a plain component with no Button, so the details item has
			// no click handler.
			details.m_SelectedItemDisplay = Slot(UI("Item", details.transform, typeof(InventorySlot)).GetComponent<InventorySlot>());
			PageParts.Button("OpenForgeButton", body, screen, "UI_Forge");

			var forgePopup = PageParts.Popup("ForgePopup", body, true, typeof(ForgeController));
			screen.m_ForgePopup = forgePopup;
			var forge = forgePopup.GetComponent<ForgeController>();
			var popup = forgePopup.m_Body.transform;
			forge.m_RecipeNameText = PageParts.Text("RecipeName", popup);
			forge.m_RecipeDetails = Slot(UI("Recipe", popup, typeof(InventorySlot)).GetComponent<InventorySlot>());
			RecipeDisplay("Ingredients", popup);
			PageParts.Button("PrevRecipeButton", popup, forge, "UI_SelectPrevRecipe");
			PageParts.Button("NextRecipeButton", popup, forge, "UI_SelectNextRecipe");
			PageParts.Button("LessButton", popup, forge, "UI_DecreaseQuantity");
			PageParts.Button("MoreButton", popup, forge, "UI_IncreaseQuantity");
			forge.m_QuantityText = PageParts.Text("Quantity", popup);
			PageParts.Button("ForgeButton", popup, forge, "UI_TryForge");
			// Close goes to the popup's own PopupBase.OnDismiss, not to ForgeController.
			PageParts.Button("CloseButton", popup, forgePopup, "OnDismiss");

			// The success popup sits under its own ForgeSuccess holder, while the failure popup
			// sits directly in the body.
			var success = PageParts.Popup("ForgeSuccessPopup", UI("ForgeSuccess", body).transform, true, typeof(ForgeSuccessPopup));
			forge.m_ForgeSuccessPopup = success.GetComponent<ForgeSuccessPopup>();
			forge.m_ForgeSuccessPopup.m_itemText = PageParts.Text("ItemName", success.m_Body.transform);
			forge.m_ForgeSuccessPopup.m_CreatedItem = Slot(UI("Item", success.m_Body.transform, typeof(InventorySlot)).GetComponent<InventorySlot>());
			PageParts.Button("OKButton", success.m_Body.transform, success, "OnDismiss");

			var failed = PageParts.Popup("ForgeFailedPopup", body, true, typeof(ForgeFailedPopup));
			forge.m_ForgeFailedPopup = failed.GetComponent<ForgeFailedPopup>();
			// The failure popup keeps its PopupBase; OK dismisses it, while BattleButton calls
			// UI_Battle on the failure component.
			forge.m_ForgeFailedPopup.m_PopupBase = failed;
			forge.m_ForgeFailedPopup.m_RecipeDisplay = RecipeDisplay("Missing", failed.m_Body.transform);
			PageParts.Button("BattleButton", failed.m_Body.transform, forge.m_ForgeFailedPopup, "UI_Battle");
			PageParts.Button("OKButton", failed.m_Body.transform, failed, "OnDismiss");
		}

		/// <summary>An inventory slot's count, icon and rarity colour.</summary>
		static InventorySlot Slot(InventorySlot slot)
		{
			slot.m_CountText = PageParts.Text("Count", slot.transform);
			slot.m_IconImage = UI("Icon", slot.transform, typeof(Image)).GetComponent<Image>();
			// Each call adds another ColourSetter, so Slot is run once on each slot.
			slot.m_RarityColourSetter = slot.gameObject.AddComponent<ColourSetter>();
			return slot;
		}
	}
}
