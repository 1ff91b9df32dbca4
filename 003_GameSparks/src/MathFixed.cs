using FixMath.NET;

/// <summary>
/// Min, max and clamping on Fix64 values for the deterministic simulation.
/// </summary>
public static class MathFixed
{
	public static Fix64 Min(Fix64 a, Fix64 b)
	{
		return a < b ? a : b;
	}

	public static Fix64 Max(Fix64 a, Fix64 b)
	{
		return a > b ? a : b;
	}

	/// <summary>
	/// value limited to [min, max]; min wins if the bounds cross.
	/// </summary>
	public static Fix64 Clamp(Fix64 value, Fix64 min, Fix64 max)
	{
		if (value > max)
		{
			value = max;
		}
		if (value < min)
		{
			value = min;
		}
		return value;
	}

	public static Fix64 Clamp01(Fix64 value)
	{
		return Clamp(value, Fix64.Zero, Fix64.One);
	}
}
