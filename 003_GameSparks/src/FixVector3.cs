using System;
using FixMath.NET;
using UnityEngine;

/// <summary>
/// A position or offset in the deterministic simulation: three Fix64 components with mutable
/// public fields (the serialisers read and write them directly). Distance uses an integer square
/// root, so every peer gets the same result.
/// </summary>
[Serializable]
public struct FixVector3
{
	public Fix64 x;
	public Fix64 y;
	public Fix64 z;

	public FixVector3(Fix64 x, Fix64 y, Fix64 z)
	{
		this.x = x;
		this.y = y;
		this.z = z;
	}

	public static FixVector3 Zero
	{
		get { return new FixVector3(Fix64.Zero, Fix64.Zero, Fix64.Zero); }
	}

	public static FixVector3 FromVector3(Vector3 vector)
	{
		return new FixVector3((Fix64)vector.x, (Fix64)vector.y, (Fix64)vector.z);
	}

	public Vector3 ToVector3()
	{
		return new Vector3((float)x, (float)y, (float)z);
	}

	public static FixVector3 operator +(FixVector3 a, FixVector3 b)
	{
		return new FixVector3(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	public static FixVector3 operator -(FixVector3 a, FixVector3 b)
	{
		return new FixVector3(a.x - b.x, a.y - b.y, a.z - b.z);
	}

	public static FixVector3 operator *(FixVector3 vector, Fix64 scale)
	{
		return new FixVector3(vector.x * scale, vector.y * scale, vector.z * scale);
	}

	public static Fix64 Distance(FixVector3 a, FixVector3 b)
	{
		return Magnitude(a - b);
	}

	/// <summary>
	/// a to b by t, with t clamped to [0, 1]: a time fraction that runs past 1 (as
	/// PlayerLaunchedProjectile's does on its landing tick) gives exactly b.
	/// </summary>
	public static FixVector3 Lerp(FixVector3 a, FixVector3 b, Fix64 t)
	{
		t = MathFixed.Clamp01(t);
		return a + (b - a) * t;
	}

	/// <summary>
	/// Steps from current toward target by at most maxDelta and never past it: when the target is
	/// within maxDelta the result is exactly target. A zero or negative maxDelta stays put.
	/// </summary>
	public static FixVector3 MoveTowards(FixVector3 current, FixVector3 target, Fix64 maxDelta)
	{
		FixVector3 delta = target - current;
		Fix64 distance = Magnitude(delta);
		if (maxDelta >= distance)
		{
			return target;
		}
		if (maxDelta <= Fix64.Zero)
		{
			return current;
		}
		// The factor is below one, so no component can step past the target's.
		return current + delta * (maxDelta / distance);
	}

	// Length from the raw values: squares of Q31.32 numbers are in units of 2^-64, so their
	// integer square root is directly a raw Q31.32 value (rounded to nearest, saturating).
	static Fix64 Magnitude(FixVector3 v)
	{
		UInt128 sum = Square(v.x) + Square(v.y) + Square(v.z);
		UInt128 root = SqrtRounded(sum);
		return root > (UInt128)long.MaxValue ? Fix64.MaxValue : Fix64.FromRaw((long)root);
	}

	static UInt128 Square(Fix64 value)
	{
		long raw = value.RawValue;
		UInt128 magnitude = raw < 0 ? (UInt128)(-(Int128)raw) : (UInt128)raw;
		return magnitude * magnitude;
	}

	static UInt128 SqrtRounded(UInt128 value)
	{
		UInt128 result = 0;
		UInt128 bit = (UInt128)1 << 126;
		while (bit > value)
		{
			bit >>= 2;
		}
		while (bit != 0)
		{
			if (value >= result + bit)
			{
				value -= result + bit;
				result = (result >> 1) + bit;
			}
			else
			{
				result >>= 1;
			}
			bit >>= 2;
		}
		// value now holds n - r^2; above r means n > r^2 + r, nearer to r + 1.
		return value > result ? result + 1 : result;
	}
}
