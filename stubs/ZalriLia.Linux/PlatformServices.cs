// Stand-ins for the services a phone's platform head registers in DependencyService: the SQLite
// file, notifications, the photo picker, the status bar and the VAT lookup.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using SQLite;
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.App.LocalNotifications;

namespace ZalriLia.Linux
{
    public class LinuxSQLite : ISQLite
    {
        /// <summary>The folder that holds the database file, as the app's data folder on a phone.</summary>
        public static string DataFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZalriLia");

        private static string DatabasePath
        {
            get
            {
                Directory.CreateDirectory(DataFolder);
                return Path.Combine(DataFolder, "zalrilia.db3");
            }
        }

        // The app's helpers close every connection they get, so each call opens a new one. sqlite-net keeps one async
        // connection per path and flags, which a close ends for every user: each gets a path (a URI) of its own.
        public SQLiteConnection GetConnection() => new SQLiteConnection(DatabasePath);

        public SQLiteAsyncConnection GetAsyncConnection() => new SQLiteAsyncConnection(new SQLiteConnectionString($"file:{DatabasePath}?{Guid.NewGuid():N}",
            SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex | SQLiteOpenFlags.Uri, true));

        public void CloseConnection()
        {
        }

        public void DeleteDatabase() => File.Delete(DatabasePath);
    }

    public class LinuxNotificationManager : INotificationManager
    {
        /// <summary>Notifications shown so far: title, message and serial.</summary>
        public static List<(string Title, string Message, int Serial)> Shown { get; } = new List<(string, string, int)>();

        public event EventHandler NotificationReceived;

        public void Initialize()
        {
        }

        public void SendNotification(string title, string message, int serial, DateTime? notifyTime = null)
        {
            lock (Shown) Shown.Add((title, message, serial));
            Console.WriteLine($"[notification] {title}: {message} ({serial})");
        }

        public void ReceiveNotification(string title, string message, int serial) => NotificationReceived?.Invoke(this, new NotificationEventArgs { Title = title, Message = message });
    }

    public class LinuxNotifications : INotifications
    {
        private static readonly string _Token = Guid.NewGuid().ToString("N");

        public void RequestNotificationsPermission()
        {
        }

        public void ResetNotifications(int num)
        {
        }

        public string GetToken() => _Token;

        public Task<bool> TokenIsChangedAsync(string loginToken) => Task.FromResult(true);
    }

    public class LinuxPhotoPicker : IPhotoPickerService
    {
        /// <summary>The image file the user "picks"; none means the picker is cancelled.</summary>
        public static string PickedFile { get; set; }

        public Task<Stream> GetImageStreamAsync() => Task.FromResult<Stream>(PickedFile == null ? null : File.OpenRead(PickedFile));
    }

    /// <summary>
    /// The EU's VAT lookup (VIES), asked of the cloud stand-in's VAT register; an unknown number gives "".
    /// </summary>
    public class LinuxVies : IViesService
    {
        private static readonly HttpClient _Client = new HttpClient();

        public Task<string> CheckVat(string countryCode, string Vat) => _Client.GetStringAsync($"{ConstantHelper.ServiceBaseUrl}/vies/{countryCode}/{Uri.EscapeDataString(Vat)}");

        public string GetCountry() => RegionInfo.CurrentRegion.TwoLetterISORegionName;
    }

    public class LinuxStatusBar : IStatusBar
    {
        public int GetHeight() => 0;
    }
}
