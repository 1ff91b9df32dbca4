using System;
using UnityEngine;

/// <summary>
/// What TimeCountdownBehaviour shows when the match has m_Time whole seconds left: the object to
/// show, its text (empty keeps the object's own), the sound to play and the colour to set.
/// </summary>
[Serializable]
public class TimeSetting
{
	public int m_Time;
	public GameObject m_Object;
	// Empty rather than null, as the engine's serialiser leaves it, since the countdown reads its
	// Length.
	public string m_Text = string.Empty;
	public ISound m_Sound;
	public PredefinedColour m_Colour;
}
