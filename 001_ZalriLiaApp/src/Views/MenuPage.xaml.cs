/*
 * Shows the signed-in user's name in the side menu and lets the user pick a new avatar image.
 * Profile and app-config taps navigate through the app's root MainPage. Logging out clears session
 * and stored data, then replaces the whole app with a login page. Password changes open a popup
 * and wait for it to close.
 */
using System;

using Xamarin.Forms;
using Xamarin.Essentials;

using ZalriLia.App.Helpers;
using ZalriLia.App.ViewModels;
using ZalriLia.App.Views.Popup;

using Syncfusion.XForms.AvatarView;

namespace ZalriLia.App.Views
{
    [System.ComponentModel.DesignTimeVisible(false)]
    public partial class MenuPage : ContentPage
    {
        /// <summary>
        /// This is read again on every access, so it follows the app's current main page; the as
        /// cast gives null for any other page type.
        /// </summary>
        private MainPage RootPage => Application.Current.MainPage as MainPage;

        public MenuPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            BindingContext = new AppViewModel();
            mainStackLayout.BackgroundColor = AppViewModel.MainMenuBackgroundColorStatic;

            lblUser.Text = AppViewModel.CurrentUser?.FullName;
        }

        private async void LogOut_Tap(object sender, EventArgs e)
        {
            if (await DisplayAlert(Resx.AppResources.WarningTitle, Resx.AppResources.LogOut, Resx.AppResources.Yes, Resx.AppResources.No))
            {
                // Teardown runs in this order: logout, remove stored devices, reset the in-memory
                // device list, clear the remembered user, and only then swap the root page.
                HomePage.IsInitialized = false;
                await DatabaseHelper.LogoutAsync(false);
                await DatabaseHelper.DeleteValueAsync("Devices");
                ID4Session.Devices = new ID4DevicesCollection();
                DatabaseHelper.SetEtcValue<string>("LastUser", null);

                Application.Current.MainPage = new CustomNavigationPage(new Views.Logon.LoginPage(null));
            }
        }

        private async void Change_Avatar(object sender, EventArgs e)
        {
            // The avatar stays disabled while the picker is open, so repeated taps cannot start a
            // second pick.
            avatar.IsEnabled = false;

            System.IO.Stream stream = await DependencyService.Get<Interfaces.IPhotoPickerService>().GetImageStreamAsync();

            // A null stream leaves the current image unchanged.
            if (stream != null)
            {
                avatar.ImageSource = ImageSource.FromStream(() =>
                {
                    return stream;
                });
            }

            avatar.IsEnabled = true;
        }

        private async void Update_Tap(object sender, EventArgs e)
        {
            await RootPage.NavigateFromMenu((int)Models.MenuItemType.Profile);
        }

        private async void Change_AppConfig(object sender, EventArgs e)
        {
            await RootPage.NavigateFromMenu((int)Models.MenuItemType.AppConfig);
        }

        private async void Change_Password(object sender, EventArgs e)
        {
            PasswordChange popup = new PasswordChange(null);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
            // The handler does not finish until the popup has been dismissed.
            await popup.PopupClosedTask;
        }
    }
}
