using System.Threading.Tasks;
using Xamarin.Forms;
using ZalriLia.App.Models;
using ZalriLia.App.Views.UserData;

namespace ZalriLia.App.Views
{
    /// <summary>
    /// Root page once signed in: the menu on the side and the chosen page as detail.
    /// </summary>
    public class MainPage : FlyoutPage
    {
        private readonly Page _Devices;

        public MainPage()
        {
            Flyout = new MenuPage();
            Detail = _Devices = new CustomNavigationPage(new HomePage());
        }

        /// <summary>
        /// Shows the page of a MenuItemType; profile and settings are built anew each time.
        /// </summary>
        public Task NavigateFromMenu(int id)
        {
            switch ((MenuItemType)id)
            {
                case MenuItemType.Profile:
                    Detail = new CustomNavigationPage(new ProfilePage());
                    break;
                case MenuItemType.AppConfig:
                    Detail = new CustomNavigationPage(new AppConfig());
                    break;
                default:
                    Detail = _Devices;
                    break;
            }
            IsPresented = false;
            return Task.CompletedTask;
        }
    }
}
