using System;

/// <summary>
/// The game's clock in Unix seconds. CurrentUnix is the device's clock; OverriddenCurrentUnix is
/// that clock shifted by OverrideTimestampDelta, which holiday and event timers read so that a
/// test timestamp can move them.
/// </summary>
public static class SVTime
{
	private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static long OverrideTimestampDelta { get; set; }

	public static long CurrentUnix()
	{
		return (long)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
	}

	/// <summary>
	/// The seconds from now to a time; below 0 once it has passed.
	/// </summary>
	public static long SecondsUntil(long unixTimestamp)
	{
		return unixTimestamp - CurrentUnix();
	}

	public static long OverriddenCurrentUnix()
	{
		return CurrentUnix() + OverrideTimestampDelta;
	}

	/// <summary>
	/// A span of seconds as its largest units, at most parts of them: 93784 seconds in 3 parts is
	/// "1d 2h 3m".
	/// </summary>
	public static string SecondsAsFormattedString(int seconds, int parts = 3)
	{
		int[] sizes = { 86400, 3600, 60, 1 };
		string[] units = { "d", "h", "m", "s" };
		System.Collections.Generic.List<string> text = new System.Collections.Generic.List<string>();
		for (int i = 0; i < sizes.Length && text.Count < parts; i++)
		{
			if (seconds >= sizes[i] || text.Count > 0 || i == sizes.Length - 1)
			{
				text.Add(seconds / sizes[i] + units[i]);
				seconds %= sizes[i];
			}
		}
		return string.Join(" ", text.ToArray());
	}

	/// <summary>
	/// A time as the social network writes it (ISO 8601, "2026-12-01T10:00:00+0000") in Unix
	/// seconds; 0 for none.
	/// </summary>
	public static long FromFacebookTime(string time)
	{
		DateTimeOffset parsed;
		if (string.IsNullOrEmpty(time) || !DateTimeOffset.TryParseExact(time, "yyyy-MM-ddTHH:mm:sszzz", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out parsed))
		{
			return 0;
		}
		return parsed.ToUnixTimeSeconds();
	}

	public static DateTime ToLocalDateTime(long unixTimestamp)
	{
		return UnixEpoch.AddSeconds(unixTimestamp).ToLocalTime();
	}
}
