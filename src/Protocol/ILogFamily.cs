using EvdaZo.Models;

namespace EvdaZo.Protocol;

internal enum DeviceFamily
{
    Multi256,
    Rgm,
}

// A log family describes how one device generation exposes its log types.
internal interface ILogFamily
{
    ushort LogIndexStartAddress { get; }
    ushort LogTimeStartAddress { get; }

    IEnumerable<Enum> AllTypes { get; }

    (ushort, ushort) DataWindow(Enum type);

    int TypeIndex(Enum type);
    string DisplayName(Enum type);
    string[] Headers(Enum type);

    // Parse a single device record from its raw bytes.
    ILogRecord Parse(Enum type, byte[] buf);
}
