using ZalriLia.App.Views.CView.V2.Settings;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.MasterData;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ZalriLia.App.ViewModels.Devices.Settings
{
    /// <summary>
    /// Get/Property interface for the all mqtt comunications between devices and main viewmodel
    /// </summary>
    public interface IBaseInputModel : IDisposable
    {
        /// <summary>
        /// When true, a change is sent to the device at once instead of waiting for an explicit
        /// send.
        /// </summary>
        bool ImmediateSendToDevice { get; set; }

        Task SendDataToDeviceAsync();

        /// <summary>
        /// Raised while the data is being sent so the page can show progress or react.
        /// </summary>
        event EventHandler<OnSendingDataEventArgs> OnSendingDataEvent;

        OperatorType HideOperatorType { get; set; }
        
        LibDataType DataType { get; }

        /// <summary>
        /// Optional parameters whose live values replace the fixed minimum and maximum.
        /// </summary>
        LibDataType MinDataType { get; set; }

        LibDataType MaxDataType { get; set; }

        LibDataType SettingDataType { get; }

        ICommand ResetCommand { get; }

        bool LineVisible { get; set; }

        /// <summary>
        /// Index in payloads structure file
        /// </summary>
        int Idx { get; set; }

        /// <summary>
        /// Setting value
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Return the visibility of component
        /// </summary>
        bool Visible { get; }

        /// <summary>
        /// Return the state of the component 
        /// </summary>
        bool Hide { get; set; }

        /// <summary>
        /// Returns the value encoded as the bytes expected by the device payload.
        /// </summary>
        byte[] GetDataTypeValue();

        /// <summary>
        /// Returns the setting maximum value 
        /// </summary>
        double MaxValue { get; }

        /// <summary>
        /// Returns the setting minimum value
        /// </summary>
        double MinValue { get; }

        double DefaultValue { get; }

        /// <summary>
        /// True when Value differs from what the device last reported. CheckChanges recomputes it.
        /// </summary>
        bool ValueChanged { get; }
                
        void Refresh();

        void CheckChanges();

        void Show();

        /// <summary>
        /// Hides the component when dataType holds one of hideValues. invertResults reverses the
        /// test. The second condition is combined through HideOperatorType.
        /// </summary>
        void SetHideDataType(LibDataType dataType, object hideValues, bool invertResults);

        void SetHideDataType2(LibDataType dataType, object hideValues, bool invertResults);

        /// <summary>
        /// Binds the component to its parameter in the given payload structure. Call it before
        /// reading Value.
        /// </summary>
        void SetCurrentDataType(LibDataType dataType, LibMqttDataFromDevice structure);

        void SetCurrentSettingDataType(LibDataType dataType, LibMqttDataFromDevice structure);

        bool InvertResults { get; set; }

        bool InvertResults2 { get; set; }

        LibDataType HideDataType { get; }

        LibDataType HideDataType2 { get; }

        ushort[] HideValues { get; }

        ushort[] HideValues2 { get; }

        /// <summary>
        /// Returns True if the comonent is enabled
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// Title to show in the baseinput.  
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Lower when the component is disabled so it looks greyed out.
        /// </summary>
        double Opacity { get; }
    }
}
