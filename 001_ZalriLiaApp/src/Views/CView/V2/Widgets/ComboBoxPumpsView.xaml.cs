/*
 * Binds a pump combo-box widget to the device shown on the detail page and gives its picker
 * descriptions taken from the device's program-name data types. Whenever the picker raises its
 * sending event, the handler sets the buffer's "mode" byte based on whether the first new value is
 * zero.
 */
using ZalriLia.Lib.Models.MasterData;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.Widgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ComboBoxPumpsView : ContentView
    {
        public ComboBoxPumpsView()
        {
            InitializeComponent();
            BindingContext = new ViewModels.V2.ComboBoxPumpsViewModel(Views.Devices.V2.DeviceDetailPage.CurrentDevice);

            var descs = new System.Collections.Generic.Dictionary<byte, LibDataType>();

            // Keys 0 through 4 each map to the program-name data type at topic offset i from mode
            // 0.
            for (byte i = 0; i <= 4; ++i)
            {
                descs.Add(i, Views.Devices.V2.DeviceDetailPage.CurrentDevice.GetDataType("programName", Lib.EnumMqttDefaultTopics.SET_MODE_0_PROG_NAME + i));
            }

            this.picker.SetDynamicDescriptions(descs);

            // Subscribing lets the handler write into the event's buffer.
            this.picker.BaseModel.OnSendingDataEvent += Picker_OnSendingDataEvent;

        }

        void Picker_OnSendingDataEvent(object sender, Settings.OnSendingDataEventArgs e)
        {
            LibDataType modeDataType = e.Structure.GetDataType("mode");

            // Only the first byte of the new value counts: zero writes 0x55 at the mode field's
            // index, any other value writes 0xAA.
            if (e.NewValue[0] == 0)
            {
                e.Buffer[modeDataType.Index] = 0x55;
            }
            else
            {
                e.Buffer[modeDataType.Index] = 0xAA;
            }


        }
    }
}
