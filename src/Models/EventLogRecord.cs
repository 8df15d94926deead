namespace EvdaZo.Models;

/// <summary>RGM-3C event record: events over a time range, up to three designated channels per index.</summary>
internal sealed class EventLogRecord : ILogRecord
{
    public required uint StartTime { get; init; }
    public required uint EndTime { get; init; }
    public required uint Index { get; init; }
    public required EventLogEntry Event1 { get; init; }
    public required EventLogEntry Event2 { get; init; }
    public required EventLogEntry Event3 { get; init; }

    public DateTime Timestamp => UnixTime.ToLocal(StartTime);

    public object[] ToRow() => new object[]
    {
        Timestamp, UnixTime.ToLocal(EndTime), Index,
        Event1.Id, Event1.Channel,
        Event2.Id, Event2.Channel,
        Event3.Id, Event3.Channel,
    };

    public static readonly string[] Headers =
    {
        "Başlangıç Zamanı", "Bitiş Zamanı", "Kayıt No",
        "Olay 1", "Ölçüm 1", "Olay 2", "Ölçüm 2", "Olay 3", "Ölçüm 3",
    };
}
