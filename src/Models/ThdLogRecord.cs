/*
 * Holds one THD record with avg, max and min blocks and flattens it as three leading cells
 * followed by each block in turn. Headers are derived from the ten channel names with a
 * percent-suffixed Ort, Maks and Min label, giving 3 + 30 = 33 names. Rows line up with them when
 * each block holds ten values.
 */
namespace EvdaZo.Models;

/// <summary>THD record: avg/max/min for Uln/Ull/I (+In).</summary>
internal sealed class ThdLogRecord : ILogRecord
{
    private static readonly string[] ChannelNames =
    {
        "Uln1", "Uln2", "Uln3", "Ull1", "Ull2", "Ull3", "I1", "I2", "I3", "In",
    };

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

    public static readonly string[] Headers = BuildHeaders();

    private static string[] BuildHeaders()
    {
        var h = new List<string> { "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No" };
        h.AddRange(ChannelNames.Select(n => n + " THD Ort (%)"));
        h.AddRange(ChannelNames.Select(n => n + " THD Maks (%)"));
        h.AddRange(ChannelNames.Select(n => n + " THD Min (%)"));
        return h.ToArray();
    }
}
