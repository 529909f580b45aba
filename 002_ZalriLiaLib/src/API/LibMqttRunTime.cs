/*
 * Combines several device data structures, keyed by their Idx, into one runtime status buffer.
 * AddStructure registers each one in a SortedList, so iteration runs in ascending key order. Each
 * structure owns a contiguous slice of Buffer that starts after the summed lengths of the lower
 * keys. Incoming frames go to the matching structure and are mirrored into its slice, and
 * GetID4Header packs tagged structures into one header.
 */
namespace ZalriLia.Lib.API
{
    using ZalriLia.Lib.Models.MasterData;
    using System.Collections.Generic;

    // Payload from DVC to the Server, the Status of the DVC

    public class LibMqttRunTime : LibMqttDataFromDevice
    {
        public LibID4Header GetID4Header(bool force = false)
        {
            byte iCnt = 0;
            List<byte> lst = new List<byte>();
            foreach (KeyValuePair<byte, LibMqttDataFromDevice> lib in BufferList)
            {
                // A structure with a non-null Tag, or any structure when force is true, becomes a
                // four-byte record followed by its Buffer. The record holds the key, Size as a
                // byte and two CRC bytes. Its Tag is then cleared, so the next unforced call sends
                // only newly tagged ones; if nothing is selected, the result is null.
                if ((lib.Value.Tag != null) | force)
                {
                    iCnt++;
                    lib.Value.Tag = null;
                    byte[] bb = new byte[4];
                    bb[0] = lib.Key;
                    bb[1] = (byte)lib.Value.Size;
                    Crc16Ccitt ccitt = new Crc16Ccitt(Crc16Mode.CcittKermit);
                    byte[] crc = ccitt.ComputeChecksumBytes(lib.Value.Buffer);
                    bb[2] = crc[0];
                    bb[3] = crc[1];
                    lst.AddRange(bb);
                    lst.AddRange(lib.Value.Buffer);
                }
            }
            if (lst.Count > 0)
            {
                LibID4Header norrovan = new LibID4Header(Serial);
                norrovan.SetRunHeaderData(lst.ToArray(), iCnt);
                return norrovan;
            }
            return null;
        }

        public int GetBufferIdx(byte objIdx)
        {
            // Gives the offset of a slice: with key 1 at 10 bytes and key 3 at 6 bytes, key 5
            // starts at 16. A key that is not present yields the length of all buffers.
            int i = 0;
            foreach (KeyValuePair<byte, LibMqttDataFromDevice> lib in BufferList)
            {
                if (lib.Key == objIdx)
                    break;
                i += lib.Value.Buffer.Length;
            }
            return i;
        }

        public SortedList<byte, LibMqttDataFromDevice> BufferList { get; private set; } = new SortedList<byte, LibMqttDataFromDevice>();

        public LibMqttRunTime()
        {
            BufferList = new SortedList<byte, LibMqttDataFromDevice>();
        }

        public override bool SetDataValue(string name, byte[] value, bool forceChange = false)
        {
            Models.MasterData.LibDataType dt = GetDataType(name);
            if (dt != null)
            {
                // The value is also pushed to the sub-structure that owns the field, keeping it in
                // step with the combined view; unknown names return false.
                dt.Parent?.SetDataValue(name, value, forceChange);
                return base.SetDataValue(name, value, forceChange);
            }

            return false;
        }

        public override bool SetDataValue(string name, byte value, bool forceChange = false)
        {
            Models.MasterData.LibDataType dt = GetDataType(name);
            if (dt != null)
            {
                dt.Parent?.SetDataValue(name, value, forceChange);
                return base.SetDataValue(name, value, forceChange);
            }
            return false;
        }

        public void AddStructure(LibMqttDataFromDevice other)
        {
            // Fields are merged on every call, but a structure whose Idx is already listed is not
            // added to BufferList again.
            AddRangeDataType(other.DataTypes);
            if (!BufferList.ContainsKey(other.Idx))
                BufferList.Add(other.Idx, other);
        }

        public void SetIncomingBuffer(byte[] buffer, byte idx)
        {
            if ((idx <= 0) || (buffer == null) || (buffer.Length == 0))
                return;
            if (BufferList.TryGetValue(idx, out LibMqttDataFromDevice dt))
            {
                dt.SetIncomingBuffer(buffer);
                int i = GetBufferIdx(idx);
                // The copy is skipped when the slice would run past Buffer, so an oversized
                // payload updates only the sub-structure.
                if (i + buffer.Length <= Buffer.Length)
                    System.Array.Copy(buffer, 0, Buffer, i, buffer.Length);
            }
        }
        public override byte? SetIncomingBuffer(byte[] payload)
        {
            LibRunTimeHeader lib = new LibRunTimeHeader(payload);
            // The payload is accepted only when its length equals the header length plus 4 and the
            // Idx is registered. A 10-byte payload starting 3, 6 gives six data bytes for key 3. A
            // null payload reads as Idx 0 and returns null.
            if ((lib.Idx > 0) && (lib.Lenght > 0) && (payload.Length == lib.Lenght + 4) && BufferList.TryGetValue(lib.Idx, out LibMqttDataFromDevice dt))
            {
                byte[] next = new byte[lib.Lenght];
                System.Array.Copy(payload, 4, next, 0, next.Length);
                dt.SetIncomingBuffer(next);
                int i = GetBufferIdx(lib.Idx);
                if (i + next.Length <= Buffer.Length)
                    System.Array.Copy(next, 0, Buffer, i, next.Length);
                return lib.Idx;

            }
            return null;
        }
    }
}
