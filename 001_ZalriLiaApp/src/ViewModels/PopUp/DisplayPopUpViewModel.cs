/*
 * A popup view model fixed to the Ok type; it uses the base class's commands, title and list
 * unchanged.
 */
using ZalriLia.App.Views.Popup;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ZalriLia.App.ViewModels.PopUp
{
    public class DisplayPopUpViewModel : BasePopUpViewModel
    {
        public DisplayPopUpViewModel() : base(EnumPopUpType.Ok)
        {
        }
    }
}
