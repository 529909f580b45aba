/*
 * Code-behind for a Grid whose layout is loaded from compiled XAML; _Model reads the
 * BindingContext as IBaseInputModel and is null when the context is any other type.
 */
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.ViewModels.Devices.Settings;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalriLia.App.ViewModels;

namespace ZalriLia.App.Views.CView.V2.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParameterView : Grid
    {
        private IBaseInputModel _Model
        {
            get
            {
                return BindingContext as IBaseInputModel;
            }
        }

        public ParameterView()
        {
            InitializeComponent();
        }
    }
}
