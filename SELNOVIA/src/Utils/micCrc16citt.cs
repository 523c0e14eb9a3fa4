/*
 * Computes a table-driven CRC-16 with polynomial 0x1021 (4129), taking bits most significant first
 * with no final inversion. The constructor builds the 256-entry table once and stores the start
 * value.
 */
using System;
namespace SELNOVIA
{
    // Start value of the CRC register; NonZero1 is the CRC-16/CCITT start value.
    public enum InitialCrcValue { NonZero1 = 0xffff }
}
namespace SELNOVIA.Utils
{
    public class micCrc16citt
    {
        private const ushort poly = 4129;
        private ushort initialValue;
        private ushort[] table = new ushort[256];
        public ushort ComputeChecksum(byte[] bytes)
        {
            ushort crc = initialValue;
            for (int i = 0; i < bytes.Length; ++i)
            {
                // The register's top byte is combined with the next data byte to pick a table
                // entry, which is folded into the register shifted left by eight.
                crc = (ushort)((crc << 8) ^ table[((crc >> 8) ^ (0xff & bytes[i]))]);
            }
            return crc;
        }
        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            return BitConverter.GetBytes(ComputeChecksum(bytes));
        }
        public micCrc16citt(InitialCrcValue initialValue)
        {
            this.initialValue = (ushort)initialValue;
            ushort temp, a;
            for (int i = 0; i < table.Length; ++i)
            {
                temp = 0;
                // Each entry is the remainder left after eight shift steps with its index in the
                // high byte.
                a = (ushort)(i << 8);
                for (int j = 0; j < 8; ++j)
                {
                    if (((temp ^ a) & 0x8000) != 0)
                    {
                        temp = (ushort)((temp << 1) ^ poly);
                    }
                    else
                    {
                        temp <<= 1;
                    }
                    a <<= 1;
                }
                table[i] = temp;
            }
        }
    }
}
