/*
 * Holds one temperature interval entry with average, maximum and minimum readings and turns it
 * into a row. Readings are grouped by statistic, so the fixed Headers array lists four channels
 * for each of Ort, Maks and Min.
 */
using System;
using System.Collections.Generic;

namespace EvdaZo.Models
{
    internal sealed class TemperatureLogRecord : ILogRecord
    {
        public required uint EndTime { get; init; }
        public required uint StartTime { get; init; }
        public required uint Index { get; init; }
        public required AvgMaxMin Channels { get; init; }

        public DateTime Timestamp => UnixTime.ToLocal(EndTime);

        /// <summary>
        /// The row matches the 15 headers only when each of Avg, Max and Min yields four floats;
        /// other counts shift every later column.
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
        {
            "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No",
            "Kanal1 Ort", "Kanal2 Ort", "Kanal3 Ort", "Kanal4 Ort",
            "Kanal1 Maks", "Kanal2 Maks", "Kanal3 Maks", "Kanal4 Maks",
            "Kanal1 Min", "Kanal2 Min", "Kanal3 Min", "Kanal4 Min"
        };
    }
}
