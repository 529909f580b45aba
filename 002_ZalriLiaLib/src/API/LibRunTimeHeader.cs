/*
 * Builds and parses the four-byte header that prefixes each runtime block: an index byte, a length
 * byte and a CRC-16 Kermit checksum of the data.
 */
namespace ZalriLia.Lib.API
{
    using ZalriLia.Lib.Models.MasterData;
    using System;

    public class LibRunTimeHeader
    {
        private byte[] _Buffer;


        public static byte[] GetHeader(byte[] buffer, byte idx)
        {
            // Null, empty or index-0 input yields an empty array rather than a header.
            if ((buffer != null) && (buffer.Length > 0) && (idx > 0))
            {
                byte[] b = new byte[4];
                b[0] = idx;
                // The length takes one byte, so longer buffers wrap: 300 becomes 44.
                b[1] = (byte)buffer.Length;
                Crc16Ccitt ccitt = new Crc16Ccitt(Crc16Mode.CcittKermit);
                byte[] crc = ccitt.ComputeChecksumBytes(buffer);
                Array.Copy(crc, 0, b, 2, 2);
                return b;
            }
            return new byte[0];
        }

        public LibRunTimeHeader(byte[] buffer)
        {
            _Buffer = buffer;
        }

        public byte Idx
        {
            get
            {
                // A null buffer, or one shorter than four bytes, reads as 0 in every property.
                if ((_Buffer != null) && (_Buffer.Length >= 4))
                {
                    return _Buffer[0];
                }
                return 0;
            }
        }

        public byte Lenght
        {
            get
            {
                if ((_Buffer != null) && (_Buffer.Length >= 4))
                    return _Buffer[1];
                return 0;
            }
        }

        public ushort CheckSum
        {
            get
            {
                if ((_Buffer != null) && (_Buffer.Length >= 4))
                {
                    // BitConverter reads the two CRC bytes in the machine's byte order.
                    return BitConverter.ToUInt16(_Buffer, 2);
                }
                return 0;
            }
        }
    }
}
