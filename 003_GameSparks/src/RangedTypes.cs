using System;
using UnityEngine;

[Serializable]
public struct RangedFloat
{
	public float m_min;
	public float m_max;

	public RangedFloat(float min, float max)
	{
		m_min = min;
		m_max = max;
	}

	/// <summary>
	/// Pass in the Random Generator & it will return a random value between min && max
	/// </summary>
	/// <param name="generator"></param>
	/// <returns></returns>
	public float GetRandomValue(System.Random generator = null)
	{
		// With no generator this uses Unity's shared random state; with one, results repeat for
		// the same seed. Both assume m_min <= m_max.
		return generator == null
			? UnityEngine.Random.Range(m_min, m_max)
			: m_min + (float)generator.NextDouble() * (m_max - m_min);
	}

	public float GetRange()
	{
		return m_max - m_min;
	}

	/// <summary>
	/// 0 returns min, 1 returns max
	/// </summary>
	/// <param name="t">range from 0 to 1</param>
	/// <returns></returns>
	public float GetLerp(float t)
	{
		// t is not clamped, so values outside 0..1 extrapolate: min 2, max 6, t 1.5 gives 8.
		return m_min + t * (m_max - m_min);
	}
}

[Serializable]
public struct RangedInt
{
	public int m_min;
	public int m_max;

	public RangedInt(int min, int max)
	{
		m_min = min;
		m_max = max;
	}

	/// <summary>
	/// Pass in the Random Generator & it will return a random value between min (inclusive) && max (exclusive)
	/// </summary>
	/// <param name="generator"></param>
	/// <returns></returns>
	public int GetRandomValue(System.Random generator = null)
	{
		return generator == null
			? UnityEngine.Random.Range(m_min, m_max)
			: m_min + generator.Next(m_max - m_min);
	}
}

public class RangedNumberRangeAttribute : PropertyAttribute
{
	public float min;
	public float max;

	public RangedNumberRangeAttribute(float min, float max)
	{
		this.min = min;
		this.max = max;
	}
}
