/*
 * Static helpers for Unix epoch milliseconds and the local UTC offset in hours.
 */
using System;
using UnityEngine;

public class UnixTime
{
	private static readonly DateTime Jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long CurrentTimeMillis()
    {
        return (long)(DateTime.UtcNow - Jan1st1970).TotalMilliseconds;
    }

    public static float TimeZoneOffset()
    {
        double minutes = (int)(DateTime.Now - DateTime.UtcNow).TotalMinutes;
        // Rounds to quarter hours: 330 minutes becomes 5.5.
        return Mathf.RoundToInt((float)minutes / 15) / 4f;
    }
}
