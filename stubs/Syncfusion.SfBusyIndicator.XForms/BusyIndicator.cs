// Stand-in for Syncfusion.SfBusyIndicator.XForms: SfBusyIndicator as a plain Xamarin.Forms view
// holding whether it is busy and its title; the animation would be a renderer's.
using Xamarin.Forms;

namespace Syncfusion.SfBusyIndicator.XForms
{
    public enum AnimationTypes
    {
        MovieTimer
    }

    public class SfBusyIndicator : View
    {
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(SfBusyIndicator), false);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfBusyIndicator), Color.Default);

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public string Title { get; set; }

        public AnimationTypes AnimationType { get; set; }

        public double ViewBoxWidth { get; set; }

        public double ViewBoxHeight { get; set; }

        public bool EnableAnimation { get; set; }
    }
}
