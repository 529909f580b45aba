/*
 * Extends the parameter widget with a minimum and a maximum parameter, each named by a string and
 * read from an MQTT topic chosen by an enum. Changing the name or the topic of either bound passes
 * both current values to the MinMaxParameterViewModel that GetViewModel installs as the binding
 * context. This follows the pattern the base class uses for the main parameter.
 */
using ZalriLia.App.ViewModels.V2;
using ZalriLia.Lib;
using Xamarin.Forms;

namespace ZalriLia.App.Views.CView.V2.Widgets
{
    public abstract class BaseGaugeView : BaseParameterView
    {
        /// <summary>
        /// Null unless the binding context is a MinMaxParameterViewModel; the callbacks below
        /// dereference it, so they depend on the model that GetViewModel supplies.
        /// </summary>
        protected MinMaxParameterViewModel _Model => (BindingContext as MinMaxParameterViewModel);

        public BaseGaugeView()
        {
        }
        public static readonly BindableProperty MaxParameterProperty =
         BindableProperty.Create(nameof(MaxParameter),
            typeof(string),
            typeof(GaugeView),
            defaultValue: null,
            propertyChanged: OnMaxParameterChanged);

        public static readonly BindableProperty MaxDataFromProperty =
         BindableProperty.Create(nameof(MaxDataFrom),
            typeof(EnumMqttDefaultTopics),
            typeof(GaugeView),
            defaultValue: EnumMqttDefaultTopics.Parameters,
            propertyChanged: OnMaxParameterChanged);

        public static readonly BindableProperty MinParameterProperty =
         BindableProperty.Create(nameof(MinParameter),
            typeof(string),
            typeof(GaugeView),
            defaultValue: null,
            propertyChanged: OnMinParameterChanged);

        public static readonly BindableProperty MinDataFromProperty =
         BindableProperty.Create(nameof(MinDataFrom),
            typeof(EnumMqttDefaultTopics),
            typeof(GaugeView),
            defaultValue: EnumMqttDefaultTopics.Parameters,
            propertyChanged: OnMinParameterChanged);

        /// <summary>
        /// Shared by MinParameter and MinDataFrom. A new non-null name always re-resolves the
        /// bound; a topic change or a cleared name does so only once MinType is set, so a topic set
        /// before any name waits for it. Both values are read from the view, so either order works.
        /// </summary>
        private static void OnMinParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BaseGaugeView baseGaugeView)
                if (newValue is string || baseGaugeView._Model.MinType is not null)
                    baseGaugeView._Model.SetMinParameter(baseGaugeView.MinParameter, baseGaugeView.MinDataFrom);
        }

        private static void OnMaxParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BaseGaugeView baseGaugeView)
                if (newValue is string || baseGaugeView._Model.MaxType is not null)
                    baseGaugeView._Model.SetMaxParameter(baseGaugeView.MaxParameter, baseGaugeView.MaxDataFrom);
        }

        public string MaxParameter
        {
            get => (string)GetValue(MaxParameterProperty);
            set => SetValue(MaxParameterProperty, value);
        }

        public EnumMqttDefaultTopics MaxDataFrom
        {
            get => (EnumMqttDefaultTopics)GetValue(MaxDataFromProperty);
            set => SetValue(MaxDataFromProperty, value);
        }

        public string MinParameter
        {
            get => (string)GetValue(MinParameterProperty);
            set => SetValue(MinParameterProperty, value);
        }

        public EnumMqttDefaultTopics MinDataFrom
        {
            get => (EnumMqttDefaultTopics)GetValue(MinDataFromProperty);
            set => SetValue(MinDataFromProperty, value);
        }

        /// <summary>
        /// Runs from the base constructor before this class's constructor body, so the gauge has
        /// its min-max model before any property set can reach the callbacks above.
        /// </summary>
        protected override IParameterViewModel GetViewModel() => new MinMaxParameterViewModel();
    }
}
