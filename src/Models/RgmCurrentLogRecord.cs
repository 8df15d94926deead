namespace EvdaZo.Models;

/// <summary>RGM-3C current record: avg/max/min for I1..I3 + In.</summary>
internal sealed class RgmCurrentLogRecord : ILogRecord
{
    public required uint EndTime { get; init; }
    public required uint StartTime { get; init; }
    public required uint Index { get; init; }
    public required AvgMaxMin Channels { get; init; }

    public DateTime Timestamp => UnixTime.ToLocal(EndTime);

    public object[] ToRow()
    {
        var row = new List<object> { Timestamp, UnixTime.ToLocal(StartTime), Index };
        foreach (var v in Channels.Avg) row.Add(v);
        foreach (var v in Channels.Max) row.Add(v);
        foreach (var v in Channels.Min) row.Add(v);
        return row.ToArray();
    }

    public static readonly string[] Headers =
    {
        "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No",
        "I1 Ort", "I2 Ort", "I3 Ort", "In Ort", "I1 Maks", "I2 Maks", "I3 Maks", "In Maks", "I1 Min", "I2 Min", "I3 Min", "In Min",
    };
}
