/*
 * Lets the user rename the device shown in this bar through a text prompt, then sends the new name
 * to a service and updates the local copies on success. Tapping opens a prompt prefilled with the
 * current name, and every prompt's OnAction calls the rename handler. When the handler rejects the
 * length or the service reports failure, it opens the same prompt again, so the loop ends only on
 * cancel, empty input or a successful save.
 */
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.Lib.Models.Devices;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.Widgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationBar : ContentView
    {
        /// <summary>
        /// Returns null when the BindingContext is not an ID4Device, because it uses an "as" cast.
        /// </summary>
        private ID4Device Model => BindingContext as ID4Device;

        public NavigationBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Change device name
        /// </summary>
        private void OnTapped_ChangeNameDevice(object sender, EventArgs e)
        {
            // This first prompt sets Text to the current name. The retry prompts set a Placeholder
            // instead, so they open empty.
            Acr.UserDialogs.UserDialogs.Instance.Prompt(new Acr.UserDialogs.PromptConfig
            {
                CancelText = Resx.AppResources.Cancel,
                InputType = Acr.UserDialogs.InputType.Name,
                Text = Model.DeviceName,
                MaxLength = 30,
                Message = Resx.AppResources.InsertDeviceName,
                OkText = Resx.AppResources.lblChangeDeviceName,
                Title = Resx.AppResources.lblChangeDeviceName,
                OnAction = _ChangeDeviceNameAction
            });
        }

        /// <summary>
        /// Runs once per prompt the user closes. Cancel, or OK with an empty value, skips every
        /// branch and ends without any change.
        /// </summary>
        private async void _ChangeDeviceNameAction(Acr.UserDialogs.PromptResult obj)
        {
            try
            {
                if (obj.Ok && !string.IsNullOrEmpty(obj.Value))
                {
                    // The length checks read obj.Value. Only values 8 to 31 characters long reach
                    // the service: for example, "Lamp" (4) shows the min-length alert and reopens
                    // the prompt.
                    if (obj.Value.Length < 8)
                    {
                        // Awaiting the alert means the prompt reopens only after the user
                        // dismisses the error.
                        await Application.Current.MainPage.DisplayAlert(Resx.AppResources.AlertErrorLabel, Resx.AppResources.AlertErrorMinLength8, "OK");
                        Acr.UserDialogs.UserDialogs.Instance.Prompt(new Acr.UserDialogs.PromptConfig
                        {
                            CancelText = Resx.AppResources.Cancel,
                            InputType = Acr.UserDialogs.InputType.Name,
                            MaxLength = 30,
                            Message = Resx.AppResources.InsertDeviceName,
                            OkText = Resx.AppResources.lblChangeDeviceName,
                            Placeholder = Resx.AppResources.DeviceName,
                            Title = Resx.AppResources.lblChangeDeviceName,
                            OnAction = _ChangeDeviceNameAction
                        });
                    } else if(obj.Value.Length > 31)
                    {
                        await Application.Current.MainPage.DisplayAlert(Resx.AppResources.AlertErrorLabel, Resx.AppResources.AlertErrorMaxLength30, "OK");
                        Acr.UserDialogs.UserDialogs.Instance.Prompt(new Acr.UserDialogs.PromptConfig
                        {
                            CancelText = Resx.AppResources.Cancel,
                            InputType = Acr.UserDialogs.InputType.Name,
                            MaxLength = 30,
                            Message = Resx.AppResources.InsertDeviceName,
                            OkText = Resx.AppResources.lblChangeDeviceName,
                            Placeholder = Resx.AppResources.DeviceName,
                            Title = Resx.AppResources.lblChangeDeviceName,
                            OnAction = _ChangeDeviceNameAction
                        });
                    }
                    else
                    {
                        // Pairs the entered text with the device's serial, which tells the service
                        // which device to rename.
                        var newName = new DeviceName { Name = obj.Text, Serial = Model.Serial };

                        // The service is looked up through DependencyService, and the call carries
                        // the current user's token.
                        var res = await DependencyService.Get<Interfaces.IService>()
                                .ChangeDeviceName(newName, ViewModels.AppViewModel.CurrentUser.Token);

                        if (res.Success)
                        {
                            // Stores obj.Text, the same value sent to the service, so the label
                            // bound to DeviceName, and the device list's row, change only after
                            // the save succeeds.
                            Model.DeviceName = obj.Text;
                            // Keeps the session's device entry, keyed by serial, in step with the
                            // bound model.
                            Helpers.ID4Session.LightDevices[Model.Serial].DeviceName = obj.Text;
                            return;
                        }

                        // A failed save shows no alert. The user just sees the empty prompt again
                        // and can retry.
                        Acr.UserDialogs.UserDialogs.Instance.Prompt(new Acr.UserDialogs.PromptConfig
                        {
                            CancelText = Resx.AppResources.Cancel,
                            InputType = Acr.UserDialogs.InputType.Name,
                            MaxLength = 30,
                            Message = Resx.AppResources.InsertDeviceName,
                            OkText = Resx.AppResources.lblChangeDeviceName,
                            Placeholder = Resx.AppResources.DeviceName,
                            Title = Resx.AppResources.lblChangeDeviceName,
                            OnAction = _ChangeDeviceNameAction
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // Reported here, as no caller of an async void handler could catch it.
                Helpers.LogHelper.ShowReportError(e);
            }
        }

    }
}
