/*
 * Code-behind for a compiled XAML content view with no logic beyond loading its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.DeviceDetail.F3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IrrigationMachines : ContentView
    {
        public IrrigationMachines()
        {
            // Builds the child elements declared in the XAML; they do not exist before this call.
            InitializeComponent();
        }
    }
}
