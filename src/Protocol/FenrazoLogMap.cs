/*
 * Maps each log type to the register window it is read from on devices whose Modbus table major
 * version is 1 or higher. Each type gets a fixed slot number, and each slot starts 200 registers
 * past the previous one, counting up from 10000. The window length is not defined here. It is
 * taken from the general log register maps for the same type, so this map changes only where a
 * read starts.
 */
namespace EvdaZo.Protocol;

/// <summary>
/// ModbusTableVersion major değeri 1 ve üzeri olan FENRAZO cihazlarında kullanılan tablo ailesi:
/// kayıtlar 7800/7900 adres aralığındaki CALCULATED LOG INDEX/TIME çifti üzerinden okunur.
/// </summary>
internal static class FenrazoLogMap
{
    /// <summary>
    /// Lowest ModbusTableVersion major value that AppliesTo accepts; with 1, only major 0 falls
    /// back to other maps.
    /// </summary>
    public const byte FirstMapMajor = 1;

    /// <summary>
    /// Start addresses of the index and time pair described above; nothing in this class reads them
    /// itself.
    /// </summary>
    public const ushort LogIndexStartAddress = 7800;
    public const ushort LogTimeStartAddress = 7900;

    /// <summary>
    /// Slot n begins at 10000 + n × 200. The highest slot used, 32, gives 16400, which still fits
    /// in a ushort.
    /// </summary>
    private const int DataBaseAddress = 10000;
    private const int DataStride = 200;

    /// <summary>Verilen ModbusTableVersion için bu tablo ailesi kullanılmalı mı.</summary>
    public static bool AppliesTo(PackedVersion modbusTableVersion)
        => modbusTableVersion.Major >= FirstMapMajor;

    /// <summary>
    /// Worked example: slot 3 (Power) gives 10000 + 3 × 200 = 10600. The slot is not range-checked,
    /// so a slot above 277 would overflow the ushort cast.
    /// </summary>
    public static ushort DataStart(int slot) => (ushort)(DataBaseAddress + slot * DataStride);

    /// <summary>
    /// Slot numbers for the standard log family; an enum value not listed throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static int Slot(LogType type) => type switch
    {
        LogType.LoadProfile => 0,
        LogType.Voltage => 1,
        LogType.Current => 2,
        LogType.Power => 3,
        LogType.Thd => 4,
        LogType.Temperature => 5,
        LogType.Energy15Min => 6,
        LogType.Energy1Hour => 7,
        LogType.Energy1Day => 8,
        LogType.Event => 9,
        LogType.System => 10,
        _ => throw new ArgumentOutOfRangeException(nameof(type)),
    };

    /// <summary>
    /// RGM types that share a name with standard ones (LoadProfile, Voltage, Current, Thd, Event)
    /// reuse the same slot and therefore the same address. Slots 3, 5–8 and 10 are never produced
    /// here.
    /// </summary>
    public static int Slot(RgmLogType type) => type switch
    {
        RgmLogType.LoadProfile => 0,
        RgmLogType.Voltage => 1,
        RgmLogType.Current => 2,
        RgmLogType.Thd => 4,
        RgmLogType.Event => 9,
        RgmLogType.AvgPower => 11,
        RgmLogType.MaxPower => 12,
        RgmLogType.MinPower => 13,
        RgmLogType.Energy => 14,
        RgmLogType.MaxValuesVoltCurrentFreqUnb => 15,
        RgmLogType.MaxValuesPower => 16,
        RgmLogType.MinValuesVoltCurrentFreqUnb => 17,
        RgmLogType.MinValuesPower => 18,
        RgmLogType.Step1To6Periodic => 19,
        RgmLogType.Step7To12Periodic => 20,
        RgmLogType.Step1To6Event => 21,
        RgmLogType.Step7To12Event => 22,
        RgmLogType.PhaseR => 23,
        RgmLogType.PhaseS => 24,
        RgmLogType.PhaseT => 25,
        RgmLogType.PhaseRSTMin => 26,
        RgmLogType.PhaseRSTMax => 27,
        RgmLogType.PhaseSVCMax => 28,
        RgmLogType.RDiff => 29,
        RgmLogType.SDiff => 30,
        RgmLogType.TDiff => 31,
        RgmLogType.RSTDiffMin => 32,
        _ => throw new ArgumentOutOfRangeException(nameof(type)),
    };

    /// <summary>
    /// (dataStart, okunacak adet) — kayıt sayısını önceden kesin bilmiyoruz; adet olarak dokümandaki
    /// aynı tipin kapasitesini kullanıyoruz. Slotlar 200 Holding Register aralıklıdır.
    /// </summary>
    public static (ushort Start, ushort Length) DataWindow(LogType type)
    {
        // Only the length from the general map is kept; its start address is discarded in favour
        // of the slot address.
        var (_, docLength) = LogRegisterMap.DataWindow(type);
        // Ayrılmış kanal içeren tiplerde okuma penceresi 6 kelime kısaltılır.
        var length = LogRecordParsers.HasReservedChannel(type, fenrazoMap: false)
            ? docLength - LogRecordParsers.ReservedChannelRegisters
            : docLength;
        return (DataStart(Slot(type)), (ushort)length);
    }

    public static (ushort Start, ushort Length) DataWindow(RgmLogType type)
    {
        var (_, docLength) = RgmLogRegisterMap.DataWindow(type);
        // RGM windows keep the general map's length unchanged; no reserved-channel trimming is
        // applied.
        return (DataStart(Slot(type)), docLength);
    }
}
