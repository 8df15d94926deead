/*
 * Defines the record shapes for RGM-3C logs, each turning one entry into a row of boxed values
 * beside a static Headers array describing the same columns. Interval records put the end time
 * (also exposed as Timestamp) first and the start time second, then the index and the measured
 * values. Records built on AvgMaxMin emit every average, then every maximum, then every minimum,
 * so the statistics are grouped rather than interleaved per channel. Each Headers array is built
 * in a static initializer from the name array declared above it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdaZo.Models
{
    /// <summary>
    /// Pairs a measured value with the raw time it occurred; When converts that time with
    /// UnixTime.ToLocal on each read.
    /// </summary>
    internal readonly record struct ValTime(float Val, uint Time)
    {
        public DateTime When => UnixTime.ToLocal(Time);
    }

    /// <summary>
    /// Positional record struct: the compiler supplies the properties, value equality and
    /// deconstruction in parameter order.
    /// </summary>
    internal readonly record struct RgmStepEntry(
        float Val, float L1, float L2, float L3, float Hour,
        uint Count, uint LastUpdate, uint RCTimeCounter, uint Status, ushort DefectStatus);

    /// <summary>RGM-3C load profile record: band-by-band import energy.</summary>
    internal sealed class RgmLoadProfileLogRecord : ILogRecord
    {
        public required uint EndTime { get; init; }
        public required uint StartTime { get; init; }
        public required uint Index { get; init; }
        /// <summary>
        /// Row width is 3 plus this array's length; with ten entries it matches the 13 Headers
        /// columns.
        /// </summary>
        public required float[] Consumption { get; init; }

        public DateTime Timestamp => UnixTime.ToLocal(EndTime);

        /// <summary>
        /// Declared before Headers on purpose: static fields initialize in textual order, and
        /// Headers reads this array, so moving it below would pass null to Concat and throw when
        /// the type initializes.
        /// </summary>
        private static readonly string[] ConsumptionNames =
            { "Tüketilen Aktif (Wh)", "Üretilen Aktif (Wh)",
              "Tüketilen İnd. Reaktif (VARh)", "Üretilen İnd. Reaktif (VARh)",
              "Üretilen Kap. Reaktif (VARh)", "Tüketilen Kap. Reaktif (VARh)",
              "Tüketilen Görünür (VAh)", "Üretilen Görünür (VAh)",
              "Jeneratör Tüketilen Aktif (Wh)", "Jeneratör Üretilen Aktif (Wh)" };

        public object[] ToRow()
        {
            // End time comes first as the Timestamp column, start time second, matching the first
            // two header names.
            var row = new List<object> { Timestamp, UnixTime.ToLocal(StartTime), Index };
            foreach (float v in Consumption) row.Add(v);
            return row.ToArray();
        }

        public static readonly string[] Headers =
            new[] { "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No" }
            .Concat(ConsumptionNames).ToArray();
    }

    /// <summary>RGM-3C voltage record: avg/max/min for Uln/Ull/Frequency/Unbalance.</summary>
    internal sealed class RgmVoltageLogRecord : ILogRecord
    {
        public required uint EndTime { get; init; }
        public required uint StartTime { get; init; }
        public required uint Index { get; init; }
        public required AvgMaxMin Channels { get; init; }
        public DateTime Timestamp => UnixTime.ToLocal(EndTime);

        /// <summary>
        /// Nine names, so Headers holds 3 + 9 × 3 = 30 columns; Channels must supply nine values
        /// per statistic for rows to line up.
        /// </summary>
        private static readonly string[] ChannelNames =
            { "Uln1", "Uln2", "Uln3", "Uln4", "Ull1", "Ull2", "Ull3", "Frekans", "Dengesizlik (%)" };

        /// <summary>
        /// Columns run Uln1 Ort … Dengesizlik Ort, then all Maks, then all Min, the same grouping
        /// the Headers suffixes follow.
        /// </summary>
        public object[] ToRow()
        {
            var row = new List<object> { Timestamp, UnixTime.ToLocal(StartTime), Index };
            foreach (float v in Channels.Avg) row.Add(v);
            foreach (float v in Channels.Max) row.Add(v);
            foreach (float v in Channels.Min) row.Add(v);
            return row.ToArray();
        }

        public static readonly string[] Headers =
            new[] { "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No" }
            .Concat(ChannelNames.Select(n => n + " Ort"))
            .Concat(ChannelNames.Select(n => n + " Maks"))
            .Concat(ChannelNames.Select(n => n + " Min"))
            .ToArray();
    }

    /// <summary>RGM-3C current record: avg/max/min for I1..I3 + In.</summary>
    internal sealed class RgmCurrentLogRecord : ILogRecord
    {
        public required uint EndTime { get; init; }
        public required uint StartTime { get; init; }
        public required uint Index { get; init; }
        public required AvgMaxMin Channels { get; init; }
        public DateTime Timestamp => UnixTime.ToLocal(EndTime);

        /// <summary>
        /// Four names give 3 + 4 × 3 = 15 columns, for example I1 Ort, I2 Ort, I3 Ort, In Ort, I1
        /// Maks, and so on.
        /// </summary>
        private static readonly string[] ChannelNames = { "I1", "I2", "I3", "In" };

        public object[] ToRow()
        {
            var row = new List<object> { Timestamp, UnixTime.ToLocal(StartTime), Index };
            foreach (float v in Channels.Avg) row.Add(v);
            foreach (float v in Channels.Max) row.Add(v);
            foreach (float v in Channels.Min) row.Add(v);
            return row.ToArray();
        }

        public static readonly string[] Headers =
            new[] { "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No" }
            .Concat(ChannelNames.Select(n => n + " Ort"))
            .Concat(ChannelNames.Select(n => n + " Maks"))
            .Concat(ChannelNames.Select(n => n + " Min"))
            .ToArray();
    }

    /// <summary>RGM-3C power record: one value per power channel.</summary>
    internal sealed class RgmPowerLogRecord : ILogRecord
    {
        public required uint EndTime { get; init; }
        public required uint StartTime { get; init; }
        public required uint Index { get; init; }
        public required float[] Values { get; init; }
        public DateTime Timestamp => UnixTime.ToLocal(EndTime);

        /// <summary>
        /// Public, unlike the other name arrays; its 20 names make Headers 23 columns, so Values
        /// must hold 20 floats to match.
        /// </summary>
        public static readonly string[] ChannelNames =
        {
            "P L1", "P L2", "P L3", "P Toplam", "P Toplam(İmp)", "P Toplam(Eks)",
            "Q L1", "Q L2", "Q L3", "Q Toplam", "Q Q1", "Q Q2", "Q Q3", "Q Q4",
            "S L1", "S L2", "S L3", "S Toplam", "S Toplam(İmp)", "S Toplam(Eks)"
        };

        public object[] ToRow()
        {
            var row = new List<object> { Timestamp, UnixTime.ToLocal(StartTime), Index };
            // Values are copied as-is; no column is derived from the others.
            foreach (float v in Values) row.Add(v);
            return row.ToArray();
        }

        public static readonly string[] Headers =
            new[] { "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No" }.Concat(ChannelNames).ToArray();
    }

    /// <summary>RGM-3C THD record: avg/max/min for Uln/Ull/I (+In).</summary>
    internal sealed class RgmThdLogRecord : ILogRecord
    {
        public required uint EndTime { get; init; }
        public required uint StartTime { get; init; }
        public required uint Index { get; init; }
        public required AvgMaxMin Channels { get; init; }
        public DateTime Timestamp => UnixTime.ToLocal(EndTime);

        /// <summary>
        /// Eleven names give 3 + 11 × 3 = 36 columns, each header ending in a THD statistic with a
        /// percent unit.
        /// </summary>
        private static readonly string[] ChannelNames =
            { "Uln1", "Uln2", "Uln3", "Uln4", "Ull1", "Ull2", "Ull3", "I1", "I2", "I3", "I4" };

        public object[] ToRow()
        {
            var row = new List<object> { Timestamp, UnixTime.ToLocal(StartTime), Index };
            foreach (float v in Channels.Avg) row.Add(v);
            foreach (float v in Channels.Max) row.Add(v);
            foreach (float v in Channels.Min) row.Add(v);
            return row.ToArray();
        }

        public static readonly string[] Headers =
            new[] { "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No" }
            .Concat(ChannelNames.Select(n => n + " THD Ort (%)"))
            .Concat(ChannelNames.Select(n => n + " THD Maks (%)"))
            .Concat(ChannelNames.Select(n => n + " THD Min (%)"))
            .ToArray();
    }

    /// <summary>RGM-3C energy record: ten tariff energies plus per-slot raw energy and reactive totals.</summary>
    internal sealed class RgmEnergyLogRecord : ILogRecord
    {
        public required uint Time { get; init; }
        public required uint Index { get; init; }
        /// <summary>
        /// Energy, RawEnergy and REnergy each need ten entries in EnergyNames order; the row is
        /// then 2 + 30 = 32 columns.
        /// </summary>
        public required ulong[] Energy { get; init; }
        public required float[] RawEnergy { get; init; }
        public required ulong[] REnergy { get; init; }
        public DateTime Timestamp => UnixTime.ToLocal(Time);

        /// <summary>
        /// Reused three times by Headers, once plain and once with each suffix, so one list labels
        /// all three arrays.
        /// </summary>
        private static readonly string[] EnergyNames =
            { "Tüketilen Aktif (Wh)", "Üretilen Aktif (Wh)",
              "Tüketilen İnd. Reaktif (VARh)", "Üretilen İnd. Reaktif (VARh)",
              "Üretilen Kap. Reaktif (VARh)", "Tüketilen Kap. Reaktif (VARh)",
              "Tüketilen Görünür (VAh)", "Üretilen Görünür (VAh)",
              "Jeneratör Tüketilen Aktif (Wh)", "Jeneratör Üretilen Aktif (Wh)" };

        /// <summary>
        /// Emits the three arrays back to back, so column 2 + k of each block belongs to
        /// EnergyNames[k].
        /// </summary>
        public object[] ToRow()
        {
            var row = new List<object> { Timestamp, Index };
            foreach (ulong v in Energy) row.Add(v);
            foreach (float v in RawEnergy) row.Add(v);
            foreach (ulong v in REnergy) row.Add(v);
            return row.ToArray();
        }

        public static readonly string[] Headers =
            new[] { "Zaman", "Kayıt No" }
            .Concat(EnergyNames)
            .Concat(EnergyNames.Select(n => n + " [Ham]"))
            .Concat(EnergyNames.Select(n => n + " [Resetlenebilir]"))
            .ToArray();
    }

    /// <summary>RGM-3C max/min values record: 13 channels, each with a value and the time it occurred.</summary>
    internal sealed class RgmMaxMinValuesLogRecord : ILogRecord
    {
        public required uint Time { get; init; }
        public required uint Index { get; init; }
        /// <summary>
        /// One ValTime per name in ChannelNames, so thirteen entries are needed for the row to
        /// match Headers.
        /// </summary>
        public required ValTime[] Channels { get; init; }
        public DateTime Timestamp => UnixTime.ToLocal(Time);

        public static readonly string[] ChannelNames =
        {
            "Uln1", "Uln2", "Uln3", "Uln4", "Ull1", "Ull2", "Ull3", "Frekans", "Dengesizlik", "I1", "I2", "I3", "In"
        };

        public object[] ToRow()
        {
            var row = new List<object> { Timestamp, Index };
            // Flattens each channel into a value then its converted time, interleaved per channel:
            // channel 0 fills columns 2 and 3, channel 12 fills 26 and 27, for 28 columns in all.
            row.AddRange(Channels.SelectMany(c => new object[] { c.Val, c.When }));
            return row.ToArray();
        }

        /// <summary>
        /// Built with the same interleaving as ToRow, giving each channel a Değer header followed
        /// by a Zaman header.
        /// </summary>
        public static readonly string[] Headers =
            new[] { "Zaman", "Kayıt No" }
            .Concat(ChannelNames.SelectMany(n => new[] { n + " Değer", n + " Zaman" }))
            .ToArray();
    }
}
