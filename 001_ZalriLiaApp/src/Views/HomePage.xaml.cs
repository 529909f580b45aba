/*
 * Runs the main tabbed home screen. The constructor sets a HomePageViewModel as binding context,
 * tints the tab icons, and hooks connectivity, messaging, appearing and size events. Each
 * appearance, and each return to the first tab, runs checkDevices: the static IsInitialized flag
 * limits the profile load to one per process, and APNTokenSaved does the same for the notification
 * token. Choosing the map tab builds a fresh MapView and links its map-type event to the satellite
 * icon. If the token is no longer valid while online, the application root is swapped for the
 * login page.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.App.Resx;
using ZalriLia.App.Storage;
using ZalriLia.App.ViewModels;
using ZalriLia.App.Views.Devices.V2;
using ZalriLia.App.Views.Logon;
using ZalriLia.App.Views.Maps;
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace ZalriLia.App.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        private HomePageViewModel _Model => BindingContext as HomePageViewModel;
        /// <summary>
        /// Static, so every HomePage instance shares it. It is set only after the profile update
        /// and prompt finish, and cleared when checkDevices fails so a later call retries.
        /// </summary>
        internal static bool IsInitialized;
        /// <summary>
        /// Holds the last result of TokenIsChangedAsync; while it is false, each checkDevices call
        /// asks again.
        /// </summary>
        internal static bool APNTokenSaved;
        /// <summary>
        /// The MapView last built by the map tab; it stays null until that tab is first chosen, so
        /// satellite_Tap uses a null-conditional call.
        /// </summary>
        MapView CurrentMapView;

        public HomePage()
        {
            InitializeComponent();

            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            // The message carries a device serial. A null or empty serial is ignored; otherwise
            // the device is looked up in ID4Session.LightDevices and its detail page is pushed.
            MessagingCenter.Subscribe<string>(this, "Device", (serial) =>
            {
                if (!String.IsNullOrEmpty(serial))
                {

                    var device = ID4Session.LightDevices[serial];
                    Navigation.PushAsync(new DeviceDetailPage(device), true);
                }
            });
            BindingContext = new HomePageViewModel();
            // Filled icons take the selected colour and outline icons the unselected one.
            ImgDevicesFilled.TintColor = Color.FromHex(AppViewModel.SVGSelectedHex);
            ImgFieldFilled.TintColor = Color.FromHex(AppViewModel.SVGSelectedHex);
            ImgMapFilled.TintColor = Color.FromHex(AppViewModel.SVGSelectedHex);
            ImgTeamFilled.TintColor = Color.FromHex(AppViewModel.SVGSelectedHex);
            ImgDevicesOutline.TintColor = Color.FromHex(AppViewModel.SVGUnselectedHex);
            ImgFieldOutline.TintColor = Color.FromHex(AppViewModel.SVGUnselectedHex);
            ImgMapOutline.TintColor = Color.FromHex(AppViewModel.SVGUnselectedHex);
            ImgTeamOutline.TintColor = Color.FromHex(AppViewModel.SVGUnselectedHex);
            Appearing += HomePage_Appearing;
            MainLayout.SizeChanged += MainLayout_SizeChanged;

        }
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {

            // The check and any root swap are marshalled onto the main thread, since replacing
            // MainPage touches the UI.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    // The last user is read before the token check so the login page can open with
                    // it; it is null when none is stored.
                    var TMPUser = DatabaseHelper.GetEtcValue<string>("LastUser", null);
                    if (!FlowHelper.IsUserTokenValid())
                    {
                        // This page goes with the old root, so it stops listening to the static event.
                        Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                        Application.Current.MainPage = new LoginPage(TMPUser);
                    }
                }
            });

        }
        private async void OnAppResuming(object sender, EventArgs e)
        {
            if (!IsInitialized)
                await checkDevices();
        }

        private void MainLayout_SizeChanged(object sender, EventArgs e)
        {
            // Only the first measured size is stored; later changes, such as rotation, leave the
            // values as they were.
            if (!UIHelper.ScreenHeight.HasValue)
                UIHelper.ScreenHeight = MainLayout.Height;
            if (!UIHelper.ScreenWidth.HasValue)
                UIHelper.ScreenWidth = MainLayout.Width;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A device view left from an earlier visit is popped off the stack, then disposed and
            // cleared, so this cleanup happens once per leftover view.
            if (UIHelper.CurrentDeviceView != null)
            {
                Device.InvokeOnMainThreadAsync(async () =>
                {
                    await Navigation.PopAsync();
                    UIHelper.CurrentDeviceView.Dispose();
                    UIHelper.CurrentDeviceView = null;
                });
            }
            // Fire-and-forget: the permission request below does not wait for token validation to
            // finish.
            CheckTokenAsync();
            DependencyService.Get<INotifications>().RequestNotificationsPermission();
        }
        private async void CheckTokenAsync()
        {
            await FlowHelper.ValidateTokenAsync();
        }
        private async Task checkDevices()
        {
            try
            {
                if (!IsInitialized)
                {
                    await Device.InvokeOnMainThreadAsync(async () => { await _Model.UpdateProfile(); });
                    NotifyCustomerProfile();
                    IsInitialized = true;
                }
                // The token is registered on every call until it succeeds, even after the profile
                // has loaded.
                if (!APNTokenSaved)
                    APNTokenSaved =await DependencyService.Get<INotifications>().TokenIsChangedAsync(AppViewModel.CurrentUser.Token);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                // Any failure, including one from the token step, resets the flag so the next
                // appearance reloads the profile.
                HomePage.IsInitialized = false;
            }
            finally
            {
                // Runs whether or not loading succeeded.
                DependencyService.Get<INotifications>().ResetNotifications(0);
            }
        }
        private async void HomePage_Appearing(object sender, EventArgs e)
        {
            await checkDevices();
        }

        private async void Tab_Changed(object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
            // Each index shows one section through SetVisible's four flags; only index 0 also
            // reruns checkDevices.
            switch (e.Index)
            {
                case 0:
                    _Model.SetVisible(true, false, false, false);
                    await checkDevices();
                    break;
                case 1:
                    _Model.SetVisible(false, true, false, false);
                    break;
                case 2:
                    // Each time this tab is chosen, the old map is discarded and a new one is
                    // built. The icon handler is subscribed before the map is added, and InitAsync
                    // finishes before the section is made visible.
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        mapView.Children.Clear();
                        CurrentMapView = new MapView { VerticalOptions = LayoutOptions.FillAndExpand };
                        CurrentMapView.MapTypeIsChanged += CurrentMapView_MapTypeIsChanged;
                        mapView.Children.Add(CurrentMapView);
                        await CurrentMapView.InitAsync();
                    });

                    _Model.SetVisible(false, false, true, false);
                    break;
                case 3:
                    _Model.SetVisible(false, false, false, true);
                    break;
            }
        }
        /// <summary>
        /// Si el mapa actual es Satelite coloca el icono RELLENO
        /// sino coloca el icono CONTORNO
        /// </summary>
        private void SetCurrentSatelliteIcon()
        {
            _Model?.CheckSatelliteIcon();
        }

        private void CurrentMapView_MapTypeIsChanged(object sender, EventArgs e)
        {
            SetCurrentSatelliteIcon();
        }
        private void satellite_Tap(object sender, EventArgs e)
        {
            CurrentMapView?.ChangeMap();
        }
        private void NotifyCustomerProfile()
        {
            User loggedUser = AppViewModel.CurrentUser;
            // Only owners with an incomplete profile are prompted, and the dialog's answer goes to
            // NotifyAction.
            if (loggedUser.IsOwner && !loggedUser.IsProfileCompleted)
            {
                UserDialogs.Instance.Confirm(new ConfirmConfig
                {
                    Title = AppResources.lblNotifyFillCustomerProfileTitle,
                    Message = AppResources.lblNotifyFillCustomerProfileMessage,
                    OkText = AppResources.lblNotifyFillCustomerProfileOK,
                    CancelText = AppResources.lblNotifyFillCustomerProfileCancel,
                    OnAction = NotifyAction
                });
            }
        }
        /// <summary>
        /// Null when the application's root page is not a MainPage.
        /// </summary>
        private MainPage RootPage => Application.Current.MainPage as MainPage;
        private async void NotifyAction(bool result)
        {
            // Confirming opens the Profile menu entry; cancelling does nothing.
            if (result)
            {
                await RootPage.NavigateFromMenu((int)Models.MenuItemType.Profile);
            }
        }

    }
}
