using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;
using ZalriLia.App.Helpers;
using ZalriLia.Cloud;
using ZalriLia.Linux;

namespace ZalriLia.Tests
{
    /// <summary>
    /// The app run from the start on the Linux head, against a fresh cloud stand-in and an empty data folder.
    /// </summary>
    public sealed class AppRun : IAsyncDisposable
    {
        public CloudService Cloud { get; private set; }

        public static async Task<AppRun> StartAsync()
        {
            Head.Init();
            var run = new AppRun { Cloud = await CloudService.StartAsync() };
            ConstantHelper.ServiceBaseUrl = run.Cloud.BaseUrl;
            ConstantHelper.MqttUrl = "127.0.0.1";
            ConstantHelper.MqttPort = run.Cloud.MqttPort;
            LinuxSQLite.DataFolder = Path.Combine(Path.GetTempPath(), "zalrilia-tests", Guid.NewGuid().ToString("N"));
            lock (LinuxPlatform.OpenAlerts) LinuxPlatform.OpenAlerts.Clear();
            App.Views.HomePage.IsInitialized = false; // as in a new process: the profile loads again
            // As in a new process (the head closes the earlier app's popups): nobody signed in, no language chosen.
            await ForgetUserAndLanguageAsync();
            // As in a new process, no device's detail page is open.
            App.Views.Devices.V2.DeviceDetailPage.CurrentDevice = null;
            UIHelper.CurrentDeviceView = null;
            await Head.StartAsync();
            return run;
        }

        /// <summary>Starts the app again on the same data, as after closing it: as in a new process, nobody is signed in and no language applied yet.</summary>
        public async Task RestartAsync()
        {
            await ForgetUserAndLanguageAsync();
            await Head.StartAsync();
        }

        static async Task ForgetUserAndLanguageAsync()
        {
            await OnMain(() => { App.Resx.AppResources.Culture = App.Resx.EDCLabels.Culture = null; System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture; });
            App.ViewModels.AppViewModel.CurrentUser = null;
        }

        public static Task<T> OnMain<T>(Func<T> work) => LinuxPlatform.Main.InvokeAsync(() => Task.FromResult(work()));

        public static Task OnMain(Action work) => LinuxPlatform.Main.InvokeAsync(work);

        /// <summary>Waits until the probe, run on the main thread, gives something.</summary>
        public static async Task<T> WaitFor<T>(Func<T> probe, int seconds = 20) where T : class
        {
            for (var until = DateTime.Now.AddSeconds(seconds); DateTime.Now < until; await Task.Delay(100))
            {
                var found = await OnMain(probe);
                if (found != null)
                    return found;
            }
            throw new TimeoutException($"Waited for {typeof(T).Name}; the screen shows {await OnMain(() => Screen.Describe(Screen.Top))}");
        }

        public static Task<T> PageAsync<T>(int seconds = 20) where T : Page => WaitFor(() => Screen.Top as T, seconds);

        /// <summary>Signs in from the first screen, as the user does.</summary>
        public async Task SignInAsync(string user = "owner@farm.example", string password = "Irrigate25")
        {
            await PageAsync<App.Views.Logon.AskForLoginPage>();
            await OnMain(() => Screen.Click(App.Resx.AppResources.lblLogin));
            await PageAsync<App.Views.Logon.LoginPage>();
            // The page, on appearing, looks up the stored user and signs in with what its entries hold: a user reads it first.
            await Task.Delay(500);
            await OnMain(() =>
            {
                Screen.Enter(1, user);
                Screen.Enter(2, password);
                Screen.Click(App.Resx.AppResources.lblLogin);
            });
        }

        /// <summary>Opens the side menu and taps what shows that text there.</summary>
        public static Task MenuAsync(string text) => OnMain(() =>
        {
            ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
            Screen.Tap(text);
        });

        /// <summary>Waits until the screen shows that text.</summary>
        public static Task<string> ShowsAsync(string text) => WaitFor(() => Screen.Describe(Screen.Top) is var shown && shown.Contains(text) ? shown : null);

        /// <summary>Waits for a prompt and answers it: OK with the text, or Cancel when it is null; gives the prompt's message.</summary>
        public static async Task<string> PromptAsync(string text)
        {
            var prompt = await WaitFor(() => UserDialogs.Instance.Current as PromptConfig);
            await OnMain(() => UserDialogs.Instance.Answer(text != null, text));
            return prompt.Message;
        }

        /// <summary>Waits for an alert and answers it (true: its accept button); gives its message.</summary>
        public static async Task<string> AlertAsync(bool accept = true)
        {
            var alert = await WaitFor(() => { lock (LinuxPlatform.OpenAlerts) return LinuxPlatform.OpenAlerts.FirstOrDefault(); });
            await OnMain(() => LinuxPlatform.AnswerAlert(accept));
            return alert.Message;
        }

        public async ValueTask DisposeAsync() => await Cloud.StopAsync();
    }
}
