namespace EvdaZo.Models;

// A parsed log entry. Every record has a device timestamp and a flat row of
// values so it can be written out without knowing the record type.
internal interface ILogRecord
{
    DateTime Timestamp { get; }
    /// <summary>
    /// Values must be in the same order and count as the family's Headers for this record type.
    /// </summary>
    object[] ToRow();
}
