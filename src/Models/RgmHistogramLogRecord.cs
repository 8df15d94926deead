/*
 * Holds one histogram record and flattens it as seven fixed cells (two times, index, bin width,
 * minimum load, zero-cross index, daily import) followed by the bin counts. That matches the 7 +
 * 44 = 51 Headers when the histogram has 44 bins.
 */
namespace EvdaZo.Models;

/// <summary>RGM-3C load-profile histogram (44 bins), used by Faz R/S/T, Faz Min/Maks/Dengesiz, Faz R/S/T Değişim. RSTDiffMin additionally carries DailyActiveImport.</summary>
internal sealed class RgmHistogramLogRecord : ILogRecord
{
    public required uint EndTime { get; init; }
    public required uint StartTime { get; init; }
    public required uint Index { get; init; }
    public required uint[] Histogram { get; init; }
    public required float BinSize { get; init; }
    public required float MinLoad { get; init; }
    public required uint ZeroCrossIndex { get; init; }
    public required ulong? DailyActiveImport { get; init; }

    public DateTime Timestamp => UnixTime.ToLocal(EndTime);

    public object[] ToRow()
    {
        // A missing DailyActiveImport becomes an empty string, so the seventh column stays in
        // place for records that do not carry it. The cast to object is needed because the two
        // arms of the conditional have different types.
        var row = new List<object>
        {
            Timestamp, UnixTime.ToLocal(StartTime), Index, BinSize, MinLoad, ZeroCrossIndex,
            DailyActiveImport is null ? (object)string.Empty : DailyActiveImport.Value,
        };
        foreach (var v in Histogram)
            row.Add(v);
        return row.ToArray();
    }

    public static readonly string[] Headers = BuildHeaders();

    private static string[] BuildHeaders()
    {
        var h = new List<string>
        {
            "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No", "Aralık Genişliği", "Min Yük", "Sıfır Geçiş No", "Günlük Aktif Çekiş",
        };
        for (var i = 1; i <= 44; i++) h.Add($"Aralık {i}");
        return h.ToArray();
    }
}
