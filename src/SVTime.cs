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

	public static long OverriddenCurrentUnix()
	{
		return CurrentUnix() + OverrideTimestampDelta;
	}

	public static DateTime ToLocalDateTime(long unixTimestamp)
	{
		return UnixEpoch.AddSeconds(unixTimestamp).ToLocalTime();
	}
}
