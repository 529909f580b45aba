/*
 * Shows one numeric setting as a row with a title, an undo image and a tappable value label, and
 * edits it through a Syncfusion picker dialog. The value label is bound to the model's
 * ValueToShow. Tapping it runs SetFocus, which opens the picker and attaches the selection, OK and
 * closed handlers. Each selection is checked against the model's range and marked in red if it is
 * out of range. OK writes the value only when it is in range. On close, the handlers are detached
 * and the picker is replaced by a fresh hidden one, so the next tap starts from a clean control.
 */
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.App.Resx;
using System;
using System.Collections.ObjectModel;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.MaskedEdit;
using Xamarin.Forms;
using ZalriLia.App.Helpers;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;
using ZalriLia.Lib;
using Xamarin.Essentials;

namespace ZalriLia.App.Views.CView.Settings.Controls
{
    public class NumericEntrySettingsView<T> : BaseInputView
    {
        private NumericViewModel<T> _Model;

        public Syncfusion.SfPicker.XForms.SfPicker EditControl;

        public string Splitter { get; set; } = ".,";

        public Command SetFocusCommand;

        private Grid container;

        /// <summary>
        /// Does nothing while the model is disabled, so a tap on a read-only setting opens no
        /// dialog.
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
                // Preselects the row that matches the current stored value before the OK and
                // Closed handlers are attached.
                EditControl.SelectedItem = _Model.GetSelectedItem(_Model.Numeric2DataValue, out bool isValueOutOfRange);
                EditControl.OkButtonClicked += Picker_OkButtonClicked;
                EditControl.Closed += Picker_Closed;
            }
        }

        private void EditControl_SelectionChanged(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
            // Only the out-of-range flag is used here; the converted value itself is applied
            // later, in the OK handler.
            _Model.GetPickerValue(e.NewValue, out var isValueOutOfRange);
            if (isValueOutOfRange)
            {
                EditControl.SelectedItemTextColor = Color.Red;
                // Any exception from the vibration call is swallowed, so the colour change still
                // happens on devices that cannot vibrate.
                try
                {
                    Vibration.Vibrate(TimeSpan.FromMilliseconds(100));
                }
                catch
                {
                    //nothinig
                }
            }
            else
            {
                EditControl.SelectedItemTextColor = _Model.TextColor;
            }
        }

        /// <summary>
        /// Undoes everything SetFocus attached, so handlers do not pile up across openings.
        /// </summary>
        private void Picker_Closed(object sender, EventArgs e)
        {
            AppViewModel.HideVisibleFrame();
            EditControl.OkButtonClicked -= Picker_OkButtonClicked;
            EditControl.Closed -= Picker_Closed;
            EditControl.SelectionChanged -= EditControl_SelectionChanged;
            // Runs on the main thread because it changes the grid's children. The new picker comes
            // from CreateControl without init and is hidden and closed.
            Device.BeginInvokeOnMainThread(() => { container.Children.Remove(EditControl); CreateControl(); });
            _Model.RefreshLabels();
        }

        private void up()
        {
            SetFocus();
        }




        /// <summary>
        /// Rejected values are not written: the alert lists Min and Max on separate lines,
        /// separated by a blank line, and the stored value stays as it was.
        /// </summary>
        private async void Picker_OkButtonClicked(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
            Collection<object> selItem = _Model.GetPickerValue(e.NewValue, out var isValueOutOfRange);
            if (isValueOutOfRange)
            {
                string messageRange =
                    $"{System.Environment.NewLine}Min: {_Model.FormattedMinValue}{System.Environment.NewLine}{System.Environment.NewLine}Max: {_Model.FormattedMaxValue}";
                await Application.Current.MainPage.DisplayAlert(AppResources.AlertErrorLabel, messageRange, "OK");
            }
            else
            {
                // selItem is the same collection that GetPickerValue converted and range-checked
                // above.
                _Model.SetValueFromPicker(selItem);
            }
        }

        protected override IBaseInputModel GetInputModel()
        {
            var dataType = Structure.GetDataType(Parameter);

            // The generic model is built from the data type looked up for Parameter and from
            // Structure.Obj cast to the MQTT topic enum.
            _Model = new NumericViewModel<T>(dataType, (EnumMqttDefaultTopics)Structure.Obj, Firmware, Structure, true);

            return _Model;
        }

        public NumericEntrySettingsView(string parameter, LibMqttDataFromDevice structure, byte firmware) : base(parameter, structure, firmware)
        {

            // The grid has a 10* and a 90* column plus a 1-unit column for the hidden picker, and
            // rows of height 2 and 35.
            container = new Grid { Padding = new Thickness(10, 4, 10, 2), RowSpacing = 0 };
            SetFocusCommand = new Command(() => SetFocus());
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(10, GridUnitType.Star) });
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(90, GridUnitType.Star) });
            container.ColumnDefinitions.Add(new ColumnDefinition() { Width = 1 });
            container.RowDefinitions.Add(new RowDefinition() { Height = 2 });
            container.RowDefinitions.Add(new RowDefinition() { Height = 35 });

            // The constructor reads _Model here, so it must already be non-null when this body
            // runs.
            Label label = new Label { Text = _Model.Title, FontSize = _Model.TextSmall, TextColor = _Model.TextColor, HorizontalTextAlignment = TextAlignment.Start, VerticalTextAlignment = TextAlignment.Center };
            UIHelper.AddChild(container, label, 0, 0, 1, 2);


            StackLayout stackLayout = new StackLayout { Padding = 0, Orientation = StackOrientation.Horizontal, Spacing = 3, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.End };
            stackLayout.SetBinding(BackgroundColorProperty, new Binding("BackgroundSettingColor"));
            Label labelWithNoChild = new Label { FontSize = _Model.SettingValueSize, HorizontalTextAlignment = TextAlignment.End, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.EndAndExpand, BackgroundColor = Color.Transparent };
            // While ScreenWidth is not known yet the label keeps its own width.
            if (UIHelper.ScreenWidth.HasValue && !_Model.IsComboBox)
            {
                labelWithNoChild.WidthRequest = UIHelper.ScreenWidth.Value / 2;
            }
            else if (UIHelper.ScreenWidth.HasValue)
            {
                labelWithNoChild.WidthRequest = UIHelper.ScreenWidth.Value * 0.8;
            }
            labelWithNoChild.SetBinding(Label.TextColorProperty, new Binding("TextSettingColor"));
            labelWithNoChild.SetBinding(Label.TextProperty, new Binding("ValueToShow"));
            // The single-tap recognizer is the only way the picker gets opened from the row.
            labelWithNoChild.GestureRecognizers.Add(new TapGestureRecognizer() { NumberOfTapsRequired = 1, BindingContext = this, Command = SetFocusCommand });

            stackLayout.Children.Add(labelWithNoChild);
            stackLayout.BackgroundColor = Color.Transparent;
            container.Children.Add(stackLayout, 1, 1);

            // The undo image sits in column 0 of the second row, to the left of the value.
            container.Children.Add(UndoImage, 0, 1);

            CreateControl(true);

            Content = container;
        }


        /// <summary>
        /// Builds a picker that starts hidden and closed in dialog mode and adds it to the narrow
        /// third column; SetFocus later makes it visible and opens it.
        /// </summary>
        public void CreateControl(bool init = false)
        {
            EditControl = new Syncfusion.SfPicker.XForms.SfPicker();

            // With a unit, the header reads as the title followed by the unit in parentheses; a
            // null title falls back to an empty header.
            if (!string.IsNullOrEmpty(_Model.Um))
            {
                EditControl.HeaderText = $"{_Model.Title} ({_Model.Um})";
            }
            else
            {
                EditControl.HeaderText = _Model.Title ?? "";
            }

            EditControl.ItemsSource = _Model.Values;

            if (UIHelper.ScreenWidth.HasValue)
                EditControl.PickerWidth = UIHelper.ScreenWidth.Value * 0.9;
            EditControl.ShowHeader = true;
            EditControl.ShowFooter = false;
            EditControl.ShowColumnHeader = false;
            EditControl.EnableLooping = true;
            EditControl.HeaderBackgroundColor = _Model.TextColor;
            EditControl.HeaderTextColor = _Model.MainBackgroundColor;
            EditControl.HeaderFontSize = _Model.TextSmall;
            EditControl.HeaderFontAttribute = FontAttributes.None;
            // Combo boxes add 2 to the small text size and numeric pickers add 4; with TextSmall
            // 14 that is 16 or 18, the same for selected items.
            EditControl.UnSelectedItemFontSize = _Model.TextSmall + (_Model.IsComboBox ? 2 : 4);
            EditControl.BackgroundColor = _Model.MainBackgroundColor;
            EditControl.UnSelectedItemTextColor = _Model.TextColor;
            EditControl.SelectedItemFontAttribute = FontAttributes.Bold;
            EditControl.SelectedItemFontSize = _Model.TextSmall + (_Model.IsComboBox ? 2 : 4);
            EditControl.SelectionBackgroundColor = Color.White;

            EditControl.SelectedItemTextColor = _Model.TextColor;
            EditControl.OnColumnLoaded += EditControl_OnColumnLoaded;

            EditControl.OKButtonBackgroundColor = _Model.MainBackgroundColor;
            EditControl.CancelButtonBackgroundColor = _Model.MainBackgroundColor;
            EditControl.OKButtonTextColor = Color.FromHex(AppTheme.IrrigationBoxColorHex);
            EditControl.CancelButtonTextColor = _Model.TitleColor;

            // The picker's SelectedItem is bound two ways by default to the SelectedItem property
            // of the binding context.
            EditControl.SetBinding(Syncfusion.SfPicker.XForms.SfPicker.SelectedItemProperty, new Binding("SelectedItem"));

            EditControl.SelectedItemTextColor = _Model.TextColor;
            EditControl.BorderColor = Color.White;
            EditControl.EnableLooping = false;

            EditControl.IsVisible = false;
            EditControl.PickerMode = Syncfusion.SfPicker.XForms.PickerMode.Dialog;

            EditControl.IsOpen = false;

            container.Children.Add(EditControl, 2, 1);
        }

        /// <summary>
        /// Only numeric pickers get a fixed column width: TextSize times 2.5, truncated, so 18
        /// gives 45. The handler detaches itself, so only the first column-loaded event of each
        /// picker is handled.
        /// </summary>
        private void EditControl_OnColumnLoaded(object sender, Syncfusion.SfPicker.XForms.ColumnLoadedEventArgs e)
        {
            if (!_Model.IsComboBox)
            {
                e.ColumnWidth = (int)(_Model.TextSize * 2.5);
            }

            EditControl.OnColumnLoaded -= EditControl_OnColumnLoaded;
        }
    }
}
