using System;
using System.IO;
using System.Threading.Tasks;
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
            await Head.StartAsync();
            return run;
        }

        /// <summary>Starts the app again on the same data, as after closing it.</summary>
        public Task RestartAsync() => Head.StartAsync();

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
            // A user takes a moment to type: the page's own start (stored credentials read, and a sign-in
            // with them if there are any) is over before he signs in, or both sign in at once.
            await Task.Delay(300);
            await OnMain(() =>
            {
                Screen.Enter(1, user);
                Screen.Enter(2, password);
                Screen.Click(App.Resx.AppResources.lblLogin);
            });
        }

        public async ValueTask DisposeAsync() => await Cloud.StopAsync();
    }
}
