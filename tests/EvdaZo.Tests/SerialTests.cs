/*
 * The tests run the program's serial and Modbus code against the Meter class over a socat
 * pseudo-terminal pair created in a temporary folder. The program end is opened through
 * SerialLink. The device end is a SerialPort that Meter.Serve answers on a background thread.
 * Tests cover identification, ranged log reads past the busy reply, exception replies,
 * cancellation from ReportForm, wrong slave addresses and bad CRCs. Dispose closes both ends
 * before stopping socat and deleting the folder.
 */
using System.Diagnostics;
using System.IO.Ports;
using System.Windows.Forms;
using EvdaZo.Models;
using EvdaZo.Protocol;
using MeterStandIn;

namespace EvdaZo.Tests;

/// <summary>
/// The program's SerialLink and ModbusRtuClient against the meter's stand-in over a socat
/// pseudo-terminal pair (run with stubs/ptyshim.so preloaded, as the README says).
/// </summary>
public sealed class SerialTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "evdazo-pty-" + Guid.NewGuid().ToString("N"));
    private readonly Process _socat;
    private readonly SerialPort _device;
    private readonly SerialLink _link;

    public SerialTests()
    {
        Directory.CreateDirectory(_folder);
        // socat creates two linked raw pseudo-terminals without echo and leaves their paths as
        // symlinks in the test folder.
        _socat = Process.Start(new ProcessStartInfo("socat",
            $"pty,raw,echo=0,link={_folder}/program pty,raw,echo=0,link={_folder}/device") { UseShellExecute = false })!;
        // Waits up to 10 s for both links. If they never appear, opening the port below throws.
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (!(File.Exists($"{_folder}/program") && File.Exists($"{_folder}/device")) && DateTime.UtcNow < deadline)
            Thread.Sleep(20);
        // When a constructor throws, xUnit does not call Dispose, so it is called here to stop
        // socat and remove the folder. Dispose uses null checks because the fields may still be
        // unset.
        try
        {
            _device = new SerialPort($"{_folder}/device", 115200);
            _device.Open();
            _link = new SerialLink($"{_folder}/program", 115200);
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    public void Dispose()
    {
        // Closing the device port makes serial.IsOpen false, so the serving thread leaves its
        // loop.
        _link?.Dispose();
        _device?.Close();
        _socat.Kill();
        _socat.WaitForExit();
        Directory.Delete(_folder, recursive: true);
    }

    private ModbusRtuClient Serve(Meter meter, byte slave = 1)
    {
        // The thread runs in the background so that it cannot keep the test process alive; it ends
        // once _device is closed.
        new Thread(() => meter.Serve(_device)) { IsBackground = true }.Start();
        return new ModbusRtuClient(_link, slave);
    }

    [Theory]
    [InlineData(0xC1, "1.0.0", DeviceFamily.Rgm, 7900)]
    [InlineData(0xCA, "0.9.0", DeviceFamily.Multi256, 21400)]
    public void Connect_ReadsIdentity_FamilyAndMap(byte vendor, string table, object family, int timeAddress)
    {
        // Meter writes the serial number with its two 16-bit halves swapped, so this value reading
        // back unchanged means the reader swaps them back. The hardware version "1.1.0" is Meter's
        // default.
        var modbus = Serve(new Meter { Vendor = vendor, TableVersion = table, SerialNumber = 0x0102_0304, SoftwareVersion = "2.3.4", BootVersion = "1.0.7" });

        var id = DeviceIdentificationReader.Read(modbus);
        var kind = DeviceFamilyDetector.Detect(id);

        Assert.Equal(family, kind);
        Assert.Equal((0x0102_0304u, "2.3.4", "1.0.7", "1.1.0", table), (id.SerialNumber, id.SoftwareVersion.ToString(),
            id.BootVersion.ToString(), id.HardwareRevision.ToString(), id.ModbusTableVersion.ToString()));
        // The vendor byte is followed by Meter's default identification bytes 01 02 03.
        Assert.Equal($"{vendor:X2}010203", id.VendorIdHex);
        // Table major 1 selects the Rgm map, whose time block starts at 7900. Table 0.9.0 selects
        // the old Multi256 map, which starts at 21400.
        Assert.Equal(timeAddress, LogFamilyFactory.Create(kind, id.ModbusTableVersion).LogTimeStartAddress);
    }

    [Fact]
    public void Read_FromTheSeekNewestFirst_UntilTheRangeStart_PastTheBusyAnswer()
    {
        // The meter has 200 records, 15 minutes apart, and the newest ends at EndTime.
        var meter = new Meter { Newest = Records.EndTime };
        var modbus = Serve(meter);
        var family = LogFamilyFactory.Create(DeviceFamily.Multi256, default);
        var newest = UnixTime.ToLocal(Records.EndTime);

        // Seeking to newest - 20 min puts the seek 2 steps behind, rounded up, so the first record
        // read is 199 - 2 = 197, ending 30 minutes before the newest. The first read after the
        // seek gets exception 0x06, which ReadRange has to get past. Records 196 and 195 follow,
        // ending at -45 and -60 min. Record 194 ends at -75 min, before the range start.
        var records = new LogReadService().ReadRange(modbus, family, LogType.Current, newest.AddMinutes(-70), newest.AddMinutes(-20), null, CancellationToken.None);

        Assert.Equal(new uint[] { 197, 196, 195 }, records.Cast<CurrentLogRecord>().Select(r => r.Index));
        Assert.Equal(newest.AddMinutes(-30), records[0].Timestamp);
        // Meter fills each value slot with index + slot / 100. Average 1 sits in slot 3, giving
        // 197.03.
        Assert.Equal(197.03f, ((CurrentLogRecord)records[0]).Channels.Avg[1]);
    }

    [Fact]
    public void Read_StopsAtTheOldestRecord_AndWhenCancelled()
    {
        // With 3 records, indices 2, 1 and 0 are returned. After that the meter sends all 0xFF
        // bytes and the read ends.
        var modbus = Serve(new Meter { Records = 3, Newest = Records.EndTime });
        var family = LogFamilyFactory.Create(DeviceFamily.Rgm, new PackedVersion(1, 0, 0));
        var service = new LogReadService();

        var records = service.ReadRange(modbus, family, RgmLogType.Event, DateTime.MinValue, DateTime.Now, null, CancellationToken.None);
        Assert.Equal(new uint[] { 2, 1, 0 }, records.Cast<EventLogRecord>().Select(r => r.Index));

        using var cancelled = new CancellationTokenSource();
        // The token is cancelled before the call, so ReadRange throws without returning records.
        cancelled.Cancel();
        Assert.Throws<OperationCanceledException>(() => service.ReadRange(modbus, family, RgmLogType.Event, DateTime.MinValue, DateTime.Now, null, cancelled.Token));
    }

    [Fact]
    public void ExceptionAnswerToAWrite_IsAModbusException()
    {
        var modbus = Serve(new Meter());

        // Meter answers every function other than 0x03, and 0x10 with a count of 2, with exception
        // code 0x01. A single-register write and a one-register 0x10 write both fall into that
        // case.
        Assert.Equal(0x01, Assert.Throws<ModbusExceptionException>(() => modbus.WriteSingleRegister(100, 1)).ExceptionCode);
        Assert.Equal(0x01, Assert.Throws<ModbusExceptionException>(() => modbus.WriteMultipleRegisters(100, [1])).ExceptionCode);
    }

    [Fact]
    public void ClosingTheReport_WhileReading_EndsTheReadFirst()
    {
        // 2000 records across all types keeps the read running while the form closes.
        var modbus = Serve(new Meter { Records = 2000 });
        var family = LogFamilyFactory.Create(DeviceFamily.Multi256, default);
        using var form = new ReportForm(modbus, family, family.AllTypes.ToList(), DateTime.MinValue, DateTime.Now);
        // The form closes as soon as it is shown, while the read is still in progress.
        form.Shown += (_, _) => form.Close();

        form.ShowDialog();

        // After ShowDialog returns, a control shows the text asserted here and the control with
        // text "İptal" is disabled.
        Assert.Contains(form.Controls.Cast<Control>(), c => c.Text == "İptal edildi.");
        Assert.False(form.Controls.Cast<Control>().Single(c => c.Text == "İptal").Enabled);
    }

    [Fact]
    public void WrongSlaveAddress_TimesOut()
    {
        // Meter drops frames addressed to another slave, so no reply comes and the read times out
        // after 300 ms.
        var modbus = Serve(new Meter { Slave = 1 }, slave: 2);

        Assert.Throws<TimeoutException>(() => DeviceIdentificationReader.Read(modbus, 300));
    }

    [Fact]
    public void AnswerWithBadCrc_IsAnIOException()
    {
        // No Meter is serving here: the test reads the request and writes the reply itself.
        var modbus = new ModbusRtuClient(_link, 1);
        var read = Task.Run(() => modbus.ReadHoldingRegisters(100, 1));
        var request = new byte[8];
        // A read request is 8 bytes, and the loop keeps reading until the whole request has
        // arrived.
        for (int n = 0; n < request.Length;)
            n += _device.Read(request, n, request.Length - n);
        // This reply carries one register with value 42, followed by a CRC that is wrong in its
        // last byte.
        _device.Write(new byte[] { 1, 3, 2, 0, 42, 0x39, 0x9C }, 0, 7); // the right CRC is 39 9B

        var error = Assert.ThrowsAny<IOException>(() => read.GetAwaiter().GetResult());
        Assert.Contains("CRC", error.Message);
    }
}
