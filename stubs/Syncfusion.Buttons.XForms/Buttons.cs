// Stand-in for Syncfusion.Buttons.XForms (Syncfusion.XForms.Buttons): SfButton and SfSwitch as
// plain Xamarin.Forms views holding what the app sets, with only the members the app uses.
using System;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>
    /// A Xamarin.Forms Button (Text, fonts, colours, border, Command, Clicked) plus the few
    /// members a plain Button lacks.
    /// </summary>
    public class SfButton : Button
    {
        public ImageSource BackgroundImage { get; set; }

        public TextAlignment HorizontalTextAlignment { get; set; }

        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public enum VisualType
    {
        Default,
        Sfswitch
    }

    /// <summary>
    /// IsOn binds two-way by default; each change raises StateChanged and moves the switch to
    /// the visual state "On" or "Off", whose setters may set SwitchSettings.
    /// </summary>
    public class SfSwitch : View
    {
        public static readonly BindableProperty IsOnProperty = BindableProperty.Create(nameof(IsOn), typeof(bool?), typeof(SfSwitch), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfSwitch)b).OnIsOnChanged((bool?)n));

        public static readonly BindableProperty SwitchSettingsProperty = BindableProperty.Create(nameof(SwitchSettings), typeof(object), typeof(SfSwitch));

        public bool? IsOn
        {
            get => (bool?)GetValue(IsOnProperty);
            set => SetValue(IsOnProperty, value);
        }

        public object SwitchSettings
        {
            get => GetValue(SwitchSettingsProperty);
            set => SetValue(SwitchSettingsProperty, value);
        }

        public VisualType VisualType { get; set; }

        public event EventHandler<SwitchStateChangedEventArgs> StateChanged;

        private void OnIsOnChanged(bool? value)
        {
            ChangeVisualState();
            StateChanged?.Invoke(this, new SwitchStateChangedEventArgs(value));
        }

        protected override void ChangeVisualState()
        {
            base.ChangeVisualState();
            VisualStateManager.GoToState(this, IsOn == true ? "On" : "Off");
        }
    }

    public class SwitchStateChangedEventArgs : EventArgs
    {
        public SwitchStateChangedEventArgs(bool? newValue)
        {
            NewValue = newValue;
        }

        public bool? NewValue { get; }
    }

    /// <summary>The look of a switch in the state TState (OnState or OffState).</summary>
    public class DefaultSwitchSettings<TState>
    {
        public Color ThumbBorderColor { get; set; }

        public Color ThumbColor { get; set; }

        public Color TrackBorderColor { get; set; }

        public Color TrackColor { get; set; }

        public Color BusyIndicatorColor { get; set; }

        public double ThumbHeightRequest { get; set; }

        public double ThumbWidthRequest { get; set; }

        public double TrackHeightRequest { get; set; }

        public double TrackWidthRequest { get; set; }
    }

    public class OnState
    {
    }

    public class OffState
    {
    }
}
