/*
 * Pushes three serialized colours into the scene's ambient lighting in Trilight mode whenever the
 * component is enabled, including in the editor because of ExecuteInEditMode.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class GlobalLightingSettings : MonoBehaviour {
	public Color m_AmbientSkyColour;
	public Color m_AmbientEquatorColour;
	public Color m_AmbientGroundColour;

	private void OnEnable() {
		ApplySettings();
	}
	private void ApplySettings() {
		RenderSettings.ambientGroundColor = m_AmbientGroundColour;
		RenderSettings.ambientEquatorColor = m_AmbientEquatorColour;
		RenderSettings.ambientSkyColor = m_AmbientSkyColour;
		RenderSettings.ambientMode = AmbientMode.Trilight;
	}
}
