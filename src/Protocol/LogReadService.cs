/*
 * Reads one log type over a time range. It sets a LogRecordReader's time position to the range
 * end, then reads and parses records one at a time until the device returns an empty window, a
 * record older than the range start appears, or a record with index zero has been added.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using EvdaZo.Models;

namespace EvdaZo.Protocol;

internal sealed record LogReadProgress(Enum Type, int RecordsRead);

internal sealed class LogReadService
{
    // Okuma dongusu icin ust sinir.
    private const int SafetyCap = 200_000;

    public List<ILogRecord> ReadRange(ModbusRtuClient modbus, ILogFamily family, Enum type, DateTime rangeStart, DateTime rangeEnd,
        IProgress<LogReadProgress>? progress, CancellationToken ct)
    {
        var reader = new LogRecordReader(modbus, family, type);
        reader.SeekToTime(rangeEnd);

        var records = new List<ILogRecord>();
        // SafetyCap bounds the loop even if none of the stop conditions is met.
        for (int i = 0; i < SafetyCap; i++)
        {
            ct.ThrowIfCancellationRequested();

            byte[]? raw = reader.ReadNext();
            if (raw is null)
                break;

            ILogRecord record = family.Parse(type, raw);
            if (record.Timestamp < rangeStart)
                break;

            records.Add(record);
            progress?.Report(new LogReadProgress(type, records.Count));

            if (LogRecordReader.PeekIndex(raw) == 0)
                break;
        }

        return records;
    }
}
