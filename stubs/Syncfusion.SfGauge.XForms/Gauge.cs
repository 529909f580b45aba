// Stand-in for Syncfusion.SfGauge.XForms: SfCircularGauge as a plain Xamarin.Forms view holding
// its headers, scales and pointers, which bind against the gauge's BindingContext; drawing the
// gauge would be a renderer's.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfGauge.XForms
{
    public class SfCircularGauge : View
    {
        private readonly Parts<Header> _Headers;

        private readonly Parts<Scale> _Scales;

        public SfCircularGauge()
        {
            _Headers = new Parts<Header>(this);
            _Scales = new Parts<Scale>(this);
        }

        public ObservableCollection<Header> Headers => _Headers;

        public ObservableCollection<Scale> Scales => _Scales;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _Headers.Inherit();
            _Scales.Inherit();
        }
    }

    public class Header : BindableObject
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Header));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Position, TextSize, FontFamily and ForegroundColor are plain properties here, as are the
        /// scale's ShowRim through SweepAngle and the pointer's RangeCap, Offset, Color and
        /// Thickness. XAML can set them but cannot bind them, unlike Syncfusion's, which are
        /// bindable properties.
        /// </summary>
        public Point Position { get; set; }

        public double TextSize { get; set; }

        public string FontFamily { get; set; }

        public Color ForegroundColor { get; set; }
    }

    public class Scale : BindableObject
    {
        public static readonly BindableProperty StartValueProperty = BindableProperty.Create(nameof(StartValue), typeof(double), typeof(Scale), 0d);

        public static readonly BindableProperty EndValueProperty = BindableProperty.Create(nameof(EndValue), typeof(double), typeof(Scale), 100d);

        private readonly Parts<RangePointer> _Pointers;

        public Scale()
        {
            _Pointers = new Parts<RangePointer>(this);
        }

        public double StartValue
        {
            get => (double)GetValue(StartValueProperty);
            set => SetValue(StartValueProperty, value);
        }

        public double EndValue
        {
            get => (double)GetValue(EndValueProperty);
            set => SetValue(EndValueProperty, value);
        }

        public ObservableCollection<RangePointer> Pointers => _Pointers;

        public bool ShowRim { get; set; }

        public bool ShowTicks { get; set; }

        public bool ShowLabels { get; set; }

        public double RimThickness { get; set; }

        public double RadiusFactor { get; set; }

        public Color RimColor { get; set; }

        public double StartAngle { get; set; }

        public double SweepAngle { get; set; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _Pointers.Inherit();
        }
    }

    public enum RangeCap
    {
        None,
        End,
        Both
    }

    public class RangePointer : BindableObject
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(RangePointer), 0d);

        public static readonly BindableProperty RangeStartProperty = BindableProperty.Create(nameof(RangeStart), typeof(double), typeof(RangePointer), 0d);

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double RangeStart
        {
            get => (double)GetValue(RangeStartProperty);
            set => SetValue(RangeStartProperty, value);
        }

        public RangeCap RangeCap { get; set; }

        public double Offset { get; set; }

        public Color Color { get; set; }

        public double Thickness { get; set; }
    }

    /// <summary>Parts of a gauge: each gets its owner's BindingContext.</summary>
    internal class Parts<T> : ObservableCollection<T> where T : BindableObject
    {
        private readonly BindableObject _Owner;

        public Parts(BindableObject owner)
        {
            _Owner = owner;
        }

        public void Inherit()
        {
            foreach (T part in this)
            {
                BindableObject.SetInheritedBindingContext(part, _Owner.BindingContext);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            BindableObject.SetInheritedBindingContext(item, _Owner.BindingContext);
        }
    }
}
