using ZalriLia.Lib.Models.MasterData;
using SkiaSharp;
using Syncfusion.SfPicker.XForms;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalriLia.App.ViewModels.Devices.Settings
{
    /// <summary>
    /// How the two hide conditions combine: with And both must match, with Or either one.
    /// </summary>
    public enum OperatorType
    {
        And,
        Or,
    }

    /// <summary>
    /// Contains all the properties useful to the INumericView/NumericView components
    /// </summary>
    public interface INumericViewModel : IBaseInputModel, System.IDisposable, IAppViewModel
    {
        /// <summary>
        /// True when the value labels come from SetDynamicDescriptions instead of fixed texts.
        /// </summary>
        bool HasDynamicDescriptions { get; }

        bool IsDisabled { get; set; }

        string FormatString { get; }

        /// <summary>
        /// Picker columns used by this value out of TotalColumns. D0 to D5 hold the texts for up to
        /// six columns.
        /// </summary>
        int NumberOfColumns { get; }

        int TotalColumns { get; }

        void ResetMinMax();

        void Initialize();

        bool IsInitialized { get; }

        string Um { get; }

        /// <summary>
        /// Returns True if the component has a combobox shape 
        /// </summary>
        bool IsComboBox { get; }

        ObservableCollection<object> Values { get; set; }
        ObservableCollection<string> D0 { get; set; }
        ObservableCollection<string> D1 { get; set; }
        ObservableCollection<string> D2 { get; set; }
        ObservableCollection<string> D3 { get; set; }
        ObservableCollection<string> D4 { get; set; }
        ObservableCollection<string> D5 { get; set; }

        /// <summary>
        /// The picker selection, one entry per column.
        /// </summary>
        Collection<object> SelectedItem { get; set; }

        /// <summary>
        /// Returns the number of floating point 
        /// </summary>
        int Decimals { get; }

        /// <summary>
        /// Returns the max value useful to determine the number of digits of a numeric component
        /// </summary>
        byte MaxT1 { get; }

        string FormattedMaxValue { get; }

        string FormattedMinValue { get; }

        string ValueToShow { get; }

        /// <summary>
        /// The value as text in the form edited by the picker.
        /// </summary>
        string Numeric2DataValue { get; set; }

        double DataValue { get; set; }

        /// <summary>
        /// Converts a value into the picker selection. error is set when the value cannot be
        /// represented.
        /// </summary>
        Collection<object> GetPickerValue(object value, out bool error);

        Collection<object> GetSelectedItem(string digits, out bool error);

        void RefreshLabels();

        void SetInitialValue(object value);

        void SetValueFromPicker(object value);

        /// <summary>
        /// Checks the current value against MinValue and MaxValue before it is sent.
        /// </summary>
        bool ValidateValue();

        void SetDynamicDescriptions(Dictionary<byte, LibDataType> values);
    }
}
