/*
 * Lets the user share one device with another account entered by email address. The constructor
 * binds a DeviceShareViewModel, makes the session's device for the serial the static current
 * device, and loads the list; leaving the page clears that device again. Tapping the setup control
 * opens an email prompt. Its OK result is sent together with the current device's four settings
 * groups as a shared-user request. Success reloads the list, while failure shows an alert titled
 * with the serial.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.App.Resx;
using ZalriLia.App.Services;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.Views;
using ZalriLia.App.Views.Devices.V2;
using ZalriLia.Lib.Models.MasterData.Customers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceSharePage : ContentPage
    {
        /// <summary>
        /// Static so other code can reach the open share page; each newly built page overwrites it.
        /// </summary>
        public static DeviceSharePage CurrentSharePage { get; set; }


        /// <summary>
        /// Yields null whenever BindingContext is not a DeviceShareViewModel.
        /// </summary>
        internal DeviceShareViewModel _Model => BindingContext as DeviceShareViewModel;

        public DeviceSharePage(ID4LightDeviceViewModel device)
        {
            InitializeComponent();

            BindingContext = new DeviceShareViewModel(device);

            //////+++ assure the device is the current
            DeviceDetailPage.CurrentDevice = ID4Session.Devices[device.Serial];

            // Must come after BindingContext is assigned, because _Model reads it; a null command
            // simply skips the load.
            _Model.LoadItemsCommand?.Execute(null);

            if(device.Shared)
            {
                settingsImg.IsEnabled = false;
            }

            CurrentSharePage = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The device was made current only for this page's rows; left set, it would make every
            // later device list load fail (see ID4Device.Warnings).
            DeviceDetailPage.CurrentDevice = null;
        }

        private void btnSetup_Tap(object sender, EventArgs e)
        {
            var config = new Acr.UserDialogs.PromptConfig();

            config.CancelText = AppResources.Cancel;
            config.InputType = Acr.UserDialogs.InputType.EmailAddress;
            config.MaxLength = 100;
            config.Message = AppResources.ShareRequest;
            config.OkText = "Ok";
            config.Placeholder = "email@domain.com";
            config.Title = AppResources.ShareTitle;
            // Prompt returns at once; the entered text arrives later through this callback.
            config.OnAction = _PromptAction;

            Acr.UserDialogs.UserDialogs.Instance.Prompt(config);
        }

        private async void _PromptAction(Acr.UserDialogs.PromptResult obj)
        {
            // Cancel does nothing, and a request made while the model is busy is dropped.
            if (obj.Ok)
            {
                if (_Model.IsBusy)
                    return;

                try
                {
                    Device.BeginInvokeOnMainThread(() => Acr.UserDialogs.UserDialogs.Instance.ShowLoading(AppResources.SendingRequest));

                    var d = DeviceDetailPage.CurrentDevice;
                    var setts = new SettingsRights()
                    {
                        Program = d.ProgramSettings,
                        Working = d.RunSettings,
                        Panel = d.PanelSettings,
                        User = d.UserSettings,
                        UserName = obj.Text
                    };
                    // The token is null when no user is signed in.
                    var resp = await DependencyService.Get<IService>().SetSharedUser(_Model.Serial, setts, AppViewModel.CurrentUser?.Token);
                    if (!resp.Success)
                    {
                        // A message of exactly "404" is shown as the localized user-not-found
                        // text; any other message is shown as received.
                        if (resp.Message == "404")
                        {
                            // The spinner is hidden before awaiting the alert so it does not cover
                            // the dialog.
                            Device.BeginInvokeOnMainThread(() => Acr.UserDialogs.UserDialogs.Instance.HideLoading());
                            await Application.Current.MainPage.DisplayAlert(DeviceDetailPage.CurrentDevice?.Serial, AppResources.UserNotFound, "OK");
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() => Acr.UserDialogs.UserDialogs.Instance.HideLoading());
                            await Application.Current.MainPage.DisplayAlert(DeviceDetailPage.CurrentDevice?.Serial, resp.Message, "OK");
                        }
                    }
                    else
                    {
                        // Reloads the list so the new shared user appears.
                        _Model.LoadItemsCommand?.Execute(null);
                    }
                }
                finally
                {
                    // Runs on success, failure and exceptions alike, so the busy flag is cleared
                    // and the spinner hidden even if the call throws.
                    _Model.IsBusy = false;

                    Device.BeginInvokeOnMainThread(() => Acr.UserDialogs.UserDialogs.Instance.HideLoading());

                }
            }
        }
    }
}
