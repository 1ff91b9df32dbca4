using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// The mine: the battle page's Mine button opens the mine popup (its stamina, timers and coordinates), whose
	/// SceneLoader adds the mining scene (scn_Mining): the map view with its pools of cells (box colliders a tap's
	/// ray hits), chunks, picks and reward notes, and the camera that turns taps into dug cells.
	/// </summary>
	internal static partial class Scenes
	{
		const string MiningScene = "FrontEnd/scn_Mining";

		/// <summary>The Mine button on the battle page's body and the mine popup beside the body (a full-screen popup hides the body).</summary>
		static void BuildMineEntrance(BattleScreen battle, Transform parent, Transform popupParent)
		{
			PageParts.Button("MineButton", parent, battle, "UI_EnterMine");
			var popup = PageParts.Popup("MinePopup", popupParent, true, typeof(SceneLoader));
			popup.m_IsFullScreen = true;
			popup.m_ShowShelf = false;
			popup.GetComponent<SceneLoader>().m_SceneName = MiningScene;
			var body = popup.m_Body.transform;

			var stamina = UI("Stamina", body, typeof(MiningStaminaDisplay)).GetComponent<MiningStaminaDisplay>();
			stamina.m_DisplayText = PageParts.Text("Value", stamina.transform);
			stamina.m_ProgressBar = UI("Bar", stamina.transform, typeof(ProgressBar)).GetComponent<ProgressBar>();
			var recharge = UI("NextStamina", body, typeof(MiningFullStaminaTimeDisplay)).GetComponent<MiningFullStaminaTimeDisplay>();
			recharge.m_DisplayText = PageParts.Text("Time", recharge.transform);
			recharge.m_ProgressBar = UI("Bar", recharge.transform, typeof(ProgressBar)).GetComponent<ProgressBar>();
			UI("ResetTime", body, typeof(MiningResetTimeDisplay));
			UI("Coordinates", body, typeof(MiningCurrentCoordinateDisplay));
			PageParts.Button("CloseButton", body, popup, "OnDismiss");
			battle.m_MinePopup = popup;
		}

		/// <summary>The mining scene: its root, the camera looking down on the map, and the map view with its pools.</summary>
		static void BuildMining()
		{
			var root = Object("MiningRoot", null, typeof(SceneRoot));
			var camera = Object("MiningCamera", root.transform, typeof(Camera), typeof(TapDragCamera), typeof(MiningInputController));
			camera.transform.rotation = Quaternion.Euler(70, 0, 0);
			camera.transform.position = new Vector3(5, 10, -3);

			var map = Object("Map", root.transform, typeof(MiningMapView));
			var view = map.GetComponent<MiningMapView>();
			view.m_CameraController = camera.GetComponent<TapDragCamera>();
			view.m_CellSize = 1f;
			view.m_ChunkSizeCells = 5;
			var types = (MiningMap.CellContentType[])Enum.GetValues(typeof(MiningMap.CellContentType));
			view.m_CellPrefabs = new MiningMapView.CellPrefab[types.Length - 1];
			for (int i = 0; i < types.Length - 1; i++)
			{
				var type = types[i];
				view.m_CellPrefabs[i] = new MiningMapView.CellPrefab
				{
					m_Type = type,
					m_ObjectPool = Pool(type + "Pool", map.transform, 20, () =>
					{
						var cell = Object(type.ToString(), null, typeof(MiningMapCell), typeof(BoxCollider));
						cell.GetComponent<BoxCollider>().size = new Vector3(view.m_CellSize, view.m_CellSize, view.m_CellSize);
						return cell.GetComponent<MiningMapCell>();
					}),
				};
			}
			view.m_ChunkPool = Pool("ChunkPool", map.transform, 4, () => Object("Chunk", null, typeof(MiningMapChunk)).GetComponent<MiningMapChunk>());
			view.m_PickAxePool = Pool("PickPool", map.transform, 1, () =>
			{
				var pick = Object("Pick", null, typeof(DiggingPick)).GetComponent<DiggingPick>();
				pick.m_MinShowTime = 0.5f;
				return pick;
			});
			view.m_RewardNotificationPool = Pool("RewardPool", map.transform, 2, () =>
			{
				var note = UI("Reward", null, typeof(CanvasGroup), typeof(MiningRewardIndicator)).GetComponent<MiningRewardIndicator>();
				note.m_CountText = PageParts.Text("Count", note.transform);
				note.m_IconImage = UI("Icon", note.transform, typeof(Image)).GetComponent<Image>();
				note.m_CanvasGroup = note.GetComponent<CanvasGroup>();
				note.m_MoveTime = 1.5f;
				note.m_MoveSpeed = 1f;
				return note;
			});
		}

		/// <summary>An object pool of a prefab that grows by one when it runs out.</summary>
		static ObjectPooler Pool(string name, Transform parent, uint size, Func<PooledObject> prefab)
		{
			var pool = Object(name, parent, typeof(ObjectPooler)).GetComponent<ObjectPooler>();
			pool.m_size = size;
			pool.m_emptyPoolBehaviour = ObjectPooler.EmptyPoolBehaviour.GrowByOne;
			pool.m_prefab = EngineLoop.Prefab(prefab);
			return pool;
		}
	}
}
