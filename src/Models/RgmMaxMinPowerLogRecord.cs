namespace EvdaZo.Models;

/// <summary>RGM-3C max/min power record: 20 channels, each with a value and the time it occurred.</summary>
internal sealed class RgmMaxMinPowerLogRecord : ILogRecord
{
    private static readonly string[] ChannelNames =
    {
        "P L1", "P L2", "P L3", "P Toplam", "P Toplam(İmp)", "P Toplam(Eks)",
        "Q L1", "Q L2", "Q L3", "Q Toplam", "Q Q1", "Q Q2", "Q Q3", "Q Q4",
        "S L1", "S L2", "S L3", "S Toplam", "S Toplam(İmp)",
    };

    public required uint Time { get; init; }
    public required uint Index { get; init; }
    public required ValTime[] Channels { get; init; }

    public DateTime Timestamp => UnixTime.ToLocal(Time);

    public object[] ToRow()
    {
        var row = new List<object> { Timestamp, Index };
        foreach (var c in Channels)
        {
            row.Add(c.Value);
            row.Add(UnixTime.ToLocal(c.Time));
        }
        return row.ToArray();
    }

    public static readonly string[] Headers = BuildHeaders();

    private static string[] BuildHeaders()
    {
        var h = new List<string> { "Zaman", "Kayıt No" };
        foreach (var name in ChannelNames)
        {
            h.Add(name + " Değer");
            h.Add(name + " Zamanı");
        }
        return h.ToArray();
    }
}
