using System;

namespace JaldeMex.Automation.SoMachineBasic.Common.CommonUtility.FileVerification
{
    /// <summary>
    /// CRC-16 checks of data (the Modbus form: polynomial 0xA001 reflected, start value 0xFFFF).
    /// </summary>
    public static class CrcCalculator
    {
        /// <summary>
        /// Gets the CRC-16 of the data.
        /// </summary>
        /// <param name="data">The data.</param>
        public static ushort ComputeCrc16(byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// Gets the CRC-16 of the data as the two bytes sent after it, low byte first.
        /// </summary>
        /// <param name="data">The data.</param>
        public static byte[] ComputeCrc16InBytes(byte[] data)
        {
            ushort crc = ComputeCrc16(data);
            return new[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }
    }
}
