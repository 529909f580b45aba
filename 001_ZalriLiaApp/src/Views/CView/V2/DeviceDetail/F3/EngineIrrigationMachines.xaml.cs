/*
 * Backs a Xamarin.Forms content view whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.DeviceDetail.F3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EngineIrrigationMachines : ContentView
    {
        public EngineIrrigationMachines()
        {
            // Loads the elements declared in the XAML; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
