/*
 * Wraps one device parameter for display: SetDevice must come before SetParameter, which looks up
 * the parameter's data type by name and topic, subscribes to its changes and fills the
 * description, tooltip and unit text. Each change notification on the data type, or on either hide
 * source, reloads the typed value, refreshes the formatted text and recomputes visibility. On each
 * run payload from the device the icon colour and opacity are recomputed from workingState bits,
 * warningLight bits, the alarm code and an optional status colour list. Hide rules compare CRC-16
 * checksums of the current raw bytes of up to two data types with checksums of configured values.
 */
using Acr.UserDialogs;
using ZalriLia.App.Models.Devices;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.Lib;
using ZalriLia.Lib.Models.MasterData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace ZalriLia.App.ViewModels.V2
{
    public partial class ParameterViewModel<T> : ZalriLia.Lib.Models.ID4BaseModel, IParameterViewModel
    {
        #region Properties

        public T Value { get; set; }
        public ID4Device ID4Device { get; set; }

        /// <summary>
        /// Raw value from DataType.GetValue(), kept between reads; FormattedValue loads it when it
        /// is still null.
        /// </summary>
        dynamic DataValue { get; set; }

        public string Description { get; set; }

        public string ToolTip { get; set; }

        public string UM { get; set; }

        /// <summary>
        /// Takes the text of the first unit translation; returns null when there is no data type,
        /// no unit or no translation.
        /// </summary>
        public virtual string GetUm() 
        {
            if (DataType != null && DataType.UnitOfMeasure != null && DataType.UnitOfMeasure.Translations.Length > 0)
                return DataType?.UnitOfMeasure?.Translations[0].TranslationText;
            return null;
        }

        /// <summary>
        /// Removing the handler before adding it keeps a repeated call with the same device from
        /// attaching it twice.
        /// </summary>
        public void SetDevice(ID4Device device)
        {
            ID4Device = device;

            if (ID4Device != null)
            {
                ID4Device.RunPayloadReceivedEvent -= ID4Device_RunPayloadReceivedEvent;
                ID4Device.RunPayloadReceivedEvent += ID4Device_RunPayloadReceivedEvent;
            }
        }

        /// <summary>
        /// CheckIconStatus runs first; when a status colour list is configured, CheckStatusColor
        /// then overwrites IconColor but leaves the opacity that CheckIconStatus chose.
        /// </summary>
        void ID4Device_RunPayloadReceivedEvent(object sender, EventArgs e)
        {
            CheckIconStatus();
            if (_StatusColorParameter != null)
                CheckStatusColor();
        }

        /// <summary>
        /// Does nothing until a device is set. Assigning DataType raises the derived text
        /// notifications before UM is recomputed, so UM, Description and ToolTip are raised again
        /// after they are filled. The translation is picked for the device's firmware.
        /// </summary>
        public void SetParameter(String parameterName, Lib.EnumMqttDefaultTopics topic = EnumMqttDefaultTopics.STATUS)
        {
            if (ID4Device != null)
            {
                ParameterName = parameterName;
                DataType = ID4Device.GetDataType(parameterName, topic);
                if (DataType != null)
                {
                    DataType.PropertyChanged += DataType_PropertyChanged;

                    var translation = DataType.GetCurrentTranslation(ID4Device.Firmware);
                    Description = translation?.TranslationText;
                    ToolTip = translation?.ToolTip;
                    UM = GetUm();

                    OnPropertyChanged(nameof(UM));
                    OnPropertyChanged(nameof(Description));
                    OnPropertyChanged(nameof(ToolTip));
                }
            }
        }

        /// <summary>
        /// Also handles changes on the hide data types, so any of them re-reads this parameter's
        /// value. When the cast to T throws, Value falls back to default without a notification;
        /// visibility is re-evaluated in both cases.
        /// </summary>
        void DataType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                DataValue = DataType.GetValue();
                this.Value = (T)DataValue;
                OnPropertyChanged(nameof(Value));

                OnPropertyChanged(nameof(FormattedValue));
            }
            catch
            {
                this.Value = default;
            }

            _SetHide(e);
        }
        #endregion

        public string ParameterName { get; set; }

        LibDataType libDataType;
        /// <summary>
        /// The setter only raises notifications for the text that derives from the data type; it
        /// does not reset DataValue.
        /// </summary>
        public LibDataType DataType
        {
            get => libDataType;
            set
            {
                libDataType = value;
                OnPropertyChanged(nameof(FormattedValue));
                OnPropertyChanged(nameof(UM));
                OnPropertyChanged(nameof(FormattedValueWithUM));
            }
        }

        /// <summary>
        /// Returns "0" when there is no data type or no value. Otherwise the text depends on the
        /// parameter type, and any type not listed below keeps the plain value text.
        /// </summary>
        public string FormattedValue
        {
            get
            {
                string text = "0";

                if (DataValue == null)
                    DataValue = DataType?.GetValue();

                if (DataType != null && DataValue != null)
                {
                    text = string.Format("{0}", DataValue);

                    switch (DataType.ParameterType)
                    {
                        case EnumDataTypes.TIMING:
                        case EnumDataTypes.TIME_12_UINT:
                            try
                            {
                                // The value is read as an unsigned 16-bit number; TimeFormat
                                // splits it into two parts, each shown with two digits, such as
                                // "08:30". Any conversion failure shows "00:00".
                                var val = (ushort)Convert.ChangeType(DataValue, typeof(ushort));
                                var time = new TimeFormat(val);
                                text = string.Format("{0:00}:{1:00}", time.T1, time.T2);
                            }
                            catch
                            {
                                text = "00:00";
                            }
                            break;
                        case EnumDataTypes.Date_time:
                            // Zero is treated as unset and shown as "-- --:--".
                            var valDate = (uint)Convert.ChangeType(DataValue, typeof(uint));
                            if (valDate > 0)
                            {
                                var date = APIHelper.GetDateFromDeviceTimeStamp(valDate);
                                // The day name is cut to two characters in the device's culture,
                                // so with an English culture "Mon" at 14:05 becomes "Mo 14:05".
                                var day = string.Format(ID4Device.GetCultureInfo(), "{0:ddd}", date);
                                if (day.Length > 2) day = day.Substring(0, 2);

                                text = string.Format(ID4Device.GetCultureInfo(), "{0} {1:HH:mm}", day, date);
                            }
                            else
                            {
                                text = "-- --:--";
                            }
                            break;
                        default:
                            // The number of decimals follows the conversion rate through exact
                            // equality: 0.1 turns 21.456 into "21.5", 0.01 into "21.46". Any other
                            // rate keeps the plain text set above.
                            if (DataType.ConvertionRate == 0.1)
                                text = string.Format("{0:0.0}", DataValue);
                            else if (DataType.ConvertionRate == 0.01)
                                text = string.Format("{0:0.00}", DataValue);
                            else if (DataType.ConvertionRate == 0.001)
                                text = string.Format("{0:0.000}", DataValue);
                            break;
                    }
                }
                return text;
            }
        }

        public string FormattedValueWithUM
        {
            get
            {
                // Trim removes the trailing space when UM is null or empty, so "21.5" with no unit
                // stays "21.5".
                return (FormattedValue + " " + UM).Trim();
            }
        }

        private Color _IconColor;
        private List<StatusColor> _StatusColors;
        public Color EnabledColor { get; set; } = Color.FromHex(AppTheme.SVGSelectedColorHex);
        public Color DisabledColor { get; set; } = Color.FromHex(AppTheme.DefaultImageDisabledHex);

        public Color IconColor { 
            get => _IconColor;
            set => SetProperty(ref _IconColor, value);
        }

        protected LibDataType WorkingStatus { get; set; }
        /// <summary>
        /// The bit at idx in workingState decides whether the icon is active. When there is no
        /// device, WorkingStatus is null and the bit check never runs.
        /// </summary>
        public void SetEnableStatusIdx(int idx)
        {
            checkIdx = idx;
            WorkingStatus = ID4Device?.GetDataType("workingState");
        }

        /*
        idx [int]: La posició de workingState que s'ha de comprovar per si està activat o no. El paràmetre ha de tenir type ENUM i llista de valors ["false", "true"] (BIT)
        */
        int? checkIdx = null;

        LibDataType _SettingsWorkingValue;
        object[] _EnablingValues;
        bool _ValuesEnable;
        /// <summary>
        /// Adds a settings condition: settings count as active when the value of workingValue
        /// equals one of enablingValues, and the result is inverted when valuesEnable is false.
        /// </summary>
        public void SetEnableStatusIdx(int idx, LibDataType workingValue, bool valuesEnable, params object[] enablingValues)
        {
            /*
            idx [int]: La posició de workingState que s'ha de comprovar per si està activat o no. El paràmetre ha de tenir type ENUM i llista de valors ["false", "true"] (BIT)
            */
            checkIdx = idx;
            _ValuesEnable = valuesEnable;

            WorkingStatus = ID4Device?.GetDataType("workingState");

            _SettingsWorkingValue = workingValue;
            _EnablingValues = enablingValues;
        }

        /// <summary>
        /// Bit positions in the device's warningLight value; any one set bit marks a warning.
        /// </summary>
        int[] warningIdx;
        public void SetWarningStatusIdx(params int[] idx)
        {
            warningIdx = idx;
        }

        /// <summary>
        /// Alarm code that colours the icon when the device's current "alarm" run value equals it.
        /// </summary>
        byte? _AlarmIdx = null;
        public void SetAlarmIdx(byte idx)
        {
            _AlarmIdx = idx;
        }

        public double OpacityEnabled { get; set; } = 1.0;
        public double OpacityDisabled { get; set; }

        /// <summary>
        /// Does nothing unless a working bit, warning bits or an alarm code is configured. Without
        /// a settings value, activeSettings starts true. The branches are tried in order: all clear
        /// gives the enabled colour, then alarm, then warning, then enabled again, and otherwise
        /// the disabled colour with OpacityDisabled (0 unless set). For example, with settings
        /// value 3, enablingValues {1, 3}, valuesEnable true and the working bit false, settings
        /// are active and status is not, so the icon takes the alarm colour.
        /// </summary>
        public void CheckIconStatus()
        {
            bool activeSettings = _SettingsWorkingValue == null;
            bool activeStatus = true;
            bool activeWarning = false;
            bool activeAlarm = false;
            if (checkIdx != null || warningIdx != null || _AlarmIdx != null)
            {

                if (checkIdx != null)
                {
                    bool[] wsBytes = WorkingStatus?.GetValue();
                    if (wsBytes != null && wsBytes.Length > 0)
                    {
                        // When workingState has no value, activeStatus stays true.
                        activeStatus = wsBytes![(int)checkIdx!];

                        if (_SettingsWorkingValue != null)
                        {
                            var settingsValue = _SettingsWorkingValue.GetValue();
                            // Each item is compared with dynamic ==, which resolves the operator
                            // on the runtime types of both values.
                            foreach (dynamic item in _EnablingValues)
                                if(settingsValue==item)
                                {
                                    activeSettings = true;
                                    break;
                                }

                            if (!_ValuesEnable)
                                activeSettings = !activeSettings;
                        }
                    }
                }

                if (warningIdx != null)
                {
                    // The loop stops at the first set bit among the configured positions.
                    bool[] wsBytes = ID4Device.GetValue("warningLight");
                    if (wsBytes != null && warningIdx != null)
                        foreach (int idx in warningIdx)
                        {
                            activeWarning = wsBytes[idx];
                            if (activeWarning) break;
                        }
                }

                // The alarm only counts while the device reports ONLINE.
                if (_AlarmIdx != null && ID4Device.Status== EnumDeviceStatus.ONLINE)
                {
                    var dataType = ID4Device.GetRunData("alarm");
                    dynamic alarmValue = dataType?.GetValue();
                    activeAlarm = alarmValue != null && alarmValue == (byte)_AlarmIdx;
                }

                if (activeSettings && activeStatus && !activeWarning && !activeAlarm)
                {
                    IconColor = EnabledColor;
                    Opacity = OpacityEnabled;
                }
                else if ((activeSettings && !activeStatus && _SettingsWorkingValue != null) || activeAlarm)
                {
                    IconColor = Color.FromHex(AppTheme.AlarmColorHex);
                    Opacity = OpacityEnabled;
                }
                else if (activeWarning)
                {
                    IconColor = Color.FromHex(AppTheme.WarningsColorHex);
                    Opacity = OpacityEnabled;
                }
                else if ((!activeSettings && activeStatus) || (activeSettings && !activeStatus && _SettingsWorkingValue != null))
                {
                    IconColor = EnabledColor;
                    Opacity = OpacityEnabled;
                }
                else
                {
                    IconColor = DisabledColor;
                    Opacity = OpacityDisabled;
                }
            }
        }

        double _Opacity = 1.0;
        public double Opacity
        {
            get => _Opacity;
            set => SetProperty(ref _Opacity, value);
        }

        /// <summary>
        /// A null list leaves any earlier configuration in place. The colours are kept in the given
        /// order, and the first match wins in CheckStatusColor.
        /// </summary>
        public void SetStatusColor(LibDataType statusList, params StatusColor[] statusColors)
        {

            if (statusList != null)
            {
                _StatusColors = new System.Collections.Generic.List<StatusColor>(statusColors);
                _StatusColorParameter = statusList;
            }
        }

        public LibDataType _StatusColorParameter = null;
        /// <summary>
        /// Reads an ENUM value as a list of bits and uses the colour of the first entry whose Value
        /// indexes a set bit within the list; otherwise it falls back to EnabledColor. With bits
        /// [false, true] and entries for index 0 and index 1, the second colour is used.
        /// </summary>
        void CheckStatusColor()
        {
            if (_StatusColorParameter != null)
                if (_StatusColorParameter.ParameterType == EnumDataTypes.ENUM)
                {
                    List<bool> wsList = new(_StatusColorParameter.GetValue());
                    foreach (var item in _StatusColors)
                        if (wsList.Count > item.Value && wsList[(int)item.Value])
                        {
                            IconColor = item.Color;
                            return;
                        }
                }

            IconColor = EnabledColor;
        }

        private bool _Hide;
        /// <summary>
        /// Setting Hide also sets Visible to the opposite, which is the only way Visible changes.
        /// </summary>
        public bool Hide
        {
            get => _Hide;
            set
            {
                SetProperty(ref _Hide, value);
                Visible = !value;
            }
        }

        bool _Visible = true;
        public bool Visible
        {
            get => _Visible;
            private set
            {
                _Visible = value;
                OnPropertyChanged(nameof(Visible));
            }
        }

        protected LibDataType HideDataType { get; private set; }
        /// <summary>
        /// Explicit interface members expose the protected hide configuration read-only.
        /// </summary>
        LibDataType IParameterViewModel.HideDataType
        {
            get => HideDataType;
        }

        protected LibDataType HideDataType2 { get; private set; }
        LibDataType IParameterViewModel.HideDataType2
        {
            get => HideDataType2;
        }


        protected ushort[] HideValues { get; set; }
        ushort[] IParameterViewModel.HideValues
        {
            get => HideValues;
        }

        protected ushort[] HideValues2 { get; set; }
        ushort[] IParameterViewModel.HideValues2
        {
            get => HideValues2;
        }


        public bool InvertResults { get; set; }
        public bool InvertResults2 { get; set; }
        public OperatorType HideOperatorType { get; set; }
        /// <summary>
        /// Each hide value becomes bytes and then a Kermit-mode CRC-16, which is later compared
        /// with the CRC of the raw current bytes. A match therefore needs the same bytes: an int 5
        /// gives four bytes in machine byte order, while the byte 5 gives one. The checksums are
        /// replaced even when dataType is null; with a data type, the handler is re-attached and
        /// visibility is evaluated at once.
        /// </summary>
        public virtual void SetHideDataType(LibDataType dataType, dynamic hideValues, bool invertResults)
        {
            InvertResults = invertResults;
            Crc16Ccitt crcHex = new(Crc16Mode.CcittKermit);
            List<ushort> checksums = new();
            foreach (var value in hideValues)
            {
                var type = value.GetType();
                // BitConverter.GetBytes has no single-byte overload (for a byte its call is ambiguous
                // at run time), so a byte or sbyte skips it and the branch below makes it a
                // one-element array so the CRC matches a one-byte device value.
                var bytes = type == typeof(byte) || type == typeof(sbyte) ? null : BitConverter.GetBytes(value);
                if (type == typeof(byte) || type == typeof(sbyte))
                {
                    bytes = Array.CreateInstance(type, 1);
                    bytes[0] = value;
                }
                var checksum = crcHex.ComputeChecksum(bytes);
                checksums.Add(checksum);
            }

            HideValues = checksums.ToArray();

            if (dataType != null)
            {
                HideDataType = dataType;
                HideDataType.PropertyChanged -= DataType_PropertyChanged;
                HideDataType.PropertyChanged += DataType_PropertyChanged;
                _SetHide(new PropertyChangedEventArgs("Value"));
            }
        }

        /// <summary>
        /// Same as SetHideDataType for the second source, whose result is combined with the first
        /// through HideOperatorType.
        /// </summary>
        public virtual void SetHideDataType2(LibDataType dataType, dynamic hideValues, bool invertResults)
        {
            InvertResults2 = invertResults;
            Crc16Ccitt crcHex = new(Crc16Mode.CcittKermit);
            List<ushort> checksums = new();
            foreach (var value in hideValues)
            {
                var type = value.GetType();
                var bytes = type == typeof(byte) || type == typeof(sbyte) ? null : BitConverter.GetBytes(value);
                if (type == typeof(byte) || type == typeof(sbyte))
                {
                    bytes = Array.CreateInstance(type, 1);
                    bytes[0] = value;
                }
                var checksum = crcHex.ComputeChecksum(bytes);
                checksums.Add(checksum);
            }

            HideValues2 = checksums.ToArray();

            if (dataType != null)
            {
                HideDataType2 = dataType;
                HideDataType2.PropertyChanged -= DataType_PropertyChanged;
                HideDataType2.PropertyChanged += DataType_PropertyChanged;
                _SetHide(new PropertyChangedEventArgs("Value"));
            }
        }

        /// <summary>
        /// Returns early when the first source has no value and acts only on "Value" notifications.
        /// With a second source, Hide changes only when that source also has a value and the
        /// operator is And or Or; otherwise it keeps its previous state.
        /// </summary>
        void _SetHide(PropertyChangedEventArgs e)
        {
            var currentValue = HideDataType?.Value;

            if (currentValue == null) return;

            if (e.PropertyName == "Value")
            {
                bool hidden = _IsHidden(HideDataType, currentValue, HideValues, InvertResults);

                if (HideDataType2 != null)
                {
                    var currentValue2 = HideDataType2?.Value;
                    if (currentValue2 != null)
                    {
                        bool hidden2 = _IsHidden(HideDataType2, currentValue2, HideValues2, InvertResults2);
                        switch (HideOperatorType)
                        {
                            case OperatorType.And:
                                Hide = hidden && hidden2;
                                break;
                            case OperatorType.Or:
                                Hide = hidden || hidden2;
                                break;
                        }
                    }
                }
                else
                {
                    Hide = hidden;
                }
            }
        }

        /// <summary>
        /// Hides when the CRC of currentValue equals any stored checksum, then applies the
        /// inversion. For example, with one stored CRC of [0x01] and current bytes [0x01], the
        /// result is true, or false when invertResult is set. A null list returns false and skips
        /// the inversion.
        /// </summary>
        public bool _IsHidden(LibDataType property, byte[] currentValue, ushort[] hideValues, bool invertResult)
        {
            Crc16Ccitt crcHex = new(Crc16Mode.CcittKermit);
            var crc = crcHex.ComputeChecksum(currentValue);

            if (hideValues != null)
            {
                bool hide = false;
                foreach (var value in hideValues)
                {
                    try
                    {
                        if (crc.Equals(value))
                            hide = true;
                    }
                    catch
                    {
                        hide = false;
                    }
                }
                if (invertResult)
                {
                    hide = !hide;
                }

                return hide;
            }
            return false;
        }
    }
}
