/*
 * Tracks an irrigation machine's operating mode. The constructor subscribes to the device's mode
 * data type, and each change copies the raw value into Mode and maps it to a short ID and a
 * localized name for display.
 */
using ZalriLia.App.Models.Devices;
using ZalriLia.App.Resx;
using ZalriLia.Lib;
using ZalriLia.Lib.Models;
using ZalriLia.Lib.Models.MasterData;
using ZalriLia.Lib.Models.MasterData.Customers;
using Newtonsoft.Json.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using ZalriLia.App.ViewModels.Devices;

namespace ZalriLia.App.ViewModels.V2
{
    public class ComboBoxIrrigationMachinesViewModel : ID4BaseModel
    {
        #region Propriedades

        public ID4Device ID4Device { get; set; }
        public ObservableCollection<ZalriLia.App.Models.Devices.Program> Programs { get; set; }

        #region string ModeId
        private string _ModeId;
        public string ModeId
        {
            get => _ModeId;
            set => SetProperty(ref _ModeId, value);
        }
        #endregion

        #region string ModeName
        private string _ModeName;
        public string ModeName
        {
            get => _ModeName;
            set => SetProperty(ref _ModeName, value);
        }
        #endregion

        #region LibDataType _DCVCurrentMode
        /// <summary>
        /// Kept so the change handler can read the mode's current value.
        /// </summary>
        private LibDataType _DVCCurrentMode;
        #endregion

        #region byte _Mode
        private byte _Mode;
        public byte Mode
        {
            get => _Mode;
            set => SetProperty(ref _Mode, value);
        }
        #endregion

        #endregion Propriedades

        #region Construtores

        public ComboBoxIrrigationMachinesViewModel(ID4Device device)
        {
            ID4Device = device;
            Programs = new ObservableCollection<Models.Devices.Program>();

            _DVCCurrentMode = device.GetDataType("mode");
            // Removing the handler before adding it keeps this instance registered no more than
            // once on the mode data type.
            _DVCCurrentMode.PropertyChanged -= _DVCCurrentMode_PropertyChanged;
            _DVCCurrentMode.PropertyChanged += _DVCCurrentMode_PropertyChanged;
        }

        private void _DVCCurrentMode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only two raw codes are recognised: 170 gives "A" with the automatic label, and 85
            // gives "M" with the manual label. Any other value updates Mode but leaves ModeId and
            // ModeName as they were.
            Mode = _DVCCurrentMode.GetValue();
            if (Mode == 170)
            {
                ModeId = "A";
                ModeName = AppResources.lblAutomatic;
            }
            if (Mode == 85)
            {
                ModeId = "M";
                ModeName = AppResources.lblManual;
            }

        }
        #endregion
    }
}
