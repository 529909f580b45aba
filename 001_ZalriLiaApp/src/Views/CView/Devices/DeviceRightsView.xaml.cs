/*
 * Drives one row of a device's share list: the row shows a shared user's rights with a settings
 * switch, a programs switch and a delete action. The constructor gives both switches "On" and
 * "Off" visual states. Each binding context change moves the row's PropertyChanged subscription
 * from the old SettingsRights to the new one. After that, each property change sends the whole
 * rights object to the service, and delete does the same after the user confirms. The IsBusy flag
 * on the row's own AppViewModel stops a second request from starting while one is still running,
 * and it also drops property changes that the handler raises itself.
 */
using System;
using System.Windows.Input;
using ZalriLia.App.Interfaces;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.Views.CView.Devices.Gadgets;
using ZalriLia.App.Views.Devices;
using ZalriLia.Lib.Models.MasterData.Customers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reflection;
using ZalriLia.App.Views.Devices.V2;
using System.Net.NetworkInformation;
using System.ComponentModel;
using Acr.UserDialogs;
using ZalriLia.App.Svg;
using Syncfusion.XForms.Buttons;

namespace ZalriLia.App.Views.CView.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceRightsView
    {
        /// <summary>
        /// The binding is TwoWay by default, and the callback writes each new value back through
        /// the CLR property.
        /// </summary>
        public static readonly BindableProperty ListViewReloadCommandProperty = BindableProperty.Create(nameof(ListViewReloadCommand), typeof(ICommand), typeof(DeviceRightsView), null, BindingMode.TwoWay, propertyChanged: ListViewReloadCommandPropertyChanged);

        public static void ListViewReloadCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((DeviceRightsView)bindable).ListViewReloadCommand = newValue as ICommand;
        }

        /// <summary>
        /// Gets or sets the refresh command.
        /// </summary>
        /// <value>The refresh command.</value>
        public ICommand ListViewReloadCommand
        {
            get => (ICommand)GetValue(ListViewReloadCommandProperty);
            set => SetValue(ListViewReloadCommandProperty, value);
        }

        /// <summary>
        /// Created per row, this model supplies the theme colours and the IsBusy flag that guards
        /// both request paths.
        /// </summary>
        AppViewModel _Model;
        public DeviceRightsView()
        {
            InitializeComponent();
            _Model = new AppViewModel();
            this.BindingContextChanged += DeviceRightsView_BindingContextChanged;

            // When on, the thumb and border use the irrigation box colour, and the busy indicator
            // uses it as well.
            var onStateStyle = new DefaultSwitchSettings<OnState>()
            {
                ThumbBorderColor = Color.FromHex(Resx.AppTheme.IrrigationBoxColorHex),
                ThumbColor = Color.FromHex(Resx.AppTheme.IrrigationBoxColorHex),
                TrackBorderColor = Color.FromHex(Resx.AppTheme.IrrigationBoxColorHex),
                TrackColor = _Model.SecondaryColor,
                BusyIndicatorColor = Color.FromHex(Resx.AppTheme.IrrigationBoxColorHex)
            };
            var offStateStyle = new DefaultSwitchSettings<OffState>()
            {
                ThumbBorderColor = Color.FromHex("#12263F"),
                ThumbColor = Color.FromHex("#12263F"),
                TrackBorderColor = _Model.TextColor,
                TrackColor = _Model.SecondaryColor
            };

            var sfSwitchSettingsGroups = new VisualStateGroupList();
            var sfSwitchProgramsGroups = new VisualStateGroupList();
            var sfSwitchSettingsGroup = new VisualStateGroup();
            var sfSwitchProgramsGroup = new VisualStateGroup();


            // These states set SwitchSettings when the switch is on or off, so the two style
            // objects above take effect.
            VisualState sfSwitchSettingsOn = new VisualState
            {
                Name = "On",

            };
            sfSwitchSettingsOn.Setters.Add(new Setter
            {
                Property = SfSwitch.SwitchSettingsProperty,
                Value = onStateStyle
            });


            VisualState sfSwitchSettingsOff = new VisualState
            {
                Name = "Off",

            };

            sfSwitchSettingsOff.Setters.Add(new Setter
            {
                Property = SfSwitch.SwitchSettingsProperty,
                Value = offStateStyle
            });

            sfSwitchProgramsGroup.States.Add(sfSwitchSettingsOn);
            sfSwitchProgramsGroup.States.Add(sfSwitchSettingsOff);

            sfSwitchSettingsGroup.States.Add(sfSwitchSettingsOn);
            sfSwitchSettingsGroup.States.Add(sfSwitchSettingsOff);

            sfSwitchSettingsGroups.Add(sfSwitchSettingsGroup);
            sfSwitchProgramsGroups.Add(sfSwitchProgramsGroup);

            // The groups have to be attached here in code because the state values are built from
            // the model's colours at run time.
            VisualStateManager.SetVisualStateGroups(sfSwitchSettings, sfSwitchSettingsGroups);
            VisualStateManager.SetVisualStateGroups(sfSwitchPrograms, sfSwitchProgramsGroups);
        }

        private void ViewCell_OnAppearingEvent(object sender, EventArgs e)
        {
            // Only a row hosted in an AlternateColorViewCell is striped.
            if (!(Parent is AlternateColorViewCell cls))
                return;

            // Rows whose Idx is 0, 2, 4 and so on get the dark background. Odd rows keep the
            // background they already have.
            if (cls.Idx % 2 == 0)
            {
                mainContainer.BackgroundColor = Color.FromHex("#12263F");
            }
        }

        // The model this row subscribed to last, let go of when the binding context changes.
        SettingsRights _SubscribedModel;

        void DeviceRightsView_BindingContextChanged(object sender, EventArgs e)
        {
            // Unsubscribing first means a row that is reused for a different user stops sending
            // requests for the user it showed before.
            if (_SubscribedModel != null)
                _SubscribedModel.PropertyChanged -= _SettingsModel_PropertyChanged;
            _SubscribedModel = _SettingsModel;
            if (_SettingsModel != null)
            {
                // This handler is attached on every binding context change; the model the row
                // showed before has let go of it above, so a recycled row follows only its new one.
                _SettingsModel.PropertyChanged += _SettingsModel_PropertyChanged;

                // The switches and the delete action are turned off when the current device is
                // marked Shared, or when the row's user name equals the current user's USR.
                if (DeviceDetailPage.CurrentDevice.Shared || (!DeviceDetailPage.CurrentDevice.Shared && _SettingsModel.UserName == AppViewModel.CurrentUser?.USR))
                {
                    sfSwitchPrograms.IsEnabled = false;
                    sfSwitchSettings.IsEnabled = false;
                    delete.IsVisible = false;
                }

                if (Parent is AlternateColorViewCell cls)
                {
                    // Removing the handler before adding it leaves exactly one subscription, even
                    // when the binding context changes many times.
                    cls.OnAppearingEvent -= ViewCell_OnAppearingEvent;
                    cls.OnAppearingEvent += ViewCell_OnAppearingEvent;
                }
            }
        }

        SettingsRights _SettingsModel
        {
            get { return BindingContext as SettingsRights; }
        }

        async void _SettingsModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // While busy, the change is ignored. This also swallows the PropertyChanged events
            // raised by the assignments further down, so they do not start nested requests.
            if (_Model.IsBusy)
                return;
            try
            {
                _Model.IsBusy = true;
                // A property name that is not a property of SettingsRights yields null, and then
                // no request is sent.
                var pInfo = typeof(SettingsRights).GetProperty(e.PropertyName);
                var device = DeviceDetailPage.CurrentDevice;
                // The loading dialog is shown even when no request follows. The finally block
                // always hides it again.
                Device.BeginInvokeOnMainThread(() => { UserDialogs.Instance.ShowLoading($"{AppResources.SendingRequest}"); });
                if (pInfo != null && device != null && !device.Shared)
                {
                    switch (e.PropertyName)
                    {
                        case nameof(_SettingsModel.Settings):
                            // Turning Settings off sends the change as it is. Turning it on also
                            // copies the device's panel, user and advanced flags into the row.
                            if (!_SettingsModel.Settings)
                                break;
                            _SettingsModel.Panel = device.PanelSettings;
                            _SettingsModel.User = device.UserSettings;
                            _SettingsModel.Expert = device.AdvancedSettings;
                            break;
                        case nameof(_SettingsModel.Program):
                            // The device flag caps the row's value. For example, if Program is
                            // switched on and device.ProgramSettings is false, Program goes back
                            // to false and false is what gets sent.
                            if (_SettingsModel.Program)
                                _SettingsModel.Program = device.ProgramSettings;
                            break;
                    }
                    // The whole rights object is sent, not just the property that changed.
                    var result = await DependencyService.Get<IService>().SetSharedUser(DeviceDetailPage.CurrentDevice?.Serial, _SettingsModel, AppViewModel.CurrentUser?.Token);
                    if (!result.Success)
                    {
                        await Application.Current.MainPage.DisplayAlert(DeviceDetailPage.CurrentDevice?.Serial, result.Message, "OK");
                        // Returning here still runs the finally block, which hides the loading
                        // dialog and clears IsBusy.
                        return;
                    }
                }
            }
            finally
            {
                Device.BeginInvokeOnMainThread(() => { UserDialogs.Instance.HideLoading(); });
                _Model.IsBusy = false;
            }
        }

        private async void OnDeleteSwipeItemInvoked(object sender, EventArgs e)
        {
            // The confirmation is asked before the busy check, so a declined dialog never touches
            // IsBusy.
            var okResult = await Application.Current.MainPage.DisplayAlert(DeviceDetailPage.CurrentDevice?.Serial, AppResources.DeleteUser, AppResources.Yes, AppResources.No);
            if (okResult)
            {
                if (_Model.IsBusy)
                    return;
                try
                {
                    _Model.IsBusy = true;

                    Device.BeginInvokeOnMainThread(() => { UserDialogs.Instance.ShowLoading($"{AppResources.SendingRequest}"); });

                    // Only the row's user name identifies the share that is removed from the
                    // device's serial.
                    var result = await DependencyService.Get<IService>()
                        .DeleteShareduserFromDevice(DeviceDetailPage.CurrentDevice?.Serial, _SettingsModel.UserName, AppViewModel.CurrentUser?.Token);

                    if (!result.Success)
                    {
                        await Application.Current.MainPage.DisplayAlert(DeviceDetailPage.CurrentDevice?.Serial, result.Message, "OK");
                        return;
                    }
                    // The share list is only reloaded after a successful delete. If no share page
                    // is current, the reload is skipped.
                    if (DeviceSharePage.CurrentSharePage != null)
                        await DeviceSharePage.CurrentSharePage._Model.RefreshShares();
                }
                finally
                {
                    // Clearing IsBusy before the dialog is hidden lets a new request start while
                    // the hide is still queued on the main thread.
                    _Model.IsBusy = false;
                    Device.BeginInvokeOnMainThread(() => { UserDialogs.Instance.HideLoading(); });
                }
            }
        }
    }
}
