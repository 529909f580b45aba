// Stand-in for the cloud service behind the app's IService: HTTP on 127.0.0.1, state in memory seeded from CloudSeed.json,
// an MQTT broker on 127.0.0.1 and one simulated controller per device.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using MQTTnet.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.Devices;
using ZalriLia.Lib.Models.MasterData;
using ZalriLia.Lib.Models.MasterData.Customers;

namespace ZalriLia.Cloud
{
    /// <summary>
    /// Answers POST /api/{call} with a ResponseObj, the wire format of the app's RestService.
    /// </summary>
    public class CloudService
    {
        private class Account
        {
            public string Password { get; set; }
            public Customer Customer { get; set; }
        }

        private class Controller
        {
            public string Owner { get; set; }
            public LibDevice Device { get; set; }
            public List<SettingsRights> Shares { get; } = new List<SettingsRights>();
            public Dictionary<string, LibNotificationsSettings> Notifications { get; } = new Dictionary<string, LibNotificationsSettings>();
            /// <summary>For its simulation: run fields that start at another value, no connection, the code on its panel.</summary>
            public Dictionary<string, int> Run { get; set; }
            public bool Offline { get; set; }
            public string JoinCode { get; set; }
        }

        private class Seed
        {
            public ushort StructuresRelease { get; set; }
            public List<Account> Users { get; set; }
            public List<Controller> Controllers { get; set; }
            /// <summary>Payload structures (JSON of LibMqttDataFromDevice), each with the "Families" it serves.</summary>
            public JArray Structures { get; set; }
            /// <summary>The VAT register the VIES lookup answers from: country, VAT number, company name.</summary>
            public List<string[]> Companies { get; set; }
        }

        private readonly Seed _Seed = JsonConvert.DeserializeObject<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "CloudSeed.json")));
        private readonly Dictionary<string, string> _Tokens = new Dictionary<string, string>();
        private WebApplication _App;
        private MqttServer _Broker;
        private readonly Dictionary<string, SimulatedController> _Simulated = new Dictionary<string, SimulatedController>();

        public string BaseUrl { get; private set; }

        /// <summary>
        /// The broker's port on 127.0.0.1, the value for MqttPort.
        /// </summary>
        public int MqttPort { get; private set; }

        /// <summary>
        /// E-mail → the temporary password last sent to it by registration or password reset.
        /// </summary>
        public Dictionary<string, string> Mailbox { get; } = new Dictionary<string, string>();

        /// <summary>
        /// What the app sends to a controller, for the simulated controllers: serial, obj, setup, clientId.
        /// </summary>
        public event Action<string, byte, byte[], byte?> SetupReceived;

        public event Action<string, LibMqttDataCommand> CommandReceived;

        /// <summary>
        /// The simulated controller of that serial.
        /// </summary>
        public SimulatedController Simulated(string serial) => _Simulated[serial];

        /// <summary>
        /// Starts the broker on 127.0.0.1:mqttPort and the controllers, then HTTP on 127.0.0.1:port (0 = a free port, for either);
        /// BaseUrl is then the value for ServiceBaseUrl.
        /// </summary>
        public static async Task<CloudService> StartAsync(int port = 0, int mqttPort = 0)
        {
            var cloud = new CloudService();
            await cloud._StartControllersAsync(mqttPort);
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            cloud._App = builder.Build();
            cloud._App.MapPost("/api/{call}", async (string call, HttpRequest request) =>
            {
                string auth = request.Headers.Authorization;
                var body = await new StreamReader(request.Body).ReadToEndAsync();
                ResponseObj res;
                try
                {
                    lock (cloud._Tokens)
                        res = cloud._Answer(call, auth?.Replace("Bearer ", ""), JObject.Parse(body));
                }
                catch (Exception ex)
                {
                    res = _Fail(EnumErrorCode.BadRequest, ex.Message);
                }
                return Results.Text(JsonConvert.SerializeObject(res), "application/json");
            });
            cloud._App.MapGet("/api/vies/{country}/{vat}", (string country, string vat) =>
                cloud._Seed.Companies.Find(c => c[0] == country && c[1] == vat)?[2] ?? "");
            await cloud._App.StartAsync();
            cloud.BaseUrl = cloud._App.Urls.First() + "/api";
            return cloud;
        }

        /// <summary>
        /// Ends the life of every token given so far, as a day passing does: calls with them are refused.
        /// </summary>
        public void ExpireTokens()
        {
            lock (_Tokens)
                _Tokens.Clear();
        }

        /// <summary>
        /// The controllers stop first; the broker goes once the apps have handled what reached them (a message for a device
        /// the app no longer lists makes it unsubscribe, and a broker closing under that request throws in the app's async
        /// void UnsubscribeDevice, which ends the process).
        /// </summary>
        public async Task StopAsync()
        {
            foreach (var controller in _Simulated.Values)
                await controller.StopAsync();
            await Task.Delay(200);
            await _Broker.StopAsync();
            await _App.StopAsync();
        }

        /// <summary>
        /// One controller per device, with its family's structures; what the app sends a device is handed to its controller.
        /// </summary>
        private async Task _StartControllersAsync(int port)
        {
            if (port == 0)
            {
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
            }
            MqttPort = port;
            var factory = new MqttServerFactory();
            _Broker = factory.CreateMqttServer(factory.CreateServerOptionsBuilder().WithDefaultEndpoint().WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(port).Build());
            await _Broker.StartAsync();
            foreach (var c in _Seed.Controllers)
            {
                var device = c.Device;
                var controller = _Simulated[device.Serial] = new SimulatedController(_Broker, device, _StructuresOf(device.FamilyId.Value, device.StructVersion), c.Run, c.Offline, c.JoinCode);
                await controller.StartAsync();
            }
            SetupReceived += (serial, obj, setup, clientId) => _ = _Simulated[serial].SetupAsync(obj, setup, clientId);
            CommandReceived += (serial, cmd) => _ = _Simulated[serial].CommandAsync(cmd);
        }

        private static ResponseObj _Ok(object detail = null) => new ResponseObj(EnumErrorCode.Ok) { Detail = detail };

        private static ResponseObj _Fail(EnumErrorCode code, string message) => new ResponseObj(code) { Message = message };

        private Account _Find(string email) => _Seed.Users.Find(u => u.Customer.Email == email);

        /// <summary>
        /// A new temporary password, shorter than 8 characters so that the app forces a change.
        /// </summary>
        private string _Mail(string email)
        {
            Console.WriteLine($"[mail to {email}] Your temporary password: {Mailbox[email] = Guid.NewGuid().ToString("N").Substring(0, 6)}");
            return Mailbox[email];
        }

        private ResponseObj _Answer(string call, string token, JObject a)
        {
            switch (call)
            {
                case "Login":
                    var account = _Find((string)a["usr"]);
                    if (account == null || account.Password != (string)a["pwd"])
                        return _Fail(EnumErrorCode.NotFound, "Wrong user name or password");
                    token = Guid.NewGuid().ToString("N");
                    _Tokens[token] = account.Customer.Email;
                    return new ResponseObj(EnumErrorCode.Ok) { Message = token };
                case "Registration":
                    var customer = a["customer"].ToObject<Customer>();
                    if (String.IsNullOrEmpty(customer.Email) || _Find(customer.Email) != null)
                        return _Fail(EnumErrorCode.BadRequest, "This e-mail cannot be registered");
                    _Seed.Users.Add(new Account { Customer = customer, Password = _Mail(customer.Email) });
                    return _Ok();
                case "ResetPwd":
                    account = _Find((string)a["email"]);
                    if (account == null)
                        return _Fail(EnumErrorCode.NotFound, "");
                    account.Password = _Mail(account.Customer.Email);
                    return _Ok();
            }

            var user = token != null && _Tokens.TryGetValue(token, out var email) ? _Find(email) : null;
            if (user == null)
                return _Fail(EnumErrorCode.BadRequest, "401");
            var me = user.Customer.Email;
            var serial = (string)(a["serial"] ?? a.SelectToken("deviceName.Serial"));
            var c = _Seed.Controllers.Find(x => x.Device.Serial == serial);
            bool owner = c?.Owner == me, reached = owner || c?.Shares.Exists(s => s.UserName == me) == true;
            // A controller nobody owns takes the link steps from anyone; its join code links it to who sent it.
            bool free = c != null && c.Owner == null && c.JoinCode != null;
            switch (call)
            {
                case "GetDevices":
                    return _Ok(new JArray(_Seed.Controllers.Where(x => x.Owner == me || x.Shares.Exists(s => s.UserName == me)).Select(x => _DeviceFor(x, me))));
                case "GetStructuresMobileRelease":
                    return _Ok(_Seed.StructuresRelease);
                case "GetPayloadsStructure":
                    return _Structures((byte)a["familyId"], (byte)a["strucVersion"], Byte.Parse((string)a["languageId"]));
                case "GetProfile":
                    return _Ok(JObject.FromObject(user.Customer));
                case "UpdateProfile":
                    var customer = a["customer"].ToObject<Customer>();
                    customer.Email = me;
                    customer.IsOwner = user.Customer.IsOwner;
                    customer.IsOperator = user.Customer.IsOperator;
                    customer.IsProfileCompleted = true;
                    user.Customer = customer;
                    return _Ok();
                case "ChangePassword":
                    if (user.Password != (string)a["oldPassword"])
                        return _Fail(EnumErrorCode.BadRequest, "Wrong password");
                    user.Password = (string)a["newPassword"];
                    return _Ok();
                case "SendSetup" when reached || free && (byte)a["obj"] == (byte)EnumMqttDefaultTopics.OBJ_JOIN_CODE:
                    var setup = a["setup"].ToObject<byte[]>();
                    if (free && Encoding.ASCII.GetString(setup) == c.JoinCode)
                        c.Owner = me;
                    SetupReceived?.Invoke(serial, (byte)a["obj"], setup, (byte?)a["clientId"]);
                    return _Ok();
                case "SendCommand" when reached || free && (byte)a["cmd"]["Command"] == (byte)EnumCMDIndex.INIT_DISTRIBUTOR:
                    CommandReceived?.Invoke(serial, a["cmd"].ToObject<LibMqttDataCommand>());
                    return _Ok();
                case "SetNotifiationsForDevice" when reached:
                    c.Notifications[me] = a["notifications"].ToObject<LibNotificationsSettings>();
                    return _Ok();
                case "GetSharedUsers" when owner:
                    return _Ok(JArray.FromObject(c.Shares));
                case "SetSharedUser" when owner:
                    var rights = a["rights"].ToObject<SettingsRights>();
                    var other = _Find(rights.UserName);
                    if (other == null || other == user)
                        return _Fail(EnumErrorCode.NotFound, "404");
                    rights.CompleteName = $"{other.Customer.FirstName} {other.Customer.LastName}";
                    c.Shares.RemoveAll(s => s.UserName == rights.UserName);
                    c.Shares.Add(rights);
                    return _Ok();
                case "DeleteShareduserFromDevice" when owner:
                    return c.Shares.RemoveAll(s => s.UserName == (string)a["username"]) > 0 ? _Ok() : _Fail(EnumErrorCode.NotFound, "404");
                case "UnLinkOwnerFromDevice" when owner:
                    c.Owner = null;
                    c.Shares.Clear();
                    return _Ok();
                case "ChangeDeviceName" when owner:
                    c.Device.DeviceName = (string)a.SelectToken("deviceName.Name");
                    return _Ok();
            }
            return _Fail(EnumErrorCode.NotFound, $"{call} is not available here");
        }

        /// <summary>
        /// The device as the user sees it: shared or owned, with the rights of his share and his notification settings.
        /// </summary>
        private JObject _DeviceFor(Controller c, string me)
        {
            var d = JObject.FromObject(c.Device);
            var share = c.Shares.Find(s => s.UserName == me);
            d["Shared"] = share != null;
            if (share != null)
            {
                d["ProgramSettings"] = share.Program;
                d["RunSettings"] = share.Working;
                d["PanelSettings"] = share.Panel;
                d["UserSettings"] = share.User;
                d["AdvancedSettings"] = share.Expert;
                d["ManufacturerSettings"] = share.Manufacturer;
            }
            if (c.Notifications.TryGetValue(me, out var n))
                d.Merge(JObject.FromObject(n));
            return d;
        }

        private IEnumerable<JToken> _StructuresOf(byte familyId, byte structVersion) => _Seed.Structures.Where(s => s["Families"].Values<byte>().Contains(familyId) && (byte)s["StructVersion"] == structVersion);

        /// <summary>
        /// The family's structures; their texts are served for the requested language and every firmware.
        /// </summary>
        private ResponseObj _Structures(byte familyId, byte structVersion, byte languageId)
        {
            var list = new JArray(_StructuresOf(familyId, structVersion).Select(s => s.DeepClone()));
            foreach (JObject t in list.SelectTokens("$..Translations[*]").ToList())
            {
                t["TranslationId"] = languageId;
                t["Firmware"] = 255;
            }
            return list.Count > 0 ? _Ok(list) : _Fail(EnumErrorCode.NotFound, "404");
        }
    }
}
