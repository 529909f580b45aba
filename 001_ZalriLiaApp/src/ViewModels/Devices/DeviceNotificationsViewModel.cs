/*
 * Exposes a device's alarm, warning and info notification switches for binding. Each switch reads
 * from and writes to the LibNotificationsSettings object passed to the constructor, so a change
 * lands on that object itself. Serial and DeviceName come from the device view model.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.Lib.Models.Devices;

namespace ZalriLia.App.ViewModels.Devices
{
    public class DeviceNotificationsViewModel : AppViewModel

    {
        public LibNotificationsSettings Notifications {get; private set;}
        public bool Alarm
        {
            // Without a settings object, every switch reads false, and setting it changes nothing
            // and raises no PropertyChanged.
            get => Notifications == null ? false : Notifications.AlarmNotifications;
            set
            {
                if(Notifications != null)
                {
                      Notifications.AlarmNotifications = value;
                      OnPropertyChanged(nameof(Alarm));
                }
            }
        }

        public bool Warnings
        {
            get => Notifications == null ? false : Notifications.WarningNotifications;
            set
            {
                if (Notifications != null)
                {
                    Notifications.WarningNotifications = value;
                    OnPropertyChanged(nameof(Warnings));
                }
            }
        }

        public bool Info
        {
            get => Notifications == null ? false : Notifications.InfoNotifications;
            set
            {
                if (Notifications != null)
                {
                    Notifications.InfoNotifications = value;
                    OnPropertyChanged(nameof(Info));
                }
            }
        }

        /// <summary>
        /// Both values are forwarded from the device view model on each read and raise no change
        /// notification of their own.
        /// </summary>
        public string Serial => ID4Device.Serial;
        public string DeviceName => ID4Device.DeviceName;
        public ID4LightDeviceViewModel ID4Device { get; private set; }

        public DeviceNotificationsViewModel(ID4LightDeviceViewModel device, LibNotificationsSettings settings)
        {
            ID4Device = device;
            Notifications = settings;
        }
    }
}
