/*
 * Adds no members to AppViewModel and only calls its parameterless base constructor.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.Views.Popup;
using Xamarin.Forms;

namespace ZalriLia.App.ViewModels.Menu
{
    public class MenuViewModel : AppViewModel
    {
        public MenuViewModel() : base()
        {
        }
    }
}
