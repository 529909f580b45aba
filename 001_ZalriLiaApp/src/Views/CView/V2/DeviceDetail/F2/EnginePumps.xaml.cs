/*
 * Code-behind for a content view that, after InitializeComponent builds its controls, sets warning
 * indexes on battery, tmot and fuel and links enabling of poil, fuel and tmot to local-settings
 * keys.
 */
#pragma warning disable 1591

namespace ZalriLia.App.Views.CView.V2.DeviceDetail.F2 {
    /// <summary>
    /// EnginePumps
    /// </summary>
    public partial class EnginePumps : global::Xamarin.Forms.ContentView {
        
        public EnginePumps() {
            this.InitializeComponent();
            // battery takes two warning indexes, 0 and 10; tmot and fuel take one each.
            this.battery.SetWarningStatusIdx(new int[] {
                        0,
                        10});
            // Each enable call passes an index, a key, LocalSettings, false and one byte 0.
            this.poil.SetEnableStatusIdx(3, "M09", Lib.EnumMqttDefaultTopics.LocalSettings, false, new object[] {
                        ((byte)(0))});
            this.tmot.SetWarningStatusIdx(new int[] {
                        1});
            this.fuel.SetEnableStatusIdx(4, "M11", Lib.EnumMqttDefaultTopics.LocalSettings, false, new object[] {
                        ((byte)(0))});
            this.fuel.SetWarningStatusIdx(new int[] {
                        4});
            this.tmot.SetEnableStatusIdx(2, "M10", Lib.EnumMqttDefaultTopics.LocalSettings, false, new object[] {
                        ((byte)(0))});
        }
    }
}
#pragma warning restore 1591
