/*
 * Holds one max/min power record in which each channel carries a value and the raw time it
 * occurred. ToRow emits the time and index, then value and time for each channel. Headers pairs a
 * Değer and a Zaman name for each RgmPowerLogRecord channel name in that same order.
 */
namespace EvdaZo.Models;

/// <summary>RGM-3C max/min power record: 20 channels, each with a value and the time it occurred.</summary>
internal sealed class RgmMaxMinPowerLogRecord : ILogRecord
{
    public required uint Time { get; init; }
    public required uint Index { get; init; }
    public required ValTime[] Channels { get; init; }

    public DateTime Timestamp => UnixTime.ToLocal(Time);

    public object[] ToRow()
    {
        var row = new List<object> { Timestamp, Index };
        row.AddRange(Channels.SelectMany(c => new object[] { c.Val, c.When }));
        return row.ToArray();
    }

    public static readonly string[] Headers =
        new[] { "Zaman", "Kayıt No" }
        .Concat(RgmPowerLogRecord.ChannelNames.SelectMany(n => new[] { $"{n} Değer", $"{n} Zaman" }))
        .ToArray();
}
