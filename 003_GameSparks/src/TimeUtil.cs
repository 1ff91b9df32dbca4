using System;
using System.Globalization;

/// <summary>
/// Unix time conversions (UTC) and the remaining-time text shown on chests and mining timers.
/// </summary>
public static class TimeUtil
{
	static readonly DateTime s_UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	// Seconds from the epoch to DateTime.MinValue and to the last whole second of DateTime.MaxValue.
	const long MIN_UNIX_SECONDS = -62135596800L;
	const long MAX_UNIX_SECONDS = 253402300799L;

	/// <summary>
	/// A UTC DateTime (Kind Utc) for seconds since 1970-01-01; out-of-range values clamp to the
	/// earliest/latest representable time instead of throwing.
	/// </summary>
	public static DateTime FromUnixTimeSeconds(long seconds)
	{
		seconds = Math.Clamp(seconds, MIN_UNIX_SECONDS, MAX_UNIX_SECONDS);
		return s_UnixEpoch.AddTicks(seconds * TimeSpan.TicksPerSecond);
	}

	/// <summary>
	/// As FromUnixTimeSeconds, for milliseconds since 1970-01-01.
	/// </summary>
	public static DateTime FromUnixTimeMS(long milliseconds)
	{
		milliseconds = Math.Clamp(milliseconds, MIN_UNIX_SECONDS * 1000L, MAX_UNIX_SECONDS * 1000L + 999L);
		return s_UnixEpoch.AddTicks(milliseconds * TimeSpan.TicksPerMillisecond);
	}

	/// <summary>
	/// In the shape of the "??H ??min" placeholder: "3H 05min" from an hour up (hours are not
	/// wrapped at a day, e.g. "26H 00min"), "4min 09s" below an hour. Whole units only, rounded
	/// down; negative spans (a time already passed) print as "0min 00s".
	/// </summary>
	public static string FormatRemainingTime(TimeSpan remaining)
	{
		long totalSeconds = Math.Max(0L, remaining.Ticks / TimeSpan.TicksPerSecond);
		long hours = totalSeconds / 3600L;
		long minutes = (totalSeconds / 60L) % 60L;
		long seconds = totalSeconds % 60L;

		if (hours > 0)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}H {1:00}min", hours, minutes);
		}

		return string.Format(CultureInfo.InvariantCulture, "{0}min {1:00}s", minutes, seconds);
	}
}
