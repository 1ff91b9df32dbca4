/*
 * Fills the label once on Awake with the version, build number, short data version, environment
 * display name and an analytics test-mode note.
 */
using UnityEngine;
using TMPro;
using Ixrero.Analytics;

public class VersionStringComponent : MonoBehaviour {

	[Tooltip("This text will be populated w/ the version string")]
	public TextMeshProUGUI m_Text;

	void Awake () {
		var version = GlobalConfig.Instance.Version.Version;
		var build = GlobalConfig.Instance.Version.BuildNumber;
		var dataVersion = GlobalConfig.Instance.Version.DataVersionShort;
		var environment = GameSparksManager.Instance.CurrentEnvironment.DisplayName;

		// When Settings is null, the comparison with true fails and the suffix stays empty.
		var analyticsTest = AnalyticsLoadedSettings.Settings?.TestMode == true ? "analytics test mode" : string.Empty;

		if (m_Text != null) {
			// The format is version.build/data (environment), then the note. An empty note leaves
			// a trailing space.
			m_Text.text = string.Format("{0}.{1}/{2} ({3}) {4}", version, build, dataVersion, environment, analyticsTest);
		}
	}
}
