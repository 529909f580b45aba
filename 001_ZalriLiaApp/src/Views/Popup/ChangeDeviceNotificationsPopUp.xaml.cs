/*
 * Shows a popup with three switches for a device's alarm, warning and info notifications and saves
 * each change to a service as soon as it is made. The constructor wraps the device in a
 * DeviceNotificationsViewModel, subscribes to its change events, then builds the whole layout in
 * code against that model. Every model change notification sends the full settings for the device.
 * On success the three flags are copied back onto the device view model. The close button
 * dismisses the popup without any further save.
 */
using Acr.UserDialogs;
using ZalriLia.App.Helpers;
using ZalriLia.App.Interfaces;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.Lib.Models.Devices;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.PopupLayout;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeDeviceNotificationsPopUp : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Width follows the screen: on a 400-unit-wide screen the popup is 400 * 0.8 = 320 wide.
        /// </summary>
        public double PopUpWidth => UIHelper.ScreenWidth.Value * 0.8;

        public double PopUpHeight => 300;

        /// <summary>
        /// Both properties re-cast BindingContext on every access, so they return null if
        /// BindingContext ever holds another type.
        /// </summary>
        private ID4LightDeviceViewModel _Device => (BindingContext as DeviceNotificationsViewModel)?.ID4Device;

        private DeviceNotificationsViewModel _Model => BindingContext as DeviceNotificationsViewModel;



        public ChangeDeviceNotificationsPopUp(ID4LightDeviceViewModel device)
        {
            // BindingContext must be set before subscribing and before doLayout, because doLayout
            // reads colours and sizes from _Model and the switch bindings resolve against it.
            BindingContext = new DeviceNotificationsViewModel(device, new LibNotificationsSettings(device));
            _Model.PropertyChanged += _Model_PropertyChanged;

            doLayout();

        }

        /// <summary>
        /// Runs for every change notification, since e.PropertyName is not checked, so any model
        /// property change sends the whole settings object, not only a switch change.
        /// </summary>
        private async void _Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Drops notifications that arrive while a request is already running.
            if (_Model.IsBusy)
                return;
            try
            {
                // Unsubscribing first means change notifications raised during the request, such
                // as one from setting IsBusy, do not start a second send; the finally block
                // restores the subscription.
                _Model.PropertyChanged -= _Model_PropertyChanged;
                _Model.IsBusy = true;

                // The loading dialog is marshalled to the main thread because this handler may run
                // after awaits on another context.
                Device.BeginInvokeOnMainThread(() => {

                    UserDialogs.Instance.ShowLoading(AppResources.SendingRequest);
                });
                // A new LibNotificationsSettings is built from the current model values, and the
                // token is null when there is no current user.
                var res = await DependencyService.Get<IService>().SetNotifiationsForDevice(_Model.Serial, new LibNotificationsSettings(_Model.Notifications), ZalriLia.App.ViewModels.AppViewModel.CurrentUser?.Token);
                if (!res.Success)
                {
                    // On failure the alert uses the device serial as its title, and the return
                    // skips the copy below, so the device view model keeps its old flags while the
                    // finally block still runs.
                    await Application.Current.MainPage.DisplayAlert(_Device.Serial, res.Message, "OK");
                    return;
                }

                // Reached only after a successful request, so the device view model reflects only
                // what the service accepted.
                _Device.WarningNotifications = _Model.Warnings;
                _Device.AlarmNotifications = _Model.Alarm;
                _Device.InfoNotifications = _Model.Info;

            }
            finally
            {
                // Runs on every exit path, whether success, failure return or exception, so the
                // loader is hidden and the handler is always re-attached.
                Device.BeginInvokeOnMainThread(() => {
                    UserDialogs.Instance.HideLoading();
                });
                _Model.IsBusy = false;
                _Model.PropertyChanged += _Model_PropertyChanged;
            }
        }

        /// <summary>
        /// Builds the entire popup in code: a centred frame holding a title, the device name, a
        /// scrollable grid of label and switch rows, a spacer and a close button.
        /// </summary>
        private void doLayout()
        {
            try
            {
                // Switch appearance for the on state uses the theme box colour for thumb, border
                // and busy indicator, with the track taken from the model's secondary colour.
                DefaultSwitchSettings<OnState> onSwitchSetting = new DefaultSwitchSettings<OnState>();
                onSwitchSetting.ThumbBorderColor = Color.FromHex(AppTheme.IrrigationBoxColorHex);
                onSwitchSetting.ThumbColor = Color.FromHex(AppTheme.IrrigationBoxColorHex);
                onSwitchSetting.TrackBorderColor = Color.FromHex(AppTheme.IrrigationBoxColorHex);
                onSwitchSetting.TrackColor = _Model.SecondaryColor;
                onSwitchSetting.BusyIndicatorColor = Color.FromHex(AppTheme.IrrigationBoxColorHex);

                // The off state uses a fixed dark thumb, with a border in the model text colour.
                DefaultSwitchSettings<OffState> offSwitchSetting = new DefaultSwitchSettings<OffState>();
                offSwitchSetting.ThumbBorderColor = Color.FromHex("#12263F");
                offSwitchSetting.ThumbColor = Color.FromHex("#12263F");
                offSwitchSetting.TrackBorderColor = _Model.TextColor;
                offSwitchSetting.TrackColor = _Model.SecondaryColor;

                //Define state group
                var visualStateGroupForThumb = new VisualStateGroupList();
                // Each switch gets its own list and group, while all three groups share the same
                // two VisualState objects.
                var visualStateGroupForTrack = new VisualStateGroupList();
                var visualStateGroupForAction = new VisualStateGroupList();

                var toggleButtonThumbStateGroup = new VisualStateGroup();
                var toggleButtonTrackStateGroup = new VisualStateGroup();

                var toggleSwitchActionState = new VisualStateGroup();


                //Define visual state
                var toggleButtonOnState = new VisualState { Name = "On" };
                // The state names On and Off select which settings object the switch applies as it
                // toggles, so renaming them would leave the switch without these colours.
                toggleButtonOnState.Setters.Add(new Setter { Property = SfSwitch.SwitchSettingsProperty, Value = onSwitchSetting });

                var toggleButtonOffState = new VisualState { Name = "Off" };
                toggleButtonOffState.Setters.Add(new Setter { Property = SfSwitch.SwitchSettingsProperty, Value = offSwitchSetting });


                toggleButtonThumbStateGroup.States.Add(toggleButtonOnState);
                toggleButtonThumbStateGroup.States.Add(toggleButtonOffState);

                toggleButtonTrackStateGroup.States.Add(toggleButtonOnState);
                toggleButtonTrackStateGroup.States.Add(toggleButtonOffState);

                toggleSwitchActionState.States.Add(toggleButtonOnState);
                toggleSwitchActionState.States.Add(toggleButtonOffState);

                // Add state group to state group list
                visualStateGroupForThumb.Add(toggleButtonThumbStateGroup);
                visualStateGroupForTrack.Add(toggleButtonTrackStateGroup);
                visualStateGroupForAction.Add(toggleSwitchActionState);

                // The frame fixes the visible size to PopUpWidth by PopUpHeight (300) and centres
                // it on the page.
                Frame frame = new Frame();
                frame.WidthRequest = PopUpWidth;
                frame.HeightRequest = PopUpHeight;
                frame.BorderColor = Color.White;
                frame.CornerRadius = 25;

                frame.HorizontalOptions = LayoutOptions.Center;
                frame.VerticalOptions = LayoutOptions.Center;

                frame.BackgroundColor = ViewModels.AppViewModel.MainBackgroundColorStatic;

                Syncfusion.XForms.Buttons.SfButton CancelButton = new Syncfusion.XForms.Buttons.SfButton();

                CancelButton.Text = AppResources.lblClose;
                CancelButton.FontSize = ViewModels.AppViewModel.TextSizeDouble;
                CancelButton.BackgroundColor = Color.FromHex("#44A3D4");
                CancelButton.BorderColor = Color.FromHex("#44A3D4");
                CancelButton.WidthRequest = 120;
                CancelButton.CornerRadius = 25;
                CancelButton.BorderWidth = 2;
                CancelButton.HeightRequest = 50;

                CancelButton.VerticalOptions = LayoutOptions.End;
                CancelButton.HorizontalOptions = LayoutOptions.End;
                // The button only closes the popup; saving has already happened per toggle through
                // _Model_PropertyChanged.
                CancelButton.Clicked += Cancel_Clicked;

                ScrollView scrollView = new ScrollView();

                scrollView.Padding = new Thickness(0);
                StackLayout set = new StackLayout();
                set.Spacing = 20;
                //																						Labels

                Label lblSettingsTitle = new Label
                {
                    TextColor = _Model.TextColor,
                    FontSize = _Model.TitleSize,
                    Text = AppResources.NotificationsSettings,
                    HorizontalTextAlignment = TextAlignment.Center

                };
                set.Children.Add(lblSettingsTitle);

                Label lblDeviceName = new Label
                {
                    TextColor = _Model.TextColor,
                    FontSize = _Model.TextSize,
                    Text = _Model.DeviceName ?? "",
                    HorizontalTextAlignment = TextAlignment.Center

                };
                set.Children.Add(lblDeviceName);


                Grid grid = new Grid();


                // Star widths split the row 70:30, so on a 300-wide grid the labels get 210 and
                // the switches 90.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });


                SfSwitch alarmNotifications = new SfSwitch
                {
                    VisualType = VisualType.Sfswitch,
                    BackgroundColor = Color.Transparent
                };
                // The binding path names the model property; when a switch writes its value back,
                // the model's change notification is what triggers the save.
                alarmNotifications.SetBinding(SfSwitch.IsOnProperty, "Alarm");

                SfSwitch warningNotifications = new SfSwitch
                {
                    VisualType = VisualType.Sfswitch,
                    BackgroundColor = Color.Transparent
                };
                warningNotifications.SetBinding(SfSwitch.IsOnProperty, "Warnings");

                SfSwitch infoNotifications = new SfSwitch
                {
                    VisualType = VisualType.Sfswitch,
                    BackgroundColor = Color.Transparent
                };
                infoNotifications.SetBinding(SfSwitch.IsOnProperty, "Info");




                // Attaching the groups gives each switch the On and Off settings defined above.
                VisualStateManager.SetVisualStateGroups(alarmNotifications, visualStateGroupForThumb);
                VisualStateManager.SetVisualStateGroups(warningNotifications, visualStateGroupForTrack);
                VisualStateManager.SetVisualStateGroups(infoNotifications, visualStateGroupForAction);






                Label alarmLabel = new Label
                {

                    TextColor = _Model.TextColor,
                    FontSize = _Model.TextSize,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = AppResources.AlarmNotifications,
                };


                Label warningLabel = new Label
                {
                    TextColor = _Model.TextColor,
                    FontSize = _Model.TextSize,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = AppResources.WarningNotifications,
                };
                Label infoLabel = new Label
                {
                    TextColor = _Model.TextColor,
                    FontSize = _Model.TextSize,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = AppResources.InfoNotifications,
                };

                // Grid.Children.Add takes column then row, so each label sits in column 0 and its
                // switch in column 1 of the same row.
                grid.Children.Add(alarmLabel, 0, 0);
                grid.Children.Add(alarmNotifications, 1, 0);

                grid.Children.Add(warningLabel, 0, 1);
                grid.Children.Add(warningNotifications, 1, 1);

                grid.Children.Add(infoLabel, 0, 2);
                grid.Children.Add(infoNotifications, 1, 2);

                // Only the switch grid scrolls, keeping the title, spacer and button in place if
                // the rows outgrow the fixed 300 height.
                scrollView.Content = grid;


                set.Children.Add(scrollView);
                // A transparent 20-unit spacer separates the rows from the close button, in
                // addition to the stack spacing of 20.
                BoxView boxView = new BoxView
                {
                    HeightRequest = 20,
                    BackgroundColor = Color.Transparent
                };

                set.Children.Add(boxView);
                //																							Buttons
                set.Children.Add(CancelButton);
                // The stack becomes the frame's content, and the frame becomes the page content,
                // which completes the visual tree.
                frame.Content = set;

                this.Content = frame;
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// PopAllAsync removes every popup on the popup stack, not just this one, and it runs on
        /// the main thread.
        /// </summary>
        private void Cancel_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await PopupNavigation.Instance.PopAllAsync();
            });
        }

    }
}
