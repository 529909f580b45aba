// Stand-in for Xamarin.Essentials, whose served build throws off a phone: Connectivity,
// VersionTracking and Vibration as the app calls them. It has no AppTheme, so the app's own
// ZalriLia.App.Resx.AppTheme stays the only one.
using System;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    /// <summary>Internet access until told otherwise; a change raises ConnectivityChanged.</summary>
    public static class Connectivity
    {
        private static NetworkAccess _NetworkAccess = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static NetworkAccess NetworkAccess
        {
            get => _NetworkAccess;
            set
            {
                if (_NetworkAccess != value)
                {
                    _NetworkAccess = value;
                    ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(value));
                }
            }
        }
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess networkAccess)
        {
            NetworkAccess = networkAccess;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class VersionTracking
    {
        /// <summary>The version of the running app's assembly.</summary>
        public static string CurrentBuild => Application.Current?.GetType().Assembly.GetName().Version?.ToString();
    }

    public static class Vibration
    {
        /// <summary>No vibrator here: does nothing.</summary>
        public static void Vibrate(TimeSpan duration)
        {
        }
    }
}
