using System;
using EvdaZo.Models;

namespace EvdaZo.Protocol;

/// <summary>
/// Cihazin hangi aileye ait oldugunu VendorId'den belirler. Yalnizca
/// multi256 (0xCA) ve RGM (0xC1) cihazlari desteklenir.
/// </summary>
internal static class DeviceFamilyDetector
{
    /// <summary>
    /// Any VendorId other than 0xCA or 0xC1 throws InvalidOperationException instead of returning a
    /// default family.
    /// </summary>
    public static DeviceFamily Detect(DeviceIdentification info) => info.VendorId switch
    {
        0xCA => DeviceFamily.Multi256,
        0xC1 => DeviceFamily.Rgm,
        _ => throw new InvalidOperationException(
            $"Bilinmeyen cihaz kimliği (VendorId=0x{info.VendorId:X2}) — bu araç sadece multi256 (0xCA) ve RGM (0xC1) cihazlarını destekliyor."),
    };
}
