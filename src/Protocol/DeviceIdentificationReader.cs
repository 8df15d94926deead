/*
 * Reads the device's 16-register identification block in one FC 0x03 request and unpacks it into a
 * DeviceIdentification. The first 32-bit value is split into four bytes, the second is a
 * word-swapped serial number, and the next four become packed versions.
 */
namespace EvdaZo.Protocol;

/// <summary>
/// Cihazin kimlik blogunu okur: 60416'dan baslayan 16 holding register.
/// </summary>
internal static class DeviceIdentificationReader
{
    private const ushort StartAddress = 60416;
    private const ushort RegisterCount = 16;

    public static DeviceIdentification Read(ModbusRtuClient modbus, int timeoutMs = 1500)
    {
        byte[] regs = modbus.ReadHoldingRegisters(StartAddress, RegisterCount, timeoutMs);

        uint vendorOemReg = ReadBE32(regs, 0);
        // Only the serial number has its two registers reversed: bytes 00 01 00 02 at offset 4
        // give 0x00020001, where ReadBE32 would give 0x00010002.
        uint serialNumber = ReadBE32Swapped(regs, 4);
        uint bootVer = ReadBE32(regs, 8);
        uint softwareVer = ReadBE32(regs, 12);
        uint hardwareVer = ReadBE32(regs, 16);
        uint modbusTableVer = ReadBE32(regs, 20);

        // The top byte of the first value is the VendorId that DeviceFamilyDetector switches on;
        // for 0xCA010203 it is 0xCA.
        return new DeviceIdentification(
            VendorId: (byte)(vendorOemReg >> 24),
            ProductSeries: (byte)(vendorOemReg >> 16),
            ModelReserved: (byte)(vendorOemReg >> 8),
            HardwareRevisionByte: (byte)vendorOemReg,
            SerialNumber: serialNumber,
            BootVersion: PackedVersion.FromUInt32(bootVer),
            SoftwareVersion: PackedVersion.FromUInt32(softwareVer),
            HardwareRevision: PackedVersion.FromUInt32(hardwareVer),
            ModbusTableVersion: PackedVersion.FromUInt32(modbusTableVer));
    }

    private static uint ReadBE32(byte[] regs, int byteOffset)
        => (uint)((regs[byteOffset] << 24) | (regs[byteOffset + 1] << 16) | (regs[byteOffset + 2] << 8) | regs[byteOffset + 3]);

    /// <summary>
    /// Kelimeleri yer degistirmis 32-bit deger: ikinci register yuksek,
    /// birinci register dusuk kelimedir.
    /// </summary>
    private static uint ReadBE32Swapped(byte[] regs, int byteOffset)
        => (uint)((regs[byteOffset + 2] << 24) | (regs[byteOffset + 3] << 16) | (regs[byteOffset] << 8) | regs[byteOffset + 1]);
}
