/*
 * Defines the splitter view that DeviceItemsView places between adjacent device entries; it only
 * loads its XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceListSplitterView : ContentView
    {
        public DeviceListSplitterView()
        {
            InitializeComponent();
        }
    }
}
