namespace EvdaZo.Models;

/// <summary>RGM-3C load profile record: band-by-band import energy.</summary>
internal sealed class RgmLoadProfileLogRecord : ILogRecord
{
    public required uint EndTime { get; init; }
    public required uint StartTime { get; init; }
    public required uint Index { get; init; }
    public required float[] Consumption { get; init; }

    public DateTime Timestamp => UnixTime.ToLocal(EndTime);

    public object[] ToRow()
    {
        var row = new List<object> { Timestamp, UnixTime.ToLocal(StartTime), Index };
        foreach (var v in Consumption)
            row.Add(v);
        return row.ToArray();
    }

    public static readonly string[] Headers =
    {
        "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No",
        "Bant 1", "Bant 2", "Bant 3", "Bant 4", "Bant 5",
        "Bant 6", "Bant 7", "Bant 8", "Bant 9", "Bant 10",
    };
}
