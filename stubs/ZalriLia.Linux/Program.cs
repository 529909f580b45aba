// The start: stand-in for the phone's platform head. It sets up the platform, registers the
// platform services, creates the app and runs it, printing each screen and taking the user's
// actions from standard input.
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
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
            DependencyService.Register<IViesService, LinuxVies>();
        }

        /// <summary>Creates the app on the main thread and starts it.</summary>
        public static Task<App.App> StartAsync() => LinuxPlatform.Main.InvokeAsync(() =>
        {
            // As on a phone, an app started before has been closed: its popups and pages are gone.
            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
            // Pages get Disappearing and Appearing from this code by hand here, whereas on a phone
            // the platform's renderers raise them as pages leave or come on screen.
            if (Application.Current?.MainPage != null)
                foreach (var page in Screen.Elements(Application.Current.MainPage).OfType<Page>().ToList())
                    page.SendDisappearing();
            var app = new App.App();
            Application.Current = app;
            // As a renderer does, a flyout page that appears shows its detail, a navigation page the page each push or
            // pop shows (LinuxPlatform puts the page shown on the platform and lays it out).
            app.PageAppearing += (s, page) =>
            {
                if (page is FlyoutPage flyout)
                {
                    flyout.Detail.SendAppearing();
                    flyout.PropertyChanging -= _DetailChanging;
                    flyout.PropertyChanging += _DetailChanging;
                    flyout.PropertyChanged -= _DetailChanged;
                    flyout.PropertyChanged += _DetailChanged;
                }
                if (page is NavigationPage navigation)
                {
                    navigation.Pushed -= _Navigated;
                    navigation.Pushed += _Navigated;
                    navigation.Popped -= _Navigated;
                    navigation.Popped += _Navigated;
                }
            };
            app.SendStart();
            app.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) app.MainPage?.SendDisappearing(); };
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) app.MainPage?.SendAppearing(); };
            app.MainPage?.SendAppearing();
            return Task.FromResult(app);
        });

        /// <summary>A flyout's detail replaced (a menu choice): the old one disappears, the new one appears.</summary>
        private static void _DetailChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == nameof(FlyoutPage.Detail))
                ((FlyoutPage)sender).Detail.SendDisappearing();
        }

        private static void _DetailChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FlyoutPage.Detail))
                ((FlyoutPage)sender).Detail.SendAppearing();
        }

        /// <summary>After a push or a pop, the page left disappears and the page shown appears.</summary>
        private static void _Navigated(object sender, NavigationEventArgs e)
        {
            var navigation = (NavigationPage)sender;
            foreach (var page in navigation.Navigation.NavigationStack.Append(e.Page).Where(p => p != navigation.CurrentPage))
                page.SendDisappearing();
            navigation.CurrentPage.SendAppearing();
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            string Option(string name) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault();
            LinuxSQLite.DataFolder = Option("--data") ?? LinuxSQLite.DataFolder;
            LinuxPhotoPicker.PickedFile = Option("--photo");
            if (Option("--service") == null)
            {
                // No addresses given: the cloud stand-in runs in this process, on 127.0.0.1.
                var cloud = Cloud.CloudService.StartAsync().Result;
                ConstantHelper.ServiceBaseUrl = cloud.BaseUrl;
                ConstantHelper.MqttUrl = "127.0.0.1";
                ConstantHelper.MqttPort = cloud.MqttPort;
            }
            else
            {
                ConstantHelper.ServiceBaseUrl = Option("--service");
                var mqtt = Option("--mqtt")?.Split(':');
                ConstantHelper.MqttUrl = mqtt?[0] ?? ConstantHelper.MqttUrl;
                ConstantHelper.MqttPort = mqtt?.Length > 1 ? int.Parse(mqtt[1]) : ConstantHelper.MqttPort;
            }

            Head.Init();
            Head.StartAsync().Wait();
            // The screen is printed by polling every 300 ms for a change, where a phone's
            // renderers redraw as properties change.
            Device.StartTimer(TimeSpan.FromMilliseconds(300), () => { Screen.Refresh(); return true; });

            Console.WriteLine("Commands: enter N TEXT | click TEXT | tap TEXT | swipe TEXT | tab TITLE | switch N | wheels A|B.. | back | menu | prompt TEXT|cancel | confirm yes|no | alert yes|no | pick ITEM | leave N | quit");
            string line;
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                var parts = line.Split(' ', 3);
                try
                {
                    LinuxPlatform.Main.InvokeAsync(() => Act(parts)).Wait();
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"? {ex.InnerException?.Message}");
                }
            }
            // Sleep is sent once, when input ends or quit is typed; no Resume follows, unlike a
            // phone that sends Resume when the app returns to the foreground.
            LinuxPlatform.Main.InvokeAsync(() => Application.Current.SendSleep()).Wait();
        }

        private static void Act(string[] parts)
        {
            switch (parts[0])
            {
                case "enter" when parts.Length == 3:
                    Screen.Enter(int.Parse(parts[1]), parts[2]);
                    break;
                case "click":
                    Screen.Click(string.Join(" ", parts.Skip(1)));
                    break;
                case "menu":
                    ((FlyoutPage)Application.Current.MainPage).IsPresented = true;
                    break;
                case "tap" when parts.Length > 1:
                    Screen.Tap(string.Join(" ", parts.Skip(1)));
                    break;
                case "back":
                    Application.Current.MainPage.SendBackButtonPressed();
                    break;
                case "tab" when parts.Length > 1:
                    Screen.Tab(string.Join(" ", parts.Skip(1)));
                    break;
                case "swipe" when parts.Length > 1:
                    Screen.Swipe(string.Join(" ", parts.Skip(1)));
                    break;
                case "prompt" when parts.Length > 1:
                    UserDialogs.Instance.Answer(parts[1] != "cancel", string.Join(" ", parts.Skip(1)));
                    break;
                case "confirm" when parts.Length > 1:
                    UserDialogs.Instance.Answer(parts[1] == "yes");
                    break;
                case "pick" when parts.Length > 1:
                    Screen.Pick(string.Join(" ", parts.Skip(1)));
                    break;
                case "alert" when parts.Length > 1:
                    LinuxPlatform.AnswerAlert(parts[1] == "yes");
                    break;
                case "leave" when parts.Length > 1:
                    Screen.Leave(int.Parse(parts[1]));
                    break;
                case "switch" when parts.Length > 1:
                    Screen.Toggle(int.Parse(parts[1]));
                    break;
                case "wheels" when parts.Length > 1:
                    Screen.Wheels(string.Join(" ", parts.Skip(1)));
                    break;
                default:
                    Console.WriteLine("?");
                    break;
            }
        }
    }
}
