/*
 * Colours the listed mesh renderers by team, using the blue material when the given team equals
 * the local player's ID and red otherwise.
 */
using UnityEngine;

public class TeamMaterialSetter : MonoBehaviour {

	[Tooltip("Home-team Material")]
	public Material m_BlueMaterial;
	[Tooltip("Opponent Material")]
	public Material m_RedMaterial;
	[Tooltip("Mesh Renderers to affect")]
	public MeshRenderer[] m_MeshRenderers;

	public void SetTeam(int team)
	{
		bool isHome = Player.GetLocalPlayer().PlayerID == team;

		foreach(var mesh in m_MeshRenderers)
		{
			mesh.sharedMaterial = isHome?m_BlueMaterial:m_RedMaterial;
		}
	}
}
