/*
 * Each test starts a fresh app through ListAsync, which signs in and waits until the list shows
 * live controller state, then acts on the screen on the main thread and polls with AppRun.WaitFor
 * until session data or the described screen matches. Rows are read from ID4Session.LightDevices
 * through Row, so assertions only run once the MQTT state for that serial has arrived. Some tests
 * change the cloud side directly, through RestService calls or by moving simulated controllers,
 * and then wait for the app to follow. Every run is disposed with await using, which stops the
 * cloud.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.Services;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.Views;
using ZalriLia.Lib;
using ZalriLia.Lib.Models.Devices;
using ZalriLia.Linux;

namespace ZalriLia.Tests
{
    /// <summary>
    /// The device list after sign-in, fed by the simulated controllers over MQTT: search, reload, add, rename, unlink, map.
    /// </summary>
    [Collection("ServiceBaseUrl")]
    public class DeviceListTests
    {
        /// <summary>
        /// Gives null until the serial is listed with exactly this status and a status text set, so
        /// WaitFor keeps polling; a row that has the status but no text yet is not taken.
        /// </summary>
        private static ID4LightDeviceViewModel Row(string serial, EnumDeviceStatus status) =>
            ID4Session.LightDevices?.GetValueOrDefault(serial) is { } d && d.Status == status && d.ItemStatus != null ? d : null;

        private static async Task<AppRun> ListAsync()
        {
            var run = await AppRun.StartAsync();
            await run.SignInAsync();
            // The alarmed controller's text shows only once live state has reached the list, not
            // just the device names.
            await AppRun.ShowsAsync("Low pressure");
            return run;
        }

        [Fact]
        public async Task ControllersShowTheirLiveStateAndTheExpiredOneIsOutOfService()
        {
            await using var run = await ListAsync();

            var running = await AppRun.WaitFor(() => Row("20000001", EnumDeviceStatus.Running));
            Assert.True(running.Connected);
            // The tuple checks the text and the color in one assertion.
            Assert.Equal(("Irrigating", Color.FromHex(AppTheme.BusyColorHex)), (running.ItemStatus, running.StatusColor));
            var alarm = await AppRun.WaitFor(() => Row("50000002", EnumDeviceStatus.OnAlarm));
            Assert.Equal(("Low pressure", Color.FromHex(AppTheme.AlarmColorHex)), (alarm.ItemStatus, alarm.StatusColor));
            var offline = await AppRun.WaitFor(() => Row("30000002", EnumDeviceStatus.Offline));
            Assert.False(offline.Connected);
            Assert.Equal((AppResources.lblDisconnected, Color.FromHex(AppTheme.DefaultImageDisabledHex)), (offline.ItemStatus, offline.StatusColor));
            // The expired controller is matched by its OutOfService status, not by a text; its
            // color is plain black rather than a theme color.
            var expired = await AppRun.WaitFor(() => Row("20000002", EnumDeviceStatus.OutOfService));
            Assert.True(expired.ShowOutOfService);
            Assert.Equal(Color.Black, expired.StatusColor);
        }

        [Fact]
        public async Task SearchShowsTheDevicesWhoseNameSerialOrGroupHoldsIt()
        {
            await using var run = await ListAsync();

            // Entry 1 is the search box; the capitals in "REEL" still have to find both reels.
            await AppRun.OnMain(() => Screen.Enter(1, "REEL"));
            // Waiting for "Well pump" to drop out makes sure the text read back is the filtered
            // list.
            var shown = await AppRun.WaitFor(() => Screen.Describe(Screen.Top) is var s && !s.Contains("Well pump") ? s : null);
            Assert.Contains("Hose reel", shown);
            Assert.Contains("Hill reel", shown);
            // "south" is not in any shown name, so "Canal pump" has to be found through its serial
            // or group.
            await AppRun.OnMain(() => Screen.Enter(1, "south"));
            await AppRun.ShowsAsync("Canal pump");
            await AppRun.OnMain(() => Screen.Enter(1, ""));
            await AppRun.ShowsAsync("Well pump");
        }

        [Fact]
        public async Task ReloadFetchesTheListAgainAndOneAskedForMeanwhileIsDropped()
        {
            await using var run = await ListAsync();
            var rest = new RestService();
            var token = (await rest.LoginAsync("owner@farm.example", "Irrigate25")).Message;
            // The rename is made over REST, outside the app, so only a reload of the list can show
            // it.
            Assert.True((await rest.ChangeDeviceName(new DeviceName { Name = "Pump by the well", Serial = "20000001" }, token)).Success);

            await AppRun.OnMain(() => Screen.Tap("add"));
            // Null answers Cancel: adding nothing is what brings the list in again here.
            await AppRun.PromptAsync(null);
            await AppRun.ShowsAsync("Pump by the well");

            // a reload asked for while one runs leaves it busy until it ends
            var list = (DevicesListViewModel)App.Views.Devices.DevicesListView.CurrentInstance.BindingContext;
            // Both loads start without being awaited; the first has to leave IsBusy true, and the
            // second must not clear it.
            Assert.True(await AppRun.OnMain(() => { _ = list.LoadDevicesAsync(); _ = list.LoadDevicesAsync(); return list.IsBusy; }));
            // Then busy has to end, with the renamed device still listed.
            await AppRun.WaitFor(() => list.IsBusy ? null : "");
            await AppRun.ShowsAsync("Pump by the well");
        }

        [Fact]
        public async Task AddsADeviceBySerialAndJoinCode()
        {
            await using var run = await ListAsync();

            await AppRun.OnMain(() => Screen.Tap("add"));
            await AppRun.PromptAsync("20000003");
            // The serial is accepted, and the join-code prompt is asked for next; 4712 is a wrong
            // code.
            Assert.Equal(AppResources.InsertCode, await AppRun.PromptAsync("4712"));
            Assert.Equal("Request not accepted", await AppRun.AlertAsync());
            // After the refusal the code is asked for again, and the right one adds the device.
            await AppRun.PromptAsync("4711");
            await AppRun.ShowsAsync("New pump");
        }

        [Fact]
        public async Task AddRefusesASerialNotOf8DigitsAndOneAlreadyListed()
        {
            await using var run = await ListAsync();

            await AppRun.OnMain(() => Screen.Tap("add"));
            // Seven digits are refused before any code is asked for.
            await AppRun.PromptAsync("2000000");
            Assert.Equal(AppResources.InsertSerialNumber, await AppRun.AlertAsync());
            // An eight-digit serial that is already listed is refused as well.
            await AppRun.PromptAsync("20000001");
            Assert.Equal(AppResources.DeviceAlreadyAssigned, await AppRun.AlertAsync());
            // After both refusals no prompt is left open.
            Assert.Null(Acr.UserDialogs.UserDialogs.Instance.Current);
        }

        [Fact]
        public async Task RenamedDeviceShowsItsNewNameInTheList()
        {
            await using var run = await ListAsync();

            await AppRun.OnMain(() => Screen.Tap("Well pump"));
            await AppRun.PageAsync<App.Views.Devices.V2.DeviceDetailPage>();
            // On the detail page the device's name opens the rename prompt.
            await AppRun.OnMain(() => Screen.Tap("Well pump"));
            await AppRun.PromptAsync("Pump by the well");
            await AppRun.ShowsAsync("Pump by the well");
            await AppRun.OnMain(() => Application.Current.MainPage.SendBackButtonPressed());
            await AppRun.PageAsync<HomePage>();
            await AppRun.ShowsAsync("Pump by the well");
        }

        [Fact]
        public async Task UnlinkedDeviceLeavesTheList()
        {
            await using var run = await ListAsync();

            await AppRun.OnMain(() => Screen.Swipe("Canal pump"));
            // Swiping the row shows its four action icons in this order.
            await AppRun.ShowsAsync("(icon bell_outline)\n  (icon Share_filled)\n  (icon linking)\n  (icon trash)");
            await AppRun.OnMain(() => Screen.Tap("trash"));
            Assert.Equal(AppResources.UnlinkWarning, await AppRun.AlertAsync());
            // Requiring "Well pump" as well keeps an empty or half-drawn screen from passing.
            await AppRun.WaitFor(() => Screen.Describe(Screen.Top) is var s && s.Contains("Well pump") && !s.Contains("Canal pump") ? s : null);
        }

        [Fact]
        public async Task MapPinsEachDeviceWhereItIsAndKeepsTheChosenMapType()
        {
            await using var run = await ListAsync();
            // one controller stands west of Greenwich and south of the equator
            await run.Cloud.Simulated("30000002").MoveAsync(-34.6, -58.4);
            // The map is opened only after the session holds the negative longitude.
            await AppRun.WaitFor(() => ID4Session.Devices["30000002"].Longitude < 0 ? "" : null);

            await AppRun.OnMain(() => Screen.Tab("Map"));
            var map = await AppRun.WaitFor(() => Screen.Elements(Screen.Top).OfType<Map>().FirstOrDefault());
            // Pins follow ID4Session.Devices in order, labelled by serial, at the stored
            // coordinates.
            Assert.Equal(ID4Session.Devices.Cast<ID4Device>().Select(d => (d.Serial, d.Latitude, d.Longitude)), map.Pins.Select(p => (p.Label, p.Position.Latitude, p.Position.Longitude)));
            Assert.Contains(map.Pins, p => p.Label == "50000002" && p.Position.Latitude == 45.27);
            Assert.Equal(MapType.Street, map.MapType);
            await AppRun.OnMain(() => Screen.Tap("Satellite"));
            // The Satellite button sets the Hybrid map type.
            Assert.Equal(MapType.Hybrid, map.MapType);
            // one that loses its fix leaves the map drawn again
            await run.Cloud.Simulated("20000001").MoveAsync(0, 0);
            // A move to 0, 0 counts as a lost fix; the map is replaced by a new element, so it is
            // told apart by reference.
            var redrawn = await AppRun.WaitFor(() => Screen.Elements(Screen.Top).OfType<Map>().Single() is var m && m != map ? m : null);
            Assert.DoesNotContain(redrawn.Pins, p => p.Label == "20000001");

            // The restart keeps the data folder, so the map type chosen before has to come back
            // from it.
            await run.RestartAsync();
            var home = await AppRun.PageAsync<HomePage>();
            await AppRun.OnMain(() => Screen.Tab("Map"));
            // The view model's flag is awaited before the map's type is checked.
            await AppRun.WaitFor(() => home.BindingContext is HomePageViewModel { SatelliteFilledEnabled: true } m ? m : null);
            Assert.Equal(MapType.Hybrid, Screen.Elements(home).OfType<Map>().Single().MapType);

            // signed out, the next user's map shows his devices (none), not the last user's
            await AppRun.MenuAsync(AppResources.lblLogout);
            // Accepts the logout confirmation.
            await AppRun.AlertAsync();
            await AppRun.PageAsync<App.Views.Logon.LoginPage>();
            // As in SignInAsync, the login page first fills its entries from the stored user; the
            // test types only after that.
            await Task.Delay(500);
            await AppRun.OnMain(() => { Screen.Enter(1, "friend@farm.example"); Screen.Enter(2, "Sharing25"); Screen.Click(AppResources.lblLogin); });
            await AppRun.PageAsync<HomePage>();
            await AppRun.OnMain(() => Screen.Tab("Map"));
            // The second user has no devices, so any pin would be one left over from the last
            // user.
            Assert.Empty((await AppRun.WaitFor(() => Screen.Elements(Screen.Top).OfType<Map>().FirstOrDefault())).Pins);
        }
    }
}
