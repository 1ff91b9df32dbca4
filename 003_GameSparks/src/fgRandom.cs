using System;

/// <summary>
/// Deterministic random source for the simulation and the block formations. Integer-only (a
/// splitmix64 step mixes the seed, then xorshift64* draws), so every peer given the same seed
/// draws the same sequence on any machine; seed 0 gives a varied sequence too. A reference type:
/// BlockControl treats a null source as "no RNG".
/// </summary>
public class fgRandom
{
	const ulong GOLDEN_GAMMA = 0x9E3779B97F4A7C15UL;

	ulong m_State;

	public fgRandom(uint seed)
	{
		ulong z = seed + GOLDEN_GAMMA;
		z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
		z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
		z ^= z >> 31;
		// xorshift never leaves the all-zero state, so that one is replaced.
		m_State = z != 0 ? z : GOLDEN_GAMMA;
	}

	/// <summary>
	/// A value from min up to but excluding max, e.g. NextInt(0, 3) gives 0, 1 or 2. Returns min
	/// when min == max; when max is below min the bounds swap, so NextInt(1, 0) gives 0.
	/// </summary>
	public int NextInt(int min, int max)
	{
		if (min == max)
		{
			return min;
		}

		long low = Math.Min(min, max);
		ulong range = (ulong)(Math.Max(min, max) - low);
		// The top 32 bits scaled onto the range (range is at most 2^32 - 1, so no overflow).
		ulong scaled = ((NextULong() >> 32) * range) >> 32;
		return (int)(low + (long)scaled);
	}

	ulong NextULong()
	{
		m_State ^= m_State >> 12;
		m_State ^= m_State << 25;
		m_State ^= m_State >> 27;
		return m_State * 0x2545F4914F6CDD1DUL;
	}
}
