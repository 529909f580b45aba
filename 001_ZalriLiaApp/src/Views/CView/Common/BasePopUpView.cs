/*
 * Abstract popup view that obtains its view model from the subclass once, in the base constructor,
 * and exposes it read-only.
 */
using Xamarin.Forms;
using ZalriLia.App.ViewModels.PopUp;

namespace ZalriLia.App.Views.CView.Common
{
    public abstract class BasePopUpView : ContentView
    {
        protected abstract BasePopUpViewModel GetViewModel();
        public BasePopUpViewModel PopUpViewModel { get; private set; }

        public BasePopUpView()
        {
            PopUpViewModel = GetViewModel();
        }
    }
}
