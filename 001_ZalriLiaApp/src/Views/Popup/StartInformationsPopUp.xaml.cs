/*
 * Builds a full-screen popup for starting a device program. It shows the program's settings in a
 * scrollable SettingsGroupContainer, a Cancel button, and a Start button unless the program's
 * cycle count reads zero. The constructor stores its arguments, sets a new DisplayAlertViewModel
 * as binding context and builds the whole layout once in code. OnAppearing creates a
 * TaskCompletionSource and OnDisappearing completes it with the view model's ReturnValue, so a
 * caller awaits PopupClosedTask to get that value after the popup closes. Which settings appear
 * depends on whether the program byte exceeds 12 and on the current device's firmware.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.PopUp;
using ZalriLia.App.Svg;
using ZalriLia.App.Views.CView.Settings;
using ZalriLia.App.Views.Devices.V2;
using ZalriLia.Lib;
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalriLia.App.Models.Devices;
using Syncfusion.XForms.Buttons;

namespace ZalriLia.App.Views.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class StartInformationsPopUp : PopupPage
    {
        /// <summary>
        /// Reads _taskCompletionSource, which exists only after OnAppearing has run, so reading it
        /// earlier throws a NullReferenceException. Each appearance creates a new task, so a
        /// reference taken before a later showing stays tied to the earlier one.
        /// </summary>
        public Task<bool> PopupClosedTask => _taskCompletionSource.Task;
        public double PopUpWidth => UIHelper.ScreenWidth.Value;
        public double PopUpHeight => UIHelper.ScreenHeight.Value;
        
        /// <summary>
        /// Replaced on each OnAppearing and completed on the matching OnDisappearing. Calling
        /// SetResult twice on one instance would throw, so every disappearance must follow an
        /// appearance.
        /// </summary>
        TaskCompletionSource<bool> _taskCompletionSource;
        ViewModels.Devices.ID4Device _Device;
        byte _Program;
        string _Message;
        string _Title;

        /// <summary>
        /// Null if BindingContext is replaced with another type. The button commands read it while
        /// the layout is built.
        /// </summary>
        DisplayAlertViewModel _Model =>
            BindingContext as DisplayAlertViewModel;

        public StartInformationsPopUp(byte progStruct, ViewModels.Devices.ID4Device device, string title, string message)
        {
            // Must be set before _CreateLayout, because the Cancel and Start buttons take their
            // commands from _Model there.
            BindingContext = new DisplayAlertViewModel();
            _Device = device;
            _Program = progStruct;
            _Title = title;
            _Message = message;

            _CreateLayout();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _taskCompletionSource = new TaskCompletionSource<bool>();
        }

        // ### Overrriden methods, which are triggered when the popup is being displayed/hidden ###
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The result is whatever ReturnValue holds at the moment of disappearance, whichever
            // way the popup was closed.
            _taskCompletionSource.SetResult(((DisplayAlertViewModel)BindingContext).ReturnValue);
        }

        void _CreateLayout()
        {
            var content = new Grid();
            var overlay = new Grid()
            {
                BackgroundColor = AppThemeView.MainBackgroundColorStatic,
                Opacity = 0.8
            };

            var scrollview = new ScrollView()
            {
                BackgroundColor = Color.Transparent
            };
            
            // Two equal star columns. The rows are a 50-unit header, a star-sized settings area,
            // an auto-sized row for the cycles warning, a 50-unit row for the start warning and a
            // 50-unit button row. The 50 given to the Auto row does not affect its height.
            var windowContainer = new Grid
            {
                Padding = new Thickness(0, 10, 0, 10),
                BackgroundColor = Color.Transparent,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute)},
                    new RowDefinition { Height = new GridLength(50, GridUnitType.Star)},
                    new RowDefinition { Height = new GridLength(50, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) },
                    new RowDefinition { Height = new GridLength(50, GridUnitType.Absolute) }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // The program byte is cast straight to EnumMqttDefaultTopics for the group on _Device.
            // Structure may be null, which the null-conditional calls below allow for.
            var programGroup = new ID4SettingsGroup(_Device, (EnumMqttDefaultTopics)_Program, null);
            var structure = programGroup.Structure;

            Dictionary<int, string> templates = new Dictionary<int, string>();
            // Key 1 is the only template. Its text carries the "[-PNUMBER-]" placeholder that is
            // filled with the program number.
            templates.Add(1, AppResources.WrongCycles);

            string warning = String.Empty;

            //Default Programbereich anlegen
            if (_Program > 12)
            {
                // Program bytes above 12 map to program numbers from 1 upward. For example, 14
                // gives program 2, and a zero cycle count then yields the WrongCycles text with
                // the placeholder replaced by "2".
                int progNumber = _Program - 12;

                // A null structure gives a null cycles value, which is not equal to 0, so no
                // warning is raised, and the AddSetting calls below add nothing.
                byte? cycles = structure?.GetValue("A02");
                if (cycles == 0)
                {
                    warning = templates[1].Replace("[-PNUMBER-]", $"{progNumber}");
                }

                programGroup.AddSetting("A02");
                // Each setting after A02 is added with A02's data type and a byte value of 0, not
                // with a type of its own.
                programGroup.AddSetting("A04", structure?.GetDataType("A02"), (byte)0);
                programGroup.AddSetting("A08", structure?.GetDataType("A02"), (byte)0);
                programGroup.AddSetting("A13", structure?.GetDataType("A02"), (byte)0);
                programGroup.AddSetting("A12", structure?.GetDataType("A02"), (byte)0);
                programGroup.AddSetting("A06", structure?.GetDataType("A02"), (byte)0);
                programGroup.AddSetting("A09", structure?.GetDataType("A02"), (byte)0);
                programGroup.AddSetting<CView.Settings.Controls.SwitchLabelSettingView>("A03", structure?.GetDataType("A02"), (byte)0);
                programGroup.AddSetting("A15", structure?.GetDataType("A02"), (byte)0);
            }
            else
            {
                // Firmware is read from the static DeviceDetailPage.CurrentDevice, not from
                // _Device. For IRRIDRIVE firmware, no settings are added to the group in this
                // branch.
                if (DeviceDetailPage.CurrentDevice.Firmware != (byte)EnumMqttFirmwareType.IRRIDRIVE)
                {
                    programGroup.AddSetting("N04");
                    programGroup.AddSetting("N08");
                    programGroup.AddSetting("N06");
                    programGroup.AddSetting("N13");
                    programGroup.AddSetting("N14");
                    programGroup.AddSetting<CView.Settings.Controls.SwitchLabelSettingView>("N03");
                    programGroup.AddSetting("N15");
                }
            }

            SettingsGroupContainer groupView = new SettingsGroupContainer
            {
                BindingContext = programGroup,
                BackgroundColor = Color.Transparent
            };
            // Called only after every AddSetting call, so it sees the complete settings list.
            groupView.Load();

            StackLayout LayoutHeader = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent
            };

            var lblHeader = new Label
            {
                Text = AppResources.MachineStart,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = AppViewModel.TextSizeStatic,
                TextColor = AppViewModel.TextColorStatic,
            };

            var lblMessage = new Label
            {
                Text = _Message,
                TextColor = AppViewModel.TextColorStatic,
                FontSize = AppViewModel.TextSizeStatic,
            };
            
            // Shows the group's name. It joins the header only for firmware other than IRRIDRIVE,
            // matching the branch that adds the N settings.
            var lblProgram = new Label
            {
                Text = programGroup.GroupName,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = AppViewModel.TextColorStatic,
                FontSize = AppViewModel.TextSizeStatic,
            };

            LayoutHeader.Children.Add(lblHeader);
            if (DeviceDetailPage.CurrentDevice.Firmware != (byte)EnumMqttFirmwareType.IRRIDRIVE)
            {
                LayoutHeader.Children.Add(lblProgram);
            }

            // An empty warning means the cycle check passed or was not made, so the general start
            // warning goes in row 3 across both columns. When the cycles warning is set, this row
            // stays empty.
            if (String.IsNullOrEmpty(warning))
            {
                StackLayout warningContainer = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.Transparent,
                    Spacing = 5
                };

                var warningImg = new SvgImage
                {
                    Source = "Resources.Icons.warning.svg",
                    WidthRequest = 30,
                    TintColor = AppThemeView.WarningsColorStatic,
                };

                // Two points smaller than the other texts and kept on one line, so it fits beside
                // the icon in the 50-unit row.
                var warningText = new Label
                {
                    Text = AppResources.WarningAtStart,
                    TextColor = AppViewModel.TextColorStatic,
                    FontSize = AppViewModel.TextSizeStatic - 2,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap
                };

                warningContainer.Children.Add(warningImg);
                warningContainer.Children.Add(warningText);
                UIHelper.AddChild(windowContainer, warningContainer, 3, 0, 1, 2);
            }

            // Always created but placed in the grid only when warning is set. It then sits in the
            // auto-sized row 2, which takes height only when it has content.
            var cyclesWarningText = new Label
            {
                TextColor = Color.FromHex(AppTheme.AlarmColorHex),
                FontSize = AppViewModel.TextSizeStatic
            };

            scrollview.Content = groupView;
            
            // The header and the settings scroll view each span both columns, with the settings
            // filling the star-sized row.
            UIHelper.AddChild(windowContainer, LayoutHeader, 0, 0, 1, 2);
            UIHelper.AddChild(windowContainer, scrollview, 1, 0, 1, 2);
            
            if (!String.IsNullOrEmpty(warning))
            {
                cyclesWarningText.Text = warning;
                UIHelper.AddChild(windowContainer, cyclesWarningText, 2, 0, 1, 2);
            }

            var btnAbort = new SfButton
            {
                Text = AppResources.Cancel,
                FontSize = AppViewModel.TextSizeDouble,
                BackgroundColor = AppThemeView.ControlsBackgroundColorStatic,
                BorderColor = AppThemeView.SecondaryColorStatic,
                WidthRequest = 120,
                CornerRadius = 25,
                BorderWidth = 2,
                HeightRequest = 50,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                Command = _Model.CancelCommand
            };
            // Grid.Children.Add takes the column before the row, so Cancel sits in column 0 of the
            // last row, row 4.
            windowContainer.Children.Add(btnAbort, 0, 4);
            
            // When the cycles warning is set, no Start button is added and Cancel is the only
            // button.
            if (String.IsNullOrEmpty(warning))
            {
                var btnStart = new SfButton
                {
                    Text = AppResources.Start,
                    FontSize = AppViewModel.TextSizeDouble,
                    BackgroundColor = AppThemeView.ControlsBackgroundColorStatic,
                    BorderColor = AppThemeView.SecondaryColorStatic,
                    WidthRequest = 120,
                    CornerRadius = 25,
                    BorderWidth = 2,
                    HeightRequest = 50,
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.Center,
                    Command = _Model.YesCommand
                };
                windowContainer.Children.Add(btnStart, 1, 4);
            }

            // Both views go into the single cell of content. The overlay, added first, lies
            // beneath the window and dims the page through its 0.8 opacity.
            UIHelper.AddChild(content, overlay, 0,0,1,1);
            UIHelper.AddChild(content, windowContainer, 0,0,1,1);
            Content = content;
            // Width is taken from the screen width after the content has been built.
            WidthRequest = PopUpWidth;
        }
    }
}
