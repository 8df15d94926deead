/*
 * Multi256 log types with explicit values 0 through 10, read by Multi256LogFamily.
 */
using EvdaZo.Models;

namespace EvdaZo.Protocol;

internal enum LogType
{
    LoadProfile = 0,
    Voltage     = 1,
    Current     = 2,
    Power       = 3,
    Thd         = 4,
    Temperature = 5,
    Energy15Min = 6,
    Energy1Hour = 7,
    Energy1Day  = 8,
    Event       = 9,
    System      = 10,
}
