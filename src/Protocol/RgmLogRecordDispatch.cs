/*
 * Routes each RGM log type to its parser, its column headers and its display title. Parse and
 * Headers must stay in step, because each type's header array belongs to the record class its
 * parser returns; that is what keeps a ToRow result aligned with its column names. Types sharing a
 * layout share one parser and header set, such as the three power logs and the nine plain
 * histograms, while the four step logs use two parsers but one header set.
 */
using EvdaZo.Models;

namespace EvdaZo.Protocol;

/// <summary>
/// In Parse, a type with no branch throws ArgumentOutOfRangeException before any bytes are read.
/// RSTDiffMin has its own parser because its block carries an extra daily import value after the
/// shared histogram layout, and all other histogram types go through ParseHistogram.
/// </summary>
internal static class RgmLogRecordDispatch
{
    /// <summary>Parses a raw log block into the record type matching the corresponding RGM log list type.</summary>
    public static ILogRecord Parse(RgmLogType type, byte[] buf) => type switch
    {
        RgmLogType.LoadProfile => RgmLogRecordParsers.ParseLoadProfile(buf),
        RgmLogType.Voltage => RgmLogRecordParsers.ParseVoltage(buf),
        RgmLogType.Current => RgmLogRecordParsers.ParseCurrent(buf),
        RgmLogType.AvgPower or RgmLogType.MaxPower or RgmLogType.MinPower => RgmLogRecordParsers.ParsePower(buf),
        RgmLogType.Thd => RgmLogRecordParsers.ParseThd(buf),
        RgmLogType.Energy => RgmLogRecordParsers.ParseEnergy(buf),
        RgmLogType.MaxValuesVoltCurrentFreqUnb or RgmLogType.MinValuesVoltCurrentFreqUnb => RgmLogRecordParsers.ParseMaxMinValues(buf),
        RgmLogType.MaxValuesPower or RgmLogType.MinValuesPower => RgmLogRecordParsers.ParseMaxMinPower(buf),
        RgmLogType.Step1To6Periodic or RgmLogType.Step7To12Periodic => RgmLogRecordParsers.ParseStepPeriodic(buf),
        RgmLogType.Step1To6Event or RgmLogType.Step7To12Event => RgmLogRecordParsers.ParseStepEvent(buf),
        RgmLogType.Event => RgmLogRecordParsers.ParseEvent(buf),
        RgmLogType.RSTDiffMin => RgmLogRecordParsers.ParseRstDiffMinHistogram(buf),
        RgmLogType.PhaseR or RgmLogType.PhaseS or RgmLogType.PhaseT or RgmLogType.PhaseRSTMin or RgmLogType.PhaseRSTMax or RgmLogType.PhaseSVCMax or RgmLogType.RDiff or RgmLogType.SDiff or RgmLogType.TDiff => RgmLogRecordParsers.ParseHistogram(buf),
        _ => throw new ArgumentOutOfRangeException(nameof(type)),
    };

    /// <summary>
    /// Unlike Parse, this has no throwing branch. Anything not listed, including RSTDiffMin and the
    /// nine phase histograms, falls to the histogram headers, which already include the
    /// daily-import column that only RSTDiffMin fills.
    /// </summary>
    public static string[] Headers(RgmLogType type) => type switch
    {
        RgmLogType.LoadProfile => RgmLoadProfileLogRecord.Headers,
        RgmLogType.Voltage => RgmVoltageLogRecord.Headers,
        RgmLogType.Current => RgmCurrentLogRecord.Headers,
        RgmLogType.AvgPower or RgmLogType.MaxPower or RgmLogType.MinPower => RgmPowerLogRecord.Headers,
        RgmLogType.Thd => RgmThdLogRecord.Headers,
        RgmLogType.Energy => RgmEnergyLogRecord.Headers,
        RgmLogType.MaxValuesVoltCurrentFreqUnb or RgmLogType.MinValuesVoltCurrentFreqUnb => RgmMaxMinValuesLogRecord.Headers,
        RgmLogType.MaxValuesPower or RgmLogType.MinValuesPower => RgmMaxMinPowerLogRecord.Headers,
        RgmLogType.Step1To6Periodic or RgmLogType.Step7To12Periodic or RgmLogType.Step1To6Event or RgmLogType.Step7To12Event => RgmStepLogRecord.Headers,
        RgmLogType.Event => EventLogRecord.Headers,
        _ => RgmHistogramLogRecord.Headers,
    };

    /// <summary>
    /// Gives the title shown for each type; any value not listed falls back to the enum member's
    /// name through ToString instead of failing.
    /// </summary>
    public static string DisplayName(RgmLogType type) => type switch
    {
        RgmLogType.LoadProfile => "Profil Günlüğü",
        RgmLogType.Voltage => "Gerilim Günlüğü",
        RgmLogType.Current => "Akım Günlüğü",
        RgmLogType.AvgPower => "Ortalama Güç Günlüğü",
        RgmLogType.MaxPower => "Maksimum Güç Günlüğü",
        RgmLogType.MinPower => "Minimum Güç Günlüğü",
        RgmLogType.Thd => "THD Günlüğü",
        RgmLogType.Energy => "Enerji Günlüğü",
        RgmLogType.MaxValuesVoltCurrentFreqUnb => "Maksimum Değerler (V/I/Frekans/Dengesizlik)",
        RgmLogType.MaxValuesPower => "Maksimum Değerler (Güç)",
        RgmLogType.MinValuesVoltCurrentFreqUnb => "Minimum Değerler (V/I/Frekans/Dengesizlik)",
        RgmLogType.MinValuesPower => "Minimum Değerler (Güç)",
        RgmLogType.Step1To6Periodic => "Kademe 1-6 Günlüğü (Periyodik)",
        RgmLogType.Step7To12Periodic => "Kademe 7-12 Günlüğü (Periyodik)",
        RgmLogType.Step1To6Event => "Kademe 1-6 Kaydı (Olay)",
        RgmLogType.Step7To12Event => "Kademe 7-12 Kaydı (Olay)",
        RgmLogType.Event => "Olay Günlüğü",
        RgmLogType.PhaseR => "Histogram — Faz R",
        RgmLogType.PhaseS => "Histogram — Faz S",
        RgmLogType.PhaseT => "Histogram — Faz T",
        RgmLogType.PhaseRSTMin => "Histogram — Faz Min (R,S,T)",
        RgmLogType.PhaseRSTMax => "Histogram — Faz Maks (R,S,T)",
        RgmLogType.PhaseSVCMax => "Histogram — Faz Dengesizlik (Maks-Min)",
        RgmLogType.RDiff => "Histogram — Faz R Değişim",
        RgmLogType.SDiff => "Histogram — Faz S Değişim",
        RgmLogType.TDiff => "Histogram — Faz T Değişim",
        RgmLogType.RSTDiffMin => "Histogram — Faz Değişim Min (R,S,T)",
        _ => type.ToString(),
    };
}
