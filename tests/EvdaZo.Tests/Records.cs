namespace EvdaZo.Tests;

/// <summary>Raw record buffers as the meter sends them: big-endian 32-bit words.</summary>
internal static class Records
{
    public const uint EndTime = 1_750_000_000;

    /// <summary>A record of <paramref name="registers"/> registers: end time, start time (end less 15 min), index, then in the k-th following 32-bit slot the float k.</summary>
    public static byte[] Filled(int registers, uint index = 7, uint endTime = EndTime)
    {
        // Registers are 16-bit, so two bytes each.
        var buf = new byte[registers * 2];
        Put(buf, 0, endTime);
        Put(buf, 4, endTime - 900);
        Put(buf, 8, index);
        // The loop stops before a partial slot, so with an odd register count the last two bytes
        // stay zero.
        for (int offset = 12, slot = 0; offset + 4 <= buf.Length; offset += 4, slot++)
            Put(buf, offset, BitConverter.ToUInt32(BitConverter.GetBytes((float)slot), 0));
        return buf;
    }

    public static void Put(byte[] buf, int offset, uint value)
    {
        for (int i = 0; i < 4; i++)
            buf[offset + i] = (byte)(value >> (24 - 8 * i));
    }
}
