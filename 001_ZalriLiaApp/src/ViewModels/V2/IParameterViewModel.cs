/*
 * Contract for a view model that shows one device parameter. SetDevice and SetParameter choose the
 * device, the parameter name and the topic, and Description, ToolTip, UM and the formatted values
 * present it. The index setters and SetStatusColor tie status, enabling and alarm state to the
 * parameter. The color and opacity pairs style the enabled and disabled states, and two hide
 * conditions decide visibility.
 */
using ZalriLia.App.Views.CView.Settings.Controls;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;
using System.Net.Sockets;

namespace ZalriLia.App.ViewModels.V2
{
    public interface IParameterViewModel
    {
        Devices.ID4Device ID4Device { get; set; }

        string Description { get; set; }

        string ToolTip { get; set; }

        string UM { get; set; }

        string ParameterName { get; set; }

        LibDataType DataType { get; set; }

        string FormattedValue { get; }

        string FormattedValueWithUM { get; }

        string GetUm();

        void SetDevice(Devices.ID4Device device);

        /// <summary>
        /// The topic defaults to Diagnostic when omitted.
        /// </summary>
        void SetParameter(string parameterName, EnumMqttDefaultTopics topic = EnumMqttDefaultTopics.Diagnostic);

        /// <summary>
        /// Takes any number of indexes, including none.
        /// </summary>
        void SetWarningStatusIdx(params int[] idx);

        /// <summary>
        /// Set the indexes of the devices visible in Diagnostic/System
        /// </summary>
        void SetEnableStatusIdx(int idx);

        void SetEnableStatusIdx(int idx, LibDataType workingValue, bool valuesEnable, params object[] enablingValues);

        void SetAlarmIdx(byte idx);

        Xamarin.Forms.Color EnabledColor { get; set; }

        Xamarin.Forms.Color DisabledColor { get; set; }

        void SetStatusColor(LibDataType statusList, params Models.Devices.StatusColor[] statusColors);
        double OpacityEnabled { get; set; }

        double OpacityDisabled { get; set; }

        /// <summary>
        /// Return the visibility of component
        /// </summary>
        bool Visible { get; }

        /// <summary>
        /// Return the state of the component 
        /// </summary>
        bool Hide { get; set; }

        bool InvertResults { get; set; }

        bool InvertResults2 { get; set; }

        LibDataType HideDataType { get; }

        LibDataType HideDataType2 { get; }

        ushort[] HideValues { get; }

        ushort[] HideValues2 { get; }

        /// <summary>
        /// Two independent hide conditions, each with its own data type, values and inversion flag;
        /// the values are passed in as object and exposed as ushort arrays.
        /// </summary>
        void SetHideDataType(LibDataType dataType, object hideValues, bool invertResults);
        void SetHideDataType2(LibDataType dataType, object hideValues, bool invertResults);
    }
}
