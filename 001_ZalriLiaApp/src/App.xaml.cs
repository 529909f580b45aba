using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalriLia.App.Views;
using ZalriLia.App.ViewModels;
using ZalriLia.App.Helpers;
using Syncfusion.Licensing;
using ZalriLia.App.LocalNotifications;
using ZalriLia.App.Storage;
using Rg.Plugins.Popup.Services;

namespace ZalriLia.App
{
    public partial class App : Application
    {


        public App()
        {
            // Loads the styles and font resources from App.xaml; it must run before any page below
            // is created so those pages can pick them up.
            InitializeComponent();

            DependencyService.Get<INotificationManager>().Initialize();

            BindingContext = new AppViewModel();

            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            //Init database
            DatabaseHelper.CreateDatabase();

            // Is there a saved last user set?
            var lastUser = DatabaseHelper.GetEtcValue<string>("LastUser", null);

            // Find the net culture for first time login
            AppViewModel.SetCurrentDefaultDeviceLanguage();
            ((AppViewModel)BindingContext).SetLanguage();

            // Nope
            if (string.IsNullOrEmpty(lastUser))
            {
                // Ask for username
                MainPage = new CustomNavigationPage(new Views.Logon.AskForLoginPage()) {BarTextColor = Color.White};
            }
            else
            {
                // Otherwise load those credentials
                var u = DatabaseHelper.GetCredentials(lastUser);

                // Did we find any tokens for this user?
                if (u != null && !u.TokenExpired())
                {
                    // Set and navigate
                    AppViewModel.CurrentUser = u;
                    // Reached only when stored credentials exist and their token has not expired;
                    // otherwise the user is sent to the password prompt.
                    MainPage = new MainPage();
                }
                else
                {
                    // Ask for password

                    MainPage = new CustomNavigationPage(new Views.Logon.LoginPage(lastUser));
                }

               
            }
        }

        /// <summary>
        /// Runs after the constructor, so the broker connection starts only once the first page has
        /// been chosen.
        /// </summary>
        protected override void OnStart()
        {
            // Handle when your app starts
            MqttHelper.MqttInit(ConstantHelper.MqttUrl);
            
        }

        protected override void OnSleep()
        {
            // Paired with Resume in OnResume; the broker link is paused while the app sleeps.
            MqttHelper.Sleep();
        }

        protected override void OnResume()
        {
            MqttHelper.Resume();
        }
    }
}
