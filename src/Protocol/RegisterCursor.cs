/*
 * Reads big-endian values from a record buffer in sequence, advancing one position by two bytes
 * per register consumed.
 */
using System;

namespace EvdaZo.Protocol;

/// <summary>
/// Kayit byte dizisini big-endian register degerleri olarak sirayla okur.
/// </summary>
internal sealed class RegisterCursor(byte[] buffer)
{
    private readonly byte[] _buffer = buffer;
    private int _pos;

    public uint ReadUInt32()
    {
        uint value = (uint)(
            (_buffer[_pos] << 24) |
            (_buffer[_pos + 1] << 16) |
            (_buffer[_pos + 2] << 8) |
            _buffer[_pos + 3]);
        _pos += 4;
        return value;
    }

    public ushort ReadUInt16()
    {
        var value = (ushort)((_buffer[_pos] << 8) | _buffer[_pos + 1]);
        _pos += 2;
        return value;
    }

    /// <summary>
    /// GetBytes and ToSingle share the host byte order, so this reinterprets the 32-bit pattern as
    /// an IEEE 754 single.
    /// </summary>
    public float ReadFloat() => BitConverter.ToSingle(BitConverter.GetBytes(ReadUInt32()), 0);

    /// <summary>
    /// C# evaluates operands left to right, so the first register read becomes the top 16 bits:
    /// registers 0, 0, 1, 2 give 0x10002.
    /// </summary>
    public ulong ReadUInt64()
        => ((ulong)ReadUInt16() << 48) | ((ulong)ReadUInt16() << 32) | ((ulong)ReadUInt16() << 16) | ReadUInt16();

    public void SkipRegisters(int count) => _pos += count * 2;
}
