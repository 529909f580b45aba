/*
 * Presents a byte setting as a list of named choices. The constructor builds one entry per allowed
 * value of the data type, labels it with the upper-cased translation for the given firmware, and
 * selects the entry that matches the current value. OnValuechanged repeats the match whenever the
 * value changes. TextValue exposes the label of the selected entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.App.ViewModels.Devices.Settings
{
    /// <summary>
    /// Pairs a raw setting value with its display label; NumericViewModel builds the same pairs for
    /// its list pickers.
    /// </summary>
    public class ComboBoxItemView
    {
        public byte ItemValue
        {
            get;
            set;
        }

        public String ItemName
        {
            get; set;
        }
    }



    public class ComboBoxViewModel : AbBaseInputModel<byte>
    {
        private ComboBoxItemView _SelectedItem;
        public ComboBoxItemView SelectedItem
        {
            get { return _SelectedItem; }
            set
            {
                SetProperty(ref _SelectedItem, value);                
                // TextValue has no setter and is computed from SelectedItem, so its change has to
                // be raised here or bound labels keep the old text.
                OnPropertyChanged(nameof(TextValue));
            }
        }

        public String TextValue { get { return SelectedItem?.ItemName; } }

        /// <summary>
        /// Selects the entry whose value equals the raw value, as the constructor does; if none
        /// matches, SelectedItem becomes null.
        /// </summary>
        protected override void OnValuechanged()
        {
            base.OnValuechanged();
            // Read as dynamic so that the comparison with the byte ItemValue works for whatever
            // numeric type GetValue returns.
            dynamic value = DataType.GetValue();
            SelectedItem = AllowedValues.FirstOrDefault(item => item.ItemValue == value);
            OnPropertyChanged(nameof(TextValue));
        }

        public ObservableCollection<ComboBoxItemView> AllowedValues
        {
            get;
            set;
        } = new ObservableCollection<ComboBoxItemView>();


        public ComboBoxViewModel(LibDataType dataType, EnumMqttDefaultTopics obj, byte firmware, LibMqttDataFromDevice structure) : base(dataType, obj, firmware, structure)
        {
            dynamic value = dataType.GetValue();

            foreach (IDataValue item in dataType.AllowedValuesList)
            {
                // ItemName is null when the item has no translation for this firmware, because of
                // the null-conditional chain.
                ComboBoxItemView comboBoxItem = new ComboBoxItemView
                {
                    ItemName = item.GetCurrentTranslation(firmware)?.TranslationText?.ToUpper(),
                    ItemValue = item.GetValue()
                };
                AllowedValues.Add(comboBoxItem);

                if (DataType.Name == "P02")
                    Console.WriteLine();
                dynamic itemValue = item.GetValue();
                if (value == itemValue)
                    SelectedItem = comboBoxItem;
            }
            OnPropertyChanged(nameof(AllowedValues));
        }
    }
}
