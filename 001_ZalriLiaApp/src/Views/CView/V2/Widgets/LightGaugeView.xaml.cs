/*
 * Gauge view built on BaseGaugeView; its constructor builds the controls declared in its paired
 * XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalriLia.App.ViewModels;

namespace ZalriLia.App.Views.CView.V2.Widgets
{
    public partial class LightGaugeView : BaseGaugeView
    {
        public LightGaugeView()
        {
            InitializeComponent();
        }
    }
}
