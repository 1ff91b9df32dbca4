using System;
using UnityEngine;

/// <summary>
/// One named entry of a ColourLibrary.
/// </summary>
[Serializable]
public class ColourLibraryColour
{
	public string m_Name;
	public Color m_Colour;
}
