/*
 * Maps each multi256 LogType to its parser, its column headers and a Turkish display name; the
 * four energy types share one record shape, as do the event and system types.
 */
using System;
using EvdaZo.Models;

namespace EvdaZo.Protocol;

/// <summary>
/// multi256 log tiplerini ayristirici, baslik ve gorunen ad ile eslestirir.
/// </summary>
internal static class LogRecordDispatch
{
    /// <summary>
    /// fenrazoMap is passed only to the voltage and current parsers, the two layouts where it
    /// decides whether six reserved registers sit inside the record. Types outside the switch throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public static ILogRecord Parse(LogType type, byte[] buf, bool fenrazoMap) => type switch
    {
        LogType.Voltage => LogRecordParsers.ParseVoltage(buf, fenrazoMap),
        LogType.Current => LogRecordParsers.ParseCurrent(buf, fenrazoMap),
        LogType.Power => LogRecordParsers.ParsePower(buf),
        LogType.Thd => LogRecordParsers.ParseThd(buf),
        LogType.Temperature => LogRecordParsers.ParseTemperature(buf),
        LogType.LoadProfile or LogType.Energy15Min or LogType.Energy1Hour or LogType.Energy1Day => LogRecordParsers.ParseEnergy(buf),
        LogType.Event or LogType.System => LogRecordParsers.ParseEvent(buf),
        _ => throw new ArgumentOutOfRangeException(nameof(type)),
    };

    /// <summary>
    /// Each type must map to the header set of the record class its Parse branch returns, so both
    /// switches need the same grouping.
    /// </summary>
    public static string[] Headers(LogType type) => type switch
    {
        LogType.Voltage => VoltageLogRecord.Headers,
        LogType.Current => CurrentLogRecord.Headers,
        LogType.Power => PowerLogRecord.Headers,
        LogType.Thd => ThdLogRecord.Headers,
        LogType.Temperature => TemperatureLogRecord.Headers,
        LogType.LoadProfile or LogType.Energy15Min or LogType.Energy1Hour or LogType.Energy1Day => EnergyLogRecord.Headers,
        LogType.Event or LogType.System => EventLogRecord.Headers,
        _ => throw new ArgumentOutOfRangeException(nameof(type)),
    };

    /// <summary>
    /// Unlike the other two switches, an unlisted type falls back to its enum name instead of
    /// throwing.
    /// </summary>
    public static string DisplayName(LogType type) => type switch
    {
        LogType.LoadProfile => "Profil Günlüğü",
        LogType.Voltage => "Gerilim Günlüğü",
        LogType.Current => "Akım Günlüğü",
        LogType.Power => "Güç Günlüğü",
        LogType.Thd => "THD Günlüğü",
        LogType.Temperature => "Sıcaklık Günlüğü",
        LogType.Energy15Min => "15 Dakikalık Enerji Günlüğü",
        LogType.Energy1Hour => "1 Saatlik Enerji Günlüğü",
        LogType.Energy1Day => "1 Günlük Enerji Günlüğü",
        LogType.Event => "Olay Günlüğü",
        LogType.System => "Sistem Günlüğü",
        _ => type.ToString(),
    };
}
