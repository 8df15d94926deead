namespace EvdaZo.Protocol;

/// <summary>
/// major.minor.patch biçimindeki paketlenmiş versiyon.
/// Firmware bunu major*65536 + minor*256 + patch şeklinde u32 olarak kodluyor.
/// </summary>
internal readonly record struct PackedVersion(byte Major, byte Minor, byte Patch)
{
    public override string ToString() => $"{Major}.{Minor}.{Patch}";

    /// <summary>
    /// The byte casts drop everything above bit 23; for example 0x010203 (66051) gives 1.2.3.
    /// </summary>
    public static PackedVersion FromUInt32(uint v) => new(
        (byte)(v >> 16),
        (byte)(v >> 8),
        (byte)(v & 0xFF));
}

/// <summary>
/// Cihazın başlangıç tanımlama bölgesi.
/// </summary>
internal sealed record DeviceIdentification(
    byte VendorId,
    byte ProductSeries,
    byte ModelReserved,
    byte HardwareRevisionByte,
    uint SerialNumber,
    PackedVersion SoftwareVersion,
    PackedVersion HardwareRevision,
    PackedVersion ModbusTableVersion,
    PackedVersion BootVersion)
{
    /// <summary>İlk dört kimlik baytının onaltılık gösterimi.</summary>
    public string VendorIdHex => $"{VendorId:X2}{ProductSeries:X2}{ModelReserved:X2}{HardwareRevisionByte:X2}";
}
