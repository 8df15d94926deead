namespace EvdaZo.Models;

/// <summary>RGM-3C max/min values record: 13 channels, each with a value and the time it occurred.</summary>
internal sealed class RgmMaxMinValuesLogRecord : ILogRecord
{
    private static readonly string[] ChannelNames =
    {
        "Uln1", "Uln2", "Uln3", "Ull1", "Ull2", "Ull3", "I1", "I2", "I3", "In", "P", "Q", "S",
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
