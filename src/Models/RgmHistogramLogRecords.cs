namespace EvdaZo.Models;

internal sealed class RgmHistogramLogRecord : ILogRecord
{
    public required uint EndTime { get; init; }
    public required uint StartTime { get; init; }
    public required uint Index { get; init; }
    public required uint[] Histogram { get; init; }   // exactly 44
    public required float BinSize { get; init; }
    public required float MinLoad { get; init; }
    public required uint ZeroCrossIndex { get; init; }
    public ulong? DailyActiveImport { get; init; }

    public DateTime Timestamp => UnixTime.ToLocal(EndTime);

    public object[] ToRow()
    {
        var row = new List<object> { Timestamp, UnixTime.ToLocal(StartTime), Index, BinSize, MinLoad, ZeroCrossIndex };
        row.AddRange(Histogram.Select(h => (object)h));
        row.Add(DailyActiveImport is { } d ? d : "");
        return row.ToArray();
    }

    public static readonly string[] Headers =
        new[] { "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No", "Kova Boyutu (VAr)", "Min Yük (VAr)", "Sıfır Kova İndeksi" }
        .Concat(Enumerable.Range(0, 44).Select(i => $"Kova{i}"))
        .Append("Günlük Aktif İthalat (Wh)")
        .ToArray();
}
