using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using ZalriLia.App.Helpers;
using ZalriLia.App.Services;
using ZalriLia.Cloud;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.Devices;
using ZalriLia.Lib.Models.MasterData.Customers;

namespace ZalriLia.Tests
{
    /// <summary>
    /// The calls the account, device and share jobs make, through RestService against a fresh cloud stand-in.
    /// </summary>
    [Collection("ServiceBaseUrl")]
    public class RestServiceTests : IAsyncLifetime
    {
        private const string Owner = "owner@farm.example", Friend = "friend@farm.example";
        private CloudService _Cloud;
        private readonly RestService _Rest = new RestService();

        public async Task InitializeAsync()
        {
            _Cloud = await CloudService.StartAsync();
            ConstantHelper.ServiceBaseUrl = _Cloud.BaseUrl;
        }

        public Task DisposeAsync() => _Cloud.StopAsync();

        private async Task<string> SignIn(string usr, string pwd)
        {
            var res = await _Rest.LoginAsync(usr, pwd);
            Assert.True(res.Success);
            Assert.False(string.IsNullOrEmpty(res.Message));
            return res.Message;
        }

        [Fact]
        public async Task OwnerSignsInAndGetsProfileDevicesAndStructures()
        {
            var token = await SignIn(Owner, "Irrigate25");
            Assert.Equal(Owner, JObject.Parse(_Rest.GetProfile(token).Detail.ToString()).ToObject<Customer>().Email);

            var devices = await _Rest.GetDevicesAsync(token);
            Assert.Equal(new[] { "20000001", "30000001", "50000001", "20000002", "50000002", "30000002" }, devices.Select(d => d.Serial));
            Assert.Equal(new byte?[] { 2, 3, 5, 2, 5, 3 }, devices.Select(d => d.FamilyId));
            Assert.Single(devices, d => d.ExpiringDate < DateTime.Today);
            Assert.Equal(3, await _Rest.GetStructuresMobileReleaseAsync(token, 3, 11));

            var res = await _Rest.GetPayloadsStructureAsync(token, 3, 11, "1");
            var run = JArray.Parse(res.Detail.ToString()).ToObject<LibMqttDataFromDevice[]>().Single(s => s.Obj == 2);
            run.Init();
            run.SetIncomingBuffer(new byte[] { 0xAA, 0, 0, 0, 0, 3, 4, 1, 0, 1, 2 });
            Assert.Equal(EnumDeviceStatus.Running, (EnumDeviceStatus)run.GetValue("state"));
            Assert.Equal((byte)2, (byte)run.GetValue("alarm"));
        }

        [Fact]
        public async Task WrongPasswordIsRefusedAndNoServiceIsAConnectionError()
        {
            var res = await _Rest.LoginAsync(Owner, "Irrigate26");
            Assert.False(res.Success);
            Assert.NotEqual("503", res.Message);
            Assert.Null(await _Rest.GetDevicesAsync("not-a-token"));

            await _Cloud.StopAsync();
            Assert.Equal("503", (await _Rest.LoginAsync(Owner, "Irrigate25")).Message);
            Assert.Equal("503", _Rest.GetProfile("any").Message);
        }

        [Fact]
        public async Task RegistrationAndResetMailTemporaryPasswordsThatSignIn()
        {
            Assert.True(_Rest.Registration(new Customer { Email = "new@farm.example", FirstName = "Ada", LastName = "Neri", Language = 1 }).Success);
            Assert.False(_Rest.Registration(new Customer { Email = Friend }).Success);
            var temporary = _Cloud.Mailbox["new@farm.example"];
            Assert.True(temporary.Length < 8);

            var token = await SignIn("new@farm.example", temporary);
            Assert.False((await _Rest.ChangePassword("wrong", "Meadows25", token)).Success);
            Assert.True((await _Rest.ChangePassword(temporary, "Meadows25", token)).Success);
            await SignIn("new@farm.example", "Meadows25");

            Assert.True(_Rest.ResetPwd("new@farm.example").Success);
            await SignIn("new@farm.example", _Cloud.Mailbox["new@farm.example"]);
            var unknown = _Rest.ResetPwd("nobody@farm.example");
            Assert.False(unknown.Success);
            Assert.True(string.IsNullOrEmpty(unknown.Message));
        }

        [Fact]
        public async Task ProfileUpdateIsReadBack()
        {
            var token = await SignIn(Friend, "Sharing25");
            var customer = JObject.Parse(_Rest.GetProfile(token).Detail.ToString()).ToObject<Customer>();
            customer.City = "Ulm";
            Assert.True((await _Rest.UpdateProfileAsync(token, customer)).Success);

            var again = JObject.Parse(_Rest.GetProfile(token).Detail.ToString()).ToObject<Customer>();
            Assert.Equal("Ulm", again.City);
            Assert.True(again.IsProfileCompleted);
        }

        [Fact]
        public async Task OwnerSharesADeviceWithAKnownUserOnly()
        {
            var token = await SignIn(Owner, "Irrigate25");
            Assert.Equal("404", (await _Rest.SetSharedUser("20000001", new SettingsRights { UserName = "nobody@farm.example" }, token)).Message);
            Assert.True((await _Rest.SetSharedUser("20000001", new SettingsRights { UserName = Friend, Program = true }, token)).Success);
            var shares = JArray.Parse(string.Format("{0}", (await _Rest.GetSharedUsers("20000001", token)).Detail)).ToObject<SettingsRights[]>();
            Assert.Equal(Friend, Assert.Single(shares).UserName);

            var shared = Assert.Single(await _Rest.GetDevicesAsync(await SignIn(Friend, "Sharing25")));
            Assert.True(shared.Shared && shared.ProgramSettings && !shared.PanelSettings);

            Assert.True((await _Rest.DeleteShareduserFromDevice("20000001", Friend, token)).Success);
            Assert.Equal("[]", string.Format("{0}", (await _Rest.GetSharedUsers("20000001", token)).Detail));
        }

        [Fact]
        public async Task DeviceCallsReachTheServiceAndItsControllers()
        {
            var token = await SignIn(Owner, "Irrigate25");
            string setup = null, command = null;
            _Cloud.SetupReceived += (serial, obj, data, clientId) => setup = $"{serial} {obj} {Convert.ToHexString(data)} {clientId}";
            _Cloud.CommandReceived += (serial, cmd) => command = $"{serial} {cmd.Command} {cmd.ClientId}";

            Assert.True((await _Rest.SendSetupAsync(token, "50000001", 254, new byte[] { 0x31, 0x32, 0x33, 0x34 }, 200)).Success);
            Assert.Equal("50000001 254 31323334 200", setup);
            Assert.True((await _Rest.SendCommandAsync(token, "30000001", new LibMqttDataCommand { Command = 3, ClientId = 201 })).Success);
            Assert.Equal("30000001 3 201", command);

            Assert.True((await _Rest.SetNotifiationsForDevice("30000001", new LibNotificationsSettings { AlarmNotifications = true }, token)).Success);
            Assert.True((await _Rest.ChangeDeviceName(new DeviceName { Name = "Reel by the river", Serial = "30000001" }, token)).Success);
            Assert.True((await _Rest.UnLinkOwnerFromDevice("20000002", token)).Success);

            var devices = await _Rest.GetDevicesAsync(token);
            var reel = devices.Single(d => d.Serial == "30000001");
            Assert.Equal("Reel by the river", reel.DeviceName);
            Assert.True(reel.AlarmNotifications && !reel.InfoNotifications);
            Assert.DoesNotContain(devices, d => d.Serial == "20000002");
        }
    }
}
