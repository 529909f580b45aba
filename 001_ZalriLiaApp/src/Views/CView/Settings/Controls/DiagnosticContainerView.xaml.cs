/*
 * Hosts a XAML-defined diagnostic panel. The constructor that takes an ID4SettingsGroup makes that
 * group the binding context; the parameterless one leaves the context to be inherited or set
 * later.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Models.Devices;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.App.Views.CView.Common;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.Devices;
using Syncfusion.SfPicker.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZalriLia.App.Resx;
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
    public partial class DiagnosticContainerView : ContentView
    {
        public DiagnosticContainerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When a group is passed, XAML bindings without their own source resolve against it.
        /// </summary>
        public DiagnosticContainerView(ID4SettingsGroup model)
        {
            BindingContext = model;
            InitializeComponent();
        }
    }
}
