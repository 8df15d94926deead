/*
 * Device families that LogFamilyFactory turns into Multi256 or RGM log families.
 */
using EvdaZo.Models;

namespace EvdaZo.Protocol;

internal enum DeviceFamily
{
    Multi256,
    Rgm,
}
