// Stand-in for Syncfusion.Core.XForms: SfBorder, SfEffectsView, SfTextInputLayout and
// SfAvatarView as plain Xamarin.Forms views holding what the app sets.
using Xamarin.Forms;

namespace Syncfusion.XForms.Border
{
    /// <summary>A ContentView with a border that a renderer would draw.</summary>
    public class SfBorder : ContentView
    {
        public Color BorderColor { get; set; }

        public double BorderThickness { get; set; }

        public double BorderWidth { get; set; }

        public CornerRadius CornerRadius { get; set; }
    }
}

namespace Syncfusion.XForms.EffectsView
{
    /// <summary>A ContentView; the touch effects are a renderer's.</summary>
    public class SfEffectsView : ContentView
    {
        public CornerRadius CornerRadius { get; set; }
    }
}

namespace Syncfusion.XForms.TextInputLayout
{
    /// <summary>A ContentView around its input view, with the hint a renderer would float.</summary>
    public class SfTextInputLayout : ContentView
    {
        public string Hint { get; set; }

        public Color FocusedColor { get; set; }

        public Color UnfocusedColor { get; set; }

        public Color ContainerBackgroundColor { get; set; }
    }
}

namespace Syncfusion.XForms.AvatarView
{
    public enum ContentType
    {
        Custom
    }

    public class SfAvatarView : View
    {
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(SfAvatarView));

        public ImageSource ImageSource
        {
            get => (ImageSource)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public ContentType ContentType { get; set; }

        public CornerRadius CornerRadius { get; set; }
    }
}
