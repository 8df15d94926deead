namespace EvdaZo.Models;

/// <summary>RGM-3C energy record: ten tariff energies plus per-slot raw energy and reactive totals.</summary>
internal sealed class RgmEnergyLogRecord : ILogRecord
{
    public required uint Time { get; init; }
    public required uint Index { get; init; }
    public required ulong[] Energy { get; init; }
    public required float[] RawEnergy { get; init; }
    public required ulong[] REnergy { get; init; }

    public DateTime Timestamp => UnixTime.ToLocal(Time);

    public object[] ToRow()
    {
        var row = new List<object> { Timestamp, Index };
        foreach (var v in Energy) row.Add(v);
        foreach (var v in RawEnergy) row.Add(v);
        foreach (var v in REnergy) row.Add(v);
        return row.ToArray();
    }

    public static readonly string[] Headers = BuildHeaders();

    private static string[] BuildHeaders()
    {
        var h = new List<string> { "Zaman", "Kayıt No" };
        for (var i = 1; i <= 10; i++) h.Add($"Enerji T{i}");
        for (var i = 1; i <= 10; i++) h.Add($"Ham Enerji T{i}");
        for (var i = 1; i <= 10; i++) h.Add($"Reaktif Enerji T{i}");
        return h.ToArray();
    }
}
