/*
 * Shows which program a pump device is running. The constructor fetches the device's mode and
 * selected-program data types and routes both to one handler. It fills Programs with one manual
 * entry and four automatic ones, each named from its own program topic. On each change, the
 * handler reconciles the program index with the mode, moves a name listener to the chosen program,
 * and copies its ID and name into ProgramId and ProgramName.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using ZalriLia.App.Models.Devices;
using ZalriLia.App.Resx;
using ZalriLia.App.ViewModels.Devices;
using ZalriLia.Lib;
using ZalriLia.Lib.Models;
using ZalriLia.Lib.Models.MasterData;

namespace ZalriLia.App.ViewModels.V2
{
    public class ComboBoxPumpsViewModel : ID4BaseModel
    {
        #region Propriedades

        public ID4Device ID4Device { get; set; }

        /// <summary>
        /// Order matters: SelectedProgram is used directly as a position in this list, so entry 0
        /// is the manual program and entries 1 to 4 are the automatic ones.
        /// </summary>
        public ObservableCollection<ZalriLia.App.Models.Devices.Program> Programs { get; set; }

        #region string ProgramId

        private string _ProgramId;

        public string ProgramId
        {
            get => _ProgramId;
            set => SetProperty(ref _ProgramId, value);
        }

        #endregion string ProgramId

        #region string ProgramName

        private string _ProgramName;

        public string ProgramName
        {
            get => _ProgramName;
            set => SetProperty(ref _ProgramName, value);
        }

        #endregion string ProgramName

        #region LibDataType DVCSelectedProgram

        private LibDataType _DVCSelectedProgram;

        #endregion LibDataType DVCSelectedProgram

        #region LibDataType _DCVCurrentMode

        private LibDataType _DVCCurrentMode;

        #endregion LibDataType _DCVCurrentMode

        #region int SelectedProgram

        private int _SelectedProgram;

        public int SelectedProgram
        {
            get => _SelectedProgram;
            set => SetProperty(ref _SelectedProgram, value);
        }

        #endregion int SelectedProgram

        #region byte _Mode

        private byte _Mode;

        public byte Mode
        {
            get => _Mode;
            set => SetProperty(ref _Mode, value);
        }

        #endregion byte _Mode

        #endregion Propriedades

        #region Construtores

        public ComboBoxPumpsViewModel(ID4Device device)
        {
            ID4Device = device;
            Programs = new ObservableCollection<Models.Devices.Program>();

            _DVCSelectedProgram = device.GetDataType("idxProgram");
            _DVCCurrentMode = device.GetDataType("mode");

            _DVCCurrentMode.PropertyChanged += _DVCCurrentMode_PropertyChanged;
            _DVCSelectedProgram.PropertyChanged += _DVCCurrentMode_PropertyChanged;

            // -1 marks that no program's name listener is attached yet, so the first change skips
            // the detach step.
            SelectedProgram = -1;

            Programs.Add(new ZalriLia.App.Models.Devices.Program() { ID = "M1", ProgramType = device.GetDataType("programName", EnumMqttDefaultTopics.programs) });//Manual
            Programs.Add(new ZalriLia.App.Models.Devices.Program() { ID = "A1", ProgramType = device.GetDataType("programName", EnumMqttDefaultTopics.programs1) });//Program 1
            Programs.Add(new ZalriLia.App.Models.Devices.Program() { ID = "A2", ProgramType = device.GetDataType("programName", EnumMqttDefaultTopics.programs2) });//Program 2
            Programs.Add(new ZalriLia.App.Models.Devices.Program() { ID = "A3", ProgramType = device.GetDataType("programName", EnumMqttDefaultTopics.programs3) });//Program 3
            Programs.Add(new ZalriLia.App.Models.Devices.Program() { ID = "A4", ProgramType = device.GetDataType("programName", EnumMqttDefaultTopics.programs4) });//Program 4
        }

        #endregion Construtores

        #region Métodos

        private void _DVCCurrentMode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Mode = _DVCCurrentMode.GetValue();
            if (SelectedProgram > -1)
            {
                // Detaching from the previously chosen program stops its later name changes from
                // overwriting the description of the new selection.
                Programs[SelectedProgram].ProgramType.PropertyChanged -= ProgramType_PropertyChanged;
            }
            SelectedProgram = _DVCSelectedProgram.GetValue();

            // Mode overrides the stored index. In mode 170, index 0 becomes 1, so automatic mode
            // never shows the manual entry; in mode 85, any index above 0 becomes 0. For example,
            // mode 85 with index 3 yields program "M1".
            if (Mode == 170 && SelectedProgram == 0)
            {
                SelectedProgram = 1;
            }
            if (Mode == 85 && SelectedProgram > 0)
            {
                SelectedProgram = 0;
            }

            // Listening to the chosen program's name data type keeps ProgramName current when only
            // the name changes, with no change to the mode or index.
            Programs[SelectedProgram].ProgramType.PropertyChanged += ProgramType_PropertyChanged;
            _SetCurrentProgramDescription();
        }

        private void _SetCurrentProgramDescription()
        {
            ProgramName = Programs[SelectedProgram].ProgramName;
            ProgramId = Programs[SelectedProgram].ID;
        }

        private void ProgramType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _SetCurrentProgramDescription();
        }

        #endregion Métodos
    }
}
