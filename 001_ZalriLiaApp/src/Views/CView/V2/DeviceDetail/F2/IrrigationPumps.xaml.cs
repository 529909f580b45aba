/*
 * Code-behind for a compiled XAML content view whose constructor loads the markup, then passes
 * fixed indexes and settings to four named child controls.
 */
using ZalriLia.App.Interfaces;
using ZalriLia.App.ViewModels;
using ZalriLia.App.Views.CView.V2.Widgets;
using ZalriLia.Lib;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.DeviceDetail.F2
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IrrigationPumps : ContentView
    {
        public IrrigationPumps()
        {
            InitializeComponent();
            // These calls must follow InitializeComponent, which assigns the named fields they
            // use.
            barSuction.SetEnableStatusIdx(6);
            barPipe.SetEnableStatusIdx(5);
            primePosition.SetEnableStatusIdx(0, "M01", EnumMqttDefaultTopics.M03, false, new object[] { (byte)0 });
            waferPosition.SetEnableStatusIdx(1, "M02", EnumMqttDefaultTopics.M03, false, new object[] { (byte)0 });
        }
    }
}
