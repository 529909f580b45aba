/*
 * Hosts a widget bound to a new WorkingViewModel for the serial of DeviceDetailPage.CurrentDevice,
 * then calls Init when that model is a BaseWidgetViewModel; CurrentDevice must already be set.
 */
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.V2;
using ZalriLia.App.Views.Devices.V2;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.Widgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkingView : ContentView
    {
        BaseWidgetViewModel BaseModel => BindingContext as BaseWidgetViewModel;
        public WorkingView()
        {
            InitializeComponent();
            BindingContext = new WorkingViewModel(DeviceDetailPage.CurrentDevice.Serial);
            BaseModel?.Init();
        }
    }
}
