/*
 * Code-behind for a content view that, once its controls are built, sets stageV_DEFLevel's status
 * colouring from stageV_Light on the machinery data topic.
 */
#pragma warning disable 1591

namespace ZalriLia.App.Views.CView.V2.DeviceDetail.F2 {
    /// <summary>
    /// EDC
    /// </summary>
    public partial class EDC : global::Xamarin.Forms.ContentView {
        
        public EDC() {
            this.InitializeComponent();
            // Must follow InitializeComponent, which creates stageV_DEFLevel; the entries pair 10
            // with alarm and 9 with warning colours.
            this.stageV_DEFLevel.SetStatusColor("stageV_Light", Lib.EnumMqttDefaultTopics.DataMachinery, new Models.Devices.StatusColor[] { new Models.Devices.StatusColor(10, ViewModels.AppThemeView.AlarmColorStatic), new Models.Devices.StatusColor(9, ViewModels.AppThemeView.WarningsColorStatic) });
        }
    }
}
#pragma warning restore 1591
