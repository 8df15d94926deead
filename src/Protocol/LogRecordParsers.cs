/*
 * Turns the raw bytes of one multi256 log window into typed record models. Every parser walks the
 * buffer once with a RegisterCursor, so the order of reads in each method is the wire order. Most
 * layouts start with end time, start time and index, then per-channel average, maximum and minimum
 * float triples; energy and event records have their own fixed fields. The register totals of each
 * layout, counting reserved blocks, equal the window sizes in LogRegisterMap.
 */
using System;
using EvdaZo.Models;

namespace EvdaZo.Protocol;

/// <summary>
/// multi256 log kayitlarinin ham byte'larini kayit modellerine cevirir.
/// </summary>
internal static class LogRecordParsers
{
    public const int ReservedChannelRegisters = 6;
    /// <summary>
    /// The pattern binds as type is (Voltage or Current), so this is true only for those two types
    /// and only when fenrazoMap is false.
    /// </summary>
    public static bool HasReservedChannel(LogType type, bool fenrazoMap) => !fenrazoMap && type is LogType.Voltage or LogType.Current;

    /// <summary>
    /// Her kanal icin Avg/Max/Min float uclusunu okur; <paramref name="reservedChannelAfter"/>
    /// kanalindan sonra yedek registerlari atlar.
    /// </summary>
    private static AvgMaxMin ReadChannelTriples(RegisterCursor cursor, int channelCount, int reservedChannelAfter = -1)
    {
        var avg = new float[channelCount];
        var max = new float[channelCount];
        var min = new float[channelCount];

        // Each channel uses six registers: three floats of two registers each.
        for (int c = 0; c < channelCount; c++)
        {
            avg[c] = cursor.ReadFloat();
            max[c] = cursor.ReadFloat();
            min[c] = cursor.ReadFloat();

            // With reservedChannelAfter = 2 the skip happens after the third channel; the default
            // of -1 never matches c, so nothing is skipped.
            if (c == reservedChannelAfter)
                cursor.SkipRegisters(ReservedChannelRegisters);
        }

        return new AvgMaxMin { Avg = avg, Max = max, Min = min };
    }

    public static VoltageLogRecord ParseVoltage(byte[] buf, bool fenrazoMap)
    {
        var cursor = new RegisterCursor(buf);

        uint endTime = cursor.ReadUInt32();
        uint startTime = cursor.ReadUInt32();
        uint index = cursor.ReadUInt32();

        // Layout check: 6 header registers + 8 × 6 channel registers + 6 reserved = 60, the
        // Voltage window size; with fenrazoMap set, only 54 registers are read.
        AvgMaxMin channels = ReadChannelTriples(cursor, 8, HasReservedChannel(LogType.Voltage, fenrazoMap) ? 2 : -1);

        return new VoltageLogRecord { EndTime = endTime, StartTime = startTime, Index = index, Channels = channels };
    }

    public static CurrentLogRecord ParseCurrent(byte[] buf, bool fenrazoMap)
    {
        var cursor = new RegisterCursor(buf);

        uint endTime = cursor.ReadUInt32();
        uint startTime = cursor.ReadUInt32();
        uint index = cursor.ReadUInt32();

        // Same shape with four channels: 6 + 4 × 6 + 6 = 36 registers, the Current window size.
        AvgMaxMin channels = ReadChannelTriples(cursor, 4, HasReservedChannel(LogType.Current, fenrazoMap) ? 2 : -1);

        return new CurrentLogRecord { EndTime = endTime, StartTime = startTime, Index = index, Channels = channels };
    }

    public static PowerLogRecord ParsePower(byte[] buf)
    {
        var cursor = new RegisterCursor(buf);

        uint endTime = cursor.ReadUInt32();
        uint startTime = cursor.ReadUInt32();
        uint index = cursor.ReadUInt32();

        // 6 + 19 × 6 = 120 registers, with no reserved block.
        AvgMaxMin channels = ReadChannelTriples(cursor, 19);

        return new PowerLogRecord { EndTime = endTime, StartTime = startTime, Index = index, Channels = channels };
    }

    public static ThdLogRecord ParseThd(byte[] buf)
    {
        var cursor = new RegisterCursor(buf);

        uint endTime = cursor.ReadUInt32();
        uint startTime = cursor.ReadUInt32();
        uint index = cursor.ReadUInt32();

        // 6 + 10 × 6 = 66 registers.
        AvgMaxMin channels = ReadChannelTriples(cursor, 10);

        return new ThdLogRecord { EndTime = endTime, StartTime = startTime, Index = index, Channels = channels };
    }

    public static TemperatureLogRecord ParseTemperature(byte[] buf)
    {
        var cursor = new RegisterCursor(buf);

        uint endTime = cursor.ReadUInt32();
        uint startTime = cursor.ReadUInt32();
        uint index = cursor.ReadUInt32();

        // 6 + 4 × 6 = 30 registers.
        AvgMaxMin channels = ReadChannelTriples(cursor, 4);

        return new TemperatureLogRecord { EndTime = endTime, StartTime = startTime, Index = index, Channels = channels };
    }

    /// <summary>
    /// Profil ve 15 dakikalik / 1 saatlik / 1 gunluk enerji kayitlari ayni
    /// yapiyi paylasiyor.
    /// </summary>
    public static EnergyLogRecord ParseEnergy(byte[] buf)
    {
        var cursor = new RegisterCursor(buf);

        // Energy records have a single timestamp. The two registers after it are skipped so the
        // index still starts at byte 8, where LogRecordReader.PeekIndex reads it.
        uint time = cursor.ReadUInt32();
        cursor.SkipRegisters(2);
        uint index = cursor.ReadUInt32();

        // Ten 64-bit counters of four registers each, in this fixed order, then eight 32-bit pulse
        // counters, giving 6 + 40 + 16 = 62 registers.
        ulong impW = cursor.ReadUInt64();
        ulong expW = cursor.ReadUInt64();
        ulong impLVarh = cursor.ReadUInt64();
        ulong expLVarh = cursor.ReadUInt64();
        ulong expCVarh = cursor.ReadUInt64();
        ulong impCVarh = cursor.ReadUInt64();
        ulong impVAh = cursor.ReadUInt64();
        ulong expVAh = cursor.ReadUInt64();
        ulong genImpW = cursor.ReadUInt64();
        ulong genImpVAh = cursor.ReadUInt64();

        var pulse = new uint[8];
        for (int i = 0; i < 8; i++)
            pulse[i] = cursor.ReadUInt32();

        return new EnergyLogRecord
        {
            Time = time,
            Index = index,
            ImpWH = impW,
            ExpWH = expW,
            ImpLVARH = impLVarh,
            ExpLVARH = expLVarh,
            ExpCVARH = expCVarh,
            ImpCVARH = impCVarh,
            ImpVAH = impVAh,
            ExpVAH = expVAh,
            GenImpWH = genImpW,
            GenImpVAH = genImpVAh,
            PulseCounter = pulse,
        };
    }

    /// <summary>
    /// Olay ve sistem kayitlari ayni yapiyi paylasiyor.
    /// </summary>
    public static EventLogRecord ParseEvent(byte[] buf)
    {
        // 26 registers in all: the 6-register header, a float duration, two 16-bit type fields,
        // three 32-bit values, four float limits and a 32-bit alarm index.
        var cursor = new RegisterCursor(buf);

        uint endTime = cursor.ReadUInt32();
        uint startTime = cursor.ReadUInt32();
        uint index = cursor.ReadUInt32();

        // Order matters: each ReadUInt16 consumes one register, and swapping any two reads shifts
        // every later field.
        float duration = cursor.ReadFloat();
        ushort logType = cursor.ReadUInt16();
        ushort type = cursor.ReadUInt16();
        uint source = cursor.ReadUInt32();
        uint param1 = cursor.ReadUInt32();
        uint param2 = cursor.ReadUInt32();

        float highSet = cursor.ReadFloat();
        float lowSet = cursor.ReadFloat();
        float highVal = cursor.ReadFloat();
        float lowVal = cursor.ReadFloat();

        uint alarm = cursor.ReadUInt32();

        return new EventLogRecord
        {
            EndTime = endTime,
            StartTime = startTime,
            Index = index,
            Duration = duration,
            LogType = logType,
            Type = type,
            Source = source,
            Param1 = param1,
            Param2 = param2,
            HighSet = highSet,
            LowSet = lowSet,
            HighVal = highVal,
            LowVal = lowVal,
            AlarmIndex = alarm,
        };
    }
}
