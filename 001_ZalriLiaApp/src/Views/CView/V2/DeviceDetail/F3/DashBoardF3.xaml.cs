/*
 * Xamarin.Forms content view whose constructor only loads the layout from its XAML, compiled ahead
 * of time.
 */
using Syncfusion.XForms.ComboBox;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.DeviceDetail.F3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashBoardF3 : ContentView
    {
        public DashBoardF3()
        {
            // Creates the XAML-declared elements; they are unavailable until this returns.
            InitializeComponent();
        }
    }
}
