/*
 * Themes the board by spawning the arena's background prefab as a child at this object's position
 * and rotation; the cells themselves are left unchanged.
 */
using UnityEngine;
using GameSparks.Core;

public class SetBoardTheme : BoardTheme 
{
	override public void ApplyTheme(int arenaId, ref BoardCell[,] cells) 
	{
        ArenaDetails ad = GlobalConfig.Instance.GetArenaDetails(arenaId);
		ConnectionLog.Msg("Load Board Prefab...", false);
        Instantiate(ad.BackgroundPrefab, transform.position, transform.rotation, transform);
		ConnectionLog.Msg("Board Prefab load complete", false);
	}
}
