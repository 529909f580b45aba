/*
 * Presents one numeric device setting as a row holding an undo image, a title, the current value
 * and the unit, and edits it through a Syncfusion picker shown as a dialog. GetInputModel chooses
 * a NumericViewModel of byte, sbyte, short, ushort or double from the parameter's data type, and
 * the labels bind to that model. Tapping the value or the unit runs SetFocus, which opens the
 * picker, preselects the current value and attaches the selection, OK and close handlers.
 * Picker_Closed detaches the same handlers. Selections are range-checked while scrolling, and OK
 * either reports min and max or writes the value back.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Models.Devices;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.App.Views.CView.Common;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.Devices;
using ZalriLia.Lib.Models.MasterData;
using Microsoft.AppCenter.Crashes;
using Syncfusion.SfPicker.XForms;
using SelectionChangedEventArgs = Syncfusion.SfPicker.XForms.SelectionChangedEventArgs;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
    public class NumericDynamicEntrySettingsView : BaseInputView
    {
        /// <summary>
        /// Holds the generic numeric model chosen by GetInputModel; for data types outside the
        /// listed cases it is left unchanged.
        /// </summary>
        INumericViewModel _Model;
        /// <summary>
        /// Shared by the tap recognizers on the value and unit labels, and recreated when the
        /// picker closes.
        /// </summary>
        public Command SetFocusCommand;

        //Parametri
        public string Splitter { get; set; } = ".,";




        /// <summary>
        /// Created by CreateControl, placed in the value column of the main row and kept hidden and
        /// closed until SetFocus opens it.
        /// </summary>
        public SfPicker EditControl;
        Grid container;

        /// <summary>
        /// Lays out a four-column grid. Row 0, 2 units high, holds the separator across all
        /// columns. Row 1, 35 units high, holds the undo image, title, value and unit in columns 0
        /// to 3.
        /// </summary>
        public NumericDynamicEntrySettingsView(string parameter, LibMqttDataFromDevice structure, byte firmware) : base(parameter, structure, firmware)
        {
            container = new Grid
            {
                Padding = new Thickness(10, 4, 10, 2),
                RowSpacing = 0
            };

            SetFocusCommand = new Command(() =>
            {
                SetFocus();
            });

            //Larghezza: Label - Spazio piccolo x Input - Um - Icona
            container.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(0, GridUnitType.Auto)
            });

            // The two star columns split what the auto and 40-unit columns leave in a 90:60 ratio.
            // For example, 300 units left gives 180 to the title and 120 to the value.
            container.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(90, GridUnitType.Star)
            });

            container.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(60, GridUnitType.Star)
            });

            container.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(40, GridUnitType.Absolute)
            });

            //Riga Separator - Altezza: Setting Value minimo 35
            container.RowDefinitions.Add(new RowDefinition
            {
                Height = 2
            });

            container.RowDefinitions.Add(new RowDefinition
            {
                Height = 35
            });

            BoxView separator = new BoxView
            {
                BackgroundColor = AppThemeView.LinesColor
            };

            UIHelper.AddChild(container, separator, 0, 0, 1, 4);

            // The separator shows or hides with the model's LineVisible property instead of being
            // fixed.
            separator.SetBinding(BoxView.IsVisibleProperty, new Binding("LineVisible"));

            Label title = new Label
            {
                Text = _Model.Title,
                FontSize = _Model.TextSmall,
                TextColor = _Model.SecondaryColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            UIHelper.AddChild(container, title, 1, 1, 1, 1);


            //Valore
            Label value = new Label
            {
                FontSize = _Model.SettingValueSize,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                BackgroundColor = Color.Transparent
            };

            // While ScreenWidth is not known yet the value keeps its own width; for example, a
            // 400-wide screen gives a 200 plain value or a 320 combo box.
            if (UIHelper.ScreenWidth.HasValue && !_Model.IsComboBox)
                value.WidthRequest = UIHelper.ScreenWidth.Value / 2;
            else if (UIHelper.ScreenWidth.HasValue)
                value.WidthRequest = UIHelper.ScreenWidth.Value * 0.8;

            value.TextColor = AppThemeView.TextColorStatic;

            // Bound so the label follows the model; SetFocus reads the same Numeric2DataValue to
            // preselect the picker entry.
            value.SetBinding(Label.TextProperty, new Binding("Numeric2DataValue"));

            // BindingContext is this view, so the command runs here and not against the model the
            // row is bound to.
            value.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                BindingContext = this,
                Command = SetFocusCommand
            });

            UIHelper.AddChild(container, value, 1, 2, 1, 1);

            Label um = new Label
            {
                Text = _Model.Title,
                FontSize = _Model.TextSmall,
                TextColor = _Model.SecondaryColor,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };

            // The binding to Um replaces the title text set in the initializer once the context
            // provides a unit.
            um.SetBinding(Label.TextProperty, new Binding("Um"));

            um.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                BindingContext = this,
                Command = SetFocusCommand
            });

            UIHelper.AddChild(container, um, 1, 3, 1, 1);

            // The undo image sits in the auto-sized first column, so that column is only as wide
            // as the image.
            UIHelper.AddChild(container, UndoImage, 1, 0, 1, 1);

            CreateControl(true);

            Content = container;
        }


        /// <summary>
        /// Builds a new picker from the model's current state. The header shows the title with the
        /// unit in brackets when the unit is present, for example "Pressure (bar)", or the title
        /// alone when the unit is null or empty.
        /// </summary>
        public void CreateControl(bool init = false)
        {
            EditControl = new SfPicker();

            if (!string.IsNullOrEmpty(_Model.Um))
                EditControl.HeaderText = $"{_Model.Title} ({_Model.Um})";
            else
                EditControl.HeaderText = $"{_Model.Title}";

            // The picker lists whatever the model exposes as Values; selections are converted back
            // through GetPickerValue.
            EditControl.ItemsSource = _Model.Values;

            if (UIHelper.ScreenWidth.HasValue)
                EditControl.PickerWidth = UIHelper.ScreenWidth.Value;

            EditControl.ShowHeader = true;
            EditControl.ShowFooter = false;
            EditControl.ShowColumnHeader = false;
            EditControl.EnableLooping = true;
            EditControl.HeaderBackgroundColor = _Model.MainBackgroundColor;
            EditControl.HeaderTextColor = _Model.MainTextColor;
            EditControl.HeaderFontSize = _Model.TextSmall;
            EditControl.HeaderFontAttribute = FontAttributes.None;
            // Combo boxes get text 2 units larger than TextSmall and plain numbers 4 larger; with
            // TextSmall 14 that is 16 or 18, and the selected item matches.
            EditControl.UnSelectedItemFontSize = _Model.TextSmall + (_Model.IsComboBox ? 2: 4);

            EditControl.BackgroundColor = _Model.MainBackgroundColor;
            EditControl.UnSelectedItemTextColor = _Model.TextColor;
            EditControl.SelectedItemFontAttribute = FontAttributes.Bold;
            EditControl.SelectedItemFontSize = _Model.TextSmall + (_Model.IsComboBox ? 2 : 4);
            EditControl.SelectionBackgroundColor = AppThemeView.SecondaryColorStatic;
            EditControl.SelectedItemTextColor = _Model.TextColor;

            // Lets EditControl_OnColumnLoaded size the column for plain numeric pickers.
            EditControl.OnColumnLoaded += EditControl_OnColumnLoaded;

            EditControl.OKButtonBackgroundColor = _Model.MainBackgroundColor;
            EditControl.CancelButtonBackgroundColor = _Model.MainBackgroundColor;
            EditControl.OKButtonTextColor = Color.FromHex(Resx.AppTheme.IrrigationBoxColorHex);
            EditControl.CancelButtonTextColor = _Model.TitleColor;

            // SelectedItem follows the model's SelectedItem property on the inherited binding
            // context.
            EditControl.SetBinding(SfPicker.SelectedItemProperty, "SelectedItem");
            EditControl.SelectedItemTextColor = _Model.TextColor;
            EditControl.BorderColor = Color.Transparent;
            // This later assignment is the one that stays, so the wheel does not loop.
            EditControl.EnableLooping = false;
            // The picker starts hidden and closed in dialog mode; SetFocus makes it visible and
            // opens it.
            EditControl.IsVisible = false;
            EditControl.PickerMode = PickerMode.Dialog;
            EditControl.IsOpen = false;
            // Grid.Children.Add takes column then row, so this is column 2 of row 1, the value
            // cell.
            container.Children.Add(EditControl, 2, 1);
        }

        /// <summary>
        /// Does nothing while the model is disabled. Otherwise it shows the app overlay, opens the
        /// picker with its footer, attaches the handlers and preselects the entry matching the
        /// displayed value.
        /// </summary>
        private void SetFocus()
        {
            if (_Model.Enabled)
            {
                AppViewModel.ShowVisibleFrame();

                EditControl.IsVisible = true;

                EditControl.ShowFooter = true;

                EditControl.IsOpen = true;

                EditControl.SelectionChanged += EditControl_SelectionChanged;

                bool errorData;

                // The error flag from GetSelectedItem is not used here; only the returned item is
                // applied.
                EditControl.SelectedItem = _Model.GetSelectedItem(_Model.Numeric2DataValue, out errorData);

                EditControl.OkButtonClicked += Picker_OkButtonClicked;

                EditControl.Closed += Picker_Closed;
            }
        }


        /// <summary>
        /// Checks each scrolled-to entry through the model. An invalid entry turns red and triggers
        /// a 100 ms vibration, and any exception from the vibration call is swallowed so the picker
        /// keeps working. A valid entry returns to the normal text colour.
        /// </summary>
        private void EditControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            bool errorData;
            _Model.GetPickerValue(e.NewValue, out errorData);

            if (errorData)
            {
                EditControl.SelectedItemTextColor = Color.Red;
                try
                {
                    Vibration.Vibrate(TimeSpan.FromMilliseconds(100));
                }
                catch { }
            }
            else
                EditControl.SelectedItemTextColor = _Model.TextColor;

        }


        /// <summary>
        /// Undoes SetFocus: hides the overlay and detaches the three handlers attached when the
        /// picker opened, so a later opening does not run them twice. It then refreshes the model's
        /// labels and creates a fresh focus command.
        /// </summary>
        void Picker_Closed(object sender, EventArgs e)
        {
            AppViewModel.HideVisibleFrame();

            EditControl.OkButtonClicked -= Picker_OkButtonClicked;

            EditControl.Closed -= Picker_Closed;

            EditControl.SelectionChanged -= EditControl_SelectionChanged;

            _Model.RefreshLabels();

            SetFocusCommand = new Command(() =>
            {
                SetFocus();
            });
        }


        /// <summary>
        /// async void because it is an event handler awaiting the alert. An out-of-range choice
        /// shows "Min:" and "Max:" on separate lines, with a blank line between them, and nothing
        /// is stored. Otherwise the converted selection goes to SetValueFromPicker.
        /// </summary>
        async void Picker_OkButtonClicked(object sender, SelectionChangedEventArgs e)
        {
            bool outOfRange;
            var selectedItems = _Model.GetPickerValue(e.NewValue, out outOfRange);

            if (outOfRange)
            {
                var msg = Environment.NewLine
                    + "Min: " + _Model.FormattedMinValue
                    + Environment.NewLine + Environment.NewLine
                    + "Max: " + _Model.FormattedMaxValue;

                await Application.Current.MainPage.DisplayAlert(AppResources.AlertErrorLabel, msg, "OK");
            }

            else
                _Model.SetValueFromPicker(selectedItems);
        }


        /// <summary>
        /// Maps the parameter's data type to a typed model, passing Structure.Obj cast to
        /// EnumMqttDefaultTopics as the topic. Int, Float and Double all share the double model.
        /// Any other type skips the switch, and the current _Model is returned.
        /// </summary>
        protected override IBaseInputModel GetInputModel()
        {
            // The parameter's data type selects the generic numeric model.
            LibDataType dataType = Structure.GetDataType(Parameter);
            switch (dataType.ParameterType)
            {
                case EnumDataTypes.Byte:
                    _Model = new NumericViewModel<byte>(dataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure, true);
                    break;
                case EnumDataTypes.Int8:
                    _Model = new NumericViewModel<sbyte>(dataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure, true);
                    break;
                case EnumDataTypes.Short:
                    _Model = new NumericViewModel<short>(dataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure, true);
                    break;
                case EnumDataTypes.Ushort:
                    _Model = new NumericViewModel<ushort>(dataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure, true);
                    break;
                case EnumDataTypes.Int:
                case EnumDataTypes.Float:
                case EnumDataTypes.Double:
                    _Model = new NumericViewModel<double>(dataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure, true);
                    break;
                default:
                    break;
            }
            return _Model;
        }

        /// <summary>
        /// Combo boxes and models with dynamic descriptions keep the picker's own column width.
        /// Other models get SmallTextSize × NumberOfColumns × 1.5, truncated; with size 12 and 4
        /// columns that is 72.
        /// </summary>
        private void EditControl_OnColumnLoaded(object sender, ColumnLoadedEventArgs e)
        {
            if (!_Model.IsComboBox && !_Model.HasDynamicDescriptions)
                e.ColumnWidth = (int)(AppThemeView.SmallTextSize * _Model.NumberOfColumns * 1.5);
        }
    }
}
