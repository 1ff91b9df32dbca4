/*
 * Editor-created asset of debug switches; GlobalConfig.Debug reads and writes these fields on the
 * instance GlobalConfig references.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DebugParams", menuName = "GameSystems/Debug Params", order = 0)]
public class DebugParams : ScriptableObject
{
	[Header("Gameplay Options")]
	public bool m_EnableAIUnits;
	public bool m_EnableAIBlocks;
	public bool m_AllowPlacingEnemyUnits;
	public bool m_AllowPlacingEnemyBlocks;
	public bool m_GodUnits;

	[Header("System Settings")]
	public bool m_EchoConnectionLogToConsole;
}
