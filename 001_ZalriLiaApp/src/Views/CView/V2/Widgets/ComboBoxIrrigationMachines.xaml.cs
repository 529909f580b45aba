/*
 * Shows a picker bound to a view model for the device currently on the detail page and, when the
 * picker sends data, sets the outgoing buffer's "mode" byte from the first new value.
 */
using ZalriLia.App.Views.CView.V2.Settings;
using ZalriLia.App.Views.Devices.V2;

using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.Widgets
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComboBoxIrrigationMachines : ContentView
    {
        public ComboBoxIrrigationMachines()
        {
            InitializeComponent();

            BindingContext = new ViewModels.V2.ComboBoxIrrigationMachinesViewModel(DeviceDetailPage.CurrentDevice);

            picker.BaseModel.OnSendingDataEvent += Picker_OnSendingDataEvent;
        }

        private void Picker_OnSendingDataEvent(object sender, OnSendingDataEventArgs e)
        {
            var buffer = e.Buffer;
            var settings3Struct_Mode = e.Structure.GetDataType("mode");
            // The buffer is changed in place at the index the structure gives for "mode"; only a
            // first value of exactly 0 writes 0x55, and any other value, such as 3, writes 0xAA.
            if (e.NewValue[0] == 0)
            {
                buffer[settings3Struct_Mode.Index] = 0x55;
            }
            else
            {
                buffer[settings3Struct_Mode.Index] = 0xAA;
            }
        }
    }
}
