/*
 * Base for widgets that show one device parameter: the constructor installs a view model supplied
 * by the subclass as the binding context and hands it the page's current device. Bindable
 * properties then name the parameter and its MQTT topic, and define up to two hide rules, each
 * made of a topic, a parameter name and a set of byte values. Each hide or parameter callback
 * re-reads its related properties from the view and retries, so XAML may set them in any order; a
 * step silently does nothing until its inputs are complete and resolvable. Public methods forward
 * alarm, status, color and opacity settings to the model.
 */
using ZalriLia.App.Models.Devices;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.ViewModels.V2;
using ZalriLia.App.Views.Devices.V2;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;
using Xamarin.Forms;

namespace ZalriLia.App.Views.CView.V2.Widgets
{
    public abstract class BaseParameterView : ContentView
    {
        /// <summary>
        /// Called from the constructor before any subclass constructor body runs, so
        /// implementations must not depend on subclass fields.
        /// </summary>
        protected abstract IParameterViewModel GetViewModel();

        /// <summary>
        /// Reads the binding context, so it becomes null if something else replaces BindingContext;
        /// the forwarding methods below guard against that case.
        /// </summary>
        public virtual IParameterViewModel BaseModel
        {
            get => base.BindingContext as IParameterViewModel;
            private set => base.BindingContext = value;
        }

        /// <summary>
        /// Read afresh from DeviceDetailPage on each access, while the model is handed the device
        /// only once, in the constructor.
        /// </summary>
        protected ID4Device ID4Device => DeviceDetailPage.CurrentDevice;

        /// <summary>
        /// The model receives whichever device is current when the widget is built.
        /// </summary>
        public BaseParameterView()
        {
            BaseModel = GetViewModel();
            BaseModel.SetDevice(DeviceDetailPage.CurrentDevice);
        }

        public static readonly BindableProperty ParameterNameProperty =
         BindableProperty.Create(nameof(ParameterName),
            typeof(string),
            typeof(BaseParameterView),
            defaultValue: null,
            propertyChanged: OnParameterChanged);

        public static readonly BindableProperty ParameterDataFromProperty =
         BindableProperty.Create(nameof(ParameterDataFrom),
            typeof(EnumMqttDefaultTopics),
            typeof(BaseParameterView),
            defaultValue: EnumMqttDefaultTopics.Parameters,
            propertyChanged: OnParameterChanged);

        /// <summary>
        /// Shared by ParameterName and ParameterDataFrom. A new non-null name triggers
        /// SetParameter; a topic change or a null name does so only once the model has a DataType,
        /// so a topic set first waits for the name. Both values are read from the view, not from
        /// newValue.
        /// </summary>
        private static void OnParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BaseParameterView view)
                if (newValue is string || view.BaseModel.DataType is not null)
                    view.BaseModel.SetParameter(view.ParameterName, view.ParameterDataFrom);
        }

        public string ParameterName
        {
            get => (string)GetValue(ParameterNameProperty);
            set => SetValue(ParameterNameProperty, value);
        }

        public EnumMqttDefaultTopics ParameterDataFrom
        {
            get => (EnumMqttDefaultTopics)GetValue(ParameterDataFromProperty);
            set => SetValue(ParameterDataFromProperty, value);
        }



        /// <summary>
        /// These forwarders do nothing when there is no model.
        /// </summary>
        public void SetAlarmiIdx(byte idx) => BaseModel?.SetAlarmIdx(idx);

        public void SetWarningStatusIdx(params int[] idx) => BaseModel?.SetWarningStatusIdx(idx);

        public void SetEnableStatusIdx(int idx) => BaseModel?.SetEnableStatusIdx(idx);

        /// <summary>
        /// Resolves the working value's data type through the model's own device and the given
        /// topic; if the name cannot be resolved, the enable rule is dropped without error.
        /// </summary>
        public void SetEnableStatusIdx(int idx, string workingValueName, EnumMqttDefaultTopics workingValueDataFrom, bool valuesEnable, params object[] enablingValues)
        {
            LibDataType workingValueName_DataType = BaseModel?.ID4Device?.GetDataType(workingValueName, workingValueDataFrom);
            if (workingValueName_DataType is not null)
                BaseModel?.SetEnableStatusIdx(idx, workingValueName_DataType, valuesEnable, enablingValues);
        }

        /// <summary>
        /// Same pattern: the status-list value is resolved first, and the colors are forwarded only
        /// if it exists.
        /// </summary>
        public void SetStatusColor(string statusListValueName, EnumMqttDefaultTopics statusListValueDataFrom, params StatusColor[] statusColors)
        {
            LibDataType statusListValue_DataType = BaseModel?.ID4Device?.GetDataType(statusListValueName, statusListValueDataFrom);
            if (statusListValue_DataType is not null)
                BaseModel?.SetStatusColor(statusListValue_DataType, statusColors);
        }

        /// <summary>
        /// The color and opacity setters write straight to the model and are ignored when there is
        /// none.
        /// </summary>
        public void SetDiabledColor(Color color)
        {
            if (BaseModel is not null)
                BaseModel.DisabledColor = color;
        }

        public void SetEnabledColor(Color color)
        {
            if (BaseModel is not null)
                BaseModel.EnabledColor = color;
        }

        public void SetDiabledOpacity(double opacity)
        {
            if (BaseModel is not null)
                BaseModel.OpacityDisabled = opacity;
        }

        public void SetEnabledOpacity(double opacity)
        {
            if (BaseModel is not null)
                BaseModel.OpacityEnabled = opacity;
        }


        /// <summary>
        /// Changing this writes the model's InvertResults directly rather than reapplying the rule;
        /// SetHideParameter1 also passes the current flag whenever it applies the rule.
        /// </summary>
        public static readonly BindableProperty InvertResultsHideParameter1Property =
          BindableProperty.Create(nameof(InvertResultsHideParameter1),
             typeof(bool),
             typeof(BaseParameterView),
             defaultValue: false,
             propertyChanged: OnInvertResultsHideParameter1Changed);
        private static void OnInvertResultsHideParameter1Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BaseParameterView view)
                view.BaseModel.InvertResults = (bool)newValue;


        }
        public bool InvertResultsHideParameter1
        {
            get => (bool)GetValue(InvertResultsHideParameter1Property);
            set => SetValue(InvertResultsHideParameter1Property, value);
        }

        /// <summary>
        /// The default is a single empty array shared by all widgets; an empty set keeps
        /// SetHideParameter1 from applying a rule.
        /// </summary>
        public static readonly BindableProperty HideParameter1ValuesProperty =
         BindableProperty.Create(nameof(HideParameter1Values),
            typeof(byte[]),
            typeof(BaseParameterView),
            defaultValue: new byte[0],
            propertyChanged: OnHideParameter1ValuesChanged);
        private static void OnHideParameter1ValuesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BaseParameterView view)
                view.SetHideParameter1();
        }
        public byte[] HideParameter1Values
        {
            get => (byte[])GetValue(HideParameter1ValuesProperty);
            set => SetValue(HideParameter1ValuesProperty, value);
        }

        public static readonly BindableProperty HideParameter1NameProperty =
         BindableProperty.Create(nameof(HideParameter1Name),
            typeof(string),
            typeof(BaseParameterView),
            defaultValue: null,
            propertyChanged: OnHideParameter1Changed);
        private static void OnHideParameter1Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BaseParameterView view)
                view.SetHideParameter1();
        }

        public string HideParameter1Name
        {
            get => (string)GetValue(HideParameter1NameProperty);
            set => SetValue(HideParameter1NameProperty, value);
        }

        public static readonly BindableProperty HideParameter1DataFromProperty =
          BindableProperty.Create(nameof(HideParameter1DataFrom),
             typeof(EnumMqttDefaultTopics),
             typeof(BaseParameterView),
             defaultValue: EnumMqttDefaultTopics.None,
             propertyChanged: OnHideParameter1FromChanged);
        /// <summary>
        /// Only this callback loads the topic structure, so the first hide rule cannot apply until
        /// HideParameter1DataFrom is changed from its None default, which is when this callback
        /// fires.
        /// </summary>
        private static void OnHideParameter1FromChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BaseParameterView view)
            {
                view.HideDataParameter1 = view.ID4Device.GetStructure(view.HideParameter1DataFrom);
                view.SetHideParameter1();
            }

        }
        public EnumMqttDefaultTopics HideParameter1DataFrom
        {
            get => (EnumMqttDefaultTopics)GetValue(HideParameter1DataFromProperty);
            set => SetValue(HideParameter1DataFromProperty, value);
        }

        protected LibMqttDataFromDevice HideDataParameter1 { get; set; }
        /// <summary>
        /// Applies only when the structure, the name and at least one value are all present. With
        /// Name, Values {1, 2} and then DataFrom=Parameters set in that order, the first two calls
        /// return early because the structure is still null; the third loads it, resolves the name
        /// and hands the type, values and invert flag to the model.
        /// </summary>
        protected virtual void SetHideParameter1()
        {
            if (HideDataParameter1 is not null
                 && !string.IsNullOrEmpty(HideParameter1Name) && HideParameter1Values.Length >= 1)
            {
                // A name unknown in the topic structure leaves the widget without a hide rule.
                LibDataType dataType = HideDataParameter1.GetDataType(HideParameter1Name);
                if (dataType is not null)
                    BaseModel.SetHideDataType(dataType, HideParameter1Values, InvertResultsHideParameter1);
            }
        }

        /// <summary>
        /// Passed to SetHideDataType2 when the second rule applies; changing it writes the model's
        /// InvertResults directly.
        /// </summary>
        public static readonly BindableProperty InvertResultsHideParameter2Property =
           BindableProperty.Create(nameof(InvertResultsHideParameter2),
              typeof(bool),
              typeof(BaseParameterView),
              defaultValue: false,
              propertyChanged: OnInvertResultsHideParameter2Changed);
        private static void OnInvertResultsHideParameter2Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BaseParameterView view)
                view.BaseModel.InvertResults = (bool)newValue;
        }
        public bool InvertResultsHideParameter2
        {
            get => (bool)GetValue(InvertResultsHideParameter2Property);
            set => SetValue(InvertResultsHideParameter2Property, value);
        }

        /// <summary>
        /// The second rule mirrors the first, with its own topic structure, name, values and flag,
        /// and reaches the model through SetHideDataType2.
        /// </summary>
        public static readonly BindableProperty HideParameter2ValuesProperty =
         BindableProperty.Create(nameof(HideParameter2Values),
            typeof(byte[]),
            typeof(BaseParameterView),
            defaultValue: new byte[0],
            propertyChanged: OnHideParameter2ValuesChanged);
        private static void OnHideParameter2ValuesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BaseParameterView view)
                view.SetHideParameter2();
        }
        public byte[] HideParameter2Values
        {
            get => (byte[])GetValue(HideParameter2ValuesProperty);
            set => SetValue(HideParameter2ValuesProperty, value);
        }

        public static readonly BindableProperty HideParameter2NameProperty =
        BindableProperty.Create(nameof(HideParameter2Name),
           typeof(string),
           typeof(BaseParameterView),
           defaultValue: null,
           propertyChanged: OnHideParameter2Changed);
        private static void OnHideParameter2Changed(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BaseParameterView view)
                view.SetHideParameter2();
        }
        public string HideParameter2Name
        {
            get => (string)GetValue(HideParameter2NameProperty);
            set => SetValue(HideParameter2NameProperty, value);
        }

        public static readonly BindableProperty HideParameter2DataFromProperty =
          BindableProperty.Create(nameof(HideParameter2DataFrom),
             typeof(EnumMqttDefaultTopics),
             typeof(BaseParameterView),
             defaultValue: EnumMqttDefaultTopics.None,
             propertyChanged: OnHideParameter2FromChanged);
        /// <summary>
        /// As with the first rule, only this callback loads the structure that SetHideParameter2
        /// needs.
        /// </summary>
        private static void OnHideParameter2FromChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BaseParameterView view)
            {
                view.HideDataParameter2 = view.ID4Device.GetStructure(view.HideParameter2DataFrom);
                view.SetHideParameter2();
            }

        }
        public EnumMqttDefaultTopics HideParameter2DataFrom
        {
            get => (EnumMqttDefaultTopics)GetValue(HideParameter2DataFromProperty);
            set => SetValue(HideParameter2DataFromProperty, value);
        }

        protected LibMqttDataFromDevice HideDataParameter2 { get; set; }
        /// <summary>
        /// Same checks as SetHideParameter1; it is virtual, so an override changes how the rule is
        /// applied for every hide-2 callback.
        /// </summary>
        protected virtual void SetHideParameter2()
        {
            if (HideDataParameter2 is not null
                 && !string.IsNullOrEmpty(HideParameter2Name) && HideParameter2Values.Length >= 1)
            {
                LibDataType dataType = HideDataParameter2.GetDataType(HideParameter2Name);
                if (dataType is not null)
                    BaseModel.SetHideDataType2(dataType, HideParameter2Values, InvertResultsHideParameter2);
            }
        }
    }

    /// <summary>
    /// ParameterDataFrom values that are no device object: View means the view sets the value
    /// itself.
    /// </summary>
    public static class eParameterViewDataFrom
    {
        /// <summary>
        /// Has the same value as the default of both HideParameter DataFrom properties.
        /// </summary>
        public const EnumMqttDefaultTopics View = EnumMqttDefaultTopics.None;
    }
}
