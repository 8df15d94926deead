namespace EvdaZo.Protocol;

/// <summary>
/// Modbus RTU CRC16 (açık kaynak genel algoritma):
/// 1. Tüm bayt hattı 0xFFFF değerine XOR'lanır ve register kaydırılarak işlenir.
/// 2. Kaydırmadan çıkan en son bit 1 ise işlenmiş değer 0xA001 değeriyle XOR'lanır.
/// Bu işlemler bayt sayısı kadar tekrarlanır.
/// 3. Elde edilen 16 bitlik register değeri veri akışı sonuna eklenir; önce CRC düşük bitleri
///    (ters çevrilmiş gösterimin son sekizi) ve sonra CRC'nin yüksek bitleri eklenir.
/// Cihaz göndermeden önce bu hesabın CRC alanıyla eşleşen değeri üretiyoruz.
/// </summary>
internal static class Crc16Modbus
{
    /// <summary>
    /// The register starts at 0xFFFF and shifts right, so 0xA001 is the reflected form of the
    /// polynomial and each byte is taken low bit first.
    /// </summary>
    public static ushort Compute(ReadOnlySpan<byte> data)
    {
        ushort crc = 0xFFFF;
        foreach (var b in data)
        {
            crc ^= b;
            for (int i = 0; i < 8; i++)
            {
                if ((crc & 0x0001) != 0)
                    crc = (ushort)((crc >> 1) ^ 0xA001);
                else
                    crc >>= 1;
            }
        }
        // Empty input returns the initial 0xFFFF unchanged.
        return crc;
    }
}
