/*
 * Wraps one serial port opened as 8 data bits, no parity and one stop bit, and provides
 * whole-frame writes and exact-length reads with an overall deadline. The port opens in the
 * constructor, and both buffers are emptied right away and again on demand. This keeps stale bytes
 * from earlier traffic out of the next reply.
 */
using System.IO.Ports;

namespace EvdaZo.Protocol;

/// <summary>Owns a single serial port with protocol-specific timeouts (200 ms read / 2000 ms write).</summary>
internal sealed class SerialLink : IDisposable
{
    private readonly SerialPort _port;

    public SerialLink(string portName, int baudRate)
    {
        _port = new SerialPort(portName, baudRate, Parity.None, 8, StopBits.One)
        {
            ReadTimeout = 200,
            WriteTimeout = 2000,
        };
        _port.Open();
        _port.DiscardInBuffer();
        _port.DiscardOutBuffer();
    }

    public string PortName => _port.PortName;

    public void DiscardBuffers()
    {
        _port.DiscardInBuffer();
        _port.DiscardOutBuffer();
    }

    public void Write(byte[] frame) => _port.Write(frame, 0, frame.Length);

    /// <summary>Reads exactly <paramref name="count"/> bytes, collecting partial reads until the overall deadline. Throws <see cref="TimeoutException"/> if the deadline passes first.</summary>
    public byte[] ReadExact(int count, int timeoutMs)
    {
        var buf = new byte[count];
        var offset = 0;
        var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
        while (offset < count)
        {
            // ReadTimeout is reset to the time left before every Read, so a run of partial reads
            // cannot together exceed timeoutMs. For example, with 1000 ms, receiving 5 of 8 bytes
            // after 300 ms leaves 700 ms for the last 3.
            var remainingMs = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
            if (remainingMs <= 0)
                throw new TimeoutException($"Beklenen {count} bayt için zaman aşımı (yalnızca {offset} bayt alındı).");
            _port.ReadTimeout = remainingMs;
            try
            {
                // Read may return fewer bytes than requested, hence the loop. A count of 0 never
                // enters it and returns an empty array.
                var n = _port.Read(buf, offset, count - offset);
                offset += n;
            }
            catch (TimeoutException)
            {
                throw new TimeoutException($"Beklenen {count} bayt için zaman aşımı (yalnızca {offset} bayt alındı).");
            }
        }
        return buf;
    }

    public void Dispose()
    {
        // A failure in Close is swallowed so that Dispose still runs and releases the port.
        try { if (_port.IsOpen) _port.Close(); } catch { }
        _port.Dispose();
    }
}
