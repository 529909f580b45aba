// The start: stand-in for the phone's platform head. It sets up the platform, registers the
// platform services, creates the app and runs it, printing each screen and taking the user's
// actions from standard input.
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.App.LocalNotifications;

namespace ZalriLia.Linux
{
    public static class Head
    {
        /// <summary>Platform, services and settings, as the head does before it creates the app.</summary>
        public static void Init()
        {
            LinuxPlatform.Init();
            DependencyService.Register<ISQLite, LinuxSQLite>();
            DependencyService.Register<INotificationManager, LinuxNotificationManager>();
            DependencyService.Register<INotifications, LinuxNotifications>();
            DependencyService.Register<IPhotoPickerService, LinuxPhotoPicker>();
            DependencyService.Register<IStatusBar, LinuxStatusBar>();
        }

        /// <summary>Creates the app on the main thread and starts it.</summary>
        public static Task<App.App> StartAsync() => LinuxPlatform.Main.InvokeAsync(() =>
        {
            var app = new App.App();
            Application.Current = app;
            app.SendStart();
            return Task.FromResult(app);
        });
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string Option(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            LinuxSQLite.DataFolder = Option("--data") ?? LinuxSQLite.DataFolder;
            LinuxPhotoPicker.PickedFile = Option("--photo");

            Head.Init();
            Head.StartAsync().Wait();
            Device.StartTimer(TimeSpan.FromMilliseconds(300), () => { Screen.Refresh(); return true; });

            Console.WriteLine("Commands: enter N TEXT | click TEXT | alert yes|no | quit");
            string line;
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                var parts = line.Split(' ', 3);
                LinuxPlatform.Main.InvokeAsync(() => Act(parts)).Wait();
            }
            LinuxPlatform.Main.InvokeAsync(() => Application.Current.SendSleep()).Wait();
        }

        private static void Act(string[] parts)
        {
            var elements = Screen.Elements(Screen.Top).OfType<VisualElement>().Where(e => e.IsVisible).ToList();
            switch (parts[0])
            {
                case "enter" when parts.Length == 3:
                    elements.OfType<Entry>().ElementAt(int.Parse(parts[1]) - 1).Text = parts[2];
                    break;
                case "click" when parts.Length > 1:
                    var text = string.Join(" ", parts.Skip(1));
                    ((IButtonController)elements.OfType<Button>().First(b => b.Text == text)).SendClicked();
                    break;
                case "alert" when parts.Length > 1:
                    LinuxPlatform.AnswerAlert(parts[1] == "yes");
                    break;
                default:
                    Console.WriteLine("?");
                    break;
            }
        }
    }
}
