/*
 * Holds one voltage record and flattens it as end time, start time and index, followed by the avg,
 * max and min blocks. The fixed Headers list eight channels per block (Uln1-3, Ull1-3, frequency,
 * unbalance), giving 3 + 24 = 27 names. Each block must therefore hold eight values for the cells
 * to line up.
 */
namespace EvdaZo.Models;

/// <summary>Voltage record: avg/max/min for Uln/Ull/Frequency/Unbalance.</summary>
internal sealed class VoltageLogRecord : ILogRecord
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
        "Uln1 Ort", "Uln2 Ort", "Uln3 Ort", "Ull1 Ort", "Ull2 Ort", "Ull3 Ort", "Frekans Ort", "Dengesizlik Ort (%)",
        "Uln1 Maks", "Uln2 Maks", "Uln3 Maks", "Ull1 Maks", "Ull2 Maks", "Ull3 Maks", "Frekans Maks", "Dengesizlik Maks (%)",
        "Uln1 Min", "Uln2 Min", "Uln3 Min", "Ull1 Min", "Ull2 Min", "Ull3 Min", "Frekans Min", "Dengesizlik Min (%)",
    };
}
