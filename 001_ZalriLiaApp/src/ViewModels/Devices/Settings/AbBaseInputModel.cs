/*
 * Backs one editable device setting of type T. It reads a raw parameter from a LibDataType, keeps
 * an edited copy in Value, converts between scaled display numbers and raw bytes, and writes
 * changed bytes into a device structure buffer for sending. setDataType, reached from a
 * constructor or SetCurrentDataType, must run first, because Value, ValueChanged and sending all
 * read DataType. Property-change subscriptions on the data type, on up to two hide data types, on
 * the working-state parameter and on a settings value keep Value, Hide and IconColor up to date.
 * Visibility comes from comparing CRC-16 Kermit checksums of raw bytes with checksums of
 * configured hide values.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Resx;
using ZalriLia.App.Views.CView.V2.Settings;
using ZalriLia.App.Views.Devices.V2;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalriLia.App.ViewModels.Devices.Settings
{
    public abstract class AbBaseInputModel<T> : AppViewModel, IBaseInputModel, IDisposable
    {
        /// <summary>
        /// Combines the two hide results in _SetHide when a second hide data type is set. If it is
        /// neither And nor Or, Hide keeps its previous value.
        /// </summary>
        public OperatorType HideOperatorType { get; set; }

        #region Inherited

        private bool _LV = true;

        public bool LineVisible
        {
            get { return _LV; }
            set { SetProperty(ref _LV, value); }
        }

        public bool IsDiagnostic { get; private set; } = false;

        public ID4Device Device { get { return DeviceDetailPage.CurrentDevice; } }

        private int _Idx;

        /// <summary>
        /// Row position in a list. Setting it re-raises both colour properties, because their
        /// getters read Idx.
        /// </summary>
        public int Idx
        {
            get { return _Idx; }
            set
            {
                SetProperty(ref _Idx, value);
                OnPropertyChanged(nameof(BackgroundSettingColor));
                OnPropertyChanged(nameof(TextSettingColor));
            }
        }

        public Color BackgroundSettingColor
        {
            get
            {
                // Rows with an even Idx (0, 2, 4…) get a fixed colour, and odd rows get the main
                // background, which gives alternating stripes.
                if ((Idx % 2) == 0)
                {
                    return Color.FromHex("#12263F");
                }
                return MainBackgroundColor;
            }
        }

        /// <summary>
        /// Raises the change event for ValueChanged so that bindings re-run its checksum comparison
        /// without any value being set.
        /// </summary>
        public void CheckChanges()
        {
            OnPropertyChanged("ValueChanged");
        }

        private Color? _TextSettingColor;

        public Color TextSettingColor
        {
            get
            {
                // Until a colour is assigned, the getter falls back to the theme's irrigation box
                // colour. It reads that colour on every get, so a theme change shows up too.
                if (!_TextSettingColor.HasValue)
                {
                    return Color.FromHex(AppTheme.IrrigationBoxColorHex);
                }
                return _TextSettingColor.Value;
            }
            set { SetProperty(ref _TextSettingColor, value); }
        }

        private string _Title;

        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        private string _Um;

        public string Um
        {
            get { return _Um; }
            set { SetProperty(ref _Um, value); }
        }

        /// <summary>
        /// Sets Visible without touching Hide, so the row can be shown while Hide still reads true.
        /// </summary>
        public virtual void Show()
        {
            Visible = true;
            Opacity = 1.0;
        }

        private double _Opacity;

        public double Opacity
        {
            get { return _Opacity; }
            set { SetProperty(ref _Opacity, value); }
        }

        private bool _Hide;

        public bool Hide
        {
            get { return _Hide; }
            // Hiding dims the row rather than removing it: Visible becomes the opposite of Hide,
            // and the Visible setter sets Opacity to 0.2 or 1.
            set
            {
                SetProperty(ref _Hide, value);
                Visible = !value;
            }
        }

        private bool _Visible;

        public bool Visible
        {
            get { return _Visible; }
            private set
            {
                _Visible = value;
                OnPropertyChanged(nameof(Visible));
                if (value)
                {
                    Opacity = 1;
                }
                else
                {
                    Opacity = 0.2;
                }

                // Raises the change event for Enabled so that bindings re-read it whenever
                // visibility changes, even though Enabled's own value does not change here.
                OnPropertyChanged(nameof(Enabled));
            }
        }

        private bool _enabled;

        public bool Enabled
        {
            get { return _enabled; }
            set { SetProperty(ref _enabled, value); }
        }

        public LibDataType MinDataType { get; set; }
        public LibDataType MaxDataType { get; set; }

        /// <summary>
        /// Removing each handler before adding it keeps repeated calls from stacking handlers.
        /// After this call, changes on MinDataType or MaxDataType re-raise MinValue or MaxValue.
        /// </summary>
        public void CheckMinMax()
        {
            if (MinDataType != null)
            {
                MinDataType.PropertyChanged -= MinDataType_PropertyChanged;
                MinDataType.PropertyChanged += MinDataType_PropertyChanged;
            }

            if (MaxDataType != null)
            {
                MaxDataType.PropertyChanged -= MaxDataType_PropertyChanged;
                MaxDataType.PropertyChanged += MaxDataType_PropertyChanged;
            }
        }

        private void MaxDataType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(MaxValue));
        }

        private void MinDataType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(MinValue));
        }

        /// <summary>
        /// Upper bound in display units. Precedence is: zero in diagnostic mode, then MaxDataType's
        /// value, then the MaxValue of SettingDataType (or DataType), scaled by its ConvertionRate,
        /// else 0xFFFF.
        /// </summary>
        public double MaxValue
        {
            get
            {
                if (IsDiagnostic)
                {
                    return 0;
                }

                ushort MAX = 0xFFFF;

                if (MaxDataType != null)
                {
                    return MaxDataType.GetValue<double>();
                }

                var myType = DataType;
                if (SettingDataType != null)
                {
                    myType = SettingDataType;
                }

                // No upper bound on the chosen type means the full ushort range, 65535.
                if (myType?.MaxValue == null || myType.MaxValue.HasValue == false)
                {
                    return MAX;
                }

                var max = myType.MaxValue.Value;

                // Scaling here is the inverse of the one in _GetControlValue. With rate 10, a raw
                // max of 1000 shows as 100, and with rate 0.1 a raw max of 1000 also shows as 100.
                // In both cases a display value of 100 encodes back to 1000.
                if (myType.ConvertionRate == 1)
                {
                    return max;
                }
                else if (myType.ConvertionRate > 1)
                {
                    return max / myType.ConvertionRate;
                }
                else if (myType.ConvertionRate < 1)
                {
                    return max * myType.ConvertionRate;
                }

                // Reached only when the rate compares neither equal to, above nor below 1.
                return MAX;
            }
        }

        /// <summary>
        /// Lower bound in display units. It follows the same precedence and scaling as MaxValue,
        /// but a missing bound gives 0 instead of 65535.
        /// </summary>
        public double MinValue
        {
            get
            {
                if (IsDiagnostic)
                {
                    return 0;
                }

                if (MinDataType != null)
                {
                    return MinDataType.GetValue<double>();
                }

                var myType = DataType;
                if (SettingDataType != null)
                {
                    myType = SettingDataType;
                }

                if (myType?.MinValue == null || myType.MinValue.HasValue == false)
                {
                    return 0;
                }

                if (myType.ConvertionRate == 1)
                {
                    return myType.MinValue.Value;
                }
                else if (myType.ConvertionRate > 1)
                {
                    return myType.MinValue.Value / myType.ConvertionRate;
                }
                else if (myType.ConvertionRate < 1)
                {
                    return myType.MinValue.Value * myType.ConvertionRate;
                }

                return 0;
            }
        }

        /// <summary>
        /// Detaches the handlers that keep Value and Hide in sync with DataType and HideDataType.
        /// Dispose calls it, and derived classes can extend it.
        /// </summary>
        protected virtual void IsDisposing()
        {
            if (this.DataType != null)
            {
                this.DataType.PropertyChanged -= Value_PropertyChanged;
            }

            if (HideDataType != null)
            {
                HideDataType.PropertyChanged -= DataType_PropertyChanged;
            }
        }

        /// <summary>
        /// Hook for derived classes. It runs after Value is pulled from DataType and after a reset.
        /// </summary>
        protected virtual void OnValuechanged() { }

        /// <summary>
        /// Lets callers that only see IBaseInputModel find out which value type this editor holds.
        /// </summary>
        public Type InputType
        {
            get
            {
                return typeof(T);
            }
        }

        #endregion Inherited

        #region Inherited

        public EnumMqttDefaultTopics Obj { get; set; }
        public LibDataType DataType { get; set; }
        public LibDataType SettingDataType { get; set; }
        /// <summary>
        /// Buffer and layout that DataType's bytes are written into when sending. The setting pair
        /// below, when set, replaces it.
        /// </summary>
        protected LibMqttDataFromDevice Structure { get; private set; }

        protected LibMqttDataFromDevice SettingStructure { get; private set; }

        protected LibDataType HideDataType { get; private set; }

        /// <summary>
        /// Explicit interface members expose the protected hide state read-only to callers that
        /// only hold the interface.
        /// </summary>
        LibDataType IBaseInputModel.HideDataType
        {
            get
            {
                return HideDataType;
            }
        }

        protected LibDataType HideDataType2 { get; private set; }

        LibDataType IBaseInputModel.HideDataType2
        {
            get
            {
                return HideDataType2;
            }
        }

        /// <summary>
        /// CRC-16 checksums of the hide values, not the values themselves. _IsHidden compares them
        /// with the checksum of the current raw bytes.
        /// </summary>
        protected ushort[] HideValues { get; set; }

        ushort[] IBaseInputModel.HideValues
        {
            get
            {
                return HideValues;
            }
        }

        protected ushort[] HideValues2 { get; set; }

        ushort[] IBaseInputModel.HideValues2
        {
            get
            {
                return HideValues2;
            }
        }

        /// <summary>
        /// When true, the first hide condition is flipped: the row hides when the value matches
        /// none of the hide values.
        /// </summary>
        public bool InvertResults { get; set; }

        public bool InvertResults2 { get; set; }

        #endregion Inherited

        protected AbBaseInputModel()
        {
            // Edit controls start enabled only if the current device is connected. The two
            // handlers keep Enabled and the icon colour in step with later connects and
            // disconnects.
            if (DeviceDetailPage.CurrentDevice != null)
            {
                DeviceDetailPage.CurrentDevice.DeviceDisconnected += CurrentDevice_DeviceDisconnected;
                DeviceDetailPage.CurrentDevice.DeviceConnected += CurrentDevice_DeviceConnected;
                Enabled = DeviceDetailPage.CurrentDevice.Connected;
                OnPropertyChanged(nameof(Enabled));
            }
        }

        private void CurrentDevice_DeviceConnected(object sender, EventArgs e)
        {
            Enabled = true;
            OnPropertyChanged(nameof(Enabled));
            CheckIconStatus();
        }

        private void CurrentDevice_DeviceDisconnected(object sender, EventArgs e)
        {
            Enabled = false;
            OnPropertyChanged(nameof(Enabled));
            CheckIconStatus();
        }

        /// <summary>
        /// Hide is applied before setDataType. setDataType then sets Title again from
        /// Device.Firmware, so its result replaces the title taken from the firmware argument.
        /// </summary>
        public AbBaseInputModel(LibDataType dataType, EnumMqttDefaultTopics obj, byte? firmware, LibMqttDataFromDevice structure, bool hide = false)
            : this()
        {
            if (dataType != null)
            {
                this.Title = dataType.GetCurrentTranslation(firmware)?.TranslationText;
                this.Hide = hide;

                this.Obj = obj;
                setDataType(dataType, structure);
            }
        }

        protected void setDataType(LibDataType dataType, LibMqttDataFromDevice structure)
        {
            if (dataType != null)
            {
                IsDiagnostic = false;
                DataType = dataType;

                // Removing the handler before reading the value keeps repeated setDataType calls
                // on the same data type from adding duplicate handlers, and stops
                // SetInitialValue's read from firing it.
                this.DataType.PropertyChanged -= this.Value_PropertyChanged;

                this.Title = dataType.GetCurrentTranslation(Device.Firmware)?.TranslationText;
                this.Structure = structure;

                // The unit label is the first translation of the unit of measure. An empty
                // translation list leaves Um unchanged.
                if (dataType?.UnitOfMeasure != null)
                {
                    if (dataType.UnitOfMeasure.Translations.Length > 0)
                    {
                        Um = dataType.UnitOfMeasure.Translations[0].TranslationText;
                    }
                }

                // The value is read dynamically and bound to SetInitialValue(T) at run time, so
                // GetValue's result must convert to T. SetInitialValue writes _Value without
                // raising a change event.
                dynamic value = dataType.GetValue();
                this.SetInitialValue(value);

                this.DataType.PropertyChanged += this.Value_PropertyChanged;

                // A missing upper bound is written back onto the shared data type: 255 for a byte
                // editor and 65535 for any other T. MaxValue then returns that figure scaled by
                // the rate.
                if (!dataType.MaxValue.HasValue)
                {
                    if (typeof(byte) == typeof(T))
                    {
                        dataType.MaxValue = 255;
                    }
                    else
                    {
                        dataType.MaxValue = 65535;
                    }
                }

                ResetCommand = new Command(() => OnResetValue());

                if (this.DataType.ParameterType == EnumDataTypes.P_SETTINGS_TIME || this.DataType.ParameterType == EnumDataTypes.P_SETTINGS_DATE)
                {
                    IsTimeManager = true;
                }

                // IsComboBox and IsTimeManager are only ever set to true here. A later setDataType
                // with a plain type leaves a previous true in place.
                if (DataType?.AllowedValuesList != null && DataType.AllowedValuesList.Count > 0)
                {
                    IsComboBox = true;
                }
            }
        }

        public bool IsComboBox { get; set; }

        public bool IsTimeManager { get; set; }

        public event EventHandler OnResetValueEvent;

        /// <summary>
        /// Refresh pulls the stored value back from DataType, which drops any unsent edit.
        /// Listeners are then told, and ValueChanged is re-raised so that it reads false again.
        /// </summary>
        protected virtual void OnResetValue()
        {
            this.Refresh();
            OnResetValueEvent?.Invoke(this, new EventArgs());
            this.OnPropertyChanged("ValueChanged");
            this.OnValuechanged();
        }

        /// <summary>
        /// Any property change on DataType, such as a new reading from the device, overwrites the
        /// control's Value with the stored one.
        /// </summary>
        private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.DataType != null)
            {
                this.Value = this.DataType.GetValue();
                this.OnValuechanged();
            }
        }

        /// <summary>
        /// True when the encoded control value differs from the stored raw bytes, compared by
        /// checksum. For example, with rate 0.1 a display value of 12.6 encodes to 126 and counts
        /// as unchanged if the device holds 126.
        /// </summary>
        public bool ValueChanged
        {
            get
            {
                if (this.DataType != null)
                {
                    var dataTypeValueHash = APIHelper.GetCheckSum(this.DataType.Value);
                    var thisValueHash = APIHelper.GetCheckSum(this._GetControlValue());

                    return dataTypeValueHash != thisValueHash;
                }

                return false;
            }
        }

        /// <summary>
        /// Sets the value silently, so no change event is raised and ValueChanged is not re-raised.
        /// </summary>
        public virtual void SetInitialValue(T value)
        {
            _Value = value;
        }

        /// <summary>
        /// Converts each hide value to its byte image, then to a CRC-16 Kermit checksum. A hide
        /// value must have the same byte width as the watched field: an int 3 gives four bytes, so
        /// it never matches a two-byte field holding 3.
        /// </summary>
        public virtual void SetHideDataType(LibDataType dataType, object hideValues, bool invertResults)
        {
            this.InvertResults = invertResults;

            var crc = new Crc16Ccitt(Crc16Mode.CcittKermit);

            List<ushort> values = new List<ushort>();

            foreach (var hideValue in (dynamic)hideValues)
            {
                var hideValueType = ((dynamic)hideValue).GetType();
                // BitConverter uses the machine's byte order, so on a little-endian device a
                // ushort 3 becomes 03 00.
                var hideValueBytes = hideValueType == typeof(byte) || hideValueType == typeof(sbyte) ? null : (dynamic)BitConverter.GetBytes(hideValue);

                // GetBytes has no byte overload (for a byte or sbyte its call is ambiguous at run
                // time), so these skip it. A one-element array keeps the checksum equal to that of
                // the one-byte stored value.
                if ((hideValueType == typeof(byte)) || (hideValueType == typeof(sbyte)))
                {
                    hideValueBytes = Array.CreateInstance(hideValueType, 1);
                    hideValueBytes[0] = hideValue;
                }

                var crcValue = crc.ComputeChecksum(hideValueBytes);

                values.Add(crcValue);
            }

            // The checksums are stored even when dataType is null, but no subscription or hide
            // check happens without a data type.
            HideValues = values.ToArray();

            if (dataType != null)
            {
                HideDataType = dataType;
                HideDataType.PropertyChanged += DataType_PropertyChanged;
                // Applies the hide rule once at once, so the initial state is right before any
                // change event arrives.
                _SetHide(new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        /// <summary>
        /// Same as SetHideDataType, but for the second condition that _SetHide combines with the
        /// first through HideOperatorType.
        /// </summary>
        public virtual void SetHideDataType2(LibDataType dataType, object hideValues, bool invertResults)
        {
            this.InvertResults2 = invertResults;

            var crc = new Crc16Ccitt(Crc16Mode.CcittKermit);

            List<ushort> values = new List<ushort>();

            foreach (var hideValue in (dynamic)hideValues)
            {
                var hideValueType = ((dynamic)hideValue).GetType();
                var hideValueBytes = hideValueType == typeof(byte) || hideValueType == typeof(sbyte) ? null : (dynamic)BitConverter.GetBytes(hideValue);

                if ((hideValueType == typeof(byte)) || (hideValueType == typeof(sbyte)))
                {
                    hideValueBytes = Array.CreateInstance(hideValueType, 1);
                    hideValueBytes[0] = hideValue;
                }

                var crcValue = crc.ComputeChecksum(hideValueBytes);

                values.Add(crcValue);
            }

            HideValues2 = values.ToArray();

            if (dataType != null)
            {
                HideDataType2 = dataType;
                HideDataType2.PropertyChanged += DataType_PropertyChanged;
                _SetHide(new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        /// <summary>
        /// Re-evaluates the hide rule, reloads Value from DataType and recolours the icon. With no
        /// DataType, only the icon is rechecked.
        /// </summary>
        public void Refresh()
        {
            if (this.DataType != null)
            {
                _SetHide(new PropertyChangedEventArgs(nameof(Value)));

                this.Value = this.DataType.GetValue();
            }

            CheckIconStatus();
        }

        /// <summary>
        /// Only events for a property named "Value" trigger the check, and the same name is passed
        /// when the check is forced. A null first value leaves Hide unchanged, and so does a null
        /// second value when a second type exists.
        /// </summary>
        private void _SetHide(PropertyChangedEventArgs e)
        {
            var data = HideDataType?.Value;
            if (data == null) return;

            if (e.PropertyName == nameof(Value))
            {
                bool firstHideResult = this._IsHidden(HideDataType, data, HideValues, this.InvertResults);

                if (HideDataType2 != null)
                {
                    var data2 = HideDataType2?.Value;

                    if (data2 == null) return;

                    bool secondHideResult = this._IsHidden(HideDataType2, data2, HideValues2, this.InvertResults2);

                    // With the first result true and the second false, And leaves the row shown
                    // and Or hides it.
                    switch (HideOperatorType)
                    {
                        case OperatorType.And:
                            Hide = firstHideResult && secondHideResult;
                            break;

                        case OperatorType.Or:
                            Hide = firstHideResult || secondHideResult;
                            break;
                    }
                }
                else
                {
                    Hide = firstHideResult;
                }
            }
        }

        /// <summary>
        /// Returns true when the checksum of the current bytes equals any hide checksum, then
        /// applies the inversion. For example, hide values {0} hide the row when the field is 0,
        /// or, inverted, for every other value. Null hideValues gives false whatever the inversion
        /// flag says.
        /// </summary>
        public bool _IsHidden(LibDataType property, byte[] currentValue, ushort[] hideValues, bool invertResult)
        {
            var crc = new Crc16Ccitt(Crc16Mode.CcittKermit);
            ushort crc1 = crc.ComputeChecksum(currentValue);

            if (hideValues != null)
            {
                bool result = false;

                foreach (var hideValue in hideValues)
                {
                    try
                    {
                        if (crc1.Equals(hideValue))
                        {
                            result = true;
                        }
                    }
                    catch
                    {
                        result = false;
                    }
                }

                if (invertResult)
                {
                    result = !result;
                }

                return result;
            }

            return false;
        }

        private void DataType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _SetHide(e);
        }

        /// <summary>
        /// Copies array elements into an object array and wraps a single value in a one-element
        /// array. Nothing happens when dataType or hideValues is null.
        /// </summary>
        void IBaseInputModel.SetHideDataType2(LibDataType dataType, dynamic hideValues, bool invertResults)
        {
            if (dataType != null && hideValues != null)
            {
                if (hideValues.GetType().IsArray)
                {
                    var auxList = new List<object>();

                    foreach (var item in hideValues)
                    {
                        auxList.Add(item);
                    }

                    SetHideDataType2(dataType, auxList.ToArray(), invertResults);
                }
                else
                {
                    SetHideDataType2(dataType, new object[] { hideValues }, invertResults);
                }
            }
        }

        /// <summary>
        /// Arrays are passed on as they are and single values are wrapped. Any exception thrown
        /// while setting up is swallowed, so a failed setup leaves no hide rule.
        /// </summary>
        void IBaseInputModel.SetHideDataType(LibDataType dataType, dynamic hideValues, bool invertResults)
        {
            if (dataType != null && hideValues != null)
            {
                try
                {
                    if (hideValues.GetType().IsArray)
                    {
                        this.SetHideDataType(dataType, hideValues, invertResults);
                    }
                    else
                    {
                        var auxList = new List<object>();
                        auxList.Add(hideValues);
                        this.SetHideDataType(dataType, auxList.ToArray(), invertResults);
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Reads as default(T) while no DataType is set. The setter ignores null and calls
        /// SetProperty only for a different value, but always re-raises ValueChanged and both
        /// colour properties.
        /// </summary>
        public virtual T Value
        {
            get
            {
                if (this.DataType == null)
                {
                    return default;
                }

                if (_Value == null)
                {
                    return default;
                }

                return _Value;
            }
            set
            {
                if (value != null)
                {
                    if (!value.Equals(this._Value))
                    {
                        this.SetProperty(ref this._Value, value);
                    }
                    OnPropertyChanged("ValueChanged");
                    OnPropertyChanged("BackgroundSettingColor");
                    OnPropertyChanged("TextSettingColor");
                }
            }
        }

        /// <summary>
        /// Encodes the control's Value into the raw byte layout of DataType. ValueChanged compares
        /// the result with the stored bytes, and sending writes it into the buffer. Diagnostic mode
        /// yields an empty array.
        /// </summary>
        private byte[] _GetControlValue()
        {
            if (IsDiagnostic)
            {
                return new byte[] { };
            }

            var type = typeof(T);
            // iValue is scratch state. Clearing it makes sure a result left from an earlier call
            // is not encoded again.
            iValue = null;

            // Doubles are scaled to raw units and rounded to ushort. Rate 0.1 with value 12.6
            // gives 125.99999999999999, stored as 126. Rate 10 with value 3 gives 30.
            if (type == typeof(double))
            {
                if (this.DataType.ConvertionRate < 1)
                {
                    double tempValue = Convert.ToDouble(this.Value) / this.DataType.ConvertionRate;
                    iValue = (ushort)Math.Round(tempValue);
                }
                else if (this.DataType.ConvertionRate > 1)
                {
                    double tempValue = Convert.ToDouble(this.Value) * this.DataType.ConvertionRate;
                    iValue = (ushort)Math.Round(tempValue);
                }
                else
                {
                    double tempValue = Convert.ToDouble(this.Value);
                    iValue = (ushort)Math.Round(tempValue);
                }
            }

            // Integer types are passed through unscaled and encoded by the switch below.
            if (type == typeof(ushort) || (type == typeof(short)) || (type == typeof(int)) || (type == typeof(uint)))
            {
                iValue = this.Value;
            }

            if (type == typeof(byte))
            {
                return new byte[] { Convert.ToByte(this.Value) };
            }

            if (type == typeof(bool))
            {
                return new byte[] { Convert.ToByte(this.Value) };
            }

            // Text is padded with zero characters to ValueSize before encoding. For example, two
            // ASCII characters in a four-byte field give their two bytes, then two zero bytes.
            // Longer text is cut off at ValueSize bytes.
            if (type == typeof(string))
            {
                string temp = string.Empty;

                if (this.Value != null)
                {
                    temp = Convert.ToString(this.Value);
                }

                string padded = temp.PadRight(this.DataType.ValueSize, '\0');

                // convert to a byte array
                byte[] data = System.Text.Encoding.UTF8.GetBytes(padded);
                // Multi-byte characters make more bytes than characters: the field keeps its
                // ValueSize bytes, so the fields after it are not overwritten.
                Array.Resize(ref data, this.DataType.ValueSize);

                return data;
            }

            // The field's declared ValueDataType, not T, decides the byte width. A ushort editor
            // on a UINT32 field therefore yields four bytes.
            if (iValue != null)
            {
                switch (this.DataType.ValueDataType)
                {
                    case EnumDataTypes.UINT16:
                        return BitConverter.GetBytes(Convert.ToUInt16(iValue));

                    case EnumDataTypes.UINT32:
                        return BitConverter.GetBytes(Convert.ToUInt32(iValue));

                    // Signed fields take the value's low bits, so -5 gives FB FF and a double
                    // row's raw ushort keeps its bytes.
                    case EnumDataTypes.INT16:
                        return BitConverter.GetBytes(unchecked((short)Convert.ToInt64(iValue)));

                    case EnumDataTypes.INT32:
                        return BitConverter.GetBytes(unchecked((int)Convert.ToInt64(iValue)));
                }
            }

            // Types and field kinds not handled above return the stored bytes unchanged, so
            // ValueChanged stays false for them.
            return this.DataType.Value;
        }

        public byte[] GetDataTypeValue()
        {
            return _GetControlValue();
        }

        public void Dispose()
        {
            IsDisposing();
        }

        #region Protected

        protected T _Value;

        #endregion Protected

        #region IBaseInputModel

        /// <summary>
        /// Setting through the interface unboxes to exactly T. A boxed int given to a ushort model
        /// throws InvalidCastException.
        /// </summary>
        object IBaseInputModel.Value
        {
            get
            {
                return this.Value;
            }

            set
            {
                this.Value = (T)value;
            }
        }

        /// <summary>
        /// Default in display units, scaled like MaxValue. For example, a raw default of 250 with
        /// rate 10 gives 25. A missing default gives 0.
        /// </summary>
        public double DefaultValue
        {
            get
            {
                if (this.DataType?.DefaultValue == null || DataType.DefaultValue.HasValue == false)
                {
                    return 0;
                }

                if (this.DataType.ConvertionRate == 1)
                {
                    return this.DataType.DefaultValue.Value;
                }
                else if (this.DataType.ConvertionRate > 1)
                {
                    return this.DataType.DefaultValue.Value / this.DataType.ConvertionRate;
                }
                else if (DataType.ConvertionRate < 1)
                {
                    return this.DataType.DefaultValue.Value * this.DataType.ConvertionRate;
                }

                return 0;
            }
        }

        public ICommand ResetCommand { get; private set; }

        #endregion IBaseInputModel

        #region Custom
        private object iValue;

        /// <summary>
        /// These constructors do not chain to the parameterless one, so Enabled is not set from the
        /// connection state. They subscribe to the device events directly, which needs a current
        /// device.
        /// </summary>
        public AbBaseInputModel(int workingIdx, LibDataType settingParameter, bool valuesEnable, params object[] values)
        {
            SetEnableStatusIdx(workingIdx, settingParameter, valuesEnable, values);
            DeviceDetailPage.CurrentDevice.DeviceDisconnected += CurrentDevice_DeviceDisconnected;
            DeviceDetailPage.CurrentDevice.DeviceConnected += CurrentDevice_DeviceConnected;
        }

        public AbBaseInputModel(int workingIdx)
        {
            SetEnableStatusIdx(workingIdx);
            DeviceDetailPage.CurrentDevice.DeviceDisconnected += CurrentDevice_DeviceDisconnected;
            DeviceDetailPage.CurrentDevice.DeviceConnected += CurrentDevice_DeviceConnected;
        }

        public LibDataType WorkingStatus { get; private set; }

        /// <summary>
        /// Looks up the device's working-state parameter and takes the title from its allowed value
        /// whose Index equals idx. Each call adds another change handler to that parameter.
        /// </summary>
        public void SetEnableStatusIdx(int idx)
        {
            this.checkIdx = idx;

            WorkingStatus = Device?.GetDataType("workingState", EnumMqttDefaultTopics.WRITABLE_FROM_DEVICE);

            if (WorkingStatus != null)
            {
                WorkingStatus.PropertyChanged += StateParameter_PropertyChanged;

                if (WorkingStatus.AllowedValuesList != null)
                {
                    foreach (var item in WorkingStatus.AllowedValuesList)
                    {
                        if (item.Index == idx)
                        {
                            Title = item.GetCurrentTranslation(Device.Firmware)?.TranslationText;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Also records a setting parameter and the values that enable the state. valuesEnable
        /// false means the state counts as enabled when the setting holds none of those values.
        /// </summary>
        public void SetEnableStatusIdx(int idx, LibDataType workingValue, bool valuesEnable, params object[] enablingValues)
        {
            this.checkIdx = idx;
            this._ValuesEnable = valuesEnable;

            WorkingStatus = Device?.GetDataType("workingState", EnumMqttDefaultTopics.WRITABLE_FROM_DEVICE);
            if (WorkingStatus != null)
            {
                WorkingStatus.PropertyChanged += StateParameter_PropertyChanged;

                if (WorkingStatus.AllowedValuesList != null)
                {
                    foreach (var item in WorkingStatus.AllowedValuesList)
                    {
                        if (item.Index == idx)
                        {
                            Title = item.GetCurrentTranslation(Device.Firmware)?.TranslationText;
                            break;
                        }
                    }
                }
            }

            this._SettingsWorkingValue = workingValue;
            this._EnablingValues = enablingValues;

            if (this._SettingsWorkingValue != null)
            {
                this._SettingsWorkingValue.PropertyChanged += _SettingsWorkingValue_PropertyChanged;
            }
        }

        private void _SettingsWorkingValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.CheckIconStatus();
        }

        /// <summary>
        /// Bit position in the working-state array. While it is null, CheckIconStatus does nothing,
        /// which is the case for models built without a working index.
        /// </summary>
        private int? checkIdx;

        private Color _IconColor;

        public Color IconColor
        {
            get { return _IconColor; }
            set { SetProperty(ref _IconColor, value); }
        }

        public bool ImmediateSendToDevice { get; set; }

        private LibDataType _SettingsWorkingValue;

        private object[] _EnablingValues;

        private bool _ValuesEnable;

        public event EventHandler OnIconStatusChangedEvent;

        /// <summary>
        /// The event's sender is the boxed matches flag, not this model.
        /// </summary>
        public virtual void OnIconStatusChanged(bool enabled)
        {
            OnIconStatusChangedEvent?.Invoke(enabled, new EventArgs());
        }

        /// <summary>
        /// Icon colours: main background when disconnected, green when the enabling values match
        /// (as a row without a setting value does) and the state bit is set, alarm colour when a
        /// setting value matches but the bit is clear, and secondary colour otherwise.
        /// </summary>
        public void CheckIconStatus()
        {
            // Without a setting parameter the enabling condition counts as met, so only the
            // working-state bit decides between green and the secondary colour.
            bool matches = _SettingsWorkingValue == null;
            bool working = false;

            if (checkIdx != null)
            {
                if (this.WorkingStatus != null)
                {
                    bool[] aux = this.WorkingStatus.GetValue();

                    if (aux != null && aux.Length > 0)
                    {
                        // checkIdx must be within the working-state bool array, otherwise indexing
                        // throws.
                        working = aux[checkIdx.Value];

                        if ((_SettingsWorkingValue) != null)
                        {
                            var objSetting = _SettingsWorkingValue.GetValue();

                            // Uses dynamic ==, so the runtime types choose the operator: a byte 2
                            // equals an int 2. For example, enabling values {1, 2} and a setting
                            // of 2 match. A cleared state bit then gives the alarm colour.
                            foreach (dynamic item in _EnablingValues)
                            {
                                if (objSetting == item)
                                {
                                    matches = true;
                                    break;
                                }
                            }

                            if (!_ValuesEnable)
                            {
                                matches = !matches;
                            }
                        }
                    }
                }

                // Checked first: a disconnected device always gets the main background, whatever
                // matches and working hold.
                if (Device != null && !Device.Connected)
                {
                    this.IconColor = this.MainBackgroundColor;
                }
                else if ((matches && working) && Device != null && Device.Connected)
                {
                    this.IconColor = Color.Green;
                }
                else if (matches && !working && _SettingsWorkingValue != null && Device != null && Device.Connected)
                {
                    this.IconColor = Color.FromHex(AppTheme.AlarmColorHex);
                }
                else
                {
                    this.IconColor = this.SecondaryColor;
                }

                OnIconStatusChanged(matches);
            }
        }

        private void StateParameter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.CheckIconStatus();
        }

        public void SetCurrentDataType(LibDataType dataType, LibMqttDataFromDevice structure)
        {
            this.setDataType(dataType, structure);
        }

        /// <summary>
        /// Only stores the alternate pair. SendDataToDeviceAsync then sends into this structure at
        /// SettingDataType's Index instead of the main one.
        /// </summary>
        public virtual void SetCurrentSettingDataType(LibDataType dataType, LibMqttDataFromDevice structure)
        {
            SettingDataType = dataType;
            SettingStructure = structure;
        }

        public event EventHandler<OnSendingDataEventArgs> OnSendingDataEvent;

        /// <summary>
        /// Runs on the main thread because it may show dialogs. Nothing happens unless
        /// ImmediateSendToDevice is set.
        /// </summary>
        public virtual async Task SendDataToDeviceAsync()
        {
            await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
            {
                if (ImmediateSendToDevice)
                {
                    var sendStruct = this.Structure;
                    var dataType = this.DataType;

                    byte[] data = new byte[this.Structure.Buffer.Length];

                    // Read before any switch to the setting pair, so the decision to send always
                    // compares against DataType's stored bytes.
                    bool changed = this.ValueChanged;

                    if (this.SettingStructure != null)
                    {
                        dataType.GetValue();

                        sendStruct = this.SettingStructure;
                        data = new byte[sendStruct.Size];
                        dataType = this.SettingDataType;
                        dataType.GetValue();
                    }

                    // Starts from a copy of the current buffer, so only the edited field's bytes
                    // differ in what is sent.
                    Array.Copy(sendStruct.Buffer, data, data.Length);

                    if (changed)
                    {
                        var dataTypeValue = this.GetDataTypeValue();
                        // The new bytes are encoded with DataType's rate and width but placed at
                        // the chosen data type's Index. For example, two bytes at Index 4 replace
                        // buffer bytes 4 and 5.
                        Array.Copy(dataTypeValue, 0, data, dataType.Index, dataTypeValue.Length);

                        // Raised before confirmation, so listeners see the buffer even if the user
                        // then discards.
                        OnSendingDataEvent?.Invoke(this, new OnSendingDataEventArgs() { Structure = sendStruct, DataType = dataType, Buffer = data, NewValue = dataTypeValue });

                        // An unlocked connected device sends without asking. In any other status
                        // the user must confirm.
                        bool showResponse = Device.Status == EnumDeviceStatus.Connected_Unlock;
                        if (!showResponse)
                        {
                            showResponse = await Application.Current.MainPage.DisplayAlert(AppResources.Send, AppResources.ConfirmRequest, "OK", AppResources.lblDiscard);
                        }

                        ResponseObj response = new ResponseObj();

                        if (showResponse)
                        {
                            response = await FlowHelper.SendSettingsAsync(sendStruct.Obj, data, Device.Serial, string.Empty);
                        }

                        // An unsuccessful response reverts the control to the stored value before
                        // the message is shown.
                        if (!response.Success)
                        {
                            this.OnResetValue();
                            await Application.Current.MainPage.DisplayAlert(AppResources.Send, response.Message, "OK");
                        }
                    }
                }
            });
        }

        #endregion Custom
    }
}
