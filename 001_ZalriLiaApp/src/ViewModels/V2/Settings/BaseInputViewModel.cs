/*
 * An empty class with only a parameterless constructor; unlike the other view models here, it has
 * no view model base class.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.App.Resx;
using ZalriLia.App.Views.Popup;
using ZalriLia.Lib;
using Xamarin.Forms;


namespace ZalriLia.App.ViewModels.V2.Settings
{
    public class BaseInputViewModel
    {
        public BaseInputViewModel()
        {
        }
    }
}
