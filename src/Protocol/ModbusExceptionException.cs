/*
 * Turns a Modbus exception reply into an IOException that keeps the function and exception codes,
 * and reports exception code 0x06 as the slave being busy.
 */
using System.IO;

namespace EvdaZo.Protocol;

internal sealed class ModbusExceptionException : IOException
{
    public byte FunctionCode { get; }
    public byte ExceptionCode { get; }

    public bool IsSlaveBusy => ExceptionCode == 0x06;

    public ModbusExceptionException(byte functionCode, byte exceptionCode)
        : base($"Cihaz Modbus istisna yanıtı verdi (fonksiyon 0x{functionCode:X2}, istisna kodu 0x{exceptionCode:X2}).")
    {
        FunctionCode = functionCode;
        ExceptionCode = exceptionCode;
    }
}
