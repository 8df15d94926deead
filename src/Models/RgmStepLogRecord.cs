namespace EvdaZo.Models;

/// <summary>6 consecutive step entries under one header (steps 1-6 or 7-12). Periodic records carry both timestamps.</summary>
internal sealed class RgmStepLogRecord : ILogRecord
{
    public required uint EndTime { get; init; }
    public required uint? StartTime { get; init; }
    public required uint Index { get; init; }
    public required RgmStepEntry[] Steps { get; init; }

    public DateTime Timestamp => UnixTime.ToLocal(EndTime);

    public object[] ToRow()
    {
        var row = new List<object> { Timestamp, StartTime is null ? (object)string.Empty : UnixTime.ToLocal(StartTime.Value), Index };
        foreach (var s in Steps)
            row.AddRange(new object[] { s.Import, s.Export, s.IndActive, s.IndInactive, s.CapActive, s.ActiveEnergyTime, s.ReactiveEnergyTime, s.ApparentTime, s.OverloadTime, s.Index });
        return row.ToArray();
    }

    public static readonly string[] Headers = BuildHeaders();

    private static string[] BuildHeaders()
    {
        var h = new List<string> { "Zaman", "Başlangıç Zamanı", "Kayıt No" };
        for (var i = 1; i <= 6; i++)
        {
            h.Add($"Adım {i} Aktif Çekiş");
            h.Add($"Adım {i} Aktif Verme");
            h.Add($"Adım {i} Endüktif Reaktif");
            h.Add($"Adım {i} Endüktif Olmayan");
            h.Add($"Adım {i} Kapasitif Reaktif");
            h.Add($"Adım {i} Aktif Enerji Çalışma Süresi");
            h.Add($"Adım {i} Reaktif Enerji Çalışma Süresi");
            h.Add($"Adım {i} Görünür Çalışma Süresi");
            h.Add($"Adım {i} Aşırı Yükleme Süresi");
            h.Add($"Adım {i} Kayıt No");
        }
        return h.ToArray();
    }
}
