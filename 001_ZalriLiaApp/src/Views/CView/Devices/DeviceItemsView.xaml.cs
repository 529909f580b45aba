/*
 * Fills mainContainer with a DeviceSingleView for each device of the bound ID4Group, each view
 * bound to its device, with a DeviceListSplitterView between neighbours; this runs on every
 * binding context change.
 */
using ZalriLia.App.Models;
using ZalriLia.App.Models.Devices;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceItemsView : ContentView
    {
        public DeviceItemsView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Children are added on the main thread, where Xamarin.Forms expects view changes.
            Device.InvokeOnMainThreadAsync(() =>
            {
                ID4Group group = BindingContext as ID4Group;

                // False only for the first device, so three devices give device, splitter, device,
                // splitter, device.
                bool addSplitter = false;
                foreach (ID4LightDeviceViewModel device in group.Devices)
                {
                    if (addSplitter)
                    {
                        mainContainer.Children.Add(new DeviceListSplitterView());
                    }
                    addSplitter = true;
                    mainContainer.Children.Add(new DeviceSingleView()
                    {
                        BindingContext = device
                    });
                }
            });
        }

        public void Refresh()
        {
           
        }
    }
}
