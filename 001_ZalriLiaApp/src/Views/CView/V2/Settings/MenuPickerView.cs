/*
 * Shows a tappable settings row that opens a Syncfusion popup picker for one numeric device
 * parameter and writes the chosen value back to the device. SetInputModel reads the structure and
 * data type through ID4Device, binds a NumericViewModel of the matching numeric type, then builds
 * the layout; assigning ParameterItemView also rebuilds the layout. A tap calls SetFocus, which
 * fills the picker's values the first time, opens the picker and wires its events. Scrolling only
 * recolors invalid items, while OK checks the value again and then either shows the Min/Max limits
 * or stores and sends it. The isBusy flag is shared by the OK and Closed handlers.
 */
using System;
using System.Collections.Generic;
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.App.Views.CView.V2.Settings;
using ZalriLia.Lib;
using ZalriLia.Lib.Models.MasterData;
using Syncfusion.SfPicker.XForms;
using SelectionChangedEventArgs = Syncfusion.SfPicker.XForms.SelectionChangedEventArgs;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalriLia.App.Views.CView.V2.Settings
{
    public class MenuPickerView : BaseInputView
    {
       

        /// <summary>
        /// Two-way bindable Grid that hosts the picker; every change calls InitializeComponent, so
        /// assigning it rebuilds the container and creates a new picker.
        /// </summary>
        public static readonly BindableProperty ParameterItemViewProperty =
          BindableProperty.Create(propertyName: "ParameterItemView",
              returnType: typeof(Grid),
              declaringType: typeof(MenuPickerView),
              defaultValue: null,
              defaultBindingMode: BindingMode.TwoWay,
              propertyChanged: OnItemViewChange
          );

        /// <summary>
        /// Typed view of BindingContext that is null when the context is not an INumericViewModel,
        /// so the members that read it need SetInputModel to have bound a model first.
        /// </summary>
        private INumericViewModel _Model
        {
            get
            {
                return BindingContext as INumericViewModel;
            }
            set
            {
                BindingContext = value;
            }
        }

        /// <summary>
        /// Passes the descriptions straight to the bound model.
        /// </summary>
        public void SetDynamicDescriptions(Dictionary<byte, LibDataType> values)
        {
           _Model.SetDynamicDescriptions(values);
        }

        public Grid ParameterItemView
        {
            get
            {
                return (Grid)GetValue(ParameterItemViewProperty);
            }
            set
            {
                SetValue(ParameterItemViewProperty, value);
            }
        }

        /// <summary>
        /// CreatePicker replaces this instance, so handlers attached to an earlier picker stay on
        /// that picker; SetFocus wires handlers to whichever instance is current.
        /// </summary>
        public SfPicker EditControl = new SfPicker();

        StackLayout container;

        public MenuPickerView()
        {
        }

        /// <summary>
        /// Does nothing while the model is disabled. The first tap initializes the model and gives
        /// the picker its values; later taps with min or max limits reset them and swap in a
        /// rebuilt picker, which reads Values after ResetMinMax.
        /// </summary>
        private void SetFocus()
        {
            if (_Model.Enabled)
            {
                if (!_Model.IsInitialized)
                {
                    _Model.Initialize();
                    EditControl.ItemsSource = _Model.Values;
                }
                else if (_Model.MaxDataType != null || _Model.MinDataType != null && ParameterItemView != null)
                {
                    _Model.ResetMinMax();

                    if (ParameterItemView != null)
                    {
                        ParameterItemView.Children.Remove(EditControl);

                        CreatePicker();

                        ParameterItemView.Children.Add(EditControl);
                    }
                }

                EditControl.IsVisible = true;
                EditControl.ShowFooter = true;
                EditControl.IsOpen = true;

                // Preselects the item for the model's current value; the error flag is not used
                // here.
                EditControl.SelectedItem = _Model.GetSelectedItem(_Model.Numeric2DataValue, out bool errors);

                // Removing before adding keeps a single subscription per handler when the same
                // picker is tapped repeatedly.
                EditControl.SelectionChanged -= EditControl_SelectionChanged;
                EditControl.SelectionChanged += EditControl_SelectionChanged;
                EditControl.OkButtonClicked -= Picker_OkButtonClicked;
                EditControl.OkButtonClicked += Picker_OkButtonClicked;
                EditControl.Closed += Picker_Closed;
            }
        }
        /// <summary>
        /// Refreshes the model's labels when the popup closes, unless an OK press is still being
        /// handled.
        /// </summary>
        private void Picker_Closed(object sender, EventArgs e)
        {
            if (isBusy)
                return;

            try
            {
                isBusy = true;
                _Model.RefreshLabels();
            }
            finally { isBusy = false; }
        }

        bool isBusy;
        /// <summary>
        /// The flag blocks a second OK and the Closed refresh until the alert or device send
        /// completes, or fails and is reported.
        /// </summary>
        private async void Picker_OkButtonClicked(object sender, SelectionChangedEventArgs e)
        {
            if (isBusy)
                return;

            try
            {
                isBusy = true;

                // Converts the picked item to a value and sets errors when it is rejected; the
                // alert below then reports the Min and Max limits.
                var value = _Model.GetPickerValue(e.NewValue, out bool errors);

                // With both handlers detached, this close skips the label refresh and further OK
                // presses are ignored until the next tap runs SetFocus again.
                EditControl.Closed -= Picker_Closed;
                EditControl.OkButtonClicked -= Picker_OkButtonClicked;

                if (errors)
                {
                    // The limits go on separate lines with a blank line between, for example Min:
                    // 0, then Max: 100.
                    var message = Environment.NewLine + "Min: " + _Model.FormattedMinValue + Environment.NewLine + Environment.NewLine + "Max: " + _Model.FormattedMaxValue;

                    await Application.Current.MainPage.DisplayAlert(AppResources.AlertErrorLabel, message, "OK");
                }
                else
                {
                    // The model value is set first, then the send is awaited.
                    _Model.SetValueFromPicker(value);
                    await _Model.SendDataToDeviceAsync();
                }
            }
            catch (Exception ee)
            {
                // Failures from the alert, the value update or the send are reported here instead
                // of escaping the async void handler, where no caller could catch them.
                LogHelper.ShowReportError(ee);
            }
            finally { isBusy = false; }
        }

        /// <summary>
        /// Checks each scroll position without storing it: an invalid item turns red and triggers a
        /// 100 ms vibration, a valid one gets the model's normal text color.
        /// </summary>
        private void EditControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _Model.GetPickerValue(e.NewValue, out bool errors);

            if (errors)
            {
                EditControl.SelectedItemTextColor = Color.Red;

                try
                {
                    // Vibration can throw where the feature is unsupported; the empty catch keeps
                    // the red highlight in place regardless.
                    Vibration.Vibrate(TimeSpan.FromMilliseconds(100));
                }
                catch { }
            }
            else
            {
                EditControl.SelectedItemTextColor = _Model.TextColor;
            }
        }

        public void InitializeComponent()
        {
            container = new StackLayout();

            if (ParameterItemView != null)
            {
                container.Children.Add(ParameterItemView);
            }

            container.BackgroundColor = _Model.MainBackgroundColor;

            CreatePicker();

            if (ParameterItemView != null)
            {              
                ParameterItemView.Children.Add(EditControl);
            }
            else
            {
                container.Children.Add(EditControl);
            }

            container.BackgroundColor = Color.Transparent;

            var tapevents = new TapGestureRecognizer();
            tapevents.Tapped += Tap_Tapped;
            tapevents.NumberOfTapsRequired = 1;
            container.GestureRecognizers.Add(tapevents);

            container.Opacity = 0.9;

            this.Content = container;
        }

        /// <summary>
        /// Builds a new hidden popup picker styled from the model. The header is the upper-cased
        /// title with the unit appended, so Title Speed and Um rpm give SPEED (RPM). Items are set
        /// only if the model is already initialized; otherwise SetFocus fills them on the first
        /// tap.
        /// </summary>
        public void CreatePicker()
        {
            EditControl = new SfPicker();

            if (!string.IsNullOrEmpty(_Model.Um))
            {
                EditControl.HeaderText = (_Model.Title + " (" + _Model.Um + ")").ToUpper();
            }
            else
            {
                EditControl.HeaderText = (_Model.Title ?? "").ToUpper();
            }

            if (_Model.IsInitialized)
            {
                EditControl.ItemsSource = _Model.Values;
            }

            // Popup spans the full screen width, once it is known.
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

            // Combo boxes use text 2 points larger than TextSmall and numeric lists 4 points
            // larger; selected items use the same size.
            EditControl.UnSelectedItemFontSize = _Model.TextSmall + (_Model.IsComboBox ? 2 : 4);

            EditControl.BackgroundColor = _Model.MainBackgroundColor;
            EditControl.UnSelectedItemTextColor = _Model.SecondaryColor;
            EditControl.SelectedItemFontAttribute = FontAttributes.Bold;
            EditControl.SelectedItemFontSize = _Model.TextSmall + (_Model.IsComboBox ? 2 : 4);
            EditControl.SelectionBackgroundColor = AppThemeView.SecondaryColorStatic;
            EditControl.SelectedItemTextColor = _Model.TextColor;
            EditControl.OnColumnLoaded += EditControl_OnColumnLoaded;
            EditControl.OKButtonBackgroundColor = Color.Transparent;
            EditControl.CancelButtonBackgroundColor = Color.Transparent;
            EditControl.OKButtonTextColor = Color.White;
            EditControl.CancelButtonTextColor = Color.White;

            // The picker's SelectedItem is also bound to the model's SelectedItem.
            EditControl.SetBinding(SfPicker.SelectedItemProperty, new Binding(nameof(INumericViewModel.SelectedItem)));

            EditControl.SelectedItemTextColor = _Model.TextColor;

            EditControl.BorderColor = Color.Transparent;

            EditControl.EnableLooping = false;

            // The picker stays hidden and closed until SetFocus opens it.
            EditControl.IsVisible = false;
            EditControl.PickerMode = PickerMode.Popup;
            EditControl.IsOpen = false;
        }

        private void Tap_Tapped(object sender, EventArgs e)
        {
            SetFocus();
        }

        /// <summary>
        /// Plain numeric columns get their width from NumberOfColumns, for example SmallTextSize 14
        /// and 3 columns give (int)(14 * 3 * 1.5) = 63. Combo boxes and columns with dynamic
        /// descriptions keep the default width.
        /// </summary>
        private void EditControl_OnColumnLoaded(object sender, ColumnLoadedEventArgs e)
        {
            if (!_Model.IsComboBox && !_Model.HasDynamicDescriptions)
            {
                e.ColumnWidth = (int)(AppThemeView.SmallTextSize * _Model.NumberOfColumns * 1.5);
            }
        }

        /// <summary>
        /// Picks the model's numeric type from the parameter's data type: the four palette types
        /// map to byte, sbyte, ushort and short, while generic range, generic palette and float use
        /// double. With no parameter name, or with the ST_RECIPE_NEEBO source, it returns a new
        /// NumericViewModel&lt;object&gt; without binding it. A missing structure or data type
        /// returns null.
        /// </summary>
        public IBaseInputModel SetInputModel()
        {
            if (string.IsNullOrWhiteSpace(ParameterName) || (int)ParameterDataFrom == (int)EnumStructureType.ST_RECIPE_NEEBO)
                return new NumericViewModel<object>();

            MainStructure = ID4Device.GetStructure(ParameterDataFrom);

            if (MainStructure == null)
                return null;

            var desc = ID4Device.GetDataType(ParameterName, ParameterDataFrom);

            if (desc == null)
            {
                return null;
            }

            switch (desc.ParameterType)
            {
                case EnumDataTypes.Uint8Palette:
                    _Model = new NumericViewModel<byte>(desc, ParameterDataFrom, ID4Device.Firmware, MainStructure);
                    break;

                case EnumDataTypes.Int8Palette:
                    _Model = new NumericViewModel<sbyte>(desc, ParameterDataFrom, ID4Device.Firmware, MainStructure);
                    break;

                case EnumDataTypes.Uint16Palette:
                    _Model = new NumericViewModel<ushort>(desc, ParameterDataFrom, ID4Device.Firmware, MainStructure);
                    break;

                case EnumDataTypes.Int16Palette:
                    _Model = new NumericViewModel<short>(desc, ParameterDataFrom, ID4Device.Firmware, MainStructure);
                    break;

                case EnumDataTypes.GenericRange:
                case EnumDataTypes.GenericPalette:
                case EnumDataTypes.Float:
                    _Model = new NumericViewModel<double>(desc, ParameterDataFrom, ID4Device.Firmware, MainStructure);
                    break;
            }

            // Assigning _Model above replaced BindingContext, so the limits and the layout built
            // next use the new model.
            _Model.MinDataType = _MinDataType;
            _Model.MaxDataType = _MaxDataType;

            InitializeComponent();

            return _Model;
        }

        /// <summary>
        /// The base step runs first, then the newly built model is handed to SetInputViewModel.
        /// </summary>
        protected override void SetParameter()
        {
            base.SetParameter();

            SetInputViewModel(SetInputModel());
        }

        /// <summary>
        /// Each call builds a new model and rebuilds the layout.
        /// </summary>
        protected override IBaseInputModel GetInputViewModel()
        {
            return SetInputModel();
        }

        static void OnItemViewChange(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as MenuPickerView).InitializeComponent();
        }

    }
}
