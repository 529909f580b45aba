/*
 * Provides an abstract Xamarin.Forms input control that passes parameter names and topic sources,
 * set from XAML, to a view model. Each ...DataFrom property fetches a data structure from the
 * device currently held by the device detail page. Each name property looks up a data type in that
 * structure, and the matching Set... method hands the type to the IBaseInputModel in
 * BindingContext. A name and its source both call the same setter, so whichever is assigned last
 * does the work. Min and max limits, a settings type, two hide conditions, an inversion flag and
 * an immediate-send flag reach the model the same way.
 */
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZalriLia.App.ViewModels.Devices.Settings;

namespace ZalriLia.App.Views.CView.V2.Settings
{
    /// <summary>
    /// Subclasses supply the view model through GetInputViewModel, and every bindable property
    /// below forwards its value into that model.
    /// </summary>
    public abstract class BaseInputView : ContentView
    {
        /// <summary>
        /// Called from the base constructor, so it runs before any subclass constructor body and
        /// cannot rely on fields that body sets.
        /// </summary>
        protected abstract IBaseInputModel GetInputViewModel();

        /// <summary>
        /// Yields null when BindingContext holds anything that is not an IBaseInputModel, and the
        /// property callbacks below use it without a null check.
        /// </summary>
        public IBaseInputModel BaseModel => BindingContext as IBaseInputModel;

        /// <summary>
        /// Kept between runs of SetParameter, so if the min name or source is later cleared, the
        /// type resolved earlier is still pushed to the model.
        /// </summary>
        protected LibDataType _MinDataType;

        protected LibDataType _MaxDataType;

        /// <summary>
        /// Read from the static CurrentDevice on each access, so structures come from whichever
        /// device the detail page holds when a ...DataFrom property changes.
        /// </summary>
        protected ID4Device ID4Device => Views.Devices.V2.DeviceDetailPage.CurrentDevice;

        /// <summary>
        /// Filled by OnParameterFromChanged; SetParameter does nothing while it is null.
        /// </summary>
        protected LibMqttDataFromDevice MainStructure { get; set; }

        protected LibMqttDataFromDevice SettingStructure { get; set; }

        /// <summary>
        /// Structure for the first hide condition, loaded when HideParameter1DataFrom changes.
        /// </summary>
        protected LibMqttDataFromDevice HideDataParameter1 { get; set; }

        protected LibMqttDataFromDevice HideDataParameter2 { get; set; }

        public BaseInputView()
        {
            // Sets the model before the Opacity binding below, whose path is resolved against
            // BindingContext.
            BindingContext = GetInputViewModel();

            // Binds the view's own opacity to an Opacity property on the view model, so the model
            // can dim or hide the control.
            SetBinding(OpacityProperty, new Binding("Opacity"));
        }

        /// <summary>
        /// The bindings follow the new context, but resolved types are not pushed to it until a
        /// parameter property changes again.
        /// </summary>
        protected virtual void SetInputViewModel(IBaseInputModel viewModel)
        {
            BindingContext = viewModel;
        }

        /// <summary>
        /// Xamarin.Forms calls OnParameterChanged only when the new value differs from the old one,
        /// so assigning the same name twice does not rerun SetParameter.
        /// </summary>
        public static readonly BindableProperty ParameterNameProperty =
            BindableProperty.Create("ParameterName", typeof(string), typeof(MenuPickerView), null, BindingMode.TwoWay, null, OnParameterChanged);

        private static void OnParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as BaseInputView).SetParameter();
        }

        public string ParameterName
        {
            get { return (string)GetValue(ParameterNameProperty); }
            set { SetValue(ParameterNameProperty, value); }
        }

        public static readonly BindableProperty ParameterDataFromProperty =
            BindableProperty.Create("ParameterDataFrom", typeof(EnumMqttDefaultTopics), typeof(BaseInputView), EnumMqttDefaultTopics.Unknown, BindingMode.TwoWay, null, OnParameterFromChanged);

        /// <summary>
        /// Shared by ParameterDataFrom, MaxParameterDataFrom and MinParameterDataFrom. In every
        /// case it refetches MainStructure from ParameterDataFrom, so changing only a min or max
        /// source reruns SetParameter with the main structure and loads nothing from the min or max
        /// topic.
        /// </summary>
        private static void OnParameterFromChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var v = bindable as BaseInputView;

            // A null result keeps SetParameter from touching the model until a later source change
            // supplies a structure.
            v.MainStructure = v.ID4Device.GetStructure(v.ParameterDataFrom);

            v.SetParameter();

        }

        public EnumMqttDefaultTopics ParameterDataFrom
        {
            get { return (EnumMqttDefaultTopics)GetValue(ParameterDataFromProperty); }
            set { SetValue(ParameterDataFromProperty, value); }
        }

        /// <summary>
        /// Goes through OnParameterChanged, so a new max name reruns SetParameter and the new limit
        /// is picked up.
        /// </summary>
        public static readonly BindableProperty MaxParameterNameProperty =
            BindableProperty.Create("MaxParameterName", typeof(string), typeof(MenuPickerView), null, BindingMode.TwoWay, null, OnParameterChanged);

        public string MaxParameterName
        {
            get { return (string)GetValue(MaxParameterNameProperty); }
            set { SetValue(MaxParameterNameProperty, value); }
        }

        /// <summary>
        /// Shares OnParameterFromChanged with ParameterDataFrom.
        /// </summary>
        public static readonly BindableProperty MaxParameterDataFromProperty =
            BindableProperty.Create("MaxParameterDataFrom", typeof(EnumMqttDefaultTopics), typeof(BaseInputView), EnumMqttDefaultTopics.Unknown, BindingMode.TwoWay, null, OnParameterFromChanged);
        
        public EnumMqttDefaultTopics MaxParameterDataFrom
        {
            get { return (EnumMqttDefaultTopics)GetValue(MaxParameterDataFromProperty); }
            set { SetValue(MaxParameterDataFromProperty, value); }
        }

        public static readonly BindableProperty MinParameterNameProperty =
            BindableProperty.Create("MinParameterName", typeof(string), typeof(MenuPickerView), null, BindingMode.TwoWay, null, OnParameterChanged);

        public string MinParameterName
        {
            get { return (string)GetValue(MinParameterNameProperty); }
            set { SetValue(MinParameterNameProperty, value); }
        }

        public static readonly BindableProperty MinParameterDataFromProperty =
            BindableProperty.Create("MinParameterDataFrom", typeof(EnumMqttDefaultTopics), typeof(BaseInputView), EnumMqttDefaultTopics.Unknown, BindingMode.TwoWay, null, OnParameterFromChanged);

        public EnumMqttDefaultTopics MinParameterDataFrom
        {
            get { return (EnumMqttDefaultTopics)GetValue(MinParameterDataFromProperty); }
            set { SetValue(MinParameterDataFromProperty, value); }
        }

        /// <summary>
        /// Runs after any change to the main, min or max name or source. It needs both
        /// MainStructure and ParameterName, so it returns without effect until both are present, in
        /// whatever order XAML assigns them.
        /// </summary>
        protected virtual void SetParameter()
        {
            if (MainStructure != null && !string.IsNullOrEmpty(ParameterName))
            {
                LibDataType datatype = MainStructure.GetDataType(ParameterName);

                if (datatype != null)
                {
                    // Skips SetCurrentDataType when the model already holds a type with this name.
                    // For example, once ParameterName "A" is applied, a later change to
                    // MaxParameterName only reassigns the limits and does not reset the current
                    // type.
                    if (ParameterName != BaseModel.DataType?.Name)
                    {
                        BaseModel.SetCurrentDataType(datatype, MainStructure);
                    }
                }

                // The device resolves min and max from their own topics, independent of
                // MainStructure, and only when both a name and a non-Unknown source are given.
                // This step runs even when the main lookup above returned null.
                if (!string.IsNullOrEmpty(MinParameterName) && MinParameterDataFrom!= EnumMqttDefaultTopics.Unknown)
                {
                    _MinDataType = ID4Device.GetDataType(MinParameterName, MinParameterDataFrom);
                }

                if (!string.IsNullOrEmpty(MaxParameterName) && MaxParameterDataFrom != EnumMqttDefaultTopics.Unknown)
                {
                    _MaxDataType = ID4Device.GetDataType(MaxParameterName, MaxParameterDataFrom);
                }

                // Assigned on every pass, so a limit that was never configured reaches the model
                // as null.
                BaseModel.MinDataType = _MinDataType;
                BaseModel.MaxDataType = _MaxDataType;
            }
        }

        public static readonly BindableProperty SettingParameterNameProperty =
            BindableProperty.Create("SettingParameterName", typeof(string), typeof(BaseInputView), null, BindingMode.TwoWay, null, OnSettingParameterChanged);

        /// <summary>
        /// Reruns SetSettingParameter whenever the settings name changes, and that method does
        /// nothing until SettingStructure has been loaded.
        /// </summary>
        private static void OnSettingParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as BaseInputView).SetSettingParameter();
        }

        public string SettingParameterName
        {
            get { return (string)GetValue(SettingParameterNameProperty); }
            set { SetValue(SettingParameterNameProperty, value); }
        }

        public static readonly BindableProperty SettingParameterDataFromProperty =
            BindableProperty.Create("SettingParameterDataFrom", typeof(EnumMqttDefaultTopics), typeof(BaseInputView), EnumMqttDefaultTopics.Unknown, BindingMode.TwoWay, null, OnSettingParameterFromChanged);

        /// <summary>
        /// Loads the settings structure from SettingParameterDataFrom before resolving, like the
        /// main parameter path, but writes a separate settings slot in the model.
        /// </summary>
        private static void OnSettingParameterFromChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var v = bindable as BaseInputView;

            v.SettingStructure = v.ID4Device.GetStructure(v.SettingParameterDataFrom);

            v.SetSettingParameter();

        }

        public EnumMqttDefaultTopics SettingParameterDataFrom
        {
            get { return (EnumMqttDefaultTopics)GetValue(SettingParameterDataFromProperty); }
            set { SetValue(SettingParameterDataFromProperty, value); }
        }

        /// <summary>
        /// Unlike SetParameter there is no same-name check, so every run that finds a type calls
        /// SetCurrentSettingDataType again.
        /// </summary>
        protected virtual void SetSettingParameter()
        {
            if (SettingStructure != null && !string.IsNullOrEmpty(SettingParameterName))
            {
                LibDataType datatype = SettingStructure.GetDataType(SettingParameterName);

                if (datatype != null)
                {
                    BaseModel.SetCurrentSettingDataType(datatype, SettingStructure);
                }
            }
        }

        public static readonly BindableProperty InvertResultsHideParameter1Property =
            BindableProperty.Create("InvertResultsHideParameter1", typeof(bool), typeof(BaseInputView), false, BindingMode.TwoWay, null, OnInvertResultsHideParameter1Changed);

        /// <summary>
        /// Writes the model's single InvertResults flag. The second condition's inversion handler
        /// writes the same flag, so whichever is set last decides its value.
        /// </summary>
        private static void OnInvertResultsHideParameter1Changed(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as BaseInputView).BaseModel.InvertResults = (bool)newValue;
        }

        public bool InvertResultsHideParameter1
        {
            get { return (bool)GetValue(InvertResultsHideParameter1Property); }
            set { SetValue(InvertResultsHideParameter1Property, value); }
        }

        /// <summary>
        /// The empty default keeps SetHideParameter1 from doing anything until at least one value
        /// is supplied.
        /// </summary>
        public static readonly BindableProperty HideParameter1ValuesProperty =
            BindableProperty.Create("HideParameter1Values", typeof(byte[]), typeof(BaseInputView), new byte[] { }, BindingMode.TwoWay, null, OnHideParameter1ValuesChanged);
        
        private static void OnHideParameter1ValuesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as BaseInputView).SetHideParameter1();
        }

        public byte[] HideParameter1Values
        {
            get { return (byte[])GetValue(HideParameter1ValuesProperty); }
            set { SetValue(HideParameter1ValuesProperty, value); }
        }


        public static readonly BindableProperty HideParameter1NameProperty =
            BindableProperty.Create("HideParameter1Name", typeof(string), typeof(BaseInputView), null, BindingMode.TwoWay, null, OnHideParameter1Changed);
        
        private static void OnHideParameter1Changed(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as BaseInputView).SetHideParameter1();
        }

        public string HideParameter1Name
        {
            get { return (string)GetValue(HideParameter1NameProperty); }
            set { SetValue(HideParameter1NameProperty, value); }
        }

        public static readonly BindableProperty HideParameter1DataFromProperty =
            BindableProperty.Create("HideParameter1DataFrom", typeof(EnumMqttDefaultTopics), typeof(BaseInputView), EnumMqttDefaultTopics.Unknown, BindingMode.TwoWay, null, OnHideParameter1FromChanged);

        private static void OnHideParameter1FromChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var v = bindable as BaseInputView;

            // Resolved once when the source changes, so a later switch of the current device does
            // not refresh HideDataParameter1.
            v.HideDataParameter1 = v.ID4Device.GetStructure(v.HideParameter1DataFrom);

            v.SetHideParameter1();

        }

        public EnumMqttDefaultTopics HideParameter1DataFrom
        {
            get { return (EnumMqttDefaultTopics)GetValue(HideParameter1DataFromProperty); }
            set { SetValue(HideParameter1DataFromProperty, value); }
        }
        
        /// <summary>
        /// Needs a structure, a name and at least one value, and each of the three has a handler
        /// that calls this method, so they may arrive in any order. The inversion flag is read as
        /// it stands at call time, and changing it later does not rerun this method.
        /// </summary>
        protected virtual void SetHideParameter1()
        {
            if (HideDataParameter1 != null && !string.IsNullOrEmpty(HideParameter1Name) && HideParameter1Values.Length > 0)
            {
                LibDataType datatype = HideDataParameter1.GetDataType(HideParameter1Name);

                if (datatype != null )
                {
                    BaseModel.SetHideDataType(datatype, HideParameter1Values, InvertResultsHideParameter1);
                }
            }
        }

        public bool InvertResultsHideParameter2
        {
            get { return (bool)GetValue(InvertResultsHideParameter2Property); }
            set { SetValue(InvertResultsHideParameter2Property, value); }
        }

        public static readonly BindableProperty InvertResultsHideParameter2Property =
            BindableProperty.Create("InvertResultsHideParameter2", typeof(bool), typeof(BaseInputView), false, BindingMode.TwoWay, null, OnInvertResultsHideParameter2Changed);

        /// <summary>
        /// Same shared InvertResults flag as the first hide condition's handler.
        /// </summary>
        private static void OnInvertResultsHideParameter2Changed(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as BaseInputView).BaseModel.InvertResults = (bool)newValue;
        }

        public byte[] HideParameter2Values
        {
            get { return (byte[])GetValue(HideParameter2ValuesProperty); }
            set { SetValue(HideParameter2ValuesProperty, value); }
        }

        public static readonly BindableProperty HideParameter2ValuesProperty =
            BindableProperty.Create("HideParameter2Values", typeof(byte[]), typeof(BaseInputView), new byte[] { }, BindingMode.TwoWay, null, OnHideParameter2ValuesChanged);
        
        private static void OnHideParameter2ValuesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as BaseInputView).SetHideParameter2();
        }

        public string HideParameter2Name
        {
            get { return (string)GetValue(HideParameter2NameProperty); }
            set { SetValue(HideParameter2NameProperty, value); }
        }

        public static readonly BindableProperty HideParameter2NameProperty =
            BindableProperty.Create("HideParameter2Name", typeof(string), typeof(BaseInputView), null, BindingMode.TwoWay, null, OnHideParameter2Changed);
        
        private static void OnHideParameter2Changed(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as BaseInputView).SetHideParameter2();
        }

        public static readonly BindableProperty HideParameter2DataFromProperty =
            BindableProperty.Create("HideParameter2DataFrom", typeof(EnumMqttDefaultTopics), typeof(BaseInputView), EnumMqttDefaultTopics.Unknown, BindingMode.TwoWay, null, OnHideParameter2FromChanged);

        /// <summary>
        /// Fetched once per source change, from the device current at that moment.
        /// </summary>
        private static void OnHideParameter2FromChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var v = bindable as BaseInputView;

            v.HideDataParameter2 = v.ID4Device.GetStructure(v.HideParameter2DataFrom);

            v.SetHideParameter2();

        }

        public EnumMqttDefaultTopics HideParameter2DataFrom
        {
            get { return (EnumMqttDefaultTopics)GetValue(HideParameter2DataFromProperty); }
            set { SetValue(HideParameter2DataFromProperty, value); }
        }
        
        /// <summary>
        /// Same rules as SetHideParameter1, but uses the second condition's structure, name, values
        /// and inversion flag and calls SetHideDataType2.
        /// </summary>
        protected virtual void SetHideParameter2()
        {
            if (HideDataParameter2 != null && !string.IsNullOrEmpty(HideParameter2Name) && HideParameter2Values.Length > 0)
            {
                LibDataType datatype = HideDataParameter2.GetDataType(HideParameter2Name);

                if (datatype != null )
                {
                    BaseModel.SetHideDataType2(datatype, HideParameter2Values, InvertResultsHideParameter2);
                }
            }
        }

        public static readonly BindableProperty ImmediateSendDataProperty =
            BindableProperty.Create("ImmediateSendData", typeof(bool), typeof(BaseInputView), false, BindingMode.TwoWay, null, OnSettingDataToDevice);
        
        /// <summary>
        /// Copies the flag to the model's ImmediateSendToDevice. The default false never fires this
        /// handler, so the model keeps its own initial value unless true is set.
        /// </summary>
        private static void OnSettingDataToDevice(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as BaseInputView).BaseModel.ImmediateSendToDevice = (bool)newValue;
        }
    
        public bool ImmediateSendData
        {
            get { return (bool)GetValue(ImmediateSendDataProperty); }
            set { SetValue(ImmediateSendDataProperty, value); }
        }
    }
}
