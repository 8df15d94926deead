/*
 * Holds the fixed register addresses for RGM logs: two base addresses for the per-type index and
 * time blocks, a slot number for each type, and each type's data window address and length in
 * words. Both lookups throw ArgumentOutOfRangeException for a type they do not list.
 */
namespace EvdaZo.Protocol;

/// <summary>
/// In DataWindow, windows up to PhaseRSTMin start on multiples of 0x80, and Energy's 106 words fit
/// in the gap before 0x3500. From PhaseRSTMin on, windows are packed 0x6E (110) words apart, and
/// RSTDiffMin's 104 words at 0x3F94 end at 0x3FFC.
/// </summary>
internal static class RgmLogRegisterMap
{
    /// <summary>
    /// The slot numbers in TypeIndex are not contiguous: 8, 15, 16, 19 and 20 are assigned to no
    /// type, so slots cannot be assumed to follow the order of the list.
    /// </summary>
    public const ushort LogIndexStartAddress = 0x4C80;
    public const ushort LogTimeStartAddress = 0x4D00;

    /// <summary>Index (and time) block slot of each log type.</summary>
    public static int TypeIndex(RgmLogType type) => type switch
    {
        RgmLogType.LoadProfile => 0,
        RgmLogType.Voltage => 1,
        RgmLogType.Current => 2,
        RgmLogType.AvgPower => 3,
        RgmLogType.MaxPower => 4,
        RgmLogType.MinPower => 5,
        RgmLogType.Thd => 6,
        RgmLogType.Energy => 7,
        RgmLogType.MaxValuesVoltCurrentFreqUnb => 9,
        RgmLogType.MaxValuesPower => 10,
        RgmLogType.MinValuesVoltCurrentFreqUnb => 11,
        RgmLogType.MinValuesPower => 12,
        RgmLogType.Step1To6Periodic => 13,
        RgmLogType.Step7To12Periodic => 14,
        RgmLogType.Step1To6Event => 17,
        RgmLogType.Step7To12Event => 18,
        RgmLogType.Event => 21,
        RgmLogType.PhaseR => 22,
        RgmLogType.PhaseS => 23,
        RgmLogType.PhaseT => 24,
        RgmLogType.PhaseRSTMin => 25,
        RgmLogType.PhaseRSTMax => 26,
        RgmLogType.PhaseSVCMax => 27,
        RgmLogType.RDiff => 28,
        RgmLogType.SDiff => 29,
        RgmLogType.TDiff => 30,
        RgmLogType.RSTDiffMin => 31,
        _ => throw new ArgumentOutOfRangeException(nameof(type)),
    };

    /// <summary>Fixed data-block address and size in words per log type.</summary>
    public static (ushort Address, ushort Words) DataWindow(RgmLogType type) => type switch
    {
        RgmLogType.LoadProfile => (0x3080, 26),
        RgmLogType.Voltage => (0x3100, 60),
        RgmLogType.Current => (0x3180, 30),
        RgmLogType.AvgPower => (0x3200, 46),
        RgmLogType.MaxPower => (0x3280, 46),
        RgmLogType.MinPower => (0x3300, 46),
        RgmLogType.Thd => (0x3380, 72),
        RgmLogType.Energy => (0x3400, 106),
        RgmLogType.MaxValuesVoltCurrentFreqUnb => (0x3500, 58),
        RgmLogType.MaxValuesPower => (0x3580, 86),
        RgmLogType.MinValuesVoltCurrentFreqUnb => (0x3600, 58),
        RgmLogType.MinValuesPower => (0x3680, 86),
        RgmLogType.Step1To6Periodic => (0x3700, 120),
        RgmLogType.Step7To12Periodic => (0x3780, 120),
        RgmLogType.Step1To6Event => (0x3900, 120),
        RgmLogType.Step7To12Event => (0x3980, 120),
        RgmLogType.Event => (0x3B00, 26),
        RgmLogType.PhaseR => (0x3B80, 100),
        RgmLogType.PhaseS => (0x3C00, 100),
        RgmLogType.PhaseT => (0x3C80, 100),
        RgmLogType.PhaseRSTMin => (0x3D00, 100),
        RgmLogType.PhaseRSTMax => (0x3D6E, 100),
        RgmLogType.PhaseSVCMax => (0x3DDC, 100),
        RgmLogType.RDiff => (0x3E4A, 100),
        RgmLogType.SDiff => (0x3EB8, 100),
        RgmLogType.TDiff => (0x3F26, 100),
        RgmLogType.RSTDiffMin => (0x3F94, 104),
        _ => throw new ArgumentOutOfRangeException(nameof(type)),
    };
}
