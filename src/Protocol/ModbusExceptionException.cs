namespace EvdaZo.Protocol;

internal sealed partial class ModbusExceptionException
{
    public ModbusExceptionException(byte functionCode, byte exceptionCode)
        : base($"Cihaz Modbus istisna yanıtı verdi (fonksiyon 0x{functionCode:X2}, istisna kodu 0x{exceptionCode:X2}).")
    {
        FunctionCode = functionCode;
        ExceptionCode = exceptionCode;
    }
}
