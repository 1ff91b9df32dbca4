/*
 * Draws the mining map as chunks streamed in around the camera and handles the player's digging.
 * Each Update projects the viewport corners onto the ground to find the visible range of chunks,
 * recycles chunks outside that range and builds missing ones from the chunk pool. PlayerMineCell
 * checks whether the cell can be mined and whether there is enough stamina, starts a pick-axe
 * animation, waits for its minimum show time in a coroutine, then asks MiningMap to mine the cell.
 * The pick-axe completion callback refreshes the cell's 3×3 neighbourhood, shows reward popups and
 * moves the camera. When the user's mining map changes, all chunks are dropped and Update rebuilds
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MiningMap))]
public class MiningMapView : MonoBehaviour
{
	/// <summary>
	/// Pairs a content type with the pool that supplies its objects. GetContentInstance tries the
	/// entry whose index equals the enum value first.
	/// </summary>
	[Serializable]
	public struct CellPrefab
	{
		public MiningMap.CellContentType m_Type;
		public ObjectPooler m_ObjectPool;
	}

	public ISound m_OutOfStaminaSound;

	MiningMap m_Map;

	List<MiningMapChunk> m_VisibleChunks;
	public TapDragCamera m_CameraController;

	public CellPrefab[] m_CellPrefabs;

	public ObjectPooler m_ChunkPool;

	public ObjectPooler m_PickAxePool;
	public ObjectPooler m_RewardNotificationPool;

	public float m_CellSize;
	public int m_ChunkSizeCells;

	/// <summary>
	/// While this is set, new dig requests are ignored. It is cleared in the pick-axe completion
	/// callback.
	/// </summary>
	bool m_IsDigging;

	private void Awake()
	{
		var user = BrickWarsUser.GetLocalUser();
		// The subscription is removed again in OnDestroy.
		user.OnMiningMapChanged += OnMiningMapChanged;

		m_Map = GetComponent<MiningMap>();

		m_VisibleChunks = new List<MiningMapChunk>();

		m_IsDigging = false;

		m_Map.OnCellContentChanged += OnCellContentChanged;
	}

	void Start()
	{
		SnapCameraToLastDugBlock();
	}

	/// <summary>
	/// Centres the camera on the last dug cell so the view opens where the player left off. Nothing
	/// happens if no camera controller is set.
	/// </summary>
	void SnapCameraToLastDugBlock()
	{
		if (m_CameraController != null)
		{
			int lastDugX, lastDugZ;
			m_Map.GetLastDugBlock(out lastDugX, out lastDugZ);
			Vector3 cellPosition = GetCellWorldPosition(lastDugX, lastDugZ);

			m_CameraController.SnapToFocusPosition(cellPosition);
		}
	}

	void OnDestroy()
	{
		var user = BrickWarsUser.GetLocalUser();
		user.OnMiningMapChanged -= OnMiningMapChanged;

		if (m_Map != null)
		{
			m_Map.OnCellContentChanged -= OnCellContentChanged;
		}

		// Go back to last dug block so we can start from where we left off
		SnapCameraToLastDugBlock();
	}

	/// <summary>
	/// Recycles every chunk because its cells reflect the old map. Update builds fresh ones on the
	/// next frame.
	/// </summary>
	void OnMiningMapChanged(BrickWarsUser user)
	{
		foreach (var chunk in m_VisibleChunks)
		{
			chunk.Recycle();
		}
		m_VisibleChunks.Clear();
	}

	/// <summary>
	/// Plays the out-of-stamina sound if one is set, and shows a popup with no icon that displays
	/// the reason text.
	/// </summary>
	void ShowCannotDigFeedback(int cellX, int cellZ, string reason)
	{
		if (m_OutOfStaminaSound)
		{
			m_OutOfStaminaSound.Play(AudioManager.Instance, GetCellWorldPosition(cellX, cellZ));
		}

		GameObject rewardNotification = m_RewardNotificationPool.GetObject();
		MiningRewardIndicator mineRewardIndicator = rewardNotification.GetComponent<MiningRewardIndicator>();
		if (mineRewardIndicator != null)
		{
			mineRewardIndicator.Show(GetCellWorldPosition(cellX, cellZ), null, reason);
		}
	}

	public void PlayerMineCell(int cellX, int cellZ)
	{
		if (m_IsDigging)
		{
			return;
		}

		MiningMap.CellContentType contentType;
		// CanMineCell also returns the cell's content type, which sets the stamina cost below.
		if (!m_Map.CanMineCell(cellX, cellZ, out contentType))
		{
			ShowCannotDigFeedback(cellX, cellZ, "Cannot dig here");
			return;
		}

		int requiredStamina = m_Map.GetRequiredStamina(contentType);
		BrickWarsUser user = BrickWarsUser.GetLocalUser();

		if (user.GetMiningStamina() < requiredStamina)
		{
			ShowCannotDigFeedback(cellX, cellZ, "Out of Stamina");
			return;
		}

		// Set before the animation starts so that further taps are rejected until its callback
		// runs.
		m_IsDigging = true;

		GameObject pickAxeInst = m_PickAxePool.GetObject();
		DiggingPick pickAxe = pickAxeInst.GetComponent<DiggingPick>();

		Vector3 cellPosition = GetCellWorldPosition(cellX, cellZ);

		if (pickAxe != null)
		{
			// This callback runs when the animation ends. It clears the dig lock and then updates
			// the visuals.
			pickAxe.BeginDigging(cellPosition, contentType, reward =>
			{
				// Finished animation, refresh cell view
				m_IsDigging = false;
				// Refreshes the whole 3×3 block around the cell, since mining can change what the
				// neighbouring cells show.
				RefreshCellView(cellX, cellZ);

				// Play rewards animation
				if (reward != null)
				{
					// Shows one rising popup per currency in the reward, each with its icon and
					// "+quantity".
					foreach (var rewardCurrency in reward.m_Currencies)
					{
						GameObject rewardNotification = m_RewardNotificationPool.GetObject();
						MiningRewardIndicator mineRewardIndicator = rewardNotification.GetComponent<MiningRewardIndicator>();
						if(mineRewardIndicator)
						{
							mineRewardIndicator.Show(cellPosition, rewardCurrency.Icon, "+" + rewardCurrency.Quantity);
						}
					}
				}

				// Focus camera back to last dug block
				m_CameraController.MoveToFocusPosition(GetCellWorldPosition(cellX, cellZ));
			});
		}

		// Mining waits for the pick axe's minimum show time. Without a pick axe there is no wait
		// time.
		float waitTime = pickAxe != null ? pickAxe.m_MinShowTime : 0.0f;
		StartCoroutine(DeferredMine(waitTime, cellX, cellZ, (bool success, PlayerRewardUpdate reward) =>
		{
			if (pickAxe != null)
			{
				pickAxe.FinishDigging(success, reward);
			}
		}));
	}

	/// <summary>
	/// Delays the actual MineCell call. The onComplete callback is passed through, and it forwards
	/// success and reward to the pick axe.
	/// </summary>
	IEnumerator DeferredMine(float waitTime, int cellX, int cellZ, Action<bool, PlayerRewardUpdate> onComplete)
	{
		yield return new WaitForSeconds(waitTime);

		m_Map.MineCell(cellX, cellZ, onComplete);
	}

	Vector3 GetCellWorldPosition(int cellX, int cellZ)
	{
		// Gives the world-space centre of a cell on the ground plane. For example, cell (2,3) with
		// size 1 gives (2.5, 0, 3.5).
		return new Vector3(cellX * m_CellSize + m_CellSize * 0.5f, 0.0f, cellZ * m_CellSize + m_CellSize * 0.5f);
	}

	public GameObject GetContentInstance(MiningMap.CellContentType type)
	{
		// The fast path assumes m_CellPrefabs is ordered by enum value. Otherwise a linear search
		// finds the first entry of that type, and null is returned if none matches.
		int typeIndex = (int)type;
		if (m_CellPrefabs.Length > typeIndex && m_CellPrefabs[typeIndex].m_Type == type)
		{
			return m_CellPrefabs[typeIndex].m_ObjectPool.GetObject();
		}

		// Try all other options
		foreach (CellPrefab prefab in m_CellPrefabs)
		{
			if (prefab.m_Type == type)
			{
				return prefab.m_ObjectPool.GetObject();
			}
		}
		return null;
	}

	public MiningMap.CellContentType GetCellViewContent(int cellX, int cellZ)
	{
		MiningMap.CellContentType cellContentType;
		// A cell counts as visible exactly when MiningMap says it can be mined.
		if (!CanSeeCell(cellX, cellZ, out cellContentType))
		{
			// The content type is read even when the check fails, so unmineable ground is still
			// drawn as ground instead of hidden.
			if (cellContentType == MiningMap.CellContentType.Ground)
			{
				// Ground is mineable, so even though it's not visible it might be revealed if digging into ground row
				return MiningMap.CellContentType.Ground;
			}

			return MiningMap.CellContentType.NotVisible;
		}

		return cellContentType;
	}

	bool CanSeeCell(int cellX, int cellZ, out MiningMap.CellContentType cellContent)
	{
		return m_Map.CanMineCell(cellX, cellZ, out cellContent);
	}

	void OnCellContentChanged(int cellX, int cellZ)
	{
	}

	public void RefreshCellView(int cellX, int cellZ)
	{
		// Refresh blocks that could have changed due to mining this block
		RefreshCell(cellX - 1, cellZ - 1);
		RefreshCell(cellX + 0, cellZ - 1);
		RefreshCell(cellX + 1, cellZ - 1);

		RefreshCell(cellX - 1, cellZ + 0);
		RefreshCell(cellX + 0, cellZ + 0);
		RefreshCell(cellX + 1, cellZ + 0);

		RefreshCell(cellX - 1, cellZ + 1);
		RefreshCell(cellX + 0, cellZ + 1);
		RefreshCell(cellX + 1, cellZ + 1);
	}

	void RefreshCell(int cellX, int cellZ)
	{
		if (cellX < 0 || cellX >= m_Map.WidthCells
			|| cellZ < 0 || cellZ >= m_Map.DepthCells)
		{
			return;
		}

		// Splits a global cell index into a chunk index and a local index. For example, cell 19
		// with chunk size 8 gives chunk 2, local 3.
		int chunkX = cellX / m_ChunkSizeCells;
		int chunkZ = cellZ / m_ChunkSizeCells;
		int localCellX = cellX - chunkX * m_ChunkSizeCells;
		int localCellZ = cellZ - chunkZ * m_ChunkSizeCells;

		// Only chunks that are currently shown are updated. Other chunks read fresh content when
		// they are next built.
		foreach (var chunk in m_VisibleChunks)
		{
			if (chunk.ChunkX == chunkX && chunkZ == chunk.ChunkZ)
			{
				chunk.RefreshCellContent(m_Map, this, localCellX, localCellZ);
				break;
			}
		}
	}

	void Update()
	{
		Camera fromCamera = m_CameraController.GetCamera;

		int startX, endX, startZ, endZ;
		GetVisibleMapChunks(fromCamera, out startX, out endX, out startZ, out endZ);

		// Recycle chunks that are no longer visible
		for(int i = m_VisibleChunks.Count - 1; i >= 0; i--)
		{
			var chunk = m_VisibleChunks[i];

			if (chunk.ChunkX >= startX && chunk.ChunkX <= endX && chunk.ChunkZ >= startZ && chunk.ChunkZ <= endZ)
			{
				continue;
			}

			chunk.Recycle();
			m_VisibleChunks.RemoveAt(i);
		}

		// Spawn in new chunks that have become visible
		for (int x = startX; x <= endX; ++x)
		{
			for (int z = startZ; z <= endZ; ++z)
			{
				EnsureChunkVisible(x, z);
			}
		}
	}

	/// <summary>
	/// Builds a chunk from the pool only if no visible chunk already has these coordinates, so no
	/// chunk is ever duplicated.
	/// </summary>
	void EnsureChunkVisible(int chunkX, int chunkZ)
	{
		foreach (var chunk in m_VisibleChunks)
		{
			if (chunk.ChunkX == chunkX && chunk.ChunkZ == chunkZ)
			{
				// Already loaded
				return;
			}
		}

		GameObject chunkGo = m_ChunkPool.GetObject();
		MiningMapChunk newChunk = chunkGo.GetComponent<MiningMapChunk>();
		newChunk.Init(m_Map, this, chunkX, chunkZ, m_ChunkSizeCells, m_ChunkSizeCells, m_CellSize);

		m_VisibleChunks.Add(newChunk);
	}

	void GetVisibleMapChunks(Camera fromCamera, out int startX, out int endX, out int startZ, out int endZ)
	{
		// Viewport point (0,1) is the top-left of the screen and (1,0) is the bottom-right. Their
		// rays, cut at height 0, bound the visible ground.
		Ray topLeftRay = fromCamera.ViewportPointToRay(new Vector3(0.0f, 1.0f, 0.0f));
		Ray bottomRightRay = fromCamera.ViewportPointToRay(new Vector3(1.0f, 0.0f, 0.0f));

		Vector3 topLeftWorld = GetPointAtHeight(topLeftRay, 0.0f);
		Vector3 bottomRightWorld = GetPointAtHeight(bottomRightRay, 0.0f);

		float chunkWorldSize = m_CellSize * m_ChunkSizeCells;
		// Floor for the start and ceiling for the end widen the range to whole chunks. For
		// example, with chunks 8 units wide, x 10 to 25 gives chunks 1 to 4.
		startX = (int)Math.Floor(topLeftWorld.x / chunkWorldSize);
		endX = (int)Math.Ceiling(bottomRightWorld.x / chunkWorldSize);

		// The bottom of the screen gives the lower z, and the top gives the upper z.
		startZ = (int)Math.Floor(bottomRightWorld.z / chunkWorldSize);
		endZ = (int)Math.Floor(topLeftWorld.z / chunkWorldSize);

		startX = Math.Max(startX, 0); // does not allow for moving 'left'
		startZ = Math.Max(startZ, 0); // does not allow for moving 'up'

		// Integer division drops a partial chunk at the far edge. For example, 20 cells with
		// chunks of 8 gives 2 chunks, so the end index is at most 1.
		int chunksWide = m_Map.WidthCells / m_ChunkSizeCells;
		int chunksDeep = m_Map.DepthCells / m_ChunkSizeCells;
		endX = Math.Min(endX, chunksWide - 1); // does not allow for moving 'right'
		endZ = Math.Min(endZ, chunksDeep - 1); // does not allow for moving 'down'

		Debug.DrawRay(topLeftRay.origin, topLeftRay.direction);
		Debug.DrawRay(bottomRightRay.origin, bottomRightRay.direction);
	}

	public static Vector3 GetPointAtHeight(Ray ray, float height)
	{
		// A ray can be defined by the equation: P = origin + k * direction
		// Since we know the value of P for a particular height we can re arrange this equation to solve for k
		//    P.y  = origin.y  + k * direction.y
		//    k    = (origin.y - P.y) / -direction.y 
		//    P.x  = origin.x  + k * direction.x
		//    P.z  = origin.z  + k * direction.z

		return ray.origin + (ray.origin.y - height) / -ray.direction.y * ray.direction;
	}
}
