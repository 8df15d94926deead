/*
 * Checks that the major part of the table version alone selects a family's register map, and that
 * the detector maps vendor bytes 0xCA and 0xC1 to their families and throws for any other vendor.
 * For example, Multi256 with major 1 reads Voltage times from 7902, while major 0 reads them from
 * 21402.
 */
using EvdaZo.Protocol;

namespace EvdaZo.Tests;

public class MapTests
{
    [Theory]
    [InlineData(DeviceFamily.Multi256, 1, LogType.Voltage, 7902, 10200, 54)]
    [InlineData(DeviceFamily.Multi256, 0, LogType.Voltage, 21402, 25000, 60)]
    [InlineData(DeviceFamily.Multi256, 1, LogType.Power, 7906, 10600, 120)]
    [InlineData(DeviceFamily.Rgm, 2, RgmLogType.RSTDiffMin, 7964, 16400, 104)]
    [InlineData(DeviceFamily.Rgm, 0, RgmLogType.RSTDiffMin, 19774, 0x3F94, 104)]
    public void TableMajorPicksTheMap(object kind, byte major, object type, int timeRegister, int dataAddress, int registers)
    {
        // The minor and patch parts are fixed at 9 to show that only the major part changes the
        // map.
        var family = LogFamilyFactory.Create((DeviceFamily)kind, new PackedVersion(major, 9, 9));

        // Each type's time takes two registers after LogTimeStartAddress. For Rgm major 0, 19774
        // minus 2 × TypeIndex gives the base address.
        Assert.Equal(timeRegister, family.LogTimeStartAddress + family.TypeIndex((Enum)type) * 2);
        Assert.Equal(((ushort)dataAddress, (ushort)registers), family.DataWindow((Enum)type));
    }

    [Fact]
    public void DetectorKnowsBothVendors_AndRefusesAnyOther()
    {
        // The detector reads only the vendor byte, so all other identification fields stay zero or
        // default.
        DeviceIdentification Id(byte vendor) => new(vendor, 0, 0, 0, 0, default, default, default, default);

        Assert.Equal(DeviceFamily.Multi256, DeviceFamilyDetector.Detect(Id(0xCA)));
        Assert.Equal(DeviceFamily.Rgm, DeviceFamilyDetector.Detect(Id(0xC1)));
        var error = Assert.Throws<InvalidOperationException>(() => DeviceFamilyDetector.Detect(Id(0x7F)));
        // The error message names the unknown vendor in hexadecimal.
        Assert.Contains("0x7F", error.Message);
    }
}
