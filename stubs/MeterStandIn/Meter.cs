// Stand-in for the power-analyser meter (a device, not rebuilt): a Modbus RTU slave on its end of
// a socat pseudo-terminal pair. It answers the identification block, the seek by time, and the log
// data window, the way EvdaZo reads them; every data address holds the same made-up log.
using System.IO.Ports;

namespace MeterStandIn;

public sealed class Meter
{
    private const ushort IdentificationAddress = 60416;

    public byte Slave { get; set; } = 1;
    public byte Vendor { get; set; } = 0xCA;
    public byte[] IdBytes { get; set; } = { 0x01, 0x02, 0x03 };
    public uint SerialNumber { get; set; } = 12345678;
    public string BootVersion { get; set; } = "1.0.0";
    public string SoftwareVersion { get; set; } = "2.3.4";
    public string HardwareVersion { get; set; } = "1.1.0";
    public string TableVersion { get; set; } = "0.0.0";
    public int Records { get; set; } = 200;
    public int IntervalMinutes { get; set; } = 15;

    /// <summary>End time of the newest record: the local wall clock in seconds since 1970 when the meter started.</summary>
    public uint Newest { get; set; } = (uint)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;

    private uint _seekTime = uint.MaxValue;
    private bool _busy;
    private readonly Dictionary<int, int> _nextIndex = new();

    private uint Step => (uint)IntervalMinutes * 60;

    public static Meter FromArgs(string[] args, out string port)
    {
        var meter = new Meter();
        port = "/tmp/evdazo-meter";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            string value = args[i + 1];
            switch (args[i])
            {
                case "--port": port = value; break;
                case "--slave": meter.Slave = byte.Parse(value); break;
                case "--vendor": meter.Vendor = Convert.ToByte(value, 16); break;
                case "--id": meter.IdBytes = Enumerable.Range(0, 3).Select(b => Convert.ToByte(value.Substring(b * 2, 2), 16)).ToArray(); break;
                case "--serial": meter.SerialNumber = uint.Parse(value); break;
                case "--boot": meter.BootVersion = value; break;
                case "--software": meter.SoftwareVersion = value; break;
                case "--hardware": meter.HardwareVersion = value; break;
                case "--table": meter.TableVersion = value; break;
                case "--records": meter.Records = int.Parse(value); break;
                case "--interval": meter.IntervalMinutes = int.Parse(value); break;
                default: throw new ArgumentException("Unknown option " + args[i]);
            }
        }
        return meter;
    }

    public static void Main(string[] args)
    {
        var meter = FromArgs(args, out string port);
        using var serial = new SerialPort(port, 115200);
        serial.Open();
        Console.WriteLine($"Meter stand-in on {port}: slave {meter.Slave}, vendor 0x{meter.Vendor:X2}, table {meter.TableVersion}.");
        meter.Serve(serial);
    }

    /// <summary>Answers frames until the port closes. A frame ends when its function code's length is in; a pause drops a partial one.</summary>
    public void Serve(SerialPort serial)
    {
        serial.ReadTimeout = 100;
        var frame = new List<byte>();
        while (serial.IsOpen)
        {
            try
            {
                frame.Add((byte)serial.ReadByte());
            }
            catch (TimeoutException)
            {
                frame.Clear();
                continue;
            }
            catch (Exception) when (!serial.IsOpen)
            {
                return;
            }
            int length = frame.Count < 7 || frame[1] != 0x10 ? 8 : 9 + frame[6];
            if (frame.Count < length)
                continue;
            var answer = Answer(frame.ToArray());
            frame.Clear();
            if (answer is not null)
                serial.Write(answer, 0, answer.Length);
        }
    }

    /// <summary>The answer to one request frame, or null when it is not for this slave or its CRC is wrong.</summary>
    public byte[]? Answer(byte[] request)
    {
        int crc = Crc(request, request.Length - 2);
        if (request[0] != Slave || request[^2] != (byte)crc || request[^1] != (byte)(crc >> 8))
            return null;
        byte function = request[1];
        int address = (request[2] << 8) | request[3];
        int count = (request[4] << 8) | request[5];

        byte[] body;
        if (function == 0x03 && address == IdentificationAddress && count == 16)
            body = ReadAnswer(Identification());
        else if (function == 0x03 && _busy)
        {
            _busy = false;
            body = new byte[] { Slave, 0x83, 0x06 };
        }
        else if (function == 0x03)
            body = ReadAnswer(DataWindow(address, count * 2));
        else if (function == 0x10 && count == 2)
        {
            _seekTime = BigEndian(request, 7);
            _busy = true;
            _nextIndex.Clear();
            body = request.Take(6).ToArray();
        }
        else
            body = new byte[] { Slave, (byte)(function | 0x80), 0x01 };

        crc = Crc(body, body.Length);
        return body.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
    }

    private byte[] ReadAnswer(byte[] data) => new[] { Slave, (byte)0x03, (byte)data.Length }.Concat(data).ToArray();

    private byte[] Identification()
    {
        var data = new byte[32];
        data[0] = Vendor;
        IdBytes.CopyTo(data, 1);
        PutBigEndian(data, 4, (SerialNumber << 16) | (SerialNumber >> 16));
        PutBigEndian(data, 8, Packed(BootVersion));
        PutBigEndian(data, 12, Packed(SoftwareVersion));
        PutBigEndian(data, 16, Packed(HardwareVersion));
        PutBigEndian(data, 20, Packed(TableVersion));
        return data;
    }

    /// <summary>
    /// After a seek, the newest record at or before the seek time, then each older one; past the
    /// oldest (index 0), all 0xFF. A record: end time, start time, index, then floats index + slot/100.
    /// </summary>
    private byte[] DataWindow(int address, int length)
    {
        if (!_nextIndex.TryGetValue(address, out int index))
        {
            long behind = _seekTime >= Newest ? 0 : (Newest - _seekTime + Step - 1) / Step;
            index = (int)Math.Max(-1, Records - 1 - behind);
        }
        _nextIndex[address] = Math.Max(-1, index - 1);

        var data = Enumerable.Repeat((byte)0xFF, length).ToArray();
        if (index < 0)
            return data;
        uint end = Newest - (uint)(Records - 1 - index) * Step;
        PutBigEndian(data, 0, end);
        PutBigEndian(data, 4, end - Step);
        PutBigEndian(data, 8, (uint)index);
        for (int offset = 12, slot = 0; offset < length; offset += 4, slot++)
        {
            var value = BitConverter.GetBytes(index + slot / 100f).Reverse().ToArray();
            Array.Copy(value, 0, data, offset, Math.Min(4, length - offset));
        }
        return data;
    }

    private static uint Packed(string version)
    {
        var parts = version.Split('.').Select(uint.Parse).ToArray();
        return (parts[0] << 16) | (parts[1] << 8) | parts[2];
    }

    private static uint BigEndian(byte[] data, int offset)
        => (uint)((data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3]);

    private static void PutBigEndian(byte[] data, int offset, uint value)
    {
        for (int i = 0; i < 4; i++)
            data[offset + i] = (byte)(value >> (24 - 8 * i));
    }

    /// <summary>Modbus CRC-16 (polynomial 0xA001, start 0xFFFF), sent low byte first.</summary>
    private static int Crc(byte[] data, int length)
    {
        int crc = 0xFFFF;
        for (int i = 0; i < length; i++)
        {
            crc ^= data[i];
            for (int bit = 0; bit < 8; bit++)
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
        }
        return crc;
    }
}
