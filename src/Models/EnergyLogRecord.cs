/*
 * Holds one energy log entry as fixed cumulative counters plus pulse counts, and flattens it into
 * a table row whose columns line up with the static Headers array. ToRow emits the timestamp, the
 * index, the ten counters in declaration order and then each pulse counter, so Headers names 2 +
 * 10 + 8 = 20 columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvdaZo.Models
{
    internal sealed class EnergyLogRecord : ILogRecord
    {
        public required uint Time { get; init; }
        public required uint Index { get; init; }
        public required ulong ImpWH { get; init; }
        public required ulong ExpWH { get; init; }
        public required ulong ImpLVARH { get; init; }
        public required ulong ExpLVARH { get; init; }
        public required ulong ExpCVARH { get; init; }
        public required ulong ImpCVARH { get; init; }
        public required ulong ImpVAH { get; init; }
        public required ulong ExpVAH { get; init; }
        public required ulong GenImpWH { get; init; }
        public required ulong GenImpVAH { get; init; }
        /// <summary>
        /// Being required, this is set by the caller's object initializer, so the row length
        /// follows the array supplied: only an eight-element array gives the 20 values Headers
        /// names.
        /// </summary>
        public required uint[] PulseCounter { get; init; } = new uint[8];

        public DateTime Timestamp => UnixTime.ToLocal(Time);

        public object[] ToRow()
        {
            var row = new List<object>
            {
                Timestamp, Index,
                ImpWH, ExpWH, ImpLVARH, ExpLVARH, ExpCVARH, ImpCVARH,
                ImpVAH, ExpVAH, GenImpWH, GenImpVAH
            };
            // Each uint is boxed because the list holds objects; pulse values land after the
            // twelve fixed columns, in array order.
            row.AddRange(PulseCounter.Select(p => (object)p));
            return row.ToArray();
        }

        public static readonly string[] Headers =
        {
            "Zaman", "Kayıt No",
            "Tüketilen Aktif Enerji (Wh)", "Üretilen Aktif Enerji (Wh)",
            "Tüketilen İndüktif Reaktif Enerji (VARh)", "Üretilen İndüktif Reaktif Enerji (VARh)",
            "Üretilen Kapasitif Reaktif Enerji (VARh)", "Tüketilen Kapasitif Reaktif Enerji (VARh)",
            "Tüketilen Görünür Enerji (VAh)", "Üretilen Görünür Enerji (VAh)",
            "Jeneratör Tüketilen Aktif Enerji (Wh)", "Jeneratör Tüketilen Görünür Enerji (VAh)",
            "Puls 1", "Puls 2", "Puls 3", "Puls 4", "Puls 5", "Puls 6", "Puls 7", "Puls 8"
        };
    }
}
