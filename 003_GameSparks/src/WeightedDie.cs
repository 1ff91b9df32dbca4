using System;
using System.Collections.Generic;

/// <summary>
/// A die whose faces are the weights added in order: Roll returns the 0-based index of a face
/// with probability proportional to its weight (weights below zero count as zero), and 0 when no
/// face has any weight.
/// </summary>
public class WeightedDie
{
	List<int> m_Weights = new List<int>();

	public void AddWeight(int weight)
	{
		m_Weights.Add(weight);
	}

	public void Clear()
	{
		m_Weights.Clear();
	}

	/// <summary>
	/// rng(0, total) must give a value in [0, total); UnityEngine.Random.Range is used when none is
	/// given. Values outside the range are wrapped into it (MiningMap's source takes a signed
	/// remainder and can return negatives), so any source still picks a face.
	/// </summary>
	public int Roll(Func<int, int, int> rng = null)
	{
		long sum = 0;
		foreach (int weight in m_Weights)
		{
			sum += Math.Max(weight, 0);
		}

		if (sum <= 0)
		{
			return 0;
		}

		// Totals past int range are capped; faces beyond the cap can then not come up.
		int total = (int)Math.Min(sum, int.MaxValue);
		int roll = rng != null ? rng(0, total) : UnityEngine.Random.Range(0, total);
		roll %= total;
		if (roll < 0)
		{
			roll += total;
		}

		long cumulative = 0;
		for (int i = 0; i < m_Weights.Count; ++i)
		{
			cumulative += Math.Max(m_Weights[i], 0);
			if (roll < cumulative)
			{
				return i;
			}
		}

		return 0;
	}
}
