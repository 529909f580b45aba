using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;
using ZalriLia.App.Helpers;
using ZalriLia.App.Views;
using ZalriLia.Lib;

namespace ZalriLia.Tests
{
    /// <summary>
    /// The device list after sign-in, fed by the simulated controllers over MQTT.
    /// </summary>
    [Collection("ServiceBaseUrl")]
    public class DeviceListTests
    {
        [Fact]
        public async Task ControllersShowTheirLiveStateAndTheExpiredOneIsOutOfService()
        {
            await using var run = await AppRun.StartAsync();
            await run.SignInAsync();
            await AppRun.PageAsync<HomePage>();

            var running = await AppRun.WaitFor(() => ID4Session.LightDevices?.GetValueOrDefault("20000001") is { Status: EnumDeviceStatus.Running, ItemStatus: "Irrigating" } d ? d : null);
            Assert.True(running.Connected);
            var expired = await AppRun.WaitFor(() => ID4Session.LightDevices?.GetValueOrDefault("20000002"));
            Assert.Equal(EnumDeviceStatus.OutOfService, expired.Status);
            Assert.True(expired.ShowOutOfService);
        }
    }
}
