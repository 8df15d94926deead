/*
 * Converts between seconds since 1970 and DateTime by plain addition, with no time-zone shift; for
 * example, 86400 maps to 2 January 1970 00:00.
 */
namespace EvdaZo.Models;

internal static class UnixTime
{
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);

    public static DateTime ToLocal(uint unixSeconds) => Epoch.AddSeconds(unixSeconds);

    public static uint FromLocal(DateTime local) => (uint)(local - Epoch).TotalSeconds;
}
