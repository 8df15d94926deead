/*
 * Decodes raw RGM log blocks into record objects by walking a RegisterCursor through the bytes in
 * a fixed order. Each parse method creates its own cursor, so reads are purely sequential and the
 * order of the reads below is the block layout. Most layouts open with end time, start time and
 * index, while the energy, max/min and step-event layouts skip two registers in the start-time
 * slot. Counting a float or uint as two words, a ulong as four and a ushort as one, each layout's
 * size equals its RgmLogRegisterMap.DataWindow word count.
 */
using EvdaZo.Models;

namespace EvdaZo.Protocol;

internal static class RgmLogRecordParsers
{
    /// <summary>
    /// Reads count floats in order; with a count of 0 it returns an empty array and leaves the
    /// cursor where it was.
    /// </summary>
    private static float[] ReadFloats(RegisterCursor c, int count)
    {
        var values = new float[count];
        for (var i = 0; i < count; i++)
            values[i] = c.ReadFloat();
        return values;
    }

    /// <summary>Reads three blocks of <paramref name="channelCount"/> floats (avg block, max block, min block), the layout used by voltage/current/THD records.</summary>
    private static AvgMaxMin ReadStatMajorTriples(RegisterCursor c, int channelCount)
    {
        var avg = ReadFloats(c, channelCount);
        var max = ReadFloats(c, channelCount);
        var min = ReadFloats(c, channelCount);
        return new AvgMaxMin { Avg = avg, Max = max, Min = min };
    }

    /// <summary>
    /// The header is followed by ten consumption floats: 6 + 10 × 2 = 26 words, the size of the
    /// LoadProfile window.
    /// </summary>
    public static RgmLoadProfileLogRecord ParseLoadProfile(byte[] buf)
    {
        var c = new RegisterCursor(buf);

        var endTime = c.ReadUInt32();
        var startTime = c.ReadUInt32();
        var index = c.ReadUInt32();
        var consumption = ReadFloats(c, 10);

        return new RgmLoadProfileLogRecord { EndTime = endTime, StartTime = startTime, Index = index, Consumption = consumption };
    }

    /// <summary>
    /// Nine channels in three blocks give 27 floats, so the layout takes 6 + 54 = 60 words.
    /// </summary>
    public static RgmVoltageLogRecord ParseVoltage(byte[] buf)
    {
        var c = new RegisterCursor(buf);

        var endTime = c.ReadUInt32();
        var startTime = c.ReadUInt32();
        var index = c.ReadUInt32();

        var channels = ReadStatMajorTriples(c, 9);
        return new RgmVoltageLogRecord { EndTime = endTime, StartTime = startTime, Index = index, Channels = channels };
    }

    public static RgmCurrentLogRecord ParseCurrent(byte[] buf)
    {
        var c = new RegisterCursor(buf);
        var endTime = c.ReadUInt32();
        var startTime = c.ReadUInt32();
        var index = c.ReadUInt32();

        // I1..I3, In = 4 channels; avg, max and min blocks -> 12 floats.
        var channels = ReadStatMajorTriples(c, 4);
        return new RgmCurrentLogRecord { EndTime = endTime, StartTime = startTime, Index = index, Channels = channels };
    }

    /// <summary>
    /// Reads one flat run of 20 values instead of avg/max/min blocks. The same layout serves the
    /// average, maximum and minimum power logs and takes 6 + 40 = 46 words.
    /// </summary>
    public static RgmPowerLogRecord ParsePower(byte[] buf)
    {
        var c = new RegisterCursor(buf);
        var endTime = c.ReadUInt32();
        var startTime = c.ReadUInt32();
        var index = c.ReadUInt32();

        // 20 power channel values.
        var values = ReadFloats(c, 20);
        return new RgmPowerLogRecord { EndTime = endTime, StartTime = startTime, Index = index, Values = values };
    }

    /// <summary>
    /// Eleven channels in three blocks give 33 floats, so the layout takes 6 + 66 = 72 words.
    /// </summary>
    public static RgmThdLogRecord ParseThd(byte[] buf)
    {
        var c = new RegisterCursor(buf);
        var endTime = c.ReadUInt32();
        var startTime = c.ReadUInt32();
        var index = c.ReadUInt32();

        var channels = ReadStatMajorTriples(c, 11);
        return new RgmThdLogRecord { EndTime = endTime, StartTime = startTime, Index = index, Channels = channels };
    }

    /// <summary>
    /// The two skipped registers occupy the start-time slot, which this record does not keep. Then
    /// come ten ulong counters, ten floats and ten more ulongs, in that exact order, and reordering
    /// these reads would shift every later value. The layout takes 6 + 40 + 20 + 40 = 106 words.
    /// </summary>
    public static RgmEnergyLogRecord ParseEnergy(byte[] buf)
    {
        var c = new RegisterCursor(buf);

        var time = c.ReadUInt32();
        c.SkipRegisters(2);
        var index = c.ReadUInt32();

        var energy = new ulong[10];
        var rEnergy = new ulong[10];
        for (var i = 0; i < 10; i++)
        {
            energy[i] = c.ReadUInt64();
        }
        var rawEnergy = ReadFloats(c, 10);
        for (var i = 0; i < 10; i++)
        {
            rEnergy[i] = c.ReadUInt64();
        }

        return new RgmEnergyLogRecord { Time = time, Index = index, Energy = energy, RawEnergy = rawEnergy, REnergy = rEnergy };
    }

    /// <summary>
    /// Each entry is a float value immediately followed by its uint time, so the pairs are
    /// interleaved instead of forming two separate blocks.
    /// </summary>
    private static ValTime[] ReadValTimes(RegisterCursor c, int count)
    {
        var values = new ValTime[count];
        for (var i = 0; i < count; i++)
            values[i] = new ValTime(c.ReadFloat(), c.ReadUInt32());
        return values;
    }

    /// <summary>
    /// Thirteen value-time pairs follow the header, so the layout takes 6 + 13 × 4 = 58 words.
    /// </summary>
    public static RgmMaxMinValuesLogRecord ParseMaxMinValues(byte[] buf)
    {
        var c = new RegisterCursor(buf);
        var time = c.ReadUInt32();
        c.SkipRegisters(2);
        var index = c.ReadUInt32();
        var channels = ReadValTimes(c, 13);
        return new RgmMaxMinValuesLogRecord { Time = time, Index = index, Channels = channels };
    }

    /// <summary>
    /// Twenty value-time pairs give 6 + 20 × 4 = 86 words; the maximum and minimum power logs share
    /// this layout.
    /// </summary>
    public static RgmMaxMinPowerLogRecord ParseMaxMinPower(byte[] buf)
    {
        var c = new RegisterCursor(buf);
        var time = c.ReadUInt32();
        c.SkipRegisters(2);
        var index = c.ReadUInt32();
        var channels = ReadValTimes(c, 20);
        return new RgmMaxMinPowerLogRecord { Time = time, Index = index, Channels = channels };
    }

    /// <summary>
    /// Always reads six entries. Each entry is five floats, four uints and a trailing ushort, or 19
    /// words, so six entries plus the header take 6 + 114 = 120 words, the size of every step
    /// window.
    /// </summary>
    private static RgmStepEntry[] ReadSteps(RegisterCursor c)
    {
        var steps = new RgmStepEntry[6];
        for (var i = 0; i < 6; i++)
        {
            var val = c.ReadFloat();
            var l1 = c.ReadFloat();
            var l2 = c.ReadFloat();
            var l3 = c.ReadFloat();
            var hour = c.ReadFloat();
            var count = c.ReadUInt32();
            var lastUpdate = c.ReadUInt32();
            var rcTimeCounter = c.ReadUInt32();
            var status = c.ReadUInt32();
            var defectStatus = c.ReadUInt16();
            steps[i] = new RgmStepEntry(val, l1, l2, l3, hour, count, lastUpdate, rcTimeCounter, status, defectStatus);
        }
        return steps;
    }

    /// <summary>
    /// The periodic layout keeps the start time; the event variant below reads the same body but
    /// skips that slot and stores null, which the record turns into an empty cell.
    /// </summary>
    public static RgmStepLogRecord ParseStepPeriodic(byte[] buf)
    {
        var c = new RegisterCursor(buf);
        var endTime = c.ReadUInt32();
        var startTime = c.ReadUInt32();
        var index = c.ReadUInt32();
        var steps = ReadSteps(c);
        return new RgmStepLogRecord { EndTime = endTime, StartTime = startTime, Index = index, Steps = steps };
    }

    public static RgmStepLogRecord ParseStepEvent(byte[] buf)
    {
        var c = new RegisterCursor(buf);
        var endTime = c.ReadUInt32();
        c.SkipRegisters(2);
        var index = c.ReadUInt32();
        var steps = ReadSteps(c);
        return new RgmStepLogRecord { EndTime = endTime, StartTime = null, Index = index, Steps = steps };
    }

    public static RgmHistogramLogRecord ParseHistogram(byte[] buf)
    {
        return ParseHistogramCore(buf, hasDailyActiveImport: false);
    }

    public static RgmHistogramLogRecord ParseRstDiffMinHistogram(byte[] buf)
    {
        return ParseHistogramCore(buf, hasDailyActiveImport: true);
    }

    /// <summary>
    /// Reads 44 uint bins, then the bin width, minimum load and zero-cross index. One more ulong is
    /// read only when hasDailyActiveImport is true, so a plain histogram ends at 100 words and
    /// RSTDiffMin at 104.
    /// </summary>
    private static RgmHistogramLogRecord ParseHistogramCore(byte[] buf, bool hasDailyActiveImport)
    {
        var c = new RegisterCursor(buf);

        // EndTime (u32), StartTime (u32), Index (u32).
        var endTime = c.ReadUInt32();
        var startTime = c.ReadUInt32();
        var index = c.ReadUInt32();

        var histogram = new uint[44];
        for (var i = 0; i < 44; i++)
            histogram[i] = c.ReadUInt32();

        var binSize = c.ReadFloat();
        var minLoad = c.ReadFloat();
        var zeroCrossIndex = c.ReadUInt32();
        ulong? dailyActiveImport = hasDailyActiveImport ? c.ReadUInt64() : null;

        return new RgmHistogramLogRecord
        {
            EndTime = endTime,
            StartTime = startTime,
            Index = index,
            Histogram = histogram,
            BinSize = binSize,
            MinLoad = minLoad,
            ZeroCrossIndex = zeroCrossIndex,
            DailyActiveImport = dailyActiveImport,
        };
    }

    /// <summary>
    /// The event layout is shared with LogRecordParsers, so this method only forwards the buffer.
    /// </summary>
    public static EventLogRecord ParseEvent(byte[] buf)
    {
        return LogRecordParsers.ParseEvent(buf);
    }
}
