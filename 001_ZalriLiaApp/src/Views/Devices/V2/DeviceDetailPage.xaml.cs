/*
 * Shows one device's detail page, built in two stages. The constructor binds the page to the
 * session's device object for the given serial, copies the connection flag, starts loading stored
 * structures, and fills the dashboard with panels chosen by firmware type plus shared counters and
 * service panels. A one-shot timer then runs createData, which queues main-thread work to fill the
 * diagnostic, programs and setup grids from the session's settings. The static CurrentDevice links
 * these steps: the constructor sets it, createData reads it, and Dispose uses it to call
 * MqttHelper.UnsubscribeDetails before clearing it.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Models.Devices;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.App.Views.CView.V2.DeviceDetail.F2;
using ZalriLia.App.Views.CView.V2.DeviceDetail.F3;
using ZalriLia.App.Views.CView.V2.DeviceDetail.F5;
using ZalriLia.App.Views.CView.V2.Settings;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.Devices.V2
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceDetailPage : ContentPage, IDisposable
    {
        List<ID4SettingsGroup> lstPrograms;
        /// <summary>
        /// Casts BindingContext, so this is null whenever the binding context is not an ID4Device.
        /// </summary>
        private ID4Device Model => BindingContext as ID4Device;
        /// <summary>
        /// Static, so only one device is tracked across all pages; a second page replaces the first
        /// page's value.
        /// </summary>
        public static ID4Device CurrentDevice { get; set; } = null;
        /// <summary>
        /// Gives every dashboard panel 10 units of space above and below.
        /// </summary>
        public readonly Thickness _PADDING = new Thickness(0, 10, 0, 10);

        public DeviceDetailPage(ID4LightDeviceViewModel device)
        {
            UIHelper.CurrentDeviceView = this;
            // Sets formatting on the current thread to en-us before any view is created.
            CultureInfo.CurrentCulture = new CultureInfo("en-us");
            // Binds the session's device object for this serial rather than the passed view model,
            // so Model refers to that object.
            BindingContext = ID4Session.Devices[device.Serial];
            // Must be set here because createData and Dispose read the static value, not Model.
            CurrentDevice = Model;
            Model.Connected = device.Connected;
            if (ID4Session.GlobalStructures.TryGetValue(Model.Key, out var lstStructures))
            {
                // Not awaited, so the constructor carries on while the structures are applied.
                Model.SetStructuresAsync(lstStructures);
            }

            // dashboard and the three grids are named XAML elements, so they can only be used
            // after this call.
            InitializeComponent();
            // Firmware is a byte compared with enum values cast to byte; a value matching no case
            // gets only the two common panels.
            switch (device.Firmware)
            {
                case (byte)EnumMqttFirmwareType.NORROVAN_021:
                    dashboard.Children.Add(new DashBoardF2 { Padding = _PADDING });
                    dashboard.Children.Add(new IrrigationPumps { Padding = _PADDING });
                    dashboard.Children.Add(new EnginePumps { Padding = _PADDING });
                    break;
                case (byte)EnumMqttFirmwareType.IRRIDRIVE:
                    dashboard.Children.Add(new DashBoardF3 { Padding = _PADDING });
                    dashboard.Children.Add(new CView.V2.DeviceDetail.F3.IrrigationMachines { Padding = _PADDING });
                    dashboard.Children.Add(new MachineData { Padding = _PADDING });
                    dashboard.Children.Add(new CView.V2.DeviceDetail.F3.EngineIrrigationMachines { Padding = _PADDING });
                    break;
                // Both firmware types share the same F5 dashboard layout.
                case (byte)EnumMqttFirmwareType.NORROVAN_022S:
                case (byte)EnumMqttFirmwareType.NORROVAN_024:
                    dashboard.Children.Add(new DashboardF5 { Padding = _PADDING });
                    dashboard.Children.Add(new IrrigationPumps { Padding = _PADDING });
                    dashboard.Children.Add(new Inverter { Padding = _PADDING });
                    break;
            }
            // Added after the firmware panels, so the common panels always appear at the end.
            dashboard.Children.Add(new Views.CView.V2.DeviceDetail.Common.Counters { Padding = _PADDING });
            dashboard.Children.Add(new Views.CView.V2.DeviceDetail.Common.Service { Padding = _PADDING });
            // The callback returns false, so it runs once, 500 ms after construction.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), createData);
        }

        /// <summary>
        /// Each of the three blocks is queued on the main thread without awaiting, and each fills
        /// its own grid.
        /// </summary>
        bool createData()
        {
            Device.InvokeOnMainThreadAsync(() =>
            {
                List<ID4SettingsGroup> lstDiagnostics = ID4Session.GetSettingsForDevice(CurrentDevice.Serial, SettingsType.Diagnostic);
                // Only the first diagnostics group is displayed; an empty list adds nothing.
                if (lstDiagnostics.Count > 0)
                {
                    ScrollView scrollView = new ScrollView
                    {
                        Content = new CView.Settings.Controls.DiagnosticContainerView(lstDiagnostics[0])
                    };
                    diagnosticGrid.Children.Add(scrollView);
                }
            });
            Device.InvokeOnMainThreadAsync(() =>
            {
                try
                {
                    lstPrograms = ID4Session.GetSettingsForDevice(CurrentDevice.Serial, SettingsType.Programs);
                    // One group is shown directly in a scroll view. Zero or several groups go
                    // through a SettingsViewModel; for example, three groups mean three
                    // AddSettingsGroup calls and one container.
                    if (lstPrograms.Count == 1)
                    {
                        ScrollView scrollView = new ScrollView
                        {
                            Content = new CView.Settings.Controls.SettingsGroupContainerView(lstPrograms[0])
                        };
                        programsGrid.Children.Add(scrollView);
                    }
                    else
                    {
                        SettingsViewModel settingsViewModel = new SettingsViewModel(CurrentDevice);
                        foreach (ID4SettingsGroup settingsGroup in lstPrograms)
                        {
                            settingsViewModel.AddSettingsGroup(settingsGroup);
                        }
                        programsGrid.Children.Add(new SettingsContainerView(settingsViewModel));
                    }
                }
                catch (Exception)
                {
                }
            });
            Device.InvokeOnMainThreadAsync(() =>
            {
                try
                {
                    // The same field now holds the configuration groups, replacing the programs
                    // list from the block above.
                    lstPrograms = ID4Session.GetSettingsForDevice(CurrentDevice.Serial, SettingsType.Configuration);
                    if (lstPrograms.Count == 1)
                    {
                        ScrollView scrollView = new ScrollView
                        {
                            Content = new CView.Settings.Controls.SettingsGroupContainerView(lstPrograms[0])
                        };
                        setupGrid.Children.Add(scrollView);
                    }
                    else
                    {
                        SettingsViewModel settingsViewModel = new SettingsViewModel(CurrentDevice);
                        foreach (ID4SettingsGroup settingsGroup in lstPrograms)
                        {
                            settingsViewModel.AddSettingsGroup(settingsGroup);
                        }
                        setupGrid.Children.Add(new SettingsContainerView(settingsViewModel));
                    }
                }
                catch (Exception)
                {
                }
            });
            return false;
        }

        public async Task<bool> InitAsync(ID4LightDeviceViewModel device)
        {
            // Passes the light view model's RunData to the model as a Dash-topic payload and
            // returns true once that handling completes.
            await Model.HandlePayloadAsync(EnumMqttDefaultTopics.Dash, device.RunData);
            return true;
        }

        public void Dispose()
        {
            // Must run before CurrentDevice is cleared, because it reads the serial from that
            // static value.
            MqttHelper.UnsubscribeDetails(CurrentDevice.Serial);
            CurrentDevice = null;
        }

        void SfTabView_SelectionChanged(System.Object sender, Syncfusion.XForms.TabView.SelectionChangedEventArgs e)
        {
        }
    }
}
