/*
 * Parses Records.Filled buffers, where slot k holds the float k, and checks where each field
 * lands. The cases cover Multi256's interleaved channel triples on both maps, Rgm's block layout,
 * and energy and event offsets. They also cover step records without a start time and which
 * histogram types carry daily import. The parameterised test runs every type of both families
 * under majors 0 and 1.
 */
using EvdaZo.Models;
using EvdaZo.Protocol;

namespace EvdaZo.Tests;

public class ParsingTests
{
    /// <summary>
    /// This is a cross product: each family crossed with majors 0 and 1, crossed with every type
    /// that map lists.
    /// </summary>
    public static IEnumerable<object[]> AllTypesOfAllMaps()
        => from family in new[] { DeviceFamily.Multi256, DeviceFamily.Rgm }
           from major in new byte[] { 0, 1 }
           from Enum type in LogFamilyFactory.Create(family, new PackedVersion(major, 0, 0)).AllTypes
           select new object[] { family, major, type };

    [Theory]
    [MemberData(nameof(AllTypesOfAllMaps))]
    public void EveryType_ParsesItsWindow_AndFillsEveryHeaderColumn(object familyKind, byte major, Enum type)
    {
        var family = LogFamilyFactory.Create((DeviceFamily)familyKind, new PackedVersion(major, 0, 0));
        // The buffer is exactly as long as the type's data window, with index 7 and end time
        // EndTime.
        var record = family.Parse(type, Records.Filled(family.DataWindow(type).RegisterCount));

        // Every header column must get a value, so a parser that leaves out a field fails here.
        Assert.Equal(family.Headers(type).Length, record.ToRow().Length);
        Assert.Equal(UnixTime.ToLocal(Records.EndTime), record.Timestamp);
    }

    [Fact]
    public void ChannelTriples_Multi256InterleavesAndSkipsTheReservedChannelOnTheOldMapOnly_RgmReadsBlocks()
    {
        // The old map interleaves average, maximum and minimum for each channel and skips slots 9
        // to 11. Channel 7 therefore averages slot 24, its maximum is slot 25 and its minimum is
        // slot 26.
        var oldMap = LogRecordParsers.ParseVoltage(Records.Filled(60), fenrazoMap: false).Channels;
        Assert.Equal(new float[] { 0, 3, 6, 12, 15, 18, 21, 24 }, oldMap.Avg);
        Assert.Equal(1f, oldMap.Max[0]);
        Assert.Equal(26f, oldMap.Min[7]);

        // On the newer map, the four current channels follow one another with no gap: averages 0,
        // 3, 6, 9.
        var fenrazo = LogRecordParsers.ParseCurrent(Records.Filled(30), fenrazoMap: true).Channels;
        Assert.Equal(new float[] { 0, 3, 6, 9 }, fenrazo.Avg);

        // Rgm reads blocks of nine: averages in slots 0 to 8, maximums from slot 9, and minimums
        // in slots 18 to 26.
        var rgm = RgmLogRecordParsers.ParseVoltage(Records.Filled(60)).Channels;
        Assert.Equal(Enumerable.Range(0, 9).Select(i => (float)i), rgm.Avg);
        Assert.Equal(9f, rgm.Max[0]);
        Assert.Equal(26f, rgm.Min[8]);
    }

    [Fact]
    public void EnergyAndEvent_FieldsLandAtTheirOffsets()
    {
        // A 124-byte energy record. The 64-bit import counter is made of the high word at offset
        // 12 and the low word at offset 16, giving (1 << 32) | 2. The eighth pulse counter sits at
        // offset 120.
        var buf = new byte[124];
        Records.Put(buf, 0, Records.EndTime);
        Records.Put(buf, 8, 42);
        Records.Put(buf, 12, 1);          // ImpWH high word
        Records.Put(buf, 16, 2);          // ImpWH low word
        Records.Put(buf, 120, 99);        // last pulse counter
        var energy = LogRecordParsers.ParseEnergy(buf);
        Assert.Equal((42u, (1UL << 32) | 2, 99u), (energy.Index, energy.ImpWH, energy.PulseCounter[7]));

        var ev = new byte[52];
        Records.Put(ev, 8, 5);
        // The high 16 bits hold the log type and the low 16 bits hold the event type.
        Records.Put(ev, 16, 0x0002_0007); // log type 2, type 7
        Records.Put(ev, 20, 11);          // source
        Records.Put(ev, 48, 13);          // alarm index
        var record = LogRecordParsers.ParseEvent(ev);
        Assert.Equal((5u, (ushort)2, (ushort)7, 11u, 13u), (record.Index, record.LogType, record.Type, record.Source, record.AlarmIndex));
        // Column 3 shows the text for log type 2 with type 7.
        Assert.Equal("Alarm Bitti", record.ToRow()[3]);

        // Rgm raw energy starts at slot 20 and runs on consecutively, so item 9 is slot 29.
        var rgmEnergy = RgmLogRecordParsers.ParseEnergy(Records.Filled(106));
        Assert.Equal((20f, 29f), (rgmEnergy.RawEnergy[0], rgmEnergy.RawEnergy[9]));
    }

    [Fact]
    public void StepEventHasNoStartTime_AndOnlyRstDiffMinHistogramCarriesDailyImport()
    {
        var family = LogFamilyFactory.Create(DeviceFamily.Rgm, new PackedVersion(0, 0, 0));
        var periodic = (RgmStepLogRecord)family.Parse(RgmLogType.Step1To6Periodic, Records.Filled(120));
        var stepEvent = (RgmStepLogRecord)family.Parse(RgmLogType.Step7To12Event, Records.Filled(120));
        // The periodic step record reads its start time from offset 4, which is EndTime - 900. The
        // event variant has no start time and writes an empty cell in its place.
        Assert.Equal(Records.EndTime - 900, periodic.StartTime);
        Assert.Null(stepEvent.StartTime);
        Assert.Equal("", stepEvent.ToRow()[1]);

        // Only the types from PhaseR onward are histograms.
        foreach (var type in family.AllTypes.Cast<RgmLogType>().Where(t => t >= RgmLogType.PhaseR))
        {
            var histogram = (RgmHistogramLogRecord)family.Parse(type, Records.Filled(family.DataWindow(type).RegisterCount));
            // Of those, only RSTDiffMin carries the daily active import.
            Assert.Equal(type == RgmLogType.RSTDiffMin, histogram.DailyActiveImport is not null);
        }
    }
}
