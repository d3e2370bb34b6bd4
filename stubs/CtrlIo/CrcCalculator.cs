// Stand-in for the maker's I/O device library (JaldeMex.CtrlIo.CommonTM3BCUtilities): the CRC of configuration
// blocks sent to a TM3 bus coupler, computed as the Modbus CRC-16 (polynomial 0xA001 reflected, start 0xFFFF).
namespace JaldeMex.CtrlIo.CommonTM3BCUtilities
{
    /// <summary>Computes checksums of configuration data.</summary>
    public static class CrcCalculator
    {
        /// <summary>The CRC-16 of <paramref name="data"/>, low byte first.</summary>
        public static byte[] ComputeCrc16InBytes(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte value in data)
            {
                crc ^= value;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return new[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }
    }
}
