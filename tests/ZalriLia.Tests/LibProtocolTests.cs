using System;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalriLia.Lib;
using ZalriLia.Lib.API;

namespace ZalriLia.Tests
{
    /// <summary>
    /// The Lib's wire rules: response header, CRC, typed values out of a structure buffer, APP/CON status.
    /// </summary>
    public class LibProtocolTests
    {
        [Fact]
        public void DeviceResponseHeaderIsParsedWithoutSerialPrefix()
        {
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
            Assert.True(LibID4Header.GetHeader("12345678", new byte[] { 0, 0, 7 }).HasErrors);
            Assert.Equal(EnumDeviceResponse.NAK, LibID4Header.GetHeader("12345678", new byte[] { 0, 0, 7, 0xA0, 0, 0, 0x55, 1 }).DeviceResponse);
            Assert.Equal(EnumDeviceResponse.NAN, LibID4Header.GetHeader("12345678", new byte[] { 0, 0, 7, 0xA0, 0, 0, 0x12, 1 }).DeviceResponse);
            // a body shorter than its length byte is an error
            Assert.True(LibID4Header.GetHeader("12345678", new byte[] { 0, 0, 7, 0xA0, 0, 5, 0xAA, 1, 1 }).HasErrors);
        }

        [Fact]
        public void KermitCrcMatchesTheCheckValueAndGuardsRuntimeBlocks()
        {
            var crc = new Crc16Ccitt(Crc16Mode.CcittKermit);
            Assert.Equal(0x2189, crc.ComputeChecksum(System.Text.Encoding.ASCII.GetBytes("123456789")));

            byte[] data = { 1, 2, 3 };
            byte[] good = crc.ComputeChecksumBytes(data);
            // obj 2: two blocks [idx, len, crcLo, crcHi] + data, the second with a wrong CRC
            var payload = new byte[] { 0, 0, 2, 0xA1, 0, 2, 0xAA, 1, 1, 3, good[0], good[1], 1, 2, 3, 2, 3, 0, 0, 1, 2, 3 };
            var header = LibID4Header.GetHeader("12345678", payload);

            Assert.True(header.CurrentRunStructures.ContainsKey(1));
            Assert.False(header.CurrentRunStructures.ContainsKey(2));
        }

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

            Assert.Equal(7, structure.Size);
            structure.SetIncomingBuffer(new byte[] { 0xAA, 0x2C, 0x01, 0x52, 0x03, 0x11, 0x00 });

            Assert.Null(structure.Error);
            Assert.Equal((byte)0xAA, (byte)structure.GetValue("mode"));
            Assert.Equal((ushort)300, (ushort)structure.GetValue("flow"));
            Assert.Equal(85.0, (double)structure.GetValue("barPipe"), 3);
            bool[] bits = structure.GetValue("warningLight");
            Assert.True(bits[0]);
            Assert.False(bits[1]);
            Assert.True(bits[4]);
        }

        [Fact]
        public void ConnectionStatusIsReadFromAppConPayload()
        {
            var status = new LibDVCStatus();
            status.SetIncomingBuffer(new byte[] { 1, (byte)EnumDeviceStatus.Running, 2, 0, 2, 1, 3, 0 });

            Assert.True(status.Connected);
            Assert.Equal(EnumDeviceStatus.Running, status.Status);
            Assert.Equal(2, status.Warnings);
            Assert.Equal(3, status.Firmware);
            Assert.Equal("DieselPump", status.GetImageName());

            status.SetIncomingBuffer(new byte[] { 0, (byte)EnumDeviceStatus.Disconnected, 0, 1, 0, 0, 0, 0 });
            Assert.False(status.Connected);
            Assert.True(status.Expired);
        }
    }
}
