/*
 * Central configuration asset, loaded from Resources, holding the data tables, asset-link lists
 * and debug switches. It joins table rows with their visual assets into detail objects. Lookups by
 * id scan the asset lists linearly and return null when a row or an asset is missing. Game config
 * and card details are built on first request and then cached. The nested Debug class exposes
 * runtime toggles: some are stored on the DebugParams asset and some in static fields.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using BrickWars;

[CreateAssetMenu(fileName = "GlobalConfig", menuName = "GameSystems/Global Configuration", order = 0)]
public class GlobalConfig : ScriptableObject
{
	private static GlobalConfig s_instance;

	private static bool m_NeedsConfigBundleLoad = true;

	/// <summary>
	/// Stays null until GetGameConfig first builds it.
	/// </summary>
	private GameConfig m_GameConfig;

	/// <summary>
	/// Built once by GetCardDetails; later table changes are not picked up.
	/// </summary>
	private Dictionary<int, CardDetails> m_CardDetails;

	#region Public Members

	public ColourLibrary m_ColourLibrary;

	// Feature settings
	public GameVersion Version = new GameVersion();

	//Debug
	public DebugParams	m_DebugParams;

	// Visuals
	[SerializeField] private AvatarAssetLinks m_AvatarAssetLinks;
	[SerializeField] private CardAssetLinks m_CardAssetLinks;
	[SerializeField] private ArenaAssetLinks m_ArenaAssetLinks;
	[SerializeField] private ChestAssetLinks m_ChestAssetLinks;
	[SerializeField] private ItemAssetLinks m_ItemAssetLinks;

	// Readouts
	public ArenaTable m_ArenaTable = new ArenaTable();
	public CardTable m_CardTable = new CardTable();
	public CardUpgradeTable m_CardUpgradeTable = new CardUpgradeTable();
	public RecipeTable m_RecipeTable = new RecipeTable();
	public GameTable m_GameTable = new GameTable();
	public ItemTable m_ItemTable = new ItemTable();
	public ChestTable m_ChestTable = new ChestTable();
	public MiningTable m_MiningTable = new MiningTable();

	// AI
	public AI_Persona m_DefaultAIPersona;

	// Rarity
	public List<Rarity> m_RaritySettings;

	// Used to be in username prefab
	public Sprite m_CoinIcon;
	public Sprite m_GemIcon;

	[Serializable]
	public struct Rarity
	{
		[Tooltip("This is the level as set in Excel (1-6)")]
		public int m_RarityLevel;

		public string m_DisplayName;
		public string m_ColourName;
	}

	#endregion

	#region Public Properties
	public static GlobalConfig Instance
	{
		get
		{
			if (s_instance == null)
			{
				// Loads the asset named "GlobalConfig" from a Resources folder; if none exists the
				// cast yields null and each later access tries the load again.
				s_instance = Resources.Load("GlobalConfig") as GlobalConfig;
			}

			return s_instance;
		}
	}

	public string SKU
	{
		get { return "googleplay"; }
	}

	#endregion
	/// <summary>
	/// Properties backed by a DebugParams field act on that asset instance and need m_DebugParams
	/// assigned; the others live in static fields, not on any asset.
	/// </summary>
	public static class Debug
	{
		public static bool EnableAIUnits
		{
			get { return GlobalConfig.Instance.m_DebugParams.m_EnableAIUnits; }
			set { GlobalConfig.Instance.m_DebugParams.m_EnableAIUnits = value; }
		}

		public static bool EnableAIBlocks
		{
			get { return GlobalConfig.Instance.m_DebugParams.m_EnableAIBlocks; }
			set { GlobalConfig.Instance.m_DebugParams.m_EnableAIBlocks = value; }
		}

		public static bool AllowPlacingEnemyUnits
		{
			get { return GlobalConfig.Instance.m_DebugParams.m_AllowPlacingEnemyUnits; }
			set { GlobalConfig.Instance.m_DebugParams.m_AllowPlacingEnemyUnits = value; }
		}

		public static bool AllowPlacingEnemyBlocks
		{
			get { return GlobalConfig.Instance.m_DebugParams.m_AllowPlacingEnemyBlocks; }
			set { GlobalConfig.Instance.m_DebugParams.m_AllowPlacingEnemyBlocks = value; }
		}

		public static bool GodUnits
		{
			get { return GlobalConfig.Instance.m_DebugParams.m_GodUnits; }
			set { GlobalConfig.Instance.m_DebugParams.m_GodUnits = value; }
		}

        public static bool DisableEndGame { get; set; }

		public static bool InstantBlocks { get; set; }

		public static bool InstantUnits { get; set; }

		public static bool PauseUnits { get; set; }

		/// <summary>
		/// Starts at 1, normal speed; DebugContextMainMenu copies it into Time.timeScale.
		/// </summary>
		private static float m_TimeScale = 1.0f;

		/// <summary>
		/// All HUD sections start visible.
		/// </summary>
		private static bool m_ShowHUDTop = true;
		private static bool m_ShowHUDBottom = true;
		private static bool m_ShowHUDPopups = true;

		public static bool ShowHUDTop
		{
			get { return m_ShowHUDTop; }
			set { m_ShowHUDTop = value; }
		}

		public static bool ShowHUDBottom
		{
			get { return m_ShowHUDBottom; }
			set { m_ShowHUDBottom = value; }
		}

		public static bool ShowHUDPopups
		{
			get { return m_ShowHUDPopups; }
			set { m_ShowHUDPopups = value; }
		}

		public static float SimulationTimeScale
		{
			get { return m_TimeScale; }
			set { m_TimeScale = value; }
		}

        public static bool EchoConnectionLogToConsole
        {
            get { return GlobalConfig.Instance.m_DebugParams.m_EchoConnectionLogToConsole; }
            set { GlobalConfig.Instance.m_DebugParams.m_EchoConnectionLogToConsole = value; }
        }
	}

	#region Public Functions

	/// <summary>
	/// Returns the first entry whose level matches; an unmatched level falls back to index 0, so
	/// with an empty list that fallback throws.
	/// </summary>
	public Rarity GetRaritySettings(int forLevel)
	{
		foreach( Rarity r in m_RaritySettings )
		{
			if( r.m_RarityLevel == forLevel )
			{
				return r;
			}
		}
		return m_RaritySettings[0];	// Defaults to first setting
	}

	public GameConfig GetGameConfig()
	{
		// Built once from m_GameTable; since the Fix64 values are copied at construction, later
		// table edits reach only the int properties.
		if (m_GameConfig == null)
		{
			m_GameConfig = new GameConfig(m_GameTable);
		}

		return m_GameConfig;
	}

	public AvatarAssetLinks.Avatar GetAvatarAssets(int avatarId)
	{
		foreach (AvatarAssetLinks.Avatar av in m_AvatarAssetLinks.m_Avatars)
		{
			if (av.m_Id == avatarId)
				return av;
		}

		return null;
	}

	public ItemDetails GetItemDetails(int withId)
	{
		ItemTable.Row data = m_ItemTable.GetItem(withId);
		ItemAssetLinks.Item assets = GetItemAssets(withId);

		// Both the table row and the sprite asset are needed; either missing gives null.
		if (data == null || assets == null)
		{
			return null;
		}

		return new ItemDetails(data, assets);
	}

	private ItemAssetLinks.Item GetItemAssets(int withId)
	{
		return m_ItemAssetLinks.GetItem(withId);
	}

	public CraftingRecipe GetRecipe(int withId)
	{
		RecipeTable.Row data = m_RecipeTable.GetRecipe(withId);

		if (data == null)
			return null;

		return new CraftingRecipe(data);
	}

	public int[] GetRecipieIds()
	{
		return m_RecipeTable.RecipeIds();
	}

	public ArenaDetails GetArenaDetails(int withId)
	{
		ArenaTable.Row data = m_ArenaTable.GetArena(withId);
		ArenaAssetLinks.Item assets = GetArenaAssets(withId);

		if (data == null || assets == null)
		{
			return null;
		}

		return new ArenaDetails(data, assets);
	}

	public List<ArenaDetails> GetAllArenaDetails()
	{
		var arenaDetails = new List<ArenaDetails>();

		int[] arenas = m_ArenaTable.ArenaIds();
		foreach (int arenaId in arenas)
		{
			var data = m_ArenaTable.GetArena(arenaId);
			var assets = GetArenaAssets(arenaId);

			// Arenas without an asset entry are left out of the list instead of appearing as null.
			if (assets == null)
				continue;

			arenaDetails.Add(new ArenaDetails(data, assets));
		}

		return arenaDetails;
	}

	private ArenaAssetLinks.Item GetArenaAssets(int withId)
	{
		foreach (ArenaAssetLinks.Item assets in m_ArenaAssetLinks.m_Arenas)
		{
			if (assets.m_Id == withId)
				return assets;
		}

		return null;
	}

	public ChestDetails GetChestDetails(int withId)
	{
		if (m_ChestTable == null)
		{
			return null;
		}

		ChestAssetLinks.Item assets = GetChestAssets(withId);
		ChestTable.Row data = m_ChestTable.GetChest(withId);

		// Only a missing asset returns null; the chest row is passed on as GetChest returned it.
		if (assets == null)
		{
			return null;
		}

		return new ChestDetails(data, assets);
	}

	private ChestAssetLinks.Item GetChestAssets(int withId)
	{
		foreach (var item in m_ChestAssetLinks.m_Items)
		{
			if (item.m_Id == withId)
				return item;
		}

		return null;
	}

	public Dictionary<int, CardDetails> GetCardDetails()
	{
		// On first call, disabled cards and cards without an asset entry are skipped, so they
		// never appear in the dictionary. Each kept entry also receives that card's upgrade row.
		if (m_CardDetails == null)
		{
			m_CardDetails = new Dictionary<int, CardDetails>();
			int[] cardIds = m_CardTable.CardIds();
			foreach (int cardId in cardIds)
			{
				CardTable.Row data = m_CardTable.GetCard(cardId);

				if (!data.enabled)
					continue;

				CardAssetLinks.Card assets = GetCardAssets(cardId);

				if (assets == null)
				{
					continue;
				}

				m_CardDetails[cardId] = new CardDetails(assets, data, m_CardUpgradeTable.GetCard(cardId));
			}
		}

		return m_CardDetails;
	}

	public CardDetails GetCardDetails(int withId)
	{
		Dictionary<int, CardDetails> dict = GetCardDetails();

		// Ids skipped while building, whether disabled or without assets, give null.
		if( !dict.ContainsKey(withId) )
		{
			return null;
		}

		return m_CardDetails[withId];
	}

	public CardAssetLinks.Card GetCardAssets(int withId)
	{
		// Linear scan; if ids repeat, the first asset with the id wins.
		foreach (var item in m_CardAssetLinks.m_Cards)
		{
			if (item.m_Id == withId)
				return item;
		}

		return null;
	}

	#endregion
}
