using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MQTTnet;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalriLia.App.Helpers;
using ZalriLia.App.Services;
using ZalriLia.Cloud;
using ZalriLia.Lib;
using ZalriLia.Lib.API;

namespace ZalriLia.Tests
{
    /// <summary>
    /// The simulated controllers, seen as the app sees them: a client on ConstantHelper's broker, the Lib's
    /// decoding, and RestService for structures, setups and commands.
    /// </summary>
    [Collection("ServiceBaseUrl")]
    public class ControllerTests : IAsyncLifetime
    {
        private CloudService _Cloud;
        private IMqttClient _Client;
        private string _Token;
        private readonly RestService _Rest = new RestService();
        private readonly Dictionary<string, List<byte[]>> _Received = new Dictionary<string, List<byte[]>>();

        public async Task InitializeAsync()
        {
            _Cloud = await CloudService.StartAsync();
            ConstantHelper.ServiceBaseUrl = _Cloud.BaseUrl;
            ConstantHelper.MqttUrl = "127.0.0.1";
            ConstantHelper.MqttPort = _Cloud.MqttPort;
            _Token = (await _Rest.LoginAsync("owner@farm.example", "Irrigate25")).Message;

            _Client = new MqttClientFactory().CreateMqttClient();
            _Client.ApplicationMessageReceivedAsync += e =>
            {
                lock (_Received)
                {
                    if (!_Received.TryGetValue(e.ApplicationMessage.Topic, out var list))
                        _Received[e.ApplicationMessage.Topic] = list = new List<byte[]>();
                    list.Add(e.ApplicationMessage.Payload.ToArray());
                }
                return Task.CompletedTask;
            };
            await _Client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer(ConstantHelper.MqttUrl, ConstantHelper.MqttPort).WithCleanSession(true).Build());
            await _Client.SubscribeAsync("#");
        }

        public async Task DisposeAsync()
        {
            _Client.Dispose();
            await _Cloud.StopAsync();
        }

        /// <summary>
        /// The first message on the topic that matches; it and the topic's earlier messages are consumed.
        /// </summary>
        private async Task<byte[]> Next(string topic, Func<byte[], bool> match = null)
        {
            for (var wait = 0; wait < 100; wait++, await Task.Delay(100))
                lock (_Received)
                {
                    var list = _Received.GetValueOrDefault(topic) ?? new List<byte[]>();
                    var at = list.FindIndex(p => match == null || match(p));
                    if (at < 0)
                        continue;
                    var payload = list[at];
                    list.RemoveRange(0, at + 1);
                    return payload;
                }
            throw new TimeoutException(topic);
        }

        private async Task<LibMqttDataFromDevice> Structure(byte familyId, EnumMqttDefaultTopics obj)
        {
            var res = await _Rest.GetPayloadsStructureAsync(_Token, familyId, 11, "1");
            var structure = JArray.Parse(res.Detail.ToString()).ToObject<LibMqttDataFromDevice[]>().Single(s => s.Obj == (byte)obj);
            structure.Init();
            return structure;
        }

        private static Func<byte[], bool> Value(LibMqttDataFromDevice structure, string name, object value, bool header = false) => p =>
        {
            structure.SetIncomingBuffer(header ? LibID4Header.GetHeader("", p).Message : p);
            return Equals(structure.GetValue(name), value);
        };

        [Fact]
        public async Task PublicationsShowEachDeviceConnectedWithItsRunAndTheExpiredOneExpired()
        {
            var run = await Structure(2, EnumMqttDefaultTopics.OBJ_RUN);
            var status = new LibDVCStatus();
            foreach (var device in (await _Rest.GetDevicesAsync(_Token)).Take(4))
            {
                status.SetIncomingBuffer(await Next($"APP/CON/{device.Serial}"));
                Assert.True(status.Connected);
                Assert.Equal(EnumDeviceStatus.Running, status.Status);

                run.SetIncomingBuffer(await Next($"APP/{device.Serial}/RUN"));
                device.Connected = status.Connected;
                device.SetRun(run);
                Assert.Equal(device.Serial == "20000002" ? EnumDeviceStatus.OutOfService : EnumDeviceStatus.Working, device.Status);
                Assert.Equal((byte)0xAA, (byte)run.GetValue("mode"));
                Assert.Equal(device.Latitude, BitConverter.ToDouble(await Next($"APP/GPS/{device.Serial}"), 0));
            }
        }

        [Fact]
        public async Task RunValuesMoveWhileItRuns()
        {
            var run = await Structure(3, EnumMqttDefaultTopics.OBJ_RUN);
            run.SetIncomingBuffer(await Next("APP/30000001/RUN"));
            double total = run.GetValue("totalHours");
            ushort left = run.GetValue("leftTimeIrrigation");

            run.SetIncomingBuffer(await Next("APP/30000001/RUN", p => !p.SequenceEqual(run.Buffer)));
            Assert.True(run.GetValue("totalHours") > total);
            Assert.True(run.GetValue("leftTimeIrrigation") < left);
        }

        [Fact]
        public async Task SetupIsAnsweredAndItsValueComesBackInTheSetupAndTheRun()
        {
            var setting = await Structure(5, EnumMqttDefaultTopics.D07);
            setting.SetIncomingBuffer(LibID4Header.GetHeader("50000001", await Next("APP/50000001/STP/7")).Message);
            setting.SetDataValue("irrigationTime", BitConverter.GetBytes((ushort)90));
            Assert.True((await _Rest.SendSetupAsync(_Token, "50000001", setting.Obj, setting.Buffer, 200)).Success);

            var res = LibID4Header.GetHeader("50000001", await Next("DVC/50000001/RES", p => p[7] == 200));
            Assert.Equal(EnumDeviceResponse.ACK, res.DeviceResponse);
            await Next("APP/50000001/STP/7", Value(setting, "irrigationTime", (ushort)90, true));
            await Next("APP/50000001/RUN", Value(await Structure(5, EnumMqttDefaultTopics.D02), "workingTime", (ushort)90));

            // an object it does not hold is refused
            Assert.True((await _Rest.SendSetupAsync(_Token, "50000001", 254, new byte[] { 1, 2, 3, 4 }, 201)).Success);
            Assert.Equal(EnumDeviceResponse.REQ_NOT_ACCEPTED, LibID4Header.GetHeader("50000001", await Next("DVC/50000001/RES", p => p[7] == 201)).DeviceResponse);
        }

        [Fact]
        public async Task CommandsAreAcceptedOnlyWhenTheyFitTheState()
        {
            async Task<EnumDeviceResponse> Send(EnumCMDIndex command, byte clientId)
            {
                Assert.True((await _Rest.SendCommandAsync(_Token, "20000001", new LibMqttDataCommand(command) { ClientId = clientId })).Success);
                var res = LibID4Header.GetHeader("20000001", await Next("DVC/20000001/RES", p => p[7] == clientId));
                Assert.Equal((byte)command, res.Command);
                return res.DeviceResponse;
            }
            var status = new LibDVCStatus();
            Func<byte[], bool> Is(EnumDeviceStatus expected) => p => { status.SetIncomingBuffer(p); return status.Status == expected; };

            Assert.Equal(EnumDeviceResponse.REQ_NOT_ACCEPTED, await Send(EnumCMDIndex.OPTION_START, 210));
            Assert.Equal(EnumDeviceResponse.ACK, await Send(EnumCMDIndex.OPTION_STOP, 211));
            await Next("APP/CON/20000001", Is(EnumDeviceStatus.StandBy));
            Assert.Equal(EnumDeviceResponse.REQ_NOT_ACCEPTED, await Send(EnumCMDIndex.OPTION_STOP, 212));
            Assert.Equal(EnumDeviceResponse.ACK, await Send(EnumCMDIndex.OPTION_START, 213));
            await Next("APP/CON/20000001", Is(EnumDeviceStatus.Running));
        }
    }
}
