// Stand-in for Syncfusion.SfMaskedEdit.XForms (Syncfusion.XForms.MaskedEdit): SfMaskedEdit as a
// plain Xamarin.Forms view holding its mask and its value; typing into it would be a renderer's.
using Xamarin.Forms;

namespace Syncfusion.XForms.MaskedEdit
{
    public enum ValueMaskFormat
    {
        ExcludePromptAndLiterals,
        IncludePromptAndLiterals
    }

    /// <summary>Value binds two-way.</summary>
    public class SfMaskedEdit : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(SfMaskedEdit), null, BindingMode.TwoWay);

        public object Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public string Mask { get; set; }

        public ValueMaskFormat ValueMaskFormat { get; set; }

        public Keyboard Keyboard { get; set; }

        public Color TextColor { get; set; }
    }
}
