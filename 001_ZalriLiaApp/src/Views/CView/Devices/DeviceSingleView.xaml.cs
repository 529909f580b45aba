/*
 * Code-behind for a device row built on a swipe control, whose binding context is read as a device
 * view model with a Shared flag. Opening the swipe, by gesture or by tap, greys out and disables
 * the trash and share icons for shared devices and always disables the link icon. Unlinking a
 * device the user owns asks for confirmation and sends the request with the current user's token.
 * On success it clears session data, reloads the device list and subscribes to MQTT again. The
 * share and notification taps open a page or a popup for the same model.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.Svg;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.Views.Devices;
using ZalriLia.App.Views.Popup;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace ZalriLia.App.Views.CView.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceSingleView : ContentView
    {
        /// <summary>
        /// Static, so one guard is shared by every instance of this view: while one share page is
        /// being pushed, share taps on any row are ignored.
        /// </summary>
        static bool isRunning;

        public DeviceSingleView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Runs on every binding context change so the model gets this view's navigation; Model
            // is null if the context is another type, and this line would then throw.
            Model.Navigation = Navigation;
        }

        void SwipeData_SwipeStarted(object sender, SwipeStartedEventArgs e)
        {
            checkIfShared(trash);
            checkIfShared(share);
            checkIfShared(link, true);
        }

        ID4LightDeviceViewModel Model => this.BindingContext as ID4LightDeviceViewModel;

        async void TapDelete_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Shared devices are never unlinked here; the tap does nothing for them.
                if (!Model.Shared)
                {
                    if (await Application.Current.MainPage.DisplayAlert(this.Model.Serial, AppResources.UnlinkWarning, AppResources.Yes, AppResources.No))
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Acr.UserDialogs.UserDialogs.Instance.ShowLoading(AppResources.SendingRequest);
                        });

                        var result = await DependencyService.Get<Interfaces.IService>().UnLinkOwnerFromDevice(Model.Serial, AppViewModel.CurrentUser?.Token);

                        if (result.Success)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                            });
                            // Session data is cleared before the device list is reloaded and MQTT
                            // subscription is redone.
                            ID4Session.ResetAllData();
                            await DevicesListView.CurrentInstance?.InitAsync();
                            await MqttHelper.Subscribe(); 
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                            });
                            await Application.Current.MainPage.DisplayAlert(this.Model.Serial, result.Message, "Ok");
                        }
                    }
                }
            }
            catch
            {
                // Any exception only hides the loading indicator, and no message is shown.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                });
            }
        }

        void open_swipe(object sender, EventArgs e)
        {
            swipeData.Open(OpenSwipeItem.RightItems, true);
            // The swipe-started handler does not fire for a swipe opened from code, so it is
            // called directly to give the icons the same disabled state; its direction argument is
            // unused.
            SwipeData_SwipeStarted(sender, new SwipeStartedEventArgs(SwipeDirection.Up));
        }

        async Task goToNotifications()
        {
            ChangeDeviceNotificationsPopUp changeDeviceNotificationsPopUp = new ChangeDeviceNotificationsPopUp(this.BindingContext as ID4LightDeviceViewModel);

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(changeDeviceNotificationsPopUp,true);
        }

        async Task goToShare()
        {
            if (isRunning)
            {
                return;
            }
            isRunning = true;
            if (this.BindingContext is ID4LightDeviceViewModel device)
            {
                DeviceSharePage page = new DeviceSharePage(device);
                await Navigation.PushAsync(page, Device.RuntimePlatform == Device.iOS);
            }
            Reset();
        }
        async void Reset()
        {
            // The guard is cleared on a thread-pool task, so a new share tap is accepted only
            // after the page push has completed.
            await Task.Run(() => isRunning = false);
        }

        void checkIfShared(SvgImage image, bool disabled = false)
        {
            // Icons are only ever disabled here and never enabled again, so they stay disabled for
            // the life of this view.
            if (Model.Shared | disabled)
            {
                image.TintColor = Color.Gray;
                image.Redraw();
                image.IsEnabled = false;
            }
        }

        async void notification_tap(object sender, EventArgs e)
        {
            await goToNotifications();
        }

        async void share_tap(object sender, EventArgs e)
        {
            await goToShare();
        }
    }
}
