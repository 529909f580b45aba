/*
 * Gauge widget view that inherits from BaseGaugeView and takes its layout from compiled XAML.
 */
namespace ZalriLia.App.Views.CView.V2.Widgets
{
    using Syncfusion.SfGauge.XForms;
    using Xamarin.Forms;

    using ZalriLia.App.ViewModels;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GaugeView : BaseGaugeView
    {
        public GaugeView()
        {
            // Builds the XAML-declared controls; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
