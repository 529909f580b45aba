/*
 * Builds a dashboard panel. After the XAML is loaded, it creates one picker for the working
 * pressure, wires it to its data and setting topics, and adds it to mainGrid. It then sets an
 * enable-status index on barPipe.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Views.CView.V2.DeviceDetail.F5;
using ZalriLia.App.Views.CView.V2.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.CView.V2.DeviceDetail.F5
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardF5 : ContentView

        {
        public DashboardF5()
        {
            InitializeComponent();
            // The post-increment below passes 3 to AddChild and leaves index at 4.
            int index = 3;

            #region Erste Pumpe
            MenuPickerView pumpWorkPressure = new MenuPickerView();
            pumpWorkPressure.ParameterName = "workingPressure";
            pumpWorkPressure.ParameterDataFrom = Lib.EnumMqttDefaultTopics.D02;
            pumpWorkPressure.SettingParameterName = "autoPressure";
            pumpWorkPressure.SettingParameterDataFrom = Lib.EnumMqttDefaultTopics.D07;
            pumpWorkPressure.HideParameter1Values = new byte[] { 0, 85 };
            pumpWorkPressure.HideParameter1Name = "mode";
            pumpWorkPressure.HideParameter1DataFrom = Lib.EnumMqttDefaultTopics.D02;
            pumpWorkPressure.ParameterItemView = new ParameterView();
            pumpWorkPressure.ImmediateSendData = true;
            // Visibility follows the "Visible" property of whatever binding context the picker
            // receives, so it can change at runtime.
            pumpWorkPressure.SetBinding(IsVisibleProperty, new Binding("Visible"));

            UIHelper.AddChild(mainGrid, pumpWorkPressure, index++, 0, 1, 4);
            #endregion

            // barPipe comes from the XAML, so this call must stay after InitializeComponent.
            barPipe.SetEnableStatusIdx(5);
        }
    }
}
