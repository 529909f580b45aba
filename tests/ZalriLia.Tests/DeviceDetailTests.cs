using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using Acr.UserDialogs;
using MQTTnet;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.Services;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.App.ViewModels.V2;
using ZalriLia.App.Views.CView.Settings.Controls;
using ZalriLia.App.Views.CView.V2.Widgets;
using ZalriLia.App.Views.Popup;
using ZalriLia.App.Views.Devices.V2;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Linux;

namespace ZalriLia.Tests
{
    /// <summary>
    /// A device's detail page, opened from the list as the user does, against the simulated controllers.
    /// </summary>
    [Collection("ServiceBaseUrl")]
    public class DeviceDetailTests
    {
        /// <summary>Signs in, waits for the device's row to show its live state, taps it and waits for its page to be drawn.</summary>
        private static async Task<DeviceDetailPage> OpenAsync(AppRun run, string name)
        {
            await run.SignInAsync();
            await AppRun.WaitFor(() => Shown(name) != null && ID4Session.LightDevices.Values.Single(d => d.DeviceName == name).Status != EnumDeviceStatus.Unknown ? "" : null);
            await AppRun.OnMain(() => Screen.Tap(name));
            return await AppRun.WaitFor(() => Screen.Top is DeviceDetailPage page && page.Width > 0 ? page : null);
        }

        /// <summary>The text the screen shows after the label, if it shows the label.</summary>
        private static string Shown(string label)
        {
            var lines = Screen.Describe(Screen.Top).Split('\n').Select(l => l.Trim()).ToList();
            var at = lines.IndexOf(label);
            return at < 0 || at + 1 == lines.Count ? null : lines[at + 1];
        }

        private static Task<string> ShownAsync(string label) => AppRun.WaitFor(() => Shown(label));

        /// <summary>Does what changes a value, confirms the sending and waits until it is acknowledged, with no error shown.</summary>
        private static async Task SendAsync(Action change)
        {
            // the controller's answer can end the sending within milliseconds: it is caught as it comes
            var answered = new TaskCompletionSource();
            Func<MqttApplicationMessageReceivedEventArgs, Task> answer = e =>
            {
                if (e.ApplicationMessage.Topic.EndsWith("/RES"))
                    answered.TrySetResult();
                return Task.CompletedTask;
            };
            MqttHelper.MqttClient.ApplicationMessageReceivedAsync += answer;
            try
            {
                await AppRun.OnMain(change);
                await AppRun.AlertAsync();
                await answered.Task.WaitAsync(TimeSpan.FromSeconds(20));
            }
            finally
            {
                MqttHelper.MqttClient.ApplicationMessageReceivedAsync -= answer;
            }
            // then the sending ends and takes its popup down
            await AppRun.WaitFor(() => MqttHelper.IsBusy || PopupNavigation.Instance.PopupStack.Count > 0 ? null : "");
            Assert.Empty(LinuxPlatform.OpenAlerts);
        }

        [Theory]
        [InlineData("Well pump", "Engine temperature", "82")]
        [InlineData("Hose reel", "Sprinkler (m)", "120")]
        [InlineData("Booster pump", "Inverter voltage", "400")]
        public async Task DashboardCountersAndServiceShowTheControllersValuesAndFollowThem(string device, string label, string value)
        {
            await using var run = await AppRun.StartAsync();
            await OpenAsync(run, device);
            Assert.Equal(value, await ShownAsync(label));
            Assert.Equal((new DateTime(2099, 12, 31) - DateTime.Today).Days.ToString(), await ShownAsync(AppResources.DaysRemain));
            var total = double.Parse(await ShownAsync("Total hours"), CultureInfo.InvariantCulture);
            await AppRun.WaitFor(() => double.Parse(Shown("Total hours"), CultureInfo.InvariantCulture) > total ? "" : null);
        }

        [Fact]
        public async Task PipePressureGaugeFollowsTheInputsOfTheWorkingState()
        {
            await using var run = await AppRun.StartAsync();
            var page = await OpenAsync(run, "Well pump");
            var pipe = await AppRun.OnMain(() => (ParameterViewModel<double>)page.Descendants().OfType<LightGaugeView>().Single(v => v.ParameterName == "barPipe").BaseModel);

            // the inputs (bit 5 of the working state) are on: the gauge shows in its enabled look
            await AppRun.WaitFor(() => pipe.IconColor == pipe.EnabledColor && pipe.Opacity == 1 ? "" : null);

            // the controller reports its inputs off: the gauge takes its disabled look
            var state = await AppRun.OnMain(() => DeviceDetailPage.CurrentDevice.GetStructure(EnumMqttDefaultTopics.OBJ_RUN));
            var buffer = await AppRun.OnMain(() => (byte[])state.Buffer.Clone());
            buffer[state.GetDataType("workingState").Index] &= 0b1101_1111;
            await run.Cloud.Simulated("20000001").SetupAsync((byte)EnumMqttDefaultTopics.OBJ_RUN, buffer, null);
            await AppRun.WaitFor(() => pipe.IconColor == pipe.DisabledColor ? "" : null);
        }

        [Fact]
        public async Task WorkButtonSendsTheCommandTheStateOffersConfirmedAndAcknowledgedOrShowsItsRefusal()
        {
            await using var run = await AppRun.StartAsync();
            await OpenAsync(run, "Well pump");

            // running, it offers work; the controller faults before the user confirms, and refuses it
            await AppRun.OnMain(() => Screen.Tap("play_button"));
            await AppRun.WaitFor(() => LinuxPlatform.OpenAlerts.FirstOrDefault());
            await run.Cloud.Simulated("20000001").FaultAsync(1);
            await AppRun.ShowsAsync("Low pressure");
            LinuxPlatform.AnswerAlert(true);
            Assert.Equal("Request not accepted", await AppRun.AlertAsync());

            // alarmed, it offers the reset, which is acknowledged: the controller irrigates again
            await AppRun.OnMain(() => Screen.Tap("reset_button"));
            await AppRun.AlertAsync();
            await AppRun.ShowsAsync("Irrigating");
            await AppRun.WaitFor(() => MqttHelper.IsBusy ? null : "");
            Assert.Empty(LinuxPlatform.OpenAlerts);

            // stopping on an alarm, it offers the emergency stop, which is acknowledged: the controller stands by
            await AppRun.OnMain(() => Application.Current.MainPage.SendBackButtonPressed());
            await AppRun.OnMain(() => Screen.Tap("Ditch pump"));
            await AppRun.WaitFor(() => Screen.Top is DeviceDetailPage && DeviceDetailPage.CurrentDevice?.Serial == "20000004" ? "" : null);
            await SendAsync(() => Screen.Tap("stop_button"));
            await AppRun.ShowsAsync("Stand-by");
        }

        [Theory]
        [InlineData("Well pump")]
        [InlineData("Booster pump")]
        public async Task PumpParametersFromTheDashboardAreSentAcknowledgedAndShown(string name)
        {
            await using var run = await AppRun.StartAsync();
            await OpenAsync(run, name);
            // what is sent is the whole setting object: it has to have come from the controller first
            await AppRun.WaitFor(() => DeviceDetailPage.CurrentDevice.GetValue<byte>("mode", EnumMqttDefaultTopics.D07) == 0xAA ? "" : null);

            // the irrigation time is 1 to 1440 min: 0 is refused with the limits, and nothing is sent
            await AppRun.OnMain(() => { Screen.Tap("Working time (min)"); Screen.Wheels("0|0|0|0|0"); });
            Assert.Contains("Min: 1", await AppRun.AlertAsync());

            var device = DeviceDetailPage.CurrentDevice;
            await SendAsync(() => { Screen.Tap("Working time (min)"); Screen.Wheels("0|0|0|9|0"); });
            await AppRun.WaitFor(() => device.GetValue<ushort>("irrigationTime", EnumMqttDefaultTopics.D07) == 90 ? "" : null);
            await SendAsync(() => Screen.Toggle(1));
            await AppRun.WaitFor(() => device.GetValue<bool>("stopCycles", EnumMqttDefaultTopics.D07) && Shown("A1") != null ? "" : null);
            await SendAsync(() => { Screen.Tap("A1"); Screen.Wheels("2, PROGRAM 2"); });
            await AppRun.WaitFor(() => device.GetValue<ushort>("workingTime") == 90 && device.GetValue<bool>("stopCycles") && Shown("Working time (min)") == "90" ? Shown("A2") : null);
            Assert.Equal("(on)", Shown("Stop cycles"));
        }

        [Fact]
        public async Task ASendingAskedForWhileAnotherAwaitsItsAcknowledgementIsRefusedAsBusyAndTheOtherIsStillAcknowledged()
        {
            await using var run = await AppRun.StartAsync();
            await OpenAsync(run, "Well pump");
            await AppRun.WaitFor(() => DeviceDetailPage.CurrentDevice.GetValue<byte>("mode", EnumMqttDefaultTopics.D07) == 0xAA ? "" : null);
            // the cloud answers the app's request (the controller has already acknowledged it) once the other is asked for
            var asked = new ManualResetEventSlim();
            run.Cloud.SetupReceived += (serial, obj, setup, clientId) => asked.Wait(TimeSpan.FromSeconds(20));
            run.Cloud.CommandReceived += (serial, cmd) => asked.Wait(TimeSpan.FromSeconds(20));
            async Task OtherAskedForAsync(Action first, Action other)
            {
                asked.Reset();
                await AppRun.OnMain(first);
                await AppRun.AlertAsync();
                await AppRun.WaitFor(() => MqttHelper.IsBusy ? "" : null);
                await AppRun.OnMain(other);
                await AppRun.AlertAsync();
                Assert.Equal("Busy", await AppRun.AlertAsync());
                Assert.True(MqttHelper.IsBusy); // the first still holds the exchange
                asked.Set();
                await AppRun.WaitFor(() => MqttHelper.IsBusy || PopupNavigation.Instance.PopupStack.Count > 0 ? null : "");
                Assert.Empty(LinuxPlatform.OpenAlerts);
            }

            // a setting awaits its acknowledgement when the work command is asked for, then the other way round
            await OtherAskedForAsync(() => { Screen.Tap("Working time (min)"); Screen.Wheels("0|0|0|9|0"); }, () => Screen.Tap("play_button"));
            await OtherAskedForAsync(() => Screen.Tap("play_button"), () => { Screen.Tap("Working time (min)"); Screen.Wheels("0|0|1|0|0"); });
        }

        [Fact]
        public async Task IrrigationMachineModeFromTheDashboardIsSentAcknowledgedAndShown()
        {
            await using var run = await AppRun.StartAsync();
            await OpenAsync(run, "Hose reel");
            await SendAsync(() => { Screen.Tap("Automatic"); Screen.Wheels("MANUAL"); });
            await AppRun.ShowsAsync("Manual");
            Assert.Equal(0x55, DeviceDetailPage.CurrentDevice.GetValue<byte>("mode"));
        }

        [Fact]
        public async Task ProgramRenamedAndEditedInItsTabIsSentAcknowledgedAndShown()
        {
            await using var run = await AppRun.StartAsync();
            await OpenAsync(run, "Well pump");
            await AppRun.OnMain(() => Screen.Tab(AppResources.Programs));
            await AppRun.ShowsAsync("AUTOMATIC PROGRAM 1");
            await AppRun.OnMain(() => { Screen.Tap("AUTOMATIC PROGRAM 1"); Screen.Tap("PROGRAM 1"); });
            await AppRun.WaitFor(() => UserDialogs.Instance.Current);
            UserDialogs.Instance.Answer(true, "Été");

            // the irrigation time is 1 to 1440 min: 0 is refused with the limits
            await AppRun.OnMain(() => { Screen.Tap("120"); Screen.Wheels("0|0|0|0"); });
            Assert.Contains("Max: 1440", await AppRun.AlertAsync());

            await AppRun.OnMain(() => { Screen.Tap("120"); Screen.Wheels("0|0|9|0"); });
            await SendAsync(() => Screen.Click(AppResources.Send));
            var program = DeviceDetailPage.CurrentDevice.GetStructure(EnumMqttDefaultTopics.OBJ_PROGRAM_1);
            // the name's accented letters take two bytes each: the program stays active
            await AppRun.WaitFor(() => program.GetValue("programName") == "ÉTÉ" && program.GetValue("A03") == 90 && program.GetValue("A02") ? "" : null);
            await AppRun.OnMain(() => Screen.Tab(AppResources.lblRunTime));
            Assert.Equal("ÉTÉ", await ShownAsync("A1"));
        }

        [Fact]
        public async Task IrrigationMachineProgramIsEditedSentAndAcknowledged()
        {
            await using var run = await AppRun.StartAsync();
            await OpenAsync(run, "Hose reel");
            await AppRun.OnMain(() => Screen.Tab(AppResources.Programs));
            await AppRun.ShowsAsync("25.0");
            // 12.6 m/h is 126 tenths, though 12.6 / 0.1 comes to 125.99999999999999
            await AppRun.OnMain(() => { Screen.Tap("25.0"); Screen.Wheels("1|2|.|6"); });
            await SendAsync(() => Screen.Click(AppResources.Send));
            await AppRun.WaitFor(() => Math.Round(DeviceDetailPage.CurrentDevice.GetValue<double>("p_speed_1", EnumMqttDefaultTopics.OBJ_MANUAL), 1) == 12.6 ? "" : null);
        }

        [Fact]
        public async Task DiagnosticsShowTheWorkingStateAndTheWarningsPopupListsTheActiveWarnings()
        {
            await using var run = await AppRun.StartAsync();
            var page = await OpenAsync(run, "Well pump");
            await AppRun.OnMain(() => Screen.Tab(AppResources.Diagnostic));
            await AppRun.ShowsAsync("Obstacle sensor");
            // the working state has WiFi, its signal and MQTT on, the WiFi network and Ethernet off (their sensors set up);
            // the inputs and the battery voltage on, WPAN off (no setting behind them)
            var off = Color.FromHex(AppTheme.AlarmColorHex);
            var idle = Color.FromHex(AppTheme.SecondaryColorHex);
            Assert.Equal(new[] { Color.Green, Color.Green, off, Color.Green, off, Color.Green, Color.Green, idle }, await AppRun.OnMain(() =>
                page.Descendants().OfType<DiagnosticFieldView>().Take(8).Select(v => ((DiagnostiViewModel)v.BindingContext).IconColor).ToArray()));

            // stopped from another phone, it signals two warnings: the popup lists them and follows them
            var rest = new RestService();
            await rest.SendCommandAsync((await rest.LoginAsync("owner@farm.example", "Irrigate25")).Message, "20000001", new LibMqttDataCommand(EnumCMDIndex.OPTION_STOP));
            await run.Cloud.Simulated("20000001").FaultAsync(0, 0b11);
            await AppRun.ShowsAsync("Stand-by\n  (icon warning)\n  2");
            await AppRun.OnMain(() => Screen.Tap("Stand-by"));
            await AppRun.PageAsync<ID4PopUp>();
            Assert.Equal("Low fuel", await ShownAsync("Low battery"));
            await run.Cloud.Simulated("20000001").FaultAsync(0, 0b01);
            await AppRun.WaitFor(() => Shown("Low battery") == "<OK>" ? "" : null);
            await AppRun.OnMain(() => Screen.Click("OK"));
            await AppRun.PageAsync<DeviceDetailPage>();

            // closed, it follows them no more: their end leaves a popup opened since open
            await AppRun.MenuAsync(AppResources.PasswordChange);
            var change = await AppRun.PageAsync<PasswordChange>();
            await run.Cloud.Simulated("20000001").FaultAsync(0, 0);
            await AppRun.WaitFor(() => DeviceDetailPage.CurrentDevice.Warnings ? null : "");
            await Task.Delay(500);
            Assert.Same(change, await AppRun.OnMain(() => Screen.Top));
        }

        [Fact]
        public async Task ExpiredDeviceShowsTheExpiredPanelNoTabsAndSendsNothing()
        {
            await using var run = await AppRun.StartAsync();
            var sent = 0;
            run.Cloud.CommandReceived += (serial, cmd) => sent++;
            run.Cloud.SetupReceived += (serial, obj, setup, clientId) => sent++;
            await OpenAsync(run, "Old pump");
            await AppRun.ShowsAsync(AppResources.DeviceExpired);
            await AppRun.OnMain(() => Screen.Tap("play_button"));
            await Task.Delay(1000);
            Assert.DoesNotContain(AppResources.lblRunTime, await AppRun.OnMain(() => Screen.Describe(Screen.Top)));
            Assert.Empty(LinuxPlatform.OpenAlerts);
            Assert.Equal(0, sent);
        }
    }
}
