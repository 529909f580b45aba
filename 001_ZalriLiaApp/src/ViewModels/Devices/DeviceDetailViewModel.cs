/*
 * Backs a device's detail screen. The constructor stores the serial and uses it to look the device
 * up in ID4Session.Devices. It then calls ClearViewModels on that device and copies the device
 * name and the screen size into bindable properties.
 */
using ZalriLia.App.Resx;
using Xamarin.Forms;
using ZalriLia.App.Helpers;

namespace ZalriLia.App.ViewModels.Devices
{
    public class DeviceDetailViewModel : AppViewModel
    {

        double _Width;
        public double Width
        {
            get => _Width;
            set => SetProperty(ref _Width, value);
        }

        double _Height;
        public double Height
        {
            get => _Height;
            set => SetProperty(ref _Height, value);
        }


        string _Serial;
        public string Serial
        {
            get => _Serial;
            set => SetProperty(ref _Serial, value);
        }

        string _DeviceName;
        public string DeviceName
        {
            get => _DeviceName; 
            set => SetProperty(ref _DeviceName, value);
        }

        /// <summary>
        /// The device is looked up again on every read, so it always follows the current Serial;
        /// the constructor sets Serial before its first use.
        /// </summary>
        public ID4Device Device => ID4Session.Devices[Serial];

        public DeviceDetailViewModel(string serial)
        {
            Serial = serial;
            Device.ClearViewModels();

            DeviceName = Device.DeviceName;
            Width = UIHelper.ScreenWidth.Value;
            Height = UIHelper.ScreenHeight.Value;
        }
    }
}
