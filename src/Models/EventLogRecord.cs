/*
 * Holds one decoded event-log entry and turns it into a table row whose 13 cells follow the 13
 * Headers names one for one, with the end time as Timestamp and the log type shown as text instead
 * of its number.
 */
using System;

namespace EvdaZo.Models
{
    internal sealed class EventLogRecord : ILogRecord
    {
        public required uint EndTime { get; init; }
        public required uint StartTime { get; init; }
        public required uint Index { get; init; }
        public required float Duration { get; init; }
        public required ushort LogType { get; init; }
        public required ushort Type { get; init; }
        public required uint Source { get; init; }
        public required uint Param1 { get; init; }
        public required uint Param2 { get; init; }
        public required float HighSet { get; init; }
        public required float LowSet { get; init; }
        public required float HighVal { get; init; }
        public required float LowVal { get; init; }
        public required uint AlarmIndex { get; init; }

        public DateTime Timestamp => UnixTime.ToLocal(EndTime);

        /// <summary>
        /// Values 1, 2 and 3 get fixed labels, and any other value becomes a fallback label that
        /// keeps the number; for example 7 becomes "Bilinmeyen (7)", so an unexpected code still
        /// shows instead of failing.
        /// </summary>
        public static string LogTypeName(ushort t) => t switch
        {
            1 => "Alarm Başladı",
            2 => "Alarm Bitti",
            3 => "Olay",
            _ => $"Bilinmeyen ({t})"
        };

        /// <summary>
        /// Both times go through UnixTime.ToLocal, and the thresholds, measured values and alarm
        /// number follow the identifiers in the same order as Headers.
        /// </summary>
        public object[] ToRow() => new object[]
        {
            Timestamp,
            UnixTime.ToLocal(StartTime),
            Index, LogTypeName(LogType), Type, Source, Param1, Param2,
            HighSet, LowSet, HighVal, LowVal, AlarmIndex
        };

        public static readonly string[] Headers =
        {
            "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No", "Kayıt Türü",
            "Tip", "Kaynak", "Param1", "Param2",
            "Üst Eşik", "Alt Eşik", "Üst Değer", "Alt Değer", "Alarm No"
        };
    }
}
