/*
 * Builds Modbus RTU request frames for one slave address, sends them over a SerialLink and reads
 * the replies in pieces. Reading a few bytes first lets the code tell an exception reply from a
 * normal one. Exception replies become ModbusExceptionException; in a read, an address, function
 * or CRC mismatch becomes IOException.
 */
using System;
using System.IO;

namespace EvdaZo.Protocol;

/// <summary>
/// Log okumak icin gereken Modbus RTU islevleri: FC 0x03 Read Holding
/// Registers, FC 0x06 Write Single Register, FC 0x10 Write Multiple Registers.
/// </summary>
internal sealed class ModbusRtuClient
{
    private const int CrcLength = 2;

    private readonly SerialLink _link;

    public byte SlaveAddress { get; }

    public ModbusRtuClient(SerialLink link, byte slaveAddress)
    {
        _link = link;
        SlaveAddress = slaveAddress;
    }

    public byte[] ReadHoldingRegisters(ushort startAddress, ushort count, int timeoutMs = 1000)
    {
        var request = new byte[8];
        request[0] = SlaveAddress;
        request[1] = 0x03;
        request[2] = (byte)(startAddress >> 8);
        request[3] = (byte)startAddress;
        request[4] = (byte)(count >> 8);
        request[5] = (byte)count;
        // The CRC is stored low byte first, unlike the big-endian address and count fields.
        WriteCrc(request);

        // Stale bytes left from an earlier exchange would otherwise be read as this reply's
        // header.
        _link.DiscardBuffers();
        _link.Write(request);

        // Yanit basligi 2 byte: slave, fonksiyon.
        byte[] header = _link.ReadExact(2, timeoutMs);

        if (header[0] != SlaveAddress)
            throw new IOException($"Beklenmeyen slave adresi yanıtta: {header[0]} (beklenen {SlaveAddress}).");

        // The high bit of the function byte marks an exception reply: one code byte and two CRC
        // bytes follow, and they are read before throwing.
        if ((header[1] & 0x80) != 0)
        {
            byte[] rest = _link.ReadExact(3, timeoutMs); // exception code + CRC
            throw new ModbusExceptionException(header[1], rest[0]);
        }

        if (header[1] != 0x03)
            throw new IOException($"Beklenmeyen fonksiyon kodu: 0x{header[1]:X2}.");

        byte[] countByte = _link.ReadExact(1, timeoutMs);
        int byteCount = countByte[0];
        // The byte count comes from the reply itself; for 16 registers it is 32, so 34 more bytes
        // are read.
        byte[] payloadAndCrc = _link.ReadExact(byteCount + CrcLength, timeoutMs);

        var frame = new byte[3 + byteCount + CrcLength];
        header.CopyTo(frame, 0);
        countByte.CopyTo(frame, 2);
        payloadAndCrc.CopyTo(frame, 3);

        // The CRC covers slave, function, count and payload; the received CRC is assembled low
        // byte first.
        ushort expected = Crc16Modbus.Compute(frame.AsSpan(0, 3 + byteCount));
        ushort received = (ushort)(frame[3 + byteCount] | (frame[3 + byteCount + 1] << 8));
        if (expected != received)
            throw new IOException("Modbus yanıt CRC hatası.");

        return frame.AsSpan(3, byteCount).ToArray();
    }

    /// <summary>
    /// FC 0x06 Write Single Register. Yanit istegin ilk 6 byte'ini yansitiyorsa true doner.
    /// </summary>
    public bool WriteSingleRegister(ushort address, ushort value, int timeoutMs = 1000)
    {
        var request = new byte[8];
        request[0] = SlaveAddress;
        request[1] = 0x06;
        request[2] = (byte)(address >> 8);
        request[3] = (byte)address;
        request[4] = (byte)(value >> 8);
        request[5] = (byte)value;
        WriteCrc(request);

        _link.DiscardBuffers();
        _link.Write(request);

        // Istisna yaniti 5 byte: slave adr + fonksiyon|0x80 + istisna kodu + 2 byte CRC.
        byte[] resp = _link.ReadExact(5, timeoutMs);

        // An exception reply is exactly five bytes, so reading five first fits both cases; a
        // normal echo is eight bytes, and its last three are read next.
        if ((resp[1] & 0x80) != 0)
            throw new ModbusExceptionException(resp[1], resp[2]);

        resp = resp.Concat(_link.ReadExact(3, timeoutMs)).ToArray();
        // Success means the reply echoes address, function, register and value; the echoed CRC is
        // not compared.
        return resp.AsSpan(0, 6).SequenceEqual(request.AsSpan(0, 6));
    }

    /// <summary>
    /// FC 0x10 Write Multiple Registers.
    /// </summary>
    public void WriteMultipleRegisters(ushort startAddress, ushort[] values, int timeoutMs = 1000)
    {
        int count = values.Length;
        // A 7-byte header, two bytes per value, then the CRC: writing two registers builds a
        // 13-byte frame.
        var request = new byte[7 + (count * 2) + CrcLength];
        request[0] = SlaveAddress;
        request[1] = 0x10;
        request[2] = (byte)(startAddress >> 8);
        request[3] = (byte)startAddress;
        request[4] = (byte)(count >> 8);
        request[5] = (byte)count;
        request[6] = (byte)(count * 2);

        for (int i = 0; i < count; i++)
        {
            request[7 + (i * 2)] = (byte)(values[i] >> 8);
            request[7 + (i * 2) + 1] = (byte)values[i];
        }

        ushort crc = Crc16Modbus.Compute(request.AsSpan(0, request.Length - CrcLength));
        request[^2] = (byte)crc;
        request[^1] = (byte)(crc >> 8);

        _link.DiscardBuffers();
        _link.Write(request);

        // Yanit 8 byte: slave adr + 0x10 + baslangic adr + kayit sayisi + 2 byte CRC;
        // istisna yaniti 5 byte.
        byte[] resp = _link.ReadExact(5, timeoutMs);

        if ((resp[1] & 0x80) != 0)
            throw new ModbusExceptionException(resp[1], resp[2]);

        // The remaining three bytes of the normal 8-byte reply are read and dropped without
        // checking.
        _link.ReadExact(3, timeoutMs);
    }

    /// <summary>
    /// Expects the last two bytes of req to be reserved for the CRC, which is computed over
    /// everything before them.
    /// </summary>
    private static void WriteCrc(byte[] req)
    {
        ushort crc = Crc16Modbus.Compute(req.AsSpan(0, req.Length - CrcLength));
        req[^2] = (byte)crc;
        req[^1] = (byte)(crc >> 8);
    }
}
