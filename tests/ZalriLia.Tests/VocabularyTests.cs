/*
 * Ties the Lib's decoding to the status names the App uses. The APP/CON payload goes through
 * LibDVCStatus, a run structure built from JSON goes through LibDevice.SetRun, and each result is
 * compared with App names such as STATUS_RUNNING or Working that equal the Lib's values. The run
 * test changes one byte at a time, then the connection and then the expiry, showing which
 * condition decides the status.
 */
using System;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.Devices;

namespace ZalriLia.Tests
{
    /// <summary>
    /// What the Lib decodes from APP/CON and from a run buffer is the status the App's names test for.
    /// </summary>
    public class VocabularyTests
    {
        [Fact]
        public void ConnectionPayloadGivesTheAppsStatus()
        {
            var status = new LibDVCStatus();
            status.SetIncomingBuffer(new byte[] { 1, (byte)EnumDeviceStatus.Running, 0, 0, 2, 1, 2, 0 });
            // STATUS_RUNNING is the same enum value as Running.
            Assert.Equal(EnumDeviceStatus.STATUS_RUNNING, status.Status);

            status.SetIncomingBuffer(new byte[] { 0, (byte)EnumDeviceStatus.Disconnected, 0, 0, 2, 1, 2, 0 });
            // A connected byte of 0 with the Disconnected code is Offline to the App.
            Assert.Equal(EnumDeviceStatus.Offline, status.Status);
        }

        [Fact]
        public void RunBufferGivesTheAppsStatus()
        {
            // Every name the App gives the run object is the object the raw RUN buffer fills.
            Assert.All(new[] { EnumMqttDefaultTopics.Run, EnumMqttDefaultTopics.OBJ_RUN, EnumMqttDefaultTopics.Dash },
                obj => Assert.Equal(EnumMqttDefaultTopics.OBJ_DATA, obj));

            // state at offset 9 (code 1 runs, code 2 stands by), alarm at offset 10
            var run = JArray.Parse(@"[{ ""Obj"": " + (byte)EnumMqttDefaultTopics.OBJ_DATA + @", ""DataTypes"": [
                { ""Name"": ""head"", ""ValueDataType"": ""ArrayOfBytes"", ""ParameterType"": ""ArrayOfBytes"", ""ValueSize"": 9 },
                { ""Name"": ""state"", ""ValueDataType"": ""Byte"", ""ParameterType"": ""DeviceStatus"", ""ValueSize"": 1,
                  ""AllowedValuesList"": [ { ""Name"": ""run"", ""Value"": ""AQ=="", ""State"": ""Running"" },
                                           { ""Name"": ""standby"", ""Value"": ""Ag=="", ""State"": ""StandBy"" } ] },
                { ""Name"": ""alarm"", ""ValueDataType"": ""Byte"", ""ParameterType"": ""Byte"", ""ValueSize"": 1 } ] }]")
                .ToObject<LibMqttDataFromDevice[]>()[0];
            // Init runs before any buffer is set.
            run.Init();
            // The device is connected and expires 30 days ahead, so at first only the run buffer
            // decides its status.
            var device = new LibDevice { Connected = true, ExpiringDate = DateTime.Today.AddDays(30) };

            // Byte 9 holds 1, the run entry of the state's allowed values, and the alarm byte is
            // 0.
            run.SetIncomingBuffer(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 0 });
            device.SetRun(run);
            Assert.Equal(EnumDeviceStatus.STATUS_RUNNING, device.Status);
            Assert.Equal(EnumDeviceStatus.Working, device.Status);   // the work button has a command

            run.SetIncomingBuffer(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 0, 2, 0 });
            device.SetRun(run);
            // Code 2 is the standby entry, which the App calls STATUS_READY.
            Assert.Equal(EnumDeviceStatus.STATUS_READY, device.Status);

            run.SetIncomingBuffer(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 7 });
            device.SetRun(run);
            // A nonzero alarm, 7, gives OnAlarm even though the state byte still says run.
            Assert.Equal(EnumDeviceStatus.OnAlarm, device.Status);
            Assert.Equal(EnumDeviceStatus.Alarmed, device.Status);   // the work button resets

            device.Connected = false;
            device.SetRun(run);
            // Disconnected gives Offline while the alarm is still in the buffer.
            Assert.Equal(EnumDeviceStatus.Offline, device.Status);

            device.ExpiringDate = DateTime.Today.AddDays(-1);
            device.SetRun(run);
            // An expiring date in the past gives OutOfService while Connected is still false, so
            // expiry outranks the missing connection.
            Assert.Equal(EnumDeviceStatus.OutOfService, device.Status);
        }
    }
}
