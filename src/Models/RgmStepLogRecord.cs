/*
 * Holds six step entries and flattens them as three leading cells plus ten cells per step,
 * matching the 3 + 6 × 10 = 63 Headers.
 */
namespace EvdaZo.Models;

/// <summary>6 consecutive step entries under one header (steps 1-6 or 7-12). Periodic records carry both timestamps.</summary>
internal sealed class RgmStepLogRecord : ILogRecord
{
    public required uint EndTime { get; init; }
    public uint? StartTime { get; init; }
    public required uint Index { get; init; }
    public required RgmStepEntry[] Steps { get; init; }

    public DateTime Timestamp => UnixTime.ToLocal(EndTime);

    public object[] ToRow()
    {
        // Event records carry no start time, so StartTime is null and its cell becomes an empty
        // string instead of being dropped; this keeps every later column aligned with Headers.
        var row = new List<object> { Timestamp, StartTime is { } st ? UnixTime.ToLocal(st) : (object)"" , Index };
        row.AddRange(Steps.SelectMany(s => new object[]
        {
            s.Val, s.L1, s.L2, s.L3, s.Hour, s.Count, s.LastUpdate, s.RCTimeCounter, s.Status, s.DefectStatus,
        }));
        return row.ToArray();
    }

    /// <summary>
    /// The header numbers always run from 1 to 6, even for the steps 7-12 logs, because all four
    /// step log types share this one header list.
    /// </summary>
    public static readonly string[] Headers =
        new[] { "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No" }
        .Concat(Enumerable.Range(1, 6).SelectMany(i => new[]
        {
            $"Kademe{i} Değer",
            $"Kademe{i} L1", $"Kademe{i} L2", $"Kademe{i} L3",
            $"Kademe{i} Saat", $"Kademe{i} Sayaç",
            $"Kademe{i} SonGüncelleme(?)", $"Kademe{i} RCSayacı(?)",
            $"Kademe{i} Durum(?)", $"Kademe{i} ArızaDurumu(?)",
        }))
        .ToArray();
}
