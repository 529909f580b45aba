/*
 * Code-behind for a compiled XAML content view that only loads its markup and has no logic of its
 * own.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.DeviceDetail.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Connected : ContentView
    {
        public Connected()
        {
            InitializeComponent();
        }
    }
}
