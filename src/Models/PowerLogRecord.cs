/*
 * Holds one power record with avg, max and min blocks and flattens it for export. Headers are
 * built once from the 19 channel names, suffixing each name with Ort, then Maks, then Min. That
 * mirrors ToRow's order of avg block, max block and min block after the three leading cells.
 */
namespace EvdaZo.Models;

/// <summary>Power record: avg/max/min for P, Q and S channels.</summary>
internal sealed class PowerLogRecord : ILogRecord
{
    private static readonly string[] ChannelNames =
    {
        "P L1", "P L2", "P L3", "P Toplam", "P Toplam(İmp)", "P Toplam(Eks)",
        "Q L1", "Q L2", "Q L3", "Q Toplam", "Q Q1", "Q Q2", "Q Q3", "Q Q4",
        "S L1", "S L2", "S L3", "S Toplam", "S Toplam(İmp)",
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

    /// <summary>
    /// Static initializers run in textual order, so ChannelNames is already set when BuildHeaders
    /// runs here; the result is 3 + 3 × 19 = 60 names, which fits rows whose blocks each hold 19
    /// values.
    /// </summary>
    public static readonly string[] Headers = BuildHeaders();

    private static string[] BuildHeaders()
    {
        var h = new List<string> { "Bitiş Zamanı", "Başlangıç Zamanı", "Kayıt No" };
        h.AddRange(ChannelNames.Select(n => n + " Ort"));
        h.AddRange(ChannelNames.Select(n => n + " Maks"));
        h.AddRange(ChannelNames.Select(n => n + " Min"));
        return h.ToArray();
    }
}
