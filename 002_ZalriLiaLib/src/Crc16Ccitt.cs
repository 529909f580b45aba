/*
 * Computes a 16-bit CRC over a byte sequence with a 256-entry table that the constructor builds
 * once from the polynomial held in the Crc16Mode value. The bits shift right, giving the
 * reflected, least-significant-bit-first form, and the running value starts at 0.
 */
using System;
using System.Text;

namespace ZalriLia.Lib
{
    public class Crc16Ccitt
    {
        readonly ushort[] table = new ushort[256];

        public ushort ComputeChecksum(params byte[] bytes)
        {
            if (bytes == null) return 0;

            ushort crc = 0;

            for (int i = 0; i < bytes.Length; ++i)
            {
                // The low byte of the running value XORed with the input byte picks the table
                // entry; empty input skips the loop and returns 0.
                byte index = (byte)(crc ^ bytes[i]);
                crc = (ushort)((crc >> 8) ^ table[index]);
            }

            return crc;
        }

        public byte[] ComputeChecksumBytes(params byte[] bytes)
        {
            // BitConverter orders the two bytes by machine endianness.
            return BitConverter.GetBytes(ComputeChecksum(bytes));
        }

        public Crc16Ccitt(Crc16Mode mode)
        {
            ushort poly = (ushort)mode;

            ushort value;
            ushort temp;
            for (ushort i = 0; i < table.Length; ++i)
            {
                value = 0;
                temp = i;
                for (byte j = 0; j < 8; ++j)
                {
                    if (((value ^ temp) & 0x0001) != 0)
                    {
                        value = (ushort)((value >> 1) ^ poly);
                    }
                    else
                    {
                        value >>= 1;
                    }
                    temp >>= 1;
                }
                table[i] = value;
            }
        }
    }
}
