using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.DeviceDetail.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Service : ContentView
    {
        public Service()
        {
            // All layout and bindings are declared in the XAML; this constructor only loads it.
            InitializeComponent();
        }
    }
}
