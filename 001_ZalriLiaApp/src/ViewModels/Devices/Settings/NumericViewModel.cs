/*
 * Edits a numeric device setting through picker columns, working in one of three modes: digit
 * columns, a single list (combo box or dynamic descriptions) or minutes:seconds. Initialize fills
 * Values with the column collections D0 to D5 and a separator. GetSelectedItem turns a value
 * string into one entry per column. SetValueFromPicker joins the chosen entries and passes them
 * through the Numeric2DataValue setter into DataValue, which clamps the number and writes it back
 * to _Value through SetMainValue. _value2idx is shared between GetObservable and
 * Numeric2DataValue, so it always reflects the most recent GetObservable call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.App.ViewModels.Devices.Settings
{
    public class NumericViewModel<T> : AbBaseInputModel<T>, ZalriLia.App.ViewModels.Devices.Settings.INumericViewModel
    {
        /// <summary>
        /// The entries currently chosen, one per item in Values, separators included.
        /// </summary>
        private Collection<Object> _SelectedItem;
        /// <summary>
        /// While true, the DataValue setter skips its own change notification and its second
        /// SetMainValue call; only the Numeric2DataValue setter sets it.
        /// </summary>
        public Boolean isBusy = false;
        /// <summary>
        /// Backing number for DataValue, in the setting's own unit and clamped to
        /// MinValue..MaxValue by the DataValue setter.
        /// </summary>
        private Double _DataValue;

        /// <summary>
        /// True only when the dictionary exists and holds at least one entry, which is the same
        /// condition that switches the other members into description mode.
        /// </summary>
        public Boolean HasDynamicDescriptions
        {
            get
            {
                return _DynamicDescriptions != null && _DynamicDescriptions.Count > 0;
            }
        }

        /// <summary>
        /// Switches to description mode and replaces all columns with a single column D0 that lists
        /// the indexes MinValue to MaxValue with their descriptions. With an empty dictionary,
        /// GetObservable falls back to plain numbers for that range.
        /// </summary>
        public void SetDynamicDescriptions(Dictionary<byte, LibDataType> values)
        {
            _DynamicDescriptions = values;
            Values.Clear();
            NumberOfColumns = 1;

            byte min = (byte)MinValue;
            byte max = (byte)MaxValue;

            D0 = GetObservable(min, max);
            Values.Add(D0);
        }

        //Readonly if bypass is active
        public Boolean IsDisabled { get; set; }

        /// <summary>
        /// Builds a format with Decimals zeros after the point, for example "{0:0.00}" when
        /// Decimals is 2.
        /// </summary>
        public String FormatString
        {
            get
            {
                return "{0:0." + String.Empty.PadLeft(Decimals, '0') + "}";
            }
        }

        /// <summary>
        /// Count of digit or list columns; separator items in Values are not counted.
        /// </summary>
        public int NumberOfColumns { get; private set; }

        /// <summary>
        /// Adds one slot for the "." or ":" separator. Three digit columns with one decimal give 4,
        /// the length of a value such as "25.5".
        /// </summary>
        public int TotalColumns
        {
            get
            {
                Int32 number = NumberOfColumns;

                if (Decimals > 0 || IsTimeManager)
                    number++;

                return number;
            }
        }

        /// <summary>
        /// D0 to D5 each hold one picker column. Initialize finds them by name through reflection,
        /// so the names must stay "D" followed by the column index.
        /// </summary>
        public ObservableCollection<String> D0
        {
            get;
            set;
        }

        public ObservableCollection<String> D1
        {
            get;
            set;
        }

        public ObservableCollection<String> D2
        {
            get;
            set;
        }

        public ObservableCollection<String> D3
        {
            get;
            set;
        }

        public ObservableCollection<String> D4
        {
            get;
            set;
        }

        public ObservableCollection<String> D5
        {
            get;
            set;
        }

        /// <summary>
        /// One shared collection holding the separator character; the same instance is inserted
        /// into Values between columns.
        /// </summary>
        internal ObservableCollection<String> Splitter
        {
            get;
            set;
        }

        protected override void IsDisposing()
        {
            base.IsDisposing();
        }

        public Collection<Object> SelectedItem
        {
            get { return _SelectedItem; }
            set { _SelectedItem = value; }
        }

        /// <summary>
        /// Time mode always uses two places (seconds shown as hundredths). Otherwise the rate
        /// decides: 0.01 gives 2, 10 gives 1, 250 gives 2, and 1 or anything at or above 1000 gives
        /// 0.
        /// </summary>
        public Int32 Decimals
        {
            get
            {
                if (IsTimeManager)
                    return 2;

                switch (DataType.ConvertionRate)
                {
                    case 0.001:
                        return 3;
                    case 0.01:
                        return 2;
                    case 0.1:
                        return 1;

                }
                //On some cases convertion rate is the contrary
                if (DataType.ConvertionRate > 1 && DataType.ConvertionRate < 100)
                    return 1;
                if (DataType.ConvertionRate >= 100 && DataType.ConvertionRate < 1000)
                    return 2;
                return 0;
            }
        }

        /// <summary>
        /// Maps a raw value to a data type whose value serves as that index's description. A
        /// non-empty dictionary puts the model in description mode.
        /// </summary>
        Dictionary<byte, LibDataType> _DynamicDescriptions
        {
            get;
            set;
        } = new Dictionary<byte, LibDataType>();

        /// <summary>
        /// Ordered items for the picker view: each column collection plus the Splitter wherever a
        /// separator belongs.
        /// </summary>
        public ObservableCollection<Object> Values
        {
            get;
            set;
        } = new ObservableCollection<Object>();


        public NumericViewModel()
        {
        }

        /// <summary>
        /// With initializeComponent false, the caller has to call Initialize before the columns
        /// exist; IsInitialized stays false until then.
        /// </summary>
        public NumericViewModel(LibDataType dataType, EnumMqttDefaultTopics obj, byte firmware, LibMqttDataFromDevice structure, Boolean initializeComponent = true) : base(dataType, obj, firmware, structure)
        {
            if (initializeComponent)
                Initialize();
        }

        //Need update the MinMax but without al logic that includes the AbBaseInputModel
        public void ResetMinMax()
        {
            // Every D property is cleared so that columns left over from a wider previous range do
            // not survive, because Initialize only assigns the columns it needs.
            Values = null;
            NumberOfColumns = 0;
            D5 = D4 = D3 = D2 = D1 = D0 = null;
            Initialize();
        }

        public Boolean IsInitialized { get; protected set; }
        /// <summary>
        /// Builds the columns for whichever mode applies, from MinValue, MaxValue and Decimals. Any
        /// exception leaves IsInitialized false, and Values may then hold only some of the columns.
        /// </summary>
        public void Initialize()
        {
            try
            {
                Splitter = new ObservableCollection<string>();
                Values = new ObservableCollection<Object>();
                if (!IsTimeManager && !IsComboBox && _DynamicDescriptions.Count == 0)
                {
                    // Gives the maximum's digits without the point. MaxValue 25.5 with one decimal
                    // formats to "25.5", which becomes "255", so there are three columns.
                    String maxValue = String.Format(new CultureInfo("en-us"), FormatString, MaxValue).Replace(".", String.Empty);
                    // Capped at six below because only the properties D0 to D5 exist; a seventh
                    // lookup by name would find no property.
                    NumberOfColumns = maxValue.Length;

                    //Special case
                    if (NumberOfColumns > 6)
                        NumberOfColumns = 6;

                    // MinValue is left-padded with zeros to the same width so its first digit
                    // lines up with the first column; the columns hold no sign, so a negative
                    // MinValue counts as 0.
                    String minValue = String.Format(new CultureInfo("en-us"), FormatString, Math.Max(MinValue, 0)).Replace(".", String.Empty).PadLeft(NumberOfColumns, '0');

                    Byte[] minValues = new Byte[6];
                    Byte[] maxValues = new Byte[6];

                    // With a single column its range is MinValue..MaxValue itself; for example a
                    // MaxValue of 7 gives 0..7.
                    if (NumberOfColumns == 1)
                    {
                        minValues[0] = (byte)Math.Max(MinValue, 0);
                        maxValues[0] = (byte)MaxValue;
                    }
                    else
                    {
                        // Only the first column is narrowed, to the leading digits of min and max;
                        // the rest run 0 to 9. With "000" and "255" the columns are 0..2, 0..9 and
                        // 0..9.
                        for (int i = 0; i < NumberOfColumns; i++)
                        {
                            if (i == 0 && NumberOfColumns > 1)
                            {
                                Byte min = Convert.ToByte($"{minValue[0]}");
                                Byte max = Convert.ToByte($"{maxValue[0]}");

                                minValues[i] = min;
                                maxValues[i] = max;

                            }
                            else
                            {
                                minValues[i] = 0;
                                maxValues[i] = 9;
                            }
                        }
                    }

                    // Each column is stored in the property D{i} and also appended to Values, so
                    // both stay the same collection instance.
                    for (Byte i = 0; i < NumberOfColumns; i++)
                    {
                        System.Reflection.PropertyInfo pi = this.GetType().GetProperty($"D{i}");
                        ObservableCollection<String> observableCollection = GetObservable(minValues[i], maxValues[i]);
                        pi.SetValue(this, observableCollection);
                        Values.Add(pi.GetValue(this));

                        // Puts the point after the last integer column. With three columns and one
                        // decimal it follows column 1, giving D0, D1, ".", D2.
                        if (Decimals > 0 && i == NumberOfColumns - Decimals - 1)
                        {
                            Splitter.Add(".");
                            Values.Add(Splitter);
                        }
                    }
                }

                // Description mode: one column of "index, description" labels covering MinValue to
                // MaxValue, both truncated to byte.
                if (_DynamicDescriptions.Count > 0)
                {
                    NumberOfColumns = 1;

                    byte min = (byte)MinValue;
                    byte max = (byte)MaxValue;

                    D0 = GetObservable(min, max);
                    Values.Add(D0);
                }

                // Combo box mode: one column of translated names in AllowedValuesList order.
                if (IsComboBox)
                {
                    NumberOfColumns = 1;
                    D0 = GetObservable();
                    Values.Add(D0);
                }

                // Time mode: D1 holds the minutes from 0 to MaxT1, then ":", then D2 holds
                // two-digit seconds from "00" to "59". D0 is not used.
                if (IsTimeManager)
                {
                    NumberOfColumns = 2;
                    D1 = GetObservable(0, MaxT1);
                    Splitter.Add(":");
                    D2 = GetObservable(0, 59, true);

                    Values.Add(D1);
                    Values.Add(Splitter);
                    Values.Add(D2);
                }
                IsInitialized = true;
            }
            catch
            {
                IsInitialized = false;
            }
        }


        /// <summary>
        /// Hours cannot pass more of 255
        /// </summary>
        public Byte MaxT1
        {
            // MaxValue in seconds divided by 60, truncated and capped at 255. For example 600
            // gives 10; outside time mode the result is 0.
            get
            {
                if (IsTimeManager)
                {
                    Int32 minutes = (Int32)(MaxValue / 60);
                    if (minutes > byte.MaxValue)
                        minutes = byte.MaxValue;
                    return (Byte)minutes;
                }


                return 0;
            }
        }

        /// <summary>
        /// Assign the selected item of the Pickers
        /// </summary>
        /// <param name="value"></param>
        public void SetValueFromPicker(Object value)
        {
            // Joins the chosen entries into one string. Outside the list modes, blanks become
            // zeros, so the padded [" ","7",".","3"] gives "07.3". The Numeric2DataValue setter
            // then parses, clamps and stores it.
            var selectedItem = value as Collection<Object>;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (Object item in selectedItem)
            {
                sb.Append(item);
            }

            string strValue = sb.ToString();
            if (!IsComboBox && _DynamicDescriptions.Count == 0)
                strValue = sb.ToString().Replace(" ", "0");
            Numeric2DataValue = strValue;
        }




        //From a Number, analize value(s) to get the MULTIPLY COLUMNS
        public Collection<Object> GetSelectedItem(String digits, out Boolean error)
        {
            // Produces one entry per column. The list modes return the text as a single entry;
            // digit mode returns one character per slot; time mode returns minutes, ":" and
            // two-digit seconds. The error flag is set when the value had to be clamped, could not
            // be parsed, or an exception occurred.
            Collection<Object> selected = new Collection<Object>();
            error = false;
            try
            {

                if (IsComboBox || _DynamicDescriptions.Count > 0)
                {
                    selected.Add(digits);
                }
                else
                if (!IsTimeManager)
                {
                    for (int i = 0; i < TotalColumns; i++)
                    {
                        selected.Add(0);
                    }

                    // Out-of-range numbers are clamped and flagged as errors. With MaxValue 25.5,
                    // an input of "30" yields the entries for 25.5.
                    if (double.TryParse(digits, System.Globalization.NumberStyles.Any, new CultureInfo("en-us"), out double number))
                    {
                        if (number < MinValue)
                        {
                            number = MinValue;
                            error = true;
                        }

                        if (number > MaxValue)
                        {
                            number = MaxValue;
                            error = true;
                        }

                        digits = String.Format(new CultureInfo("en-us"), FormatString, number);
                        // Left-pads with spaces to the full slot count, so 7.3 in four slots gives
                        // " 7.3" and the entries " ", "7", ".", "3".
                        digits = digits.PadLeft(TotalColumns);

                        Int32 idx = 0;
                        foreach (char item in digits)
                        {
                            selected[idx++] = $"{item}";
                        }
                    }
                    else
                        error = true;
                }
                else// IsTime
                {
                    // Starts as [0, ":", 0]. If either part does not parse as a byte, the 0
                    // placeholders stay.
                    for (int i = 0; i < 3; i++)
                    {
                        selected.Add(0);
                    }

                    selected[1] = ":";

                    // Expects "m:ss". Input without a colon makes parts[1] throw, and the catch
                    // below flags it as an error.
                    String[] parts = digits.Split(':');

                    String strMinutes = parts[0];
                    String strSeconds = parts[1];

                    if (Byte.TryParse(strMinutes, out Byte minutes) && Byte.TryParse(strSeconds, out Byte seconds))
                    {
                        // "5:07" gives 307 seconds. With MaxValue 300 the entries become "5" and
                        // "00" and the error flag is set.
                        Int32 totalSeconds = (minutes * 60) + seconds;

                        if (totalSeconds > MaxValue)
                        {
                            selected[0] = $"{(Int32)MaxValue / 60}";
                            selected[2] = $"{(Int32)MaxValue % 60:00}";
                            error = true;
                        }
                        else
                        if (totalSeconds < MinValue)
                        {
                            selected[0] = $"{(Int32)MinValue / 60}";
                            selected[2] = $"{(Int32)MinValue % 60:00}";
                            error = true;
                        }
                        else
                        {
                            selected[0] = $"{minutes}";
                            selected[2] = $"{seconds:00}";
                        }
                    }
                }
            }
            catch
            {
                error = true;
            }

            return selected;
        }


        /// <summary>
        /// Returns true when the current selection is invalid, that is when re-parsing it needed
        /// clamping or failed.
        /// </summary>
        public Boolean ValidateValue()
        {
            GetPickerValue(SelectedItem, out Boolean error);
            return error;
        }

        /// <summary>
        /// In digit and time modes it rebuilds the string from the entries and re-parses it, so the
        /// result comes back normalised and clamped. The list modes return the input unchanged,
        /// with error false.
        /// </summary>
        public Collection<Object> GetPickerValue(Object value, out bool error)
        {
            error = false;
            if (!IsComboBox && _DynamicDescriptions.Count == 0)
            {
                var selectedItem = value as Collection<Object>;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                foreach (Object item in selectedItem)
                {
                    sb.Append(item);
                }

                string strValue = sb.ToString().Replace(" ", "0");
                return GetSelectedItem(strValue, out error);
            }
            else
                return value as Collection<object>;
        }


        /// <summary>
        /// Labels in picker order, used by Numeric2DataValue to move between a label and its value.
        /// Each GetObservable call replaces it, and digit mode leaves it empty.
        /// </summary>
        List<String> _value2idx = new List<string>();
        /// <summary>
        /// Builds one column's entries. Numbers run from min to max ("00"-style when isT2 is set).
        /// Combo box mode ignores min and max. Description mode labels each index from min to max.
        /// </summary>
        private ObservableCollection<String> GetObservable(Byte min = 0, Byte max = 9, Boolean isT2 = false)
        {
            ObservableCollection<String> observablePicker = new ObservableCollection<String>();
            _value2idx = new List<string>();
            if (!IsComboBox && _DynamicDescriptions.Count == 0)
            {
                for (int i = min; i <= max; i++)
                {
                    // The check comes before each add, so a column never holds more than 301
                    // entries.
                    if (observablePicker.Count > 300)
                        break;
                    if (isT2)
                    {
                        observablePicker.Add($"{i:00}");
                    }
                    else
                        observablePicker.Add($"{i}");
                }
            }
            else if (IsComboBox)
            {
                foreach (IDataValue item in DataType.AllowedValuesList)
                {
                    ComboBoxItemView comboBoxItem = new ComboBoxItemView
                    {
                        ItemName = item.GetCurrentTranslation(Device?.Firmware)?.TranslationText?.ToUpper(),
                        ItemValue = item.GetValue()
                    };
                    _value2idx.Add(comboBoxItem.ItemName);
                    observablePicker.Add(comboBoxItem.ItemName);
                }
            }
            else if (_DynamicDescriptions.Count > 0)
            {
                for (int i = min; i <= max; i++)
                {
                    // Indexes that have no description, or a null one, still get a row labelled
                    // "index, --", which keeps the positions aligned with MinValue + position.
                    if (_DynamicDescriptions.TryGetValue((byte)i, out LibDataType libDataType) && libDataType != null)
                    {
                        ComboBoxItemView comboBoxItem = new ComboBoxItemView
                        {
                            ItemName = $"{i}, {libDataType.GetValue()}",
                            ItemValue = (byte)i
                        };
                        _value2idx.Add(comboBoxItem.ItemName);
                        observablePicker.Add(comboBoxItem.ItemName);
                    }
                    else
                    {
                        ComboBoxItemView comboBoxItem = new ComboBoxItemView
                        {
                            ItemName = $"{i}, --",
                            ItemValue = (byte)i
                        };
                        _value2idx.Add(comboBoxItem.ItemName);
                        observablePicker.Add(comboBoxItem.ItemName);
                    }
                }


            }
            return observablePicker;
        }

        /// <summary>
        /// Reloads the number from DataType and raises change notifications for the properties
        /// derived from it.
        /// </summary>
        protected override void OnValuechanged()
        {
            base.OnValuechanged();
            _DataValue = GetValueToShow();
            OnPropertyChanged(nameof(DataValue));
            OnPropertyChanged(nameof(Numeric2DataValue));
            OnPropertyChanged(nameof(ValueToShow));

        }

        /// <summary>
        /// The source is valueToFormat when given, else _Value when getCurrent is set, else
        /// DataType's value. Time mode turns seconds into minutes plus seconds/100, so 307 becomes
        /// 5.07, and the "{0:0.00}" format with "." replaced by ":" then gives "5:07".
        /// </summary>
        private Double GetValueToShow(Boolean getCurrent = false, Double? valueToFormat = null)
        {
            Double value = (Double)Convert.ChangeType(_Value, typeof(double));

            if (valueToFormat != null)
                value = valueToFormat.Value;
            else
            if (!getCurrent)
                value = DataType.GetValue();

            if (IsTimeManager)
            {
                Double minutes = (Int32)(value / 60);
                Double seconds = (Int32)(value % 60);
                return minutes + seconds / 100;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// After the base stores the value, _DataValue is reloaded from DataType's value rather
        /// than from the argument.
        /// </summary>
        public override void SetInitialValue(T value)
        {
            base.SetInitialValue(value);
            _DataValue = GetValueToShow();
        }


        /// <summary>
        /// Raises change notifications for the two text properties without changing the value.
        /// </summary>
        public void RefreshLabels()
        {
            OnPropertyChanged(nameof(Numeric2DataValue));
            OnPropertyChanged(nameof(ValueToShow));
        }

        /// <summary>
        /// Formats MaxValue as it is shown to the user; in time mode 600 gives "10:00". Trim drops
        /// the trailing space when Um is empty.
        /// </summary>
        public String FormattedMaxValue
        {
            get
            {
                String value = String.Format(new CultureInfo("en-us"), FormatString, GetValueToShow(false, MaxValue));
                if (IsTimeManager)
                    value = value.Replace(".", ":");
                return $"{value} {Um}".Trim();
            }
        }

        public String FormattedMinValue
        {
            get
            {
                String value = String.Format(new CultureInfo("en-us"), FormatString, GetValueToShow(false, MinValue));
                if (IsTimeManager)
                    value = value.Replace(".", ":");
                return $"{value} {Um}".Trim();
            }
        }

        /// <summary>
        /// TrimEnd drops the space left when Um is empty.
        /// </summary>
        public String ValueToShow
        {
            get
            {
                return $"{Numeric2DataValue} {Um}".TrimEnd();
            }
        }

        /// <summary>
        /// Text for the current _Value: the formatted number, or "m:ss" in time mode, replaced by a
        /// label in the list modes.
        /// </summary>
        public String Numeric2DataValue
        {
            get
            {
                var value = String.Format(new CultureInfo("en-us"), FormatString, GetValueToShow(true));

                if (IsTimeManager)
                    value = value.Replace(".", ":");

                // Only values up to 255 are looked up; a value with no allowed entry keeps the
                // formatted number.
                if (IsComboBox && DataValue <= byte.MaxValue)
                {
                    if (DataType.AllowedValuesList.TryGetAllowedValueByValue((byte)DataValue, out LibDataValue libDataValue))
                    {
                        value = libDataValue.GetCurrentTranslation()?.TranslationText?.ToUpper();
                    }
                }

                if (_DynamicDescriptions.Count > 0)
                {
                    // In description mode _value2idx lists the indexes from MinValue on, so a
                    // value's position is the value less MinValue.
                    value = _value2idx[(int)DataValue - (byte)MinValue];
                }
                return value;
            }
            set
            {
                // Null or empty text only re-raises the notification, so a bound entry shows the
                // stored text again.
                if (!String.IsNullOrEmpty(value))
                {
                    if (!IsTimeManager)
                    {
                        if (IsComboBox || _DynamicDescriptions.Values.Count > 0)
                        {
                            // List modes store the label's position in _value2idx, plus MinValue in
                            // description mode; an unknown label falls below MinValue, which the
                            // setter then clamps to MinValue.
                            DataValue = _value2idx.IndexOf(value) + (IsComboBox ? 0 : (byte)MinValue);
                            return;
                        }
                        // Accepts a comma as the decimal separator. The parse allows only digits
                        // and a point, so a sign or thousands separator fails to parse.
                        var valueWoComma = value.Replace(",", ".").Trim();
                        var dataValue = DataValue;
                        // A failed parse re-assigns the current DataValue, which runs the setter
                        // again to re-clamp and refresh the display.
                        if (double.TryParse(valueWoComma, System.Globalization.NumberStyles.AllowDecimalPoint, new CultureInfo("en-us"), out double result))
                        {
                            isBusy = true;
                            DataValue = result;
                            isBusy = false;
                        }
                        else
                            DataValue = dataValue;
                    }
                    else
                    {
                        var dataValue = DataValue;
                        String[] numbers = value.Split(':');
                        // "5:07" becomes 307 seconds; anything other than exactly two integer
                        // parts keeps the current value.
                        if (numbers.Length == 2 && Int32.TryParse(numbers[0], out Int32 minutes) && Int32.TryParse(numbers[1], out Int32 seconds))
                            DataValue = (minutes * 60) + seconds;
                        else
                            DataValue = dataValue;
                    }
                }
                else
                {
                    OnPropertyChanged(nameof(Numeric2DataValue));
                }
            }
        }

        /// <summary>
        /// Clamps to MinValue..MaxValue, pushes the number into _Value, then rebuilds SelectedItem
        /// from the resulting text so the picker columns follow the value.
        /// </summary>
        public Double DataValue
        {
            get { return _DataValue; }
            set
            {
                var oldValue = _DataValue;

                try
                {
                    _DataValue = value;

                    var max = MaxValue;
                    var min = MinValue;

                    // With MaxValue 25.5, assigning 30 stores 25.5.
                    if (value > max)
                        _DataValue = max;

                    if (value < min)
                        _DataValue = min;

                    SetMainValue();
                }
                catch
                {
                    // Restores the previous number when reading the limits or converting to T
                    // throws.
                    _DataValue = oldValue;
                }

                // Skipped while the Numeric2DataValue setter has isBusy set.
                if (!isBusy)
                {
                    OnPropertyChanged(nameof(DataValue));
                    SetMainValue();
                }
                // The returned error flag is ignored here, because the value has already been
                // clamped.
                SelectedItem = GetSelectedItem(Numeric2DataValue, out Boolean error);
                OnPropertyChanged(nameof(Numeric2DataValue));
            }
        }



        private void SetMainValue()
        {
            // For an integer T, Convert.ChangeType rounds to the nearest value with halves going
            // to the even neighbour (7.5 becomes 8, 6.5 becomes 6), and throws OverflowException
            // outside T's range.
            _Value = (T)Convert.ChangeType(_DataValue, typeof(T));
            OnPropertyChanged(nameof(BackgroundSettingColor));
            OnPropertyChanged(nameof(TextSettingColor));
            OnPropertyChanged(nameof(ValueChanged));
        }



        void INumericViewModel.SetInitialValue(object value)
        {

            try
            {

                // Dynamic dispatch binds to SetInitialValue(T) at run time. When the runtime type
                // has no implicit conversion to T, binding throws and default(T) is used instead.
                SetInitialValue((dynamic)value);
            }
            catch
            {
                SetInitialValue(default(T));
            }
        }
    }
}
