using ZalriLia.App.Svg;
using ZalriLia.App.ViewModels;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.Views.Devices.V2;
using ZalriLia.Lib;
using ZalriLia.Lib.Models.MasterData;
using System;
using Xamarin.Forms;

namespace ZalriLia.App.Views.CView.V2.Widgets
{
    /// <summary>
    /// Icon that blinks in the alarm colour while a chosen device status reads false, or true when
    /// InvertResult is set.
    /// </summary>
    public class BoxIcon : SvgImage
    {
        public static readonly BindableProperty ParameterNameProperty = BindableProperty.Create(
          propertyName: "ParameterName",
          returnType: typeof(string),
          declaringType: typeof(BoxIcon),
          defaultBindingMode: BindingMode.TwoWay,
          defaultValue: null,
          propertyChanged: OnParameterChanged);

        public static readonly BindableProperty ParameterDataFromProperty = BindableProperty.Create(
          propertyName: "ParameterDataFrom",
          returnType: typeof(EnumMqttDefaultTopics),
          declaringType: typeof(BoxIcon),
          defaultBindingMode: BindingMode.TwoWay,
          defaultValue: EnumMqttDefaultTopics.None,
          propertyChanged: OnParameterChanged);

        public static readonly BindableProperty InvertResultProperty = BindableProperty.Create(
         propertyName: nameof(InvertResult),
          returnType: typeof(bool),
          declaringType: typeof(BoxIcon),
          defaultBindingMode: BindingMode.TwoWay,
          defaultValue: false);
        protected ID4Device Model => DeviceDetailPage.CurrentDevice;
        public BoxIcon()
        {
            TintColor = AppThemeView.SecondaryColorStatic;
            HeightRequest = 35;
            WidthRequest = 35;
            Margin = new Thickness(10, -15, 0, 0);
            HorizontalOptions = LayoutOptions.Start;
            // Bindings on this widget resolve against the widget itself rather than an inherited
            // context.
            BindingContext = this;
        }

        bool Blink = false;
        bool showColor = false;

        LibDataType BlinkingParameter { get; set; }


        /// <summary>
        /// Shared by both parameter properties, so it does nothing until a name and a topic other
        /// than None are both set.
        /// </summary>
        private static void OnParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            BoxIcon box = bindable as BoxIcon;
            if (!string.IsNullOrWhiteSpace(box.ParameterName) && box.ParameterDataFrom != EnumMqttDefaultTopics.None)
            {
                // With no current device the data is null and no blinking is wired up.
                LibDataType data = box.Model?.GetDataType(box.ParameterName, box.ParameterDataFrom);
                box.SetBlinkingParameter(data);
            }
        }

        public void SetBlinkingParameter(LibDataType dataType)
        {
            // Only ParameterStatus values drive blinking; any other type is ignored.
            if (dataType != null && dataType.ParameterType == EnumDataTypes.ParameterStatus)
            {
                BlinkingParameter = dataType;
                DeviceDetailPage.CurrentDevice.OnStatusChanged -= CurrentDevice_OnStatusChanged;
                DeviceDetailPage.CurrentDevice.OnStatusChanged += CurrentDevice_OnStatusChanged;
            }
        }

        private void CurrentDevice_OnStatusChanged(object sender, EventArgs e)
        {
            // The value must support "!" and a bool test, so it is taken as dynamic.
            dynamic result = BlinkingParameter.GetValue();
            if (InvertResult)
            {
                result = !result;
            }

            // True means the status is normal, so the icon returns to the secondary colour.
            if (result)
            {
                StopBlinking();
            }
            else
            {
                StartBlinking();
            }
        }
        /// <summary>
        /// Timer callback: returning false ends the timer, so StopBlinking stops it on the next 500
        /// ms tick.
        /// </summary>
        bool DoBlink()
        {
            if (Blink)
            {
                if (showColor)
                {
                    HideColor();
                }
                else
                {
                    ShowColor();
                }
            }
            return Blink;
        }
        public void ShowColor()
        {
            // The colour and flag change on the UI thread, so DoBlink always reads the last
            // applied state.
            Device.BeginInvokeOnMainThread(() =>
            {
                TintColor = AppThemeView.AlarmColorStatic;
                Redraw();
                showColor = true;
            });
        }
        public void HideColor()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                TintColor = AppThemeView.SecondaryColorStatic;
                Redraw();
                showColor = false;
            });
        }
        public void StartBlinking()
        {
            // The guard keeps a second timer from starting while one is already running.
            if (!Blink)
            {
                Blink = true;
                // The alarm colour shows at once instead of after the first tick.
                ShowColor();
                Device.StartTimer(TimeSpan.FromMilliseconds(500), DoBlink);
            }
        }
        public void StopBlinking()
        {
            if (Blink)
            {
                HideColor();
                Blink = false;
            }
        }
        public EnumMqttDefaultTopics ParameterDataFrom
        {
            get => (EnumMqttDefaultTopics)GetValue(ParameterDataFromProperty);
            set => SetValue(ParameterDataFromProperty, value);
        }

        public bool InvertResult
        {
            get => (bool)GetValue(InvertResultProperty);
            set => SetValue(InvertResultProperty, value);
        }

        public string ParameterName
        {
            get => (string)GetValue(ParameterNameProperty);
            set => SetValue(ParameterNameProperty, value);
        }
    }
}
