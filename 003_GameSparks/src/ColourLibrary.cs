/*
 * A Unity asset holding an ordered list of named colours, looked up by position or by name. A
 * missed lookup returns magenta for colours, -1 for indices and an empty string for names instead
 * of throwing. Name searches are linear and stop at the first match, so a repeated name hides
 * later entries.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ColourLibrary", menuName = "GameSystems/Colour Library", order = 0)]
public class ColourLibrary : ScriptableObject
{
	public ColourLibraryColour[] m_Colours;

	public Color GetColour( int withIndex )
	{
		if( withIndex < 0 || withIndex >= m_Colours.Length )
		{
			return Color.magenta;
		}

		return m_Colours[withIndex].m_Colour;
	}

	public Color GetColour( string withName )
	{
		for( int i = 0; i < m_Colours.Length; ++i )
		{
			if( m_Colours[i].m_Name == withName )
			{
				return m_Colours[i].m_Colour;
			}
		}
		
		return Color.magenta;
	}

	public int GetIndex( string forName )
	{
		for( int i = 0; i < m_Colours.Length; ++i )
		{
			if( m_Colours[i].m_Name == forName )
			{
				return i;
			}
		}
		
		return -1;
	}

	public string GetName( int forIndex )
	{
		if( forIndex < 0 || forIndex >= m_Colours.Length )
		{
			return string.Empty;
		}

		return m_Colours[forIndex].m_Name;
	}

	public string[] Names
	{
		get
		{
			// A new array per read, in m_Colours order, so indices from GetIndex line up with it.
			var retVal = new string[ m_Colours.Length ];
			for( int i = 0; i < m_Colours.Length; ++i )
			{
				retVal[i] = m_Colours[i].m_Name;
			}
			return retVal;
		}
	}
}
