/*
 * Loads the XAML layout, then adds one picker for the working-pressure parameter to mainGrid and
 * configures barPipe.
 */
using ZalriLia.Lib;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.DeviceDetail.F2
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashBoardF2 : ContentView
    {
        public DashBoardF2()
        {
            // This must run first so that mainGrid and barPipe exist before the steps below use
            // them.
            InitializeComponent();

            // The picker goes into row 3, and row++ moves the counter on to 4.
            int row = 3;

            #region Controller Pressure
            Settings.MenuPickerView view = new Settings.MenuPickerView()
            {
                ParameterName = "workingPressure",
                ParameterDataFrom = EnumMqttDefaultTopics.DataFromCommand,
                SettingParameterName = "autoPressure",
                SettingParameterDataFrom = EnumMqttDefaultTopics.DataFromSetting,
                HideParameter1Values = new byte[] { 0, 85 },
                HideParameter1Name = "mode",
                HideParameter1DataFrom = EnumMqttDefaultTopics.DataFromCommand,
                ParameterItemView = new Settings.ParameterView(),
                ImmediateSendData = true
            };
            // Visibility follows the Visible property of the picker's BindingContext.
            view.SetBinding(IsVisibleProperty, new Binding("Visible"));
            Helpers.UIHelper.AddChild(mainGrid, view, row++, 0, 1, 4);
            #endregion

            barPipe.SetEnableStatusIdx(5);
        }
    }
}
