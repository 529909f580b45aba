// Stand-in for one pump controller: its state in memory, laid out by its family's structures from CloudSeed.json;
// it publishes on the stand-in's broker what a controller publishes for the app.
using MQTTnet;
using MQTTnet.Server;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.Devices;

namespace ZalriLia.Cloud
{
    /// <summary>
    /// Publishes, retained, APP/CON/{serial}, APP/{serial}/RUN, APP/{serial}/STP/{obj} and APP/GPS/{serial};
    /// while it runs, each tick is 6 minutes of work; setups and commands are answered on DVC/{serial}/RES.
    /// One that is offline is shown disconnected with its last run and answers nothing; one with a join code (shown on its
    /// panel) takes INIT_DISTRIBUTOR and accepts that code in object 254.
    /// </summary>
    public class SimulatedController
    {
        private const int _MinutesPerTick = 6;
        private static readonly TimeSpan _Tick = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Run fields that show a setting under another name; the others show the setting of the same name.
        /// </summary>
        private static readonly Dictionary<string, string> _RunShows = new Dictionary<string, string>
        {
            ["irrigationTime"] = "workingTime", ["manualRpm"] = "workingRpm", ["autoPressure"] = "workingPressure",
            ["setPBar"] = "workingPressure", ["autoProgram"] = "idxProgram"
        };

        private readonly MqttServer _Broker;
        private readonly LibDevice _Device;
        private readonly Dictionary<byte, LibMqttDataFromDevice> _Structures;
        private readonly LibMqttDataFromDevice _Run;
        private readonly bool _Offline;
        private readonly string _JoinCode;
        private readonly SemaphoreSlim _Gate = new SemaphoreSlim(1, 1);
        private readonly CancellationTokenSource _Stop = new CancellationTokenSource();
        private Task _Ticking = Task.CompletedTask;

        /// <summary>
        /// The structures are their JSON (LibMqttDataFromDevice); run: run fields that start at another value (e.g. an alarm).
        /// </summary>
        public SimulatedController(MqttServer broker, LibDevice device, IEnumerable<JToken> structures, Dictionary<string, int> run = null, bool offline = false, string joinCode = null)
        {
            _Broker = broker;
            _Device = device;
            _Structures = structures.Select(_Start).ToDictionary(s => s.Obj);
            _Run = _Structures[(byte)EnumMqttDefaultTopics.OBJ_RUN];
            foreach (var field in run ?? new Dictionary<string, int>())
                _Run.GetDataType(field.Key).DefaultValue = field.Value;
            _Run.SetDefaultdata();
            _Offline = offline;
            _JoinCode = joinCode;
        }

        /// <summary>
        /// Every field starts at its DefaultValue, which the JSON holds but the Lib does not read from it; a text one at
        /// that text.
        /// </summary>
        private static LibMqttDataFromDevice _Start(JToken json)
        {
            var structure = json.ToObject<LibMqttDataFromDevice>();
            foreach (var field in json["DataTypes"].Where(f => f["DefaultValue"]?.Type == JTokenType.Integer))
                structure.GetDataType((string)field["Name"]).DefaultValue = (int)field["DefaultValue"];
            structure.SetDefaultdata();
            foreach (var field in json["DataTypes"].Where(f => f["DefaultValue"]?.Type == JTokenType.String))
                structure.SetDataValue((string)field["Name"], Encoding.UTF8.GetBytes(((string)field["DefaultValue"]).PadRight((int)field["ValueSize"], '\0')));
            return structure;
        }

        private string _Serial => _Device.Serial;

        /// <summary>
        /// An alarm overrides the state the run's state code stands for.
        /// </summary>
        private EnumDeviceStatus _Status => (byte)_Run.GetValue("alarm") > 0 ? EnumDeviceStatus.Alarm : (EnumDeviceStatus)_Run.GetValue("state");

        public async Task StartAsync()
        {
            await _Locked(async () =>
            {
                await _PublishAsync($"APP/GPS/{_Serial}", BitConverter.GetBytes(_Device.Latitude).Concat(BitConverter.GetBytes(_Device.Longitude)).ToArray());
                foreach (var obj in _Structures.Keys.Where(o => o != _Run.Obj))
                    await _PublishSetupAsync(obj);
                await _PublishRunAsync();
            });
            if (!_Offline)
                _Ticking = _TickAsync(_Stop.Token);
        }

        public Task StopAsync()
        {
            _Stop.Cancel();
            return _Ticking;
        }

        /// <summary>
        /// A setup of an object it holds, of that object's size, overwrites it; the run fields that show it follow.
        /// </summary>
        public Task SetupAsync(byte obj, byte[] setup, byte? clientId) => _Locked(async () =>
        {
            if (_Offline)
                return;
            var joined = obj == (byte)EnumMqttDefaultTopics.OBJ_JOIN_CODE && _JoinCode != null && Encoding.ASCII.GetString(setup) == _JoinCode;
            var accepted = _Structures.TryGetValue(obj, out var structure) && setup.Length == structure.Size;
            await _RespondAsync(obj, 0, accepted || joined, clientId ?? 0);
            if (!accepted)
                return;
            structure.SetIncomingBuffer(setup);
            var shown = structure == _Run;
            if (!shown)
            {
                await _PublishSetupAsync(obj);
                foreach (var field in structure.DataTypes)
                    shown |= _Run.SetDataValue(_RunShows.GetValueOrDefault(field.Name, field.Name), field.Value);
            }
            if (shown)
                await _PublishRunAsync();
        });

        /// <summary>
        /// Refuses a command that makes no sense in the current state (e.g. start while running).
        /// </summary>
        public Task CommandAsync(LibMqttDataCommand cmd) => _Locked(async () =>
        {
            if (_Offline)
                return;
            var status = _Status;
            var accepted = true;
            switch ((EnumCMDIndex)cmd.Command)
            {
                case EnumCMDIndex.OPTION_START when status == EnumDeviceStatus.StandBy:
                    _Run.SetDataValue("leftTimeIrrigation", _Run.GetDataType("workingTime").Value);
                    _SetState(EnumDeviceStatus.Running);
                    break;
                case EnumCMDIndex.OPTION_STOP when status == EnumDeviceStatus.Running:
                case EnumCMDIndex.CMD_EMERGENCY when status == EnumDeviceStatus.Alarming || status == EnumDeviceStatus.Restoring:
                    _SetState(EnumDeviceStatus.StandBy);
                    break;
                case EnumCMDIndex.ALARM_RESET when status == EnumDeviceStatus.Alarm:
                case EnumCMDIndex.CMD_DEVICE_RESET when status == EnumDeviceStatus.Alarm:
                    _Run.SetDataValue("alarm", 0);
                    break;
                case EnumCMDIndex.CMD_WORK when status == EnumDeviceStatus.Running:
                case EnumCMDIndex.INIT_DISTRIBUTOR when _JoinCode != null:
                case EnumCMDIndex.CONNECTION_TEST:
                    break;
                default:
                    accepted = false;
                    break;
            }
            await _RespondAsync(0, cmd.Command, accepted, cmd.ClientId);
            if (accepted)
                await _PublishRunAsync();
        });

        /// <summary>
        /// A fault in the field: the controller raises that alarm (a code of the run's alarm values) and those warning
        /// lights (bits of warningLight).
        /// </summary>
        public Task FaultAsync(byte alarm, ushort warnings = 0) => _Locked(async () =>
        {
            _Run.SetDataValue("alarm", alarm);
            _Set("warningLight", warnings);
            await _PublishRunAsync();
        });

        /// <summary>
        /// The controller's GPS reports where it stands now (0, 0: it has no fix).
        /// </summary>
        public Task MoveAsync(double latitude, double longitude) => _Locked(async () =>
        {
            _Device.Latitude = latitude;
            _Device.Longitude = longitude;
            await _PublishAsync($"APP/GPS/{_Serial}", BitConverter.GetBytes(latitude).Concat(BitConverter.GetBytes(longitude)).ToArray());
        });

        private async Task _TickAsync(CancellationToken stop)
        {
            using var timer = new PeriodicTimer(_Tick);
            try
            {
                while (await timer.WaitForNextTickAsync(stop))
                    await _Locked(_AdvanceAsync);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Running: the time left goes down, the hour counters (tenths) go up, and at the end it stands by.
        /// </summary>
        private async Task _AdvanceAsync()
        {
            if (_Status != EnumDeviceStatus.Running)
                return;
            var left = _Get("leftTimeIrrigation");
            _Set("leftTimeIrrigation", Math.Max(0, left - _MinutesPerTick));
            _Set("partialHours", _Get("partialHours") + 1);
            _Set("totalHours", _Get("totalHours") + 1);
            if (left <= _MinutesPerTick)
                _SetState(EnumDeviceStatus.StandBy);
            await _PublishRunAsync();
        }

        private int _Get(string name) => BitConverter.ToUInt16(_Run.GetDataType(name).Value, 0);

        private void _Set(string name, int value) => _Run.SetDataValue(name, BitConverter.GetBytes((ushort)value));

        /// <summary>
        /// The state code is the one the structure's state values give for that status.
        /// </summary>
        private void _SetState(EnumDeviceStatus status) => _Run.SetDataValue("state", _Run.GetDataType("state").AllowedValuesList.First(v => v.State == status).Value[0]);

        private async Task _PublishRunAsync()
        {
            var con = new LibDVCStatus
            {
                Connected = !_Offline,
                Status = _Offline ? EnumDeviceStatus.Disconnected : _Status,
                Warnings = (byte)((bool[])_Run.GetValue("warningLight")).Count(on => on),
                AlarmCode = (byte)_Run.GetValue("alarm")
            };
            await _PublishAsync($"APP/CON/{_Serial}", con.Buffer);
            await _PublishAsync($"APP/{_Serial}/RUN", (byte[])_Run.Buffer.Clone());
        }

        private Task _PublishSetupAsync(byte obj)
        {
            var header = new LibID4Header(_Serial);
            header.SetHeaderData(_Structures[obj].Buffer, EnumPayloadType.Read, (EnumMqttDefaultTopics)obj);
            return _PublishAsync($"APP/{_Serial}/STP/{obj}", header.GetPayload());
        }

        /// <summary>
        /// The response layout: 00 00 obj A0 command 00 response clientId; the app reads bytes 6 and 7.
        /// </summary>
        private Task _RespondAsync(byte obj, byte command, bool accepted, byte clientId)
        {
            var header = new LibID4Header(_Serial)
            {
                ObjectId = obj,
                PayloadType = EnumPayloadType.Write,
                Command = command,
                DeviceResponse = accepted ? EnumDeviceResponse.ACK : EnumDeviceResponse.REQ_NOT_ACCEPTED,
                ClientId = clientId,
                Message = new byte[0]
            };
            return _PublishAsync($"DVC/{_Serial}/RES", header.GetPayload(), false);
        }

        private Task _PublishAsync(string topic, byte[] payload, bool retain = true)
        {
            var message = new MqttApplicationMessageBuilder().WithTopic(topic).WithPayload(payload).WithRetainFlag(retain).Build();
            return _Broker.InjectApplicationMessage(new InjectedMqttApplicationMessage(message) { SenderClientId = _Serial });
        }

        private async Task _Locked(Func<Task> action)
        {
            await _Gate.WaitAsync();
            try
            {
                await action();
            }
            finally
            {
                _Gate.Release();
            }
        }
    }
}
