/*
 * Checks the Lib's device protocol pieces on their own, with no app or service running: each test
 * builds raw bytes, feeds them to a header parser, a structure, a status object, a setting or the
 * run helpers, and asserts the decoded values. Structures described in JSON go through the
 * Structure helper, which initializes them before any buffer is set. The settings test then writes
 * values back into such a layout. The byte arrays are chosen so each expected number can be traced
 * by hand, such as 0x2C, 0x01 read as 300.
 */
using System;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.Tests
{
    /// <summary>
    /// The Lib's wire rules: response header, CRC, typed values out of a structure buffer, APP/CON status, settings
    /// written into a structure, device time and run offsets.
    /// </summary>
    public class LibProtocolTests
    {
        [Fact]
        public void DeviceResponseHeaderIsParsedWithoutSerialPrefix()
        {
            // The serial is passed apart from the payload. In these bytes the object id 7 sits at
            // offset 2, the command 3 at offset 4, the body length 2 at offset 5, the response
            // code at offset 6 and the client id 201 at offset 7, so the message is the two bytes
            // after them.
            var header = LibID4Header.GetHeader("12345678", new byte[] { 0, 0, 7, 0xA0, 3, 2, 0xAA, 201, 9, 8 });

            Assert.False(header.HasErrors);
            Assert.Equal(7, header.ObjectId);
            Assert.Equal(3, header.Command);
            Assert.Equal(EnumDeviceResponse.ACK, header.DeviceResponse);
            Assert.Equal(201, header.ClientId);
            Assert.Equal(new byte[] { 9, 8 }, header.Message);
        }

        [Fact]
        public void HeaderRejectsShortPayloadAndMapsUnknownResponseToNan()
        {
            // Three bytes end before the command, response code and client id, so the header is
            // flagged as having errors.
            Assert.True(LibID4Header.GetHeader("12345678", new byte[] { 0, 0, 7 }).HasErrors);
            // 0xAA gives ACK, as in the test above, and 0x55 gives NAK; a code outside those two,
            // here 0x12, gives NAN on the next line.
            Assert.Equal(EnumDeviceResponse.NAK, LibID4Header.GetHeader("12345678", new byte[] { 0, 0, 7, 0xA0, 0, 0, 0x55, 1 }).DeviceResponse);
            Assert.Equal(EnumDeviceResponse.NAN, LibID4Header.GetHeader("12345678", new byte[] { 0, 0, 7, 0xA0, 0, 0, 0x12, 1 }).DeviceResponse);
            // a body shorter than its length byte is an error
            Assert.True(LibID4Header.GetHeader("12345678", new byte[] { 0, 0, 7, 0xA0, 0, 5, 0xAA, 1, 1 }).HasErrors);
        }

        [Fact]
        public void KermitCrcMatchesTheCheckValueAndGuardsRuntimeBlocks()
        {
            var crc = new Crc16Ccitt(Crc16Mode.CcittKermit);
            // 0x2189 is the well-known CRC-16/KERMIT check value over the ASCII digits 1 to 9, so
            // this pins the mode's polynomial, bit order and byte order.
            Assert.Equal(0x2189, crc.ComputeChecksum(System.Text.Encoding.ASCII.GetBytes("123456789")));

            byte[] data = { 1, 2, 3 };
            // These two CRC bytes go into the first block's crcLo and crcHi places, so that
            // block's CRC matches its data 1, 2, 3.
            byte[] good = crc.ComputeChecksumBytes(data);
            // obj 2: two blocks [idx, len, crcLo, crcHi] + data, the second with a wrong CRC
            var payload = new byte[] { 0, 0, 2, 0xA1, 0, 2, 0xAA, 1, 1, 3, good[0], good[1], 1, 2, 3, 2, 3, 0, 0, 1, 2, 3 };
            var header = LibID4Header.GetHeader("12345678", payload);

            // Block 1 carries the CRC of its data and is stored under its index. Block 2 has the
            // same data but a CRC of 0, 0, so it is left out of CurrentRunStructures.
            Assert.True(header.CurrentRunStructures.ContainsKey(1));
            Assert.False(header.CurrentRunStructures.ContainsKey(2));
        }

        /// <summary>
        /// Wraps the given DataTypes JSON in a one-element array for object 2, deserializes it and
        /// runs Init before returning, so the structure is ready, with its Size set, before a test
        /// gives it a buffer.
        /// </summary>
        private static LibMqttDataFromDevice Structure(string dataTypes)
        {
            var structure = JArray.Parse("[{ \"Obj\": 2, \"DataTypes\": " + dataTypes + " }]").ToObject<LibMqttDataFromDevice[]>()[0];
            structure.Init();
            return structure;
        }

        [Fact]
        public void TypedValuesAreDecodedFromTheStructureBuffer()
        {
            var structure = Structure(@"[
                { ""Name"": ""mode"", ""ValueDataType"": ""Byte"", ""ParameterType"": ""Byte"", ""ValueSize"": 1 },
                { ""Name"": ""flow"", ""ValueDataType"": ""UInt16"", ""ParameterType"": ""UInt16"", ""ValueSize"": 2 },
                { ""Name"": ""barPipe"", ""ValueDataType"": ""UInt16"", ""ParameterType"": ""Double"", ""ValueSize"": 2, ""ConvertionRate"": 0.1 },
                { ""Name"": ""warningLight"", ""ValueDataType"": ""UInt16"", ""ParameterType"": ""Switches"", ""ValueSize"": 2 } ]");

            // Size is the sum of the ValueSize entries: 1 + 2 + 2 + 2 = 7.
            Assert.Equal(7, structure.Size);
            // Fields are read in list order, low byte first: mode is 0xAA, flow is 0x2C, 0x01 =
            // 0x012C = 300, barPipe is 0x52, 0x03 = 0x0352 = 850 raw, and warningLight is 0x11,
            // 0x00 = 0x0011.
            structure.SetIncomingBuffer(new byte[] { 0xAA, 0x2C, 0x01, 0x52, 0x03, 0x11, 0x00 });

            Assert.Null(structure.Error);
            Assert.Equal((byte)0xAA, (byte)structure.GetValue("mode"));
            Assert.Equal((ushort)300, (ushort)structure.GetValue("flow"));
            // The Double parameter turns raw 850 at ConvertionRate 0.1 into 85.0. The precision of
            // 3 places absorbs floating-point rounding.
            Assert.Equal(85.0, (double)structure.GetValue("barPipe"), 3);
            // Switches turn the raw 0x0011 into bits, bit 0 being the lowest, so bits 0 and 4 are
            // set and bit 1 is clear.
            bool[] bits = structure.GetValue("warningLight");
            Assert.True(bits[0]);
            Assert.False(bits[1]);
            Assert.True(bits[4]);
        }

        [Fact]
        public void ConnectionStatusIsReadFromAppConPayload()
        {
            var status = new LibDVCStatus();
            // The first byte is the connected flag and the second the device status. The later
            // bytes give the warning count, the firmware and the image GetImageName picks.
            status.SetIncomingBuffer(new byte[] { 1, (byte)EnumDeviceStatus.Running, 2, 0, 2, 1, 3, 0 });

            Assert.True(status.Connected);
            Assert.Equal(EnumDeviceStatus.Running, status.Status);
            Assert.Equal(2, status.Warnings);
            Assert.Equal(3, status.Firmware);
            Assert.Equal("DieselPump", status.GetImageName());

            // With the connected byte at 0 the status reads disconnected, and Expired reports true
            // for this payload.
            status.SetIncomingBuffer(new byte[] { 0, (byte)EnumDeviceStatus.Disconnected, 0, 1, 0, 0, 0, 0 });
            Assert.False(status.Connected);
            Assert.True(status.Expired);
        }

        [Fact]
        public void SettingsAreWrittenIntoTheirOwnFieldsAsTheNearestRawValue()
        {
            var structure = Structure(@"[
                { ""Name"": ""mode"", ""ValueDataType"": ""Byte"", ""ParameterType"": ""Byte"", ""ValueSize"": 1 },
                { ""Name"": ""setPBar"", ""ValueDataType"": ""UInt16"", ""ParameterType"": ""Double"", ""ValueSize"": 2, ""ConvertionRate"": 0.1 },
                { ""Name"": ""flowRate"", ""ValueDataType"": ""UInt16"", ""ParameterType"": ""Double"", ""ValueSize"": 2, ""ConvertionRate"": 100 },
                { ""Name"": ""tempOffset"", ""ValueDataType"": ""Int16"", ""ParameterType"": ""Double"", ""ValueSize"": 2, ""ConvertionRate"": 0.1 },
                { ""Name"": ""idxProgram"", ""ValueDataType"": ""Byte"", ""ParameterType"": ""Byte"", ""ValueSize"": 1 } ]");
            // The setting takes its layout from the structure, with the same fields and sizes, so
            // its Buffer is 1 + 2 + 2 + 2 + 1 = 8 bytes.
            var setting = new LibMqttDataToDevice(structure);

            // Each value is stored as the raw integer nearest to it at the field's rate: 8.2 at
            // 0.1 becomes 82, and 0.29 at 100 becomes 29, as the expected buffer shows.
            Assert.True(setting.SetValue("setPBar", 8.2));
            Assert.True(setting.SetValue("flowRate", 0.29));
            // -1.5 at rate 0.1 is raw -15, which as a signed 16-bit value is 0xFFF1 and lands low
            // byte first as 0xF1, 0xFF.
            Assert.True(setting.SetValue("tempOffset", -1.5));
            // The int 0x55 here and the ushort 2 on the next line both go into one-byte fields, so
            // SetValue accepts numeric types other than the field's own.
            Assert.True(setting.SetValue("mode", 0x55));
            Assert.True(setting.SetValue("idxProgram", (ushort)2));
            // Each field lands at its own offset whatever the order of the SetValue calls: mode at
            // 0, setPBar at 1, flowRate at 3, tempOffset at 5 and idxProgram at 7.
            Assert.Equal(new byte[] { 0x55, 82, 0, 29, 0, 0xF1, 0xFF, 2 }, setting.Buffer);
        }

        [Fact]
        public void ServerTimeIsReadInItsCenturyAndItsLayoutIsRebuiltAndFlushedWhole()
        {
            // a device time in its 8 bytes is read back in its century
            var time = new LibMqttServerTime();
            // The buffer one LibMqttServerTime builds from a DateTime is parsed by another
            // instance, and the full four-digit year comes back.
            time.SetIncomingBuffer(new LibMqttServerTime(new DateTime(2024, 6, 15, 10, 30, 45), 100, "20000001").Buffer);
            Assert.Equal(new DateTime(2024, 6, 15, 10, 30, 45), time.GetDate());

            // a layout replaced as a whole is found by name
            time.AddDataType(new IDataType[] { new LibDataType("Hours", EnumDataTypes.UInt16) { Index = 0 }, new LibDataType("Minutes", EnumDataTypes.Byte) { Index = 2 } });
            // Through the new layout, Hours reads 0x2C, 0x01 and Minutes reads the third byte, 30.
            time.SetIncomingBuffer(new byte[] { 0x2C, 0x01, 30 });
            Assert.Equal((byte)30, (byte)time.GetValue("Minutes"));

            // a field not set yet is written as zeros of its size
            var setup = new LibMqttServerTime();
            // Only Year gets a value. It sits at offset 5 of the default eight-byte layout, so
            // Flush fills the other seven bytes with zeros.
            setup.GetDataType("Year").SetValue(new byte[] { 24 });
            setup.Flush();
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 24, 0, 0 }, setup.Buffer);
        }

        [Fact]
        public void IntelOrderedValuesAreReadWithoutTurningTheStoredBytes()
        {
            // With Intel order the stored pair 0x01, 0x2C reads as 0x012C = 300, the reverse of
            // the default order seen in the structure test above.
            var data = new LibDataType("flow", EnumDataTypes.UInt16) { OrderType = EnumByteOrderType.Intel, Value = new byte[] { 0x01, 0x2C } };

            Assert.Equal((ushort)300, data.GetStructureValue<ushort>());
            // A second read still gives 300, which it would not if the first read had reversed
            // Value in place.
            Assert.Equal((ushort)300, data.GetStructureValue<ushort>());
            // GetNumericValue follows the same order and returns the value as an unsigned number.
            Assert.Equal(300u, data.GetNumericValue());
            Assert.Equal(new byte[] { 0x01, 0x2C }, data.Value);
        }

        [Fact]
        public void AllowedValuesLeftAfterARemoveAreFoundByValueAndPosition()
        {
            // Entries are added at positions 0, 1 and 2: off, standBy and running.
            var states = new LibDataType("state", EnumDataTypes.Byte).AllowedValuesList;
            var standBy = new LibDataValue("standBy", (byte)1, "Stand-by");
            states.Add(new LibDataValue("off", (byte)0, "Off"));
            states.Add(standBy);
            states.Add(new LibDataValue("running", (byte)2, "Running"));

            // Removing standBy takes value 1 out of the value lookup and moves running from
            // position 2 to position 1, where its Index agrees with the lookup.
            Assert.True(states.Remove(standBy));
            Assert.Null(states.GetDataByValue(1));
            Assert.True(states.TryGetAllowedValueByIdx(1, out var running));
            Assert.Equal(1, running.Index);
        }

        [Fact]
        public void ParameterAndTransportTypesAreResolvedFromTheDataTypes()
        {
            // The value travels as UInt16 while the parameter type passed last is Double, so the
            // two type lookups below give different answers.
            var data = new LibDataType("barPipe", EnumDataTypes.UInt16, null, "Pipe pressure", 0, null, EnumDataTypes.Double);

            Assert.Equal(typeof(double), data.GetParameterType());
            Assert.Equal(typeof(ushort), data.GetMqttType());
        }

        [Fact]
        public void RunStructuresPastTheFirst255BytesKeepTheirOffsets()
        {
            // Three run structures of 200 bytes each, indexed 1 to 3.
            var structures = new IDynamicStructure[3];
            for (int i = 0; i < 3; i++)
            {
                structures[i] = new LibMqttDataFromDevice { Idx = (byte)(i + 1), Buffer = new byte[200] };
            }
            byte[] deviceData = null;
            // deviceData goes in as null and comes back allocated, and idxs gets what SetDeviceRun
            // needs to place each block.
            APIHelper.InitDeviceRun(structures, ref deviceData, out var idxs);

            // the third structure's block is written over the third structure
            var block = new byte[204];
            // Byte 0 of the block is the structure index; the block is four header bytes followed
            // by the 200 data bytes.
            block[0] = 3;
            block[203] = 9;
            Assert.True(APIHelper.SetDeviceRun(block, idxs, ref deviceData));
            // Each structure takes 204 bytes, so structure 3 starts at 2 × 204 = 408 and the
            // block's last byte lands at 408 + 203 = 611, an offset one byte could not hold.
            Assert.Equal(9, deviceData[611]);
            // Offset 204 still holds index 2, the start of structure 2, so writing structure 3
            // left its neighbour alone.
            Assert.Equal(2, deviceData[204]);
        }
    }
}
