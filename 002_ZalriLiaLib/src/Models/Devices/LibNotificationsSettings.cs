/*
 * Holds a device's three notification flags, each stored in a private field and set through
 * SetProperty; the copy constructor takes the flags from any IDeviceNotifications.
 */
namespace ZalriLia.Lib.Models.Devices
{
    using Notifications;

    /// <summary>
    /// Device settings for notifications
    /// </summary>
    public class LibNotificationsSettings : ID4BaseModel, IDeviceNotifications
    {
        public LibNotificationsSettings() { }

        /// <summary>
        /// Clone constructor
        /// </summary>
        /// <param name="other"></param>
        public LibNotificationsSettings(IDeviceNotifications other)
        {
            // A null source leaves all three flags false, the bool default.
            if (other!=null)
            {
                // Copies go through the properties, so each assignment passes through SetProperty
                // like any later change.
                InfoNotifications = other.InfoNotifications;

                WarningNotifications = other.WarningNotifications;

                AlarmNotifications = other.AlarmNotifications;
            }
        }

        private bool _InfoNotifications;

        private bool _WarningNotifications;

        private bool _AlarmNotifications;

        public bool InfoNotifications { get => _InfoNotifications; set => SetProperty(ref _InfoNotifications, value); }
        public bool WarningNotifications { get => _WarningNotifications; set => SetProperty(ref _WarningNotifications, value); }
        public bool AlarmNotifications { get => _AlarmNotifications; set => SetProperty(ref _AlarmNotifications, value); }
    }
}
