/*
 * Code-behind for a XAML content view compiled at build time; construction only loads its markup.
 */
using ZalriLia.App.ViewModels;
using ZalriLia.App.Views.CView.V2.Widgets;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.DeviceDetail.F3
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MachineData : ContentView
    {
        public MachineData()
        {
            // Builds the XAML-declared elements; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
