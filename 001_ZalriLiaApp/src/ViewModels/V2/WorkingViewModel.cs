/*
 * Drives the single action button of one device widget. The command to send and the button's icon
 * and colour are both derived from the device's Status. They are set in Init and again whenever
 * the device raises PropertyChanged for Status, which the constructor subscribes to when a device
 * exists. A tap runs SetCommandAsync, which sends the current command through FlowHelper only for
 * a connected device and shows the returned message when the send fails. A busy flag drops taps
 * while a send is in progress.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using ZalriLia.App.Helpers;
using System.Windows.Input;
using System.Timers;
using ZalriLia.App.Resx;
using ZalriLia.Lib;

namespace ZalriLia.App.ViewModels.V2
{
    public class WorkingViewModel : BaseWidgetViewModel
    {
        #region MEMBERS

        private ICommand _cmdAction;

        #endregion

        #region ATTRIBUTES

        /// <summary>
        /// The button's command; the constructor points it at SetCommandAsync.
        /// </summary>
        public ICommand CMDAction
        {
            get => _cmdAction;
            set => SetProperty(ref _cmdAction, value);
        }

        /// <summary>
        /// User's deciced command type
        /// </summary>
        public EnumCMDIndex CMDType
        {
            get => _CurrentCommand;
            set => SetProperty(ref _CurrentCommand, value);
        }

        /// <summary>
        /// Colour and image are always set together by SetImage, from the same status as the
        /// command.
        /// </summary>
        public Color CMDColor
        {
            get => _CommandColor;
            set => SetProperty(ref _CommandColor, value);
        }

        private EnumCMDIndex _CurrentCommand;
        private Color _CommandColor;

        public string CMDImage
        {
            get => _CommandImage;
            set => SetProperty(ref _CommandImage, value);
        }

        private string _CommandImage;

        /// <summary>
        /// Set and cleared only inside SetCommandAsync, so a second tap during an awaited send
        /// returns at once.
        /// </summary>
        private bool busy;
        #endregion

        public WorkingViewModel(string device) : base(device)
        {
            CMDAction = new Command(SetCommandAsync);
            // Starting at NONE means taps do nothing until Init or a Status change picks a
            // command.
            CMDType = EnumCMDIndex.NONE;

            // Without a device there is no subscription, and Init then falls to the NONE command,
            // the grey play icon and the default branch.
            if (ID4Device != null)
                ID4Device.PropertyChanged += ID4Device_PropertyChanged;
        }

        #region METHODS

        /// <summary>
        /// Until this runs, CMDImage is unset and CMDType stays NONE; a Status change does the same
        /// two steps in the same order.
        /// </summary>
        public override void Init()
        {
            SetCMD();
            SetImage();
        }

        private void SetImage()
        {
            // Restoring and Alarming share the stop icon in the alarm colour. Working gets play in
            // the stand-by colour, and Alarmed gets reset in the alarm colour. Any other status,
            // or a null device, gets play in grey.
            switch (ID4Device?.Status)
            {
                case EnumDeviceStatus.Restoring:
                case EnumDeviceStatus.Alarming:
                    CMDImage = "Resources.Icons.stop_button.svg";
                    CMDColor = Color.FromHex(AppTheme.AlarmColorHex);
                    break;
                case EnumDeviceStatus.Working:
                    CMDImage = "Resources.Icons.play_button.svg";
                    CMDColor = Color.FromHex(AppTheme.StandByColorHex);
                    break;
                case EnumDeviceStatus.Alarmed:
                    CMDImage = "Resources.Icons.reset_button.svg";
                    CMDColor = Color.FromHex(AppTheme.AlarmColorHex);
                    break;
                default:
                    CMDImage = "Resources.Icons.play_button.svg";
                    CMDColor = Color.Gray;
                    break;
            }

            OnPropertyChanged(CMDImage);
        }

        /// <summary>
        /// Alarmed maps to reset, Alarming and Restoring map to emergency stop, Working maps to
        /// work; any other status, or no device, gives NONE, which the tap handler ignores.
        /// </summary>
        private void SetCMD()
        {
            //Setup command if expected
            switch (ID4Device?.Status)
            {
                case EnumDeviceStatus.Alarmed:
                    CMDType = EnumCMDIndex.CMD_DEVICE_RESET;
                    break;
                case EnumDeviceStatus.Alarming:
                case EnumDeviceStatus.Restoring:
                    CMDType = EnumCMDIndex.CMD_EMERGENCY;
                    break;
                case EnumDeviceStatus.Working:
                    CMDType = EnumCMDIndex.CMD_WORK;
                    break;
                default:
                    CMDType = EnumCMDIndex.NONE;
                    break;
            }
        }

        private void ID4Device_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other device properties are ignored, so only a Status change refreshes the command
            // and the button.
            if (e.PropertyName == "Status")
            {
                SetCMD();
                SetImage();
            }
        }
        
        /// <summary>
        /// An async void method, since Command takes an Action; errors are handled inside by
        /// showing an alert rather than by returning a faulted task.
        /// </summary>
        private async void SetCommandAsync()
        {
            if (busy)
                return;

            try
            {
                // A disconnected or unresolved device returns before busy is set, and a NONE command
                // returns after it; finally clears busy in both cases.
                if (ID4Device?.Connected != true)
                    return;
                busy = true;

                if (CMDType == EnumCMDIndex.NONE)
                    return;

                var res = await FlowHelper.SendCommandAsync(CMDType, ID4Device.Serial, false);

                // A null result and a successful one both end without feedback; only Success false
                // shows res.Message in an alert posted to the main thread.
                if (res != null)
                {
                    if (!res.Success)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.AlertAttentionLabel, res.Message, "OK");

                        });
                    }

                }

            }
            catch (Exception ex)
            {

                // Unlike the failure alert above, this one is awaited here, so busy stays set and
                // further taps are dropped until the alert is dismissed.
                await Application.Current.MainPage.DisplayAlert(AppResources.AlertErrorLabel, ex.Message, "OK");
            }
            finally
            {
                busy = false;
            }
        }

        #endregion

    }
}
