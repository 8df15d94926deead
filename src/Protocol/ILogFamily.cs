/*
 * Adapts the two device families to one log-reading contract. Each implementation casts the
 * generic Enum to its own log-type enum and forwards the call to static register maps and record
 * dispatchers. A flag fixed at construction chooses between the family's own register map and
 * FenrazoLogMap. LogFamilyFactory computes that flag from the Modbus table version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvdaZo.Models;

namespace EvdaZo.Protocol;

/// <summary>
/// Iki cihaz ailesinin (multi256 / RGM) log okuma icin sagladigi ortak sozlesme.
/// </summary>
internal interface ILogFamily
{
    ushort LogIndexStartAddress { get; }
    ushort LogTimeStartAddress { get; }

    /// <summary>
    /// Bu aileye ait tum log tipleri.
    /// </summary>
    IEnumerable<Enum> AllTypes { get; }

    int TypeIndex(Enum type);

    /// <summary>
    /// (DataBaseAddress, RegisterCount) — bu tipin kayit veri bolgesi.
    /// </summary>
    (ushort DataBaseAddress, ushort RegisterCount) DataWindow(Enum type);

    string DisplayName(Enum type);

    string[] Headers(Enum type);

    ILogRecord Parse(Enum type, byte[] buf);
}

/// <summary>
/// Callers must pass LogType values, because unboxing any other enum type to LogType throws
/// InvalidCastException.
/// </summary>
internal sealed class Multi256LogFamily(bool fenrazoMap) : ILogFamily
{
    public ushort LogIndexStartAddress => fenrazoMap ? FenrazoLogMap.LogIndexStartAddress : LogRegisterMap.LogIndexStartAddress;
    public ushort LogTimeStartAddress => fenrazoMap ? FenrazoLogMap.LogTimeStartAddress : LogRegisterMap.LogTimeStartAddress;
    /// <summary>
    /// Enum.GetValues yields the members in ascending numeric order.
    /// </summary>
    public IEnumerable<Enum> AllTypes => Enum.GetValues(typeof(LogType)).Cast<Enum>();
    public (ushort DataBaseAddress, ushort RegisterCount) DataWindow(Enum type) => fenrazoMap ? FenrazoLogMap.DataWindow((LogType)type) : LogRegisterMap.DataWindow((LogType)type);
    public int TypeIndex(Enum type) => fenrazoMap ? FenrazoLogMap.Slot((LogType)type) : LogRegisterMap.TypeIndex((LogType)type);
    /// <summary>
    /// Names and headers come from LogRecordDispatch whichever map the flag selects; only Parse
    /// also receives the flag.
    /// </summary>
    public string DisplayName(Enum type) => LogRecordDispatch.DisplayName((LogType)type);
    public string[] Headers(Enum type) => LogRecordDispatch.Headers((LogType)type);
    public ILogRecord Parse(Enum type, byte[] buf) => LogRecordDispatch.Parse((LogType)type, buf, fenrazoMap);
}

/// <summary>
/// Takes RgmLogType values only; any other enum type fails the cast.
/// </summary>
internal sealed class RgmLogFamily(bool fenrazoMap) : ILogFamily
{
    public ushort LogIndexStartAddress => fenrazoMap ? FenrazoLogMap.LogIndexStartAddress : RgmLogRegisterMap.LogIndexStartAddress;
    public ushort LogTimeStartAddress => fenrazoMap ? FenrazoLogMap.LogTimeStartAddress : RgmLogRegisterMap.LogTimeStartAddress;
    public IEnumerable<Enum> AllTypes => Enum.GetValues(typeof(RgmLogType)).Cast<Enum>();
    public (ushort DataBaseAddress, ushort RegisterCount) DataWindow(Enum type) => fenrazoMap ? FenrazoLogMap.DataWindow((RgmLogType)type) : RgmLogRegisterMap.DataWindow((RgmLogType)type);
    public int TypeIndex(Enum type) => fenrazoMap ? FenrazoLogMap.Slot((RgmLogType)type) : RgmLogRegisterMap.TypeIndex((RgmLogType)type);
    /// <summary>
    /// RGM display names, headers and parsing do not use the flag.
    /// </summary>
    public string DisplayName(Enum type) => RgmLogRecordDispatch.DisplayName((RgmLogType)type);
    public string[] Headers(Enum type) => RgmLogRecordDispatch.Headers((RgmLogType)type);
    public ILogRecord Parse(Enum type, byte[] buf) => RgmLogRecordDispatch.Parse((RgmLogType)type, buf);
}

internal static class LogFamilyFactory
{
    /// <summary>
    /// Throws ArgumentOutOfRangeException for any DeviceFamily value other than the two handled.
    /// </summary>
    public static ILogFamily Create(DeviceFamily family, PackedVersion modbusTableVersion)
    {
        // The map choice depends only on the table version, so both families use FenrazoLogMap
        // when it applies.
        bool fenrazoMap = FenrazoLogMap.AppliesTo(modbusTableVersion);
        return family switch
        {
            DeviceFamily.Multi256 => new Multi256LogFamily(fenrazoMap),
            DeviceFamily.Rgm => new RgmLogFamily(fenrazoMap),
            _ => throw new ArgumentOutOfRangeException(nameof(family)),
        };
    }
}
