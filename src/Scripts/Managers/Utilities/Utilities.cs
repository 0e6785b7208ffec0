using System;
using UnityEngine;

// Angles are in degrees, counter-clockwise from +x: a character faces +x at rotation 0, so
// DegtoVector2(DegFromVector2(direction)) is direction normalized.
public static class Utilities
{
    public static readonly Vector2 v2_zero = Vector2.zero;
    public static readonly Vector2 v2_one = Vector2.one;
    public static readonly Vector3 v3_zero = Vector3.zero;
    public static readonly Vector3 v3_one = Vector3.one;

    private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    private const long millisecondsPerDay = 24L * 60L * 60L * 1000L;

    public static float DegFromVector2(Vector2 direction)
    {
        return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
    }

    public static Vector2 DegtoVector2(float degree)
    {
        float radian = degree * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
    }

    // The angle of the line from "from" to "to".
    public static float Angle(Vector2 from, Vector2 to)
    {
        return DegFromVector2(to - from);
    }

    public static long GetUTCTimeAsMilliseconds()
    {
        return (long)(DateTime.UtcNow - epoch).TotalMilliseconds;
    }

    public static int ConvertMillisecondsToDays(long milliseconds)
    {
        return (int)(milliseconds / millisecondsPerDay);
    }
}
