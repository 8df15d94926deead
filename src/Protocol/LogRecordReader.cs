using System;
using System.IO;
using System.Threading;
using EvdaZo.Models;

namespace EvdaZo.Protocol;

/// <summary>
/// Bir log tipinin kayitlarini, zaman konumlandirmasindan sonra veri bolgesini
/// tekrar tekrar okuyarak sirayla donduren okuyucu.
/// </summary>
internal sealed class LogRecordReader
{
    private readonly ModbusRtuClient _modbus;
    private readonly ILogFamily _family;
    private readonly Enum _type;
    private readonly (ushort DataBaseAddress, ushort RegisterCount) _window;
    private readonly int _typeIndex;

    public LogRecordReader(ModbusRtuClient modbus, ILogFamily family, Enum type)
    {
        _modbus = modbus;
        _family = family;
        _type = type;
        _window = family.DataWindow(type);
        _typeIndex = family.TypeIndex(type);
    }

    /// <summary>
    /// Arama zamanini (unix zamani, yuksek kelime once) bu tipin log zaman
    /// registerlarina yazar.
    /// </summary>
    public void SeekToTime(DateTime atOrBefore)
    {
        uint unixTime = UnixTime.FromLocal(atOrBefore);
        // Each type owns two time registers; for example, type index 3 writes at
        // LogTimeStartAddress + 6.
        ushort addr = (ushort)(_family.LogTimeStartAddress + _typeIndex * 2);
        ushort highWord = (ushort)(unixTime >> 16);
        ushort lowWord = (ushort)(unixTime);
        _modbus.WriteMultipleRegisters(addr, [highWord, lowWord]);
    }

    /// <summary>
    /// Siradaki kaydin ham byte'larini doner; veri bolgesi tamamen 0xFF ise null.
    /// </summary>
    public byte[]? ReadNext(int timeoutMs = 2000) => ReadWithBusyRetry(() =>
    {
        byte[] all = _modbus.ReadHoldingRegisters(_window.DataBaseAddress, _window.RegisterCount, timeoutMs);
        // A window of all 0xFF bytes is taken to mean no further record.
        return IsAllFF(all) ? null : all;
    }, "Cihaz sürekli 'meşgul' yanıtı verdi — log okuma zaman aşımına uğradı.");

    /// <summary>
    /// Cihaz "slave busy" istisnasi dondurdugu surece kisa beklemelerle yeniden dener.
    /// </summary>
    private static byte[]? ReadWithBusyRetry(Func<byte[]?> read, string failureMessage)
    {
        const int MaxAttempts = 30;
        // At most 30 tries, with 20 ms pauses, which is about 0.6 s of waiting. Any other
        // exception, including other Modbus exception codes, propagates at once.
        for (int attempt = 0; attempt < MaxAttempts; attempt++)
        {
            try
            {
                return read();
            }
            catch (ModbusExceptionException ex) when (ex.IsSlaveBusy)
            {
                Thread.Sleep(20);
            }
        }
        // ModbusExceptionException also derives from IOException, so callers see the same base
        // type either way.
        throw new IOException(failureMessage);
    }

    /// <summary>
    /// Kaydin 8. byte'indan baslayan 32-bit index alani.
    /// </summary>
    public static uint PeekIndex(byte[] buf) => (uint)((buf[8] << 24) | (buf[9] << 16) | (buf[10] << 8) | buf[11]);

    private static bool IsAllFF(byte[] data)
    {
        foreach (byte b in data)
        {
            if (b != 0xFF)
                return false;
        }
        return true;
    }
}
