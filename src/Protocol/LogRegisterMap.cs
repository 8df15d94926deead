/*
 * Fixed multi256 register addresses for log access: where each type's seek time is written and the
 * register window that holds one record of each type.
 */
using System;

namespace EvdaZo.Protocol;

/// <summary>
/// multi256 ailesinin log register haritasi.
/// </summary>
internal static class LogRegisterMap
{
    public const ushort LogIndexStartAddress = 21200;

    public const ushort LogTimeStartAddress = 21400;

    /// <summary>
    /// Byte offset of the 32-bit index field, the same offset PeekIndex hard-codes.
    /// </summary>
    public const int IndexFieldByteOffset = 8;

    /// <summary>
    /// The index is the enum's numeric value; with two time registers per type, index 3 lands at
    /// 21400 + 6 = 21406.
    /// </summary>
    public static int TypeIndex(LogType type) => (int)type;

    /// <summary>
    /// (DataBaseAddress, RegisterCount).
    /// </summary>
    public static (ushort DataBaseAddress, ushort RegisterCount) DataWindow(LogType type) => type switch
    {
        LogType.LoadProfile => (23000, 62),
        LogType.Voltage => (25000, 60),
        LogType.Current => (24000, 36),
        LogType.Power => (26000, 120),
        LogType.Thd => (27000, 66),
        LogType.Temperature => (28000, 30),
        LogType.Energy15Min => (23200, 62),
        LogType.Energy1Hour => (23400, 62),
        LogType.Energy1Day => (23600, 62),
        LogType.Event => (8016, 26),
        LogType.System => (8064, 26),
        _ => throw new ArgumentOutOfRangeException(nameof(type)),
    };
}
