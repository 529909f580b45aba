/*
 * Builds or reads a framed run payload. Bytes 0 and 1 hold the index and the data length, bytes 2
 * and 3 hold a CRC-16 Kermit checksum of the data, and the data follows.
 */
using System;

namespace ZalriLia.Lib.API
{
    public class LibRunIDX
    {
        public byte[] Payload { get; set; } = new byte[0];
        public LibRunIDX()
        {
        }
        public LibRunIDX(byte[] payload)
        {
            // Null or arrays of 4 bytes or fewer leave Idx and Length at 0 and Payload empty.
            // Otherwise, only the header bytes are read, and the whole array is kept.
            if (payload != null && payload.Length > 4)
            {
                this.Idx = payload[0];
                this.Length = payload[1];
                this.Payload = payload;
            }
        }
        public LibRunIDX(byte idx, byte[] payload)
        {
            setRunIdxHeader(idx, payload);
        }

        public byte Idx { get; set; }
        public byte Length { get; set; }

        private void setRunIdxHeader(byte idx, byte[] payload)
        {
            if (payload != null && payload.Length != 0)
            {
                this.Idx = idx;
                // For example, 3 data bytes give a 7-byte frame. The length byte wraps above 255,
                // so 300 bytes store 44.
                this.Payload = new byte[payload.Length + 4];
                this.Payload[0] = idx;
                this.Payload[1] = (byte)payload.Length;
                this.Length = this.Payload[1];
                Crc16Ccitt crc = new Crc16Ccitt(Crc16Mode.CcittKermit);
                Array.Copy(crc.ComputeChecksumBytes(payload), 0, this.Payload, 2, 2);
                Array.Copy(payload, 0, this.Payload, 4, payload.Length);
            }
        }
    }
}
