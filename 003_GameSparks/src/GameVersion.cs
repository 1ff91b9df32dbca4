/*
 * Exposes the release version and build number read from text assets, giving "0.0.0" and "0" when
 * an asset is missing. It also holds a data version string whose setter recomputes a non-negative
 * hash of the release version.
 */
using UnityEngine;

[System.Serializable]
public class GameVersion
{
	[Tooltip("Text file containing the games version code. E.g. '1.0.2' (without the quotes). This file should be updated manually with each release.")]
	public TextAsset m_VersionAsset;

	[Tooltip("Text file containing the build number. This is the Perforce Changelist number and is update automatically as part of the build process.")]
	public TextAsset m_BuildNumberAsset;

	public string Version
	{ 
		get 
		{
			return m_VersionAsset != null ? m_VersionAsset.text : "0.0.0";
		}
	} 
	
	public string BuildNumber
	{ 
		get 
		{
			return m_BuildNumberAsset != null ? m_BuildNumberAsset.text : "0";
		}
	}

	private string m_DataVersion;
	public string DataVersionShort
	{
		get
		{
			// Needs DataVersion to be set and at least four characters long, and returns its last
			// four characters.
			return m_DataVersion.Substring(m_DataVersion.Length-4);
		}
	}

	private int m_VersionHash;
	public int VersionHash { get { return m_VersionHash; } }

	public string DataVersion
	{
		get { return m_DataVersion; }
		set
		{
			m_DataVersion = value;
			UpdateVersionHash();
		}
	}

	private void UpdateVersionHash()
	{
		string version = Version;
		m_VersionHash = Mathf.Abs(GetStableHashCode(version));
	}
	
	/// <summary>
	/// Hashes the even-index characters into hash1 and the odd-index ones into hash2, stopping at
	/// the end of the string or at a null character. It then combines the two with wrapping
	/// multiplication.
	/// </summary>
	static int GetStableHashCode(string str)
	{
		int hash1 = 5381;
		int hash2 = hash1;
		
		for (int i = 0; i < str.Length && str[i] != '\0'; i += 2)
		{
			hash1 = ((hash1 << 5) + hash1) ^ str[i];
			if (i == str.Length - 1 || str[i + 1] == '\0')
				break;
			hash2 = ((hash2 << 5) + hash2) ^ str[i + 1];
		}
		
		return hash1 + (hash2 * 1566083941);
	}
}
