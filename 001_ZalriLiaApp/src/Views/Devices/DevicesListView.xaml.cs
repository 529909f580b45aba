/*
 * A Xamarin.Forms view that shows a filterable, pull-to-refresh device list and takes the user
 * through adding a device by serial number. The constructor creates its own DevicesListViewModel
 * as binding context, publishes itself as CurrentInstance and starts a load. Adding a device is a
 * chain of dialog callbacks: menu_Tap opens an 8-digit serial prompt handled by _PromptAction,
 * which subscribes to MQTT responses for that serial, sends an init command and, for
 * non-operators, opens a 4-digit code prompt handled by _SendCode. The field _serial carries the
 * accepted serial between those two steps, and _RefreshView clears it, resets session data,
 * reloads the list and resubscribes.
 */
using System;
using System.Threading.Tasks;
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.Views.CView.Devices;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using Microsoft.AppCenter.Crashes;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Expander;
using Xamarin.Essentials;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace ZalriLia.App.Views.Devices
{
    public partial class DevicesListView : ContentView
    {

        #region -------------- public & private properties ----------

        /// <summary>
        /// Casts BindingContext on every access, so it yields null if the binding context is
        /// replaced by another type.
        /// </summary>
        DevicesListViewModel _VM => BindingContext as DevicesListViewModel;
        /// <summary>
        /// Serial accepted in the first add step; _SendCode reads it to build and address the join
        /// code, and it is cleared by _RefreshView or on a connection error.
        /// </summary>
        string _serial;

        #endregion

        #region -------------- public static properties ----------

        /// <summary>
        /// Holds the most recently constructed view; only the constructor sets it.
        /// </summary>
        public static DevicesListView CurrentInstance
        {
            get;
            private set;
        }

        #endregion

        #region -------------- class constructos ----------
        public DevicesListView()
        {
            InitializeComponent();
            // Must be set before _VM is used below, since _VM only casts BindingContext.
            BindingContext = new DevicesListViewModel();
            CurrentInstance = this;

            sfBorderSearch.BackgroundColor = AppViewModel.ControlsBackgroundColorStatic;

            _VM.LoadDevicesCommand.Execute(null);
        }

        #endregion

        #region -------------- Public and Private methods ----------


        public bool _InitThread()
        {

            return false;
        }

        /// <summary>
        /// Runs the view model's LoadDevicesAsync on the main thread and returns its result; any
        /// exception becomes false.
        /// </summary>
        public async Task<bool> InitAsync()
        {
            try
            {
                return await Device.InvokeOnMainThreadAsync(async () =>
                {
                    return await _VM.LoadDevicesAsync();
                });
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Passes the new search text to the view model's SetFilter command; exceptions are
        /// swallowed.
        /// </summary>
        private async void sbDevice_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                await Task.CompletedTask; ;
                _VM.SetFilter.Execute(e.NewTextValue);
            }
            catch { }
        }

        /// <summary>
        /// The cancel button is labelled as a reload because cancelling reaches the else branch of
        /// _PromptAction, which calls _RefreshView.
        /// </summary>
        private void menu_Tap(object sender, EventArgs e)
        {
            var prompt = new PromptConfig();
            prompt.CancelText = AppResources.ReloadDevices;
            prompt.InputType = InputType.Number;
            prompt.MaxLength = 8;
            prompt.Message = AppResources.InsertSerialNumber;
            prompt.OkText = AppResources.lblAdd;
            prompt.Placeholder = AppResources.SerialNumber;
            prompt.Title = AppResources.lblAddDeviceTitle;
            prompt.OnAction = _PromptAction;
            UserDialogs.Instance.Prompt(prompt);
        }

        /// <summary>
        /// Clears _serial first so a later code prompt cannot reuse it, then resets session data,
        /// reloads and resubscribes to MQTT.
        /// </summary>
        private async Task _RefreshView()
        {
            _serial = null;
            ID4Session.ResetAllData();
            _VM.LoadDevicesCommand.Execute(null);
            await MqttHelper.Subscribe();
        }

        private async void _PromptAction(PromptResult obj)
        {
            try
            {
                // A cancelled prompt or an empty value skips all checks and triggers a full
                // refresh.
                if (obj.Ok && !string.IsNullOrEmpty(obj.Value))
                {
                    // Operators skip the length check, the duplicate check and the code step; the
                    // send result is not inspected, and the list is reloaded on the main thread.
                    if (AppViewModel.CurrentUser.IsOperator)
                    {
                        await MqttHelper.SubscribeResponseAsync(obj.Value);
                        await FlowHelper.SendCommandAsync(EnumCMDIndex.INIT_DISTRIBUTOR, obj.Value, true);
                        await Device.InvokeOnMainThreadAsync(async () =>
                        {
                            ID4Session.ResetAllData();
                            _VM.LoadDevicesCommand.Execute(null);
                            await MqttHelper.Subscribe();
                        });
                    }
                    else
                    {
                        // For example, "1234567" (7 digits) shows an alert and reopens the same
                        // prompt with this method as handler, so it repeats until 8 digits are
                        // entered or the prompt is cancelled.
                        if (obj.Value.Length != 8)
                        {
                            await Application.Current.MainPage.DisplayAlert(AppResources.AlertErrorLabel, AppResources.InsertSerialNumber, "OK");
                            var prompt = new PromptConfig();
                            prompt.CancelText = AppResources.ReloadDevices;
                            prompt.InputType = InputType.Number;
                            prompt.MaxLength = 8;
                            prompt.Message = AppResources.InsertSerialNumber;
                            prompt.OkText = AppResources.lblAdd;
                            prompt.Placeholder = AppResources.SerialNumber;
                            prompt.Title = AppResources.lblAddDeviceTitle;
                            prompt.OnAction = _PromptAction;
                            UserDialogs.Instance.Prompt(prompt);
                        }
                        else
                        {
                            // Rejects a serial that is already a key in the session's device
                            // dictionary.
                            if (ID4Session.Devices.TryGetValue(obj.Value, out _))
                            {
                                await Application.Current.MainPage.DisplayAlert(AppResources.AlertErrorLabel, AppResources.DeviceAlreadyAssigned, "OK");
                                return;
                            }
                            // Starts as the connection state, so a response subscription is only
                            // attempted when connected; false from either step ends in the
                            // send-error alert.
                            var subscribed = MqttHelper.IsConnected;
                            if (subscribed)
                                subscribed = await MqttHelper.SubscribeResponseAsync(obj.Value);
                            if (subscribed)
                            {
                                var lastsend = await FlowHelper.SendCommandAsync(EnumCMDIndex.INIT_DISTRIBUTOR, obj.Value, true);
                                // On a failed init, shows the returned message titled with the
                                // serial, then refreshes, which also clears _serial.
                                if (!lastsend.Success)
                                {
                                    await Application.Current.MainPage.DisplayAlert(obj.Value, lastsend.Message, "OK");
                                    await _RefreshView();

                                    return;
                                }
                                // Stored before the code prompt opens because _SendCode builds and
                                // addresses the join code from this field.
                                _serial = obj.Value;
                                var prompt = new PromptConfig();
                                prompt.CancelText = AppResources.Cancel;
                                prompt.InputType = InputType.Number;
                                prompt.MaxLength = 4;
                                prompt.Message = AppResources.InsertCode;
                                prompt.OkText = AppResources.Send;
                                prompt.Placeholder = AppResources.DeviceCode;
                                prompt.Title = AppResources.lblAddDeviceTitle;
                                prompt.OnAction = _SendCode;
                                UserDialogs.Instance.Prompt(prompt);
                            }
                            else
                                await Application.Current.MainPage.DisplayAlert(AppResources.AlertErrorLabel, AppResources.AlertErrorLogSendLabel, "OK");
                        }
                    }
                }
                else
                    await _RefreshView();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await Application.Current.MainPage.DisplayAlert(AppResources.AlertErrorLabel, ex.Message, "OK");
            }
        }

        /// <summary>
        /// Handles the 4-digit code prompt opened by _PromptAction and sends it to the device whose
        /// serial is in _serial.
        /// </summary>
        private async void _SendCode(PromptResult obj)
        {
            try
            {
                // Requires OK and exactly four characters; any other input goes to the else branch
                // below.
                if (obj.Ok && !string.IsNullOrEmpty(obj.Value) && obj.Value.Length == 4)
                {
                    if (MqttHelper.IsConnected)
                    {
                        // Each character becomes a separate argument; for example, "0427" passes
                        // '0', '4', '2', '7' together with the stored serial.
                        var joinCode = new LibMqttJoinCode(obj.Value[0], obj.Value[1], obj.Value[2], obj.Value[3], _serial);
                        // Sends the join code's object and buffer to the stored serial under the
                        // "CODE" label.
                        var lastsend = await FlowHelper.SendSettingsAsync(joinCode.Obj, joinCode.Buffer, _serial, "CODE");
                        // On failure the prompt is reopened and _serial is kept, so the retry
                        // targets the same device.
                        if (!lastsend.Success)
                        {
                            await Application.Current.MainPage.DisplayAlert(_serial, lastsend.Message, "OK");
                            var prompt = new PromptConfig();
                            prompt.CancelText = AppResources.Cancel;
                            prompt.InputType = InputType.Number;
                            prompt.MaxLength = 4;
                            prompt.Message = AppResources.InsertCode;
                            prompt.OkText = AppResources.Send;
                            prompt.Placeholder = AppResources.DeviceCode;
                            prompt.Title = AppResources.lblAddDeviceTitle;
                            prompt.OnAction = _SendCode;
                            UserDialogs.Instance.Prompt(prompt);
                        }
                        else
                            await _RefreshView();
                    }
                    else
                    {
                        // Without an MQTT connection nothing is sent and _serial is cleared.
                        await Application.Current.MainPage.DisplayAlert(_serial, AppResources.ConnectionError, "OK");
                        _serial = null;
                    }
                }
                else
                    if (obj.Value.Length != 4 && obj.Ok)
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.AlertErrorLabel, AppResources.WrongCodeNumber, "OK");
                    var prompt = new PromptConfig();
                    prompt.CancelText = AppResources.Cancel;
                    prompt.InputType = InputType.Number;
                    prompt.MaxLength = 4;
                    prompt.Message = AppResources.InsertCode;
                    prompt.OkText = AppResources.Send;
                    prompt.Placeholder = AppResources.DeviceCode;
                    prompt.Title = AppResources.lblAddDeviceTitle;
                    prompt.OnAction = _SendCode;
                    UserDialogs.Instance.Prompt(prompt);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to App Center Crashes and their message is shown to the
                // user.
                Crashes.TrackError(ex);
                await Application.Current.MainPage.DisplayAlert(AppResources.AlertErrorLabel, ex.Message, "OK");
            }
        }

        /// <summary>
        /// Pull-to-refresh uses the reset-and-load command, and the null-conditional call does
        /// nothing if that command is null.
        /// </summary>
        private void pullAndRefresh(object sender, Syncfusion.SfPullToRefresh.XForms.PullingEventArgs e)
        {
            _VM.ResetAndLoadDevicesCommand?.Execute(null);
        }
        #endregion
    }
}
