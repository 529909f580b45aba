// Stand-in for the Xamarin.Forms platform of the phone's head (Android/iOS): main thread, timers,
// device info and the dialogs a page raises. Dialogs stay open until whoever plays the user
// answers them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZalriLia.Linux
{
    public class LinuxPlatform : IPlatformServices
    {
        public static MainLoop Main { get; private set; }

        /// <summary>Alerts and action sheets the app opened and nobody has answered yet.</summary>
        public static List<AlertArguments> OpenAlerts { get; } = new List<AlertArguments>();
        public static List<ActionSheetArguments> OpenActionSheets { get; } = new List<ActionSheetArguments>();

        /// <summary>
        /// Sets up Xamarin.Forms as the platform head would, once per process.
        /// </summary>
        public static void Init()
        {
            if (Main != null)
                return;
            Main = new MainLoop();
            Device.PlatformServices = new LinuxPlatform();
            Device.Info = new LinuxDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            // As renderers do, the page shown, its elements and the pages holding it are put on the platform, and the page is
            // laid out at the phone's size.
            Device.StartTimer(TimeSpan.FromMilliseconds(100), () =>
            {
                if (Screen.Top is Page page)
                {
                    var fresh = Screen.Elements(page).OfType<VisualElement>().Where(e => !e.IsPlatformEnabled).ToList();
                    fresh.ForEach(e => e.IsPlatformEnabled = true);
                    for (var up = page.Parent as VisualElement; up != null; up = up.Parent as VisualElement)
                        up.IsPlatformEnabled = true;
                    if (page.Width <= 0)
                        page.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
                    else if (fresh.Count > 0)
                        page.ForceLayout();
                }
                return true;
            });
            MessagingCenter.Subscribe<Page, AlertArguments>(Main, Page.AlertSignalName, (page, args) =>
            {
                lock (OpenAlerts) OpenAlerts.Add(args);
                Console.WriteLine($"[alert] {args.Title}: {args.Message} [{args.Accept}] [{args.Cancel}]");
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Main, Page.ActionSheetSignalName, (page, args) =>
            {
                lock (OpenActionSheets) OpenActionSheets.Add(args);
                Console.WriteLine($"[choose] {args.Title}: {string.Join(" | ", args.Buttons)} [{args.Cancel}]");
            });
        }

        /// <summary>Answers the oldest open alert: true is its accept button.</summary>
        public static bool AnswerAlert(bool accept)
        {
            AlertArguments args;
            lock (OpenAlerts)
            {
                args = OpenAlerts.FirstOrDefault();
                if (args == null)
                    return false;
                OpenAlerts.RemoveAt(0);
            }
            args.SetResult(accept);
            return true;
        }

        public bool IsInvokeRequired => !Main.IsMainThread;

        /// <summary>
        /// The theme is always dark here, whatever the system setting, where a phone head reports
        /// the theme the device asks for.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Main.Post(_ => action(), null);

        public Ticker CreateTicker() => new LinuxTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 14;
                case NamedSize.Large: return 18;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        /// <summary>
        /// Isolated storage is not available in this stub and throws, where a phone head gives the
        /// app its own store.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// A link is only written to the console, where a phone head hands it to the system to
        /// open.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[open] {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Main.Post(__ =>
            {
                if (!callback())
                    timer.Dispose();
            }, null), null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// Every view measures 100 by 40 whatever its content and constraints, where a phone head
        /// measures the native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));

        private class LinuxTicker : Ticker
        {
            private Timer _Timer;

            protected override void EnableTimer() => _Timer = new Timer(_ => Main.Post(__ => SendSignals(), null), null, 16, 16);

            protected override void DisableTimer() => _Timer?.Dispose();
        }

        private class LinuxDeviceInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        private class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
