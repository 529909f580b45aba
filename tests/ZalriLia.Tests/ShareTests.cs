using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xunit;
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.Services;
using ZalriLia.App.ViewModels;
using ZalriLia.App.Views;
using ZalriLia.App.Views.Devices;
using ZalriLia.App.Views.Popup;
using ZalriLia.Lib.Models.MasterData.Customers;
using ZalriLia.Linux;

namespace ZalriLia.Tests
{
    /// <summary>
    /// Sharing a device, the shared users' rights and a device's notification settings, from the device list's swipe items.
    /// </summary>
    [Collection("ServiceBaseUrl")]
    public class ShareTests
    {
        private const string Serial = "20000001", Friend = "friend@farm.example";

        /// <summary>The owner shares the device, as another phone would have done before.</summary>
        private static async Task ShareAsync(SettingsRights rights)
        {
            var rest = new RestService();
            Assert.True((await rest.SetSharedUser(Serial, rights, (await rest.LoginAsync("owner@farm.example", "Irrigate25")).Message)).Success);
        }

        /// <summary>Swipes the device's row open and taps one of its icons.</summary>
        private static async Task TapOnRowAsync(string icon)
        {
            await AppRun.WaitFor(() => Screen.Elements(Screen.Top).OfType<Label>().FirstOrDefault(l => l.Text == "Well pump"));
            await AppRun.OnMain(() =>
            {
                Screen.Swipe("Well pump");
                Screen.Tap(icon);
            });
        }

        /// <summary>Waits until the request sent has been answered: its loading indicator is gone.</summary>
        private static Task AnsweredAsync() => AppRun.WaitFor(() => UserDialogs.Instance.Loading == null ? "" : null);

        private static async Task<DeviceSharePage> OpenSharesAsync()
        {
            await TapOnRowAsync("Share_filled");
            var page = await AppRun.PageAsync<DeviceSharePage>();
            await AppRun.WaitFor(() => page._Model.IsBusy ? null : page);
            // Rows once shown send their rights (their switches' two-way bindings write back); the user waits for it.
            await AppRun.OnMain(() => Screen.Describe(page));
            await AnsweredAsync();
            return page;
        }

        /// <summary>The device's shares as the service holds them.</summary>
        private static async Task<SettingsRights[]> SharesAsync() =>
            JArray.Parse($"{(await new RestService().GetSharedUsers(Serial, AppViewModel.CurrentUser.Token)).Detail}").ToObject<SettingsRights[]>();

        /// <summary>Taps the page's add icon and answers its prompt with that text, or cancels it.</summary>
        private static async Task PromptAsync(string text)
        {
            await AppRun.OnMain(() => Screen.Tap("add.svg"));
            await AppRun.PromptAsync(text);
        }

        [Fact]
        public async Task OwnerSharesByEmailWithTheDevicesRightsIncludingWorkingAndAnUnknownUserIsNotFound()
        {
            await using var run = await AppRun.StartAsync();
            await run.SignInAsync();
            var page = await OpenSharesAsync();
            Assert.Empty(page._Model.Shares);

            await PromptAsync("nobody@farm.example");
            Assert.Equal(AppResources.UserNotFound, await AppRun.AlertAsync());

            await PromptAsync(Friend);
            await AppRun.WaitFor(() => page._Model.Shares.FirstOrDefault(s => s.UserName == Friend));
            var sent = (await SharesAsync()).Single();
            Assert.True(sent.Working && sent.Program && sent.Panel && sent.User);

            // pulled again while the list refreshes: it shows busy until the refresh ends
            Assert.True(await AppRun.OnMain(() => { page._Model.LoadItemsCommand.Execute(null); page._Model.LoadItemsCommand.Execute(null); return page._Model.IsBusy; }));
            await AppRun.WaitFor(() => page._Model.IsBusy ? null : page._Model.Shares.FirstOrDefault(s => s.UserName == Friend));

            // Back on the list, its reload (the add prompt's cancel) still lists the devices.
            await AppRun.OnMain(() => Application.Current.MainPage.SendBackButtonPressed());
            await PromptAsync(null);
            await AppRun.WaitFor(() => ID4Session.LightDevices.GetValueOrDefault(Serial));
        }

        [Fact]
        public async Task RightSwitchedIsSentAndDeletedUserLeavesTheList()
        {
            await using var run = await AppRun.StartAsync();
            await ShareAsync(new SettingsRights { UserName = Friend, Program = true, Panel = true });
            await run.SignInAsync();
            var page = await OpenSharesAsync();

            await AppRun.OnMain(() => Screen.Toggle(2));
            await AnsweredAsync();
            Assert.False((await SharesAsync()).Single().Program);

            await AppRun.OnMain(() => Screen.Tap("trash"));
            await AppRun.AlertAsync();
            await AppRun.WaitFor(() => page._Model.Shares.Count == 0 ? page : null);
        }

        [Fact]
        public async Task SharedUserGetsOnlyTheGroupsHisRightsAllowAndCannotShareOrUnlink()
        {
            await using var run = await AppRun.StartAsync();
            await ShareAsync(new SettingsRights { UserName = Friend, Panel = true });
            await run.SignInAsync(Friend, "Sharing25");
            await AppRun.PageAsync<HomePage>();

            await TapOnRowAsync("Share_filled");
            await AppRun.OnMain(() => Screen.Tap("trash"));
            await AppRun.OnMain(() =>
            {
                Assert.True(ID4Session.LightDevices[Serial].Shared);
                Assert.Empty(ID4Session.GetSettingsForDevice(Serial, SettingsType.Programs));
                Assert.Equal(new[] { AppResources.Panel.ToUpper() }, ID4Session.GetSettingsForDevice(Serial, SettingsType.Configuration).Select(g => g.GroupName));
                Assert.IsType<HomePage>(Screen.Top);
            });
            Assert.Empty(LinuxPlatform.OpenAlerts);
        }

        [Fact]
        public async Task NotificationSettingsAreSavedAndShownWhenReopened()
        {
            await using var run = await AppRun.StartAsync();
            await run.SignInAsync();
            await TapOnRowAsync("bell_outline");
            await AppRun.PageAsync<ChangeDeviceNotificationsPopUp>();
            // Opening it sends the settings shown (its switches' two-way bindings write back); the user waits for it.
            await AnsweredAsync();
            await AppRun.OnMain(() => Screen.Toggle(1));
            await AnsweredAsync();
            var saved = (await new RestService().GetDevicesAsync(AppViewModel.CurrentUser.Token)).Find(d => d.Serial == Serial);
            Assert.False(saved.AlarmNotifications);
            Assert.True(saved.WarningNotifications);

            await AppRun.OnMain(() => Screen.Click(AppResources.lblClose));
            await AppRun.PageAsync<HomePage>();
            await TapOnRowAsync("bell_outline");
            var popup = await AppRun.PageAsync<ChangeDeviceNotificationsPopUp>();
            Assert.Equal(new bool?[] { false, true, true }, await AppRun.OnMain(() => Screen.Elements(popup).OfType<SfSwitch>().Select(s => s.IsOn).ToList()));
        }
    }
}
