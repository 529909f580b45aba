/*
 * View model for one device that keeps its MQTT data structures in a dictionary keyed by the topic
 * enum's byte value and turns incoming payloads into bindable state. Until one of the
 * SetStructuresAsync overloads stores at least one structure, IsInitialized is false and
 * HandlePayloadAsync and ResetRun do nothing. A run payload is written into its structure, then
 * SetRunAsync rebuilds the warning list, Warnings and Status, and SetSignal refreshes the four
 * signal bars and Networking. A simple-setup payload sets the turbine, hydraulic and combined
 * flags. The typed and dynamic GetValue and GetDataType helpers look fields up by name, default to
 * the OBJ_RUN structure, and return a default instead of throwing.
 */
using ZalriLia.App.Helpers;
using ZalriLia.App.Models.Devices;
using ZalriLia.App.ViewModels.Devices.Settings;
using ZalriLia.App.Views.Devices.V2;
using ZalriLia.Lib;
using ZalriLia.Lib.API;
using ZalriLia.Lib.Models.Devices;
using ZalriLia.Lib.Models.MasterData;
using ZalriLia.Lib.Models.Notifications;
using ZalriLia.Lib.Models.Translations;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ZalriLia.App.ViewModels.Devices
{
    public class ID4Device : ID4LightDeviceViewModel, IDevice, IDeviceNotifications
    {
        /// <summary>
        /// True only once a SetStructuresAsync call has stored at least one structure. An empty
        /// array or an empty dictionary leaves it false.
        /// </summary>
        public bool IsInitialized { get { return _Structures.Count > 0; } }


        private string _Networking;
        DateTime _StartDate;
        private bool _IsElectric;
        private double _EngineRpmGenerator;
        private double _EngineRpm;
        private byte[] _RunTime;
        private bool _UnlimintedSupscription;
        private bool _ShowWarningsInfo;
        private bool _Warnings;
        private string _TimeZone;
        private byte? _CategoryId;
        private byte? _ModelTypeId;
        private string _DeviceStatus;
        private byte _Build;
        private byte _Hardware;
        private byte _Platform;
        private byte _DeviceStatusId;
        private string _CurrentIP;

        #region Structures
        /// <summary>
        /// Cleared and refilled from the "warningLight" run field on every run payload in
        /// SetRunAsync.
        /// </summary>
        public ObservableCollection<Warning> WarningsList { get; set; } = new ObservableCollection<Warning>();
        #endregion

        #region Structures
        /// <summary>
        /// Changed only in _UpdateSetupMachine, and only when dynamic input models are registered
        /// and the resolved topic differs from this value.
        /// </summary>
        public EnumMqttDefaultTopics CurrentProgram { get; private set; } = EnumMqttDefaultTopics.UNDEFINED;
        #endregion


        #region Constructor
        /// <summary>
        /// Copies the identity, settings flags, location and subscription dates from the source
        /// device. Connected and Status are reset rather than copied, so a new instance always
        /// starts disconnected with STATUS_UNKNOWN until run data arrives.
        /// </summary>
        public ID4Device(IDevice other) : base(other)
        {
            Serial = other.Serial;
            OwnerFullName = other.OwnerFullName;
            Platform = other.Platform;
            Firmware = other.Firmware;
            Build = other.Build;
            Hardware = other.Hardware;
            IsCombined = other.IsCombined;
            IsTurbine = other.IsTurbine;
            IsHydraulic = other.IsHydraulic;
            Latitude = other.Latitude;
            Longitude = other.Longitude;
            ProgramSettings = other.ProgramSettings;
            PanelSettings = other.PanelSettings;
            AdvancedSettings = other.AdvancedSettings;
            ManufacturerSettings = other.ManufacturerSettings;
            UserSettings = other.UserSettings;
            RunSettings = other.RunSettings;
            StructVersion = other.StructVersion;
            ExpiringDate = other.ExpiringDate;
            StartDate = other.StartDate;
            Networking = other.Networking;
            TimeZone = other.TimeZone;
            DeviceName = other.DeviceName;
            FamilyId = other.FamilyId;
            Group = other.Group;
            Connected = false;
            Status = EnumDeviceStatus.STATUS_UNKNOWN;
            Shared = other.Shared;
            // DeviceStatus has no copy step above, so on a new instance it is empty and is given
            // the localized "disconnected" label.
            if (string.IsNullOrEmpty(DeviceStatus)) { DeviceStatus = Resx.AppResources.lblDisconnected; }
            // Raises StructVersion to at least Ver_11_Uart. A copied value at or above it is kept
            // unchanged.
            if (StructVersion < (byte)Lib.Models.DataStructVersion.Ver_11_Uart) { StructVersion = (byte)Lib.Models.DataStructVersion.Ver_11_Uart; }
        }
        #endregion

        #region CustomEvents
        public event EventHandler GpsRefreshedEvent;
        public void GPSRefreshed()
        {
            GpsRefreshedEvent?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Does nothing if the topic has no structure or the structure has no field with this name.
        /// A null value is stored as given.
        /// </summary>
        public void SetMaxValue(string parameter, int? value, EnumMqttDefaultTopics obj)
        {
            var _struct = GetStructure(obj);
            var _d = _struct?.GetDataType(parameter);
            if (_d != null)
            { _d.MaxValue = value; }
        }
        /// <summary>
        /// Same lookup and silent no-op rules as SetMaxValue, applied to the lower bound.
        /// </summary>
        public void SetMinValue(string parameter, int? value, EnumMqttDefaultTopics obj)
        {
            var _struct = GetStructure(obj);
            var _d = _struct?.GetDataType(parameter);
            if (_d != null)
            { _d.MinValue = value; }
        }

        /// <summary>
        /// Casts the enum to byte to match the dictionary key. Returns null rather than throwing
        /// for an unknown topic.
        /// </summary>
        public LibMqttDataFromDevice GetStructure(EnumMqttDefaultTopics obj)
        {
            if (_Structures.TryGetValue((byte)obj, out var value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Feeds an all-zero buffer of the run structure's own size through the normal payload
        /// path, so warnings, status and signal are recomputed from zeroed fields. The
        /// IsInitialized check alone does not cover a dictionary that holds other topics but no
        /// OBJ_RUN entry.
        /// </summary>
        public async void ResetRun()
        {
            if (IsInitialized)
            {
                await HandlePayloadAsync(EnumMqttDefaultTopics.OBJ_RUN, new byte[_Structures[(byte)EnumMqttDefaultTopics.OBJ_RUN].Size]);
            }
        }
        /// <summary>
        /// Silently ignores payloads for topics without a structure, and all payloads before
        /// structures are set. Any exception thrown while handling is swallowed, so callers never
        /// see a failure.
        /// </summary>
        public async Task HandlePayloadAsync(EnumMqttDefaultTopics obj, byte[] payload)
        {
            if (IsInitialized)
            {
                try
                {
                    if (_Structures.TryGetValue((byte)obj, out var value))
                    {
                        // A null or empty payload is replaced by a zero buffer of the structure's
                        // size, the same form ResetRun sends.
                        if (payload == null || payload.Length == 0) { payload = new byte[value.Size]; }
                        value.GetValue("eventTime");
                        // Runs before the switch, so the handlers below read their fields from the
                        // structure after it has taken this payload.
                        value.SetIncomingBuffer(payload);
                        switch (obj)
                        {
                            case EnumMqttDefaultTopics.OBJ_RUN:
                                // Keeps the raw bytes as well, in addition to the parsed
                                // structure.
                                RunData = payload;
                                await SetRunAsync(value);
                                SetSignal();
                                break;
                            case EnumMqttDefaultTopics.OBJ_SIMPLE_SETUP:
                                // Values 0, 1 and 2 select exactly one of the three machine-type
                                // flags and clear the other two. A null or any other value leaves
                                // all three flags as they were.
                                var type = value.GetValue("typeMachine");
                                if (type != null)
                                {
                                    switch ((byte)type)
                                    {
                                        case 0:
                                            IsTurbine = true;
                                            IsHydraulic = IsCombined = false;
                                            break;
                                        case 1:
                                            IsHydraulic = true;
                                            IsCombined = IsTurbine = false;
                                            break;
                                        case 2:
                                            IsCombined = true;
                                            IsTurbine =  IsHydraulic = false;
                                            break;
                                    }
                                }

                                break;

                        }
                    }
                }
                catch (Exception)
                {

                }
                await Task.CompletedTask;
            }
        }
        /// <summary>
        /// Adopts the caller's dictionary as is, with no copy, then calls Init on every structure.
        /// Unlike the array overload it also calls SetSignal, so the signal bars are set right
        /// after loading. A null argument keeps the current structures.
        /// </summary>
        public async void SetStructuresAsync(System.Collections.Generic.Dictionary<byte, LibMqttDataFromDevice> structures)
        {
            if (structures == null) { return; }
            // IsInitialized follows from this assignment, based on the count of the new
            // dictionary.
            this._Structures = structures;
            foreach (var s in _Structures)
            {
                s.Value.Init();
            }
            await MqttHelper.SubscribeDetails(Serial);
            SetSignal();
        }
        /// <summary>
        /// Builds a fresh dictionary, so on a null argument the old structures stay, but otherwise
        /// they are discarded. Each non-null source is initialized and then cloned, so the stored
        /// instance is a separate object from the caller's.
        /// </summary>
        public async void SetStructuresAsync(LibMqttDataFromDevice[] structures)
        {
            if (structures == null) { return; }
            // From here until the loop adds an entry, IsInitialized is false and incoming payloads
            // are dropped.
            this._Structures = new System.Collections.Generic.Dictionary<byte, LibMqttDataFromDevice>();
            foreach (var s in structures)
            {
                if (s != null)
                {
                    s.Init();
                    try
                    {
                        // When two structures share the same Obj, the first one wins and later
                        // duplicates are skipped. Failures while cloning are swallowed, so that
                        // structure is left out.
                        if (!_Structures.ContainsKey(s.Obj))
                        {
                            LibMqttDataFromDevice d = new LibMqttDataFromDevice();
                            Lib.APIHelper.CloneFrom<LibMqttDataFromDevice, LibMqttDataFromDevice>(d, s);
                            _Structures.Add(s.Obj, d);
                        }
                    }
                    catch 
                    {
                        
                    }
                    
                }
            }
            // Subscribes after the dictionary is filled, so replies arriving over the subscription
            // find their structures.
            await MqttHelper.SubscribeDetails(Serial);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Hashes by DeviceName, and a null name maps to int.MinValue.
        /// </summary>
        public override int GetHashCode()
        {
            if (DeviceName == null) { return int.MinValue; }
            return DeviceName.GetHashCode();
        }

        /// <summary>
        /// Two devices are equal when their Serial values match, and any object that is not an
        /// IDevice compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return (obj as IDevice)?.Serial == this.Serial;
        }


        #endregion


        #region Internal Methods        
        /// <summary>
        /// Looks the field up in the given topic, OBJ_RUN by default. A missing structure, a
        /// missing field or an exception all give null.
        /// </summary>
        internal LibDataType GetDataType(string paramName, EnumMqttDefaultTopics obj = EnumMqttDefaultTopics.OBJ_RUN)
        {
            try
            {
                var _struct = GetStructure(obj);
                if (_struct != null)
                {
                    return _struct.GetDataType(paramName);
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Converts through the underlying type of a nullable T, so
        /// GetValue&lt;byte?&gt;("idxProgram") converts to byte and boxes back. A missing structure
        /// or a failed conversion, which includes a null raw value for a non-nullable T, returns
        /// default(T): 0 for byte and null for byte?.
        /// </summary>
        internal T GetValue<T>(string paramName, EnumMqttDefaultTopics obj = EnumMqttDefaultTopics.OBJ_RUN)
        {
            try
            {
                var _struct = GetStructure(obj);
                if (_struct != null)
                {
                    var _param = _struct.GetValue(paramName);
                    return (T)Convert.ChangeType(_param, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
                }
                return default;
            }
            catch
            {
                return default;
            }
        }

        /// <summary>
        /// Returns the raw value untyped. Unlike the generic form it gives 0, not null or default,
        /// when the structure is missing or the lookup throws.
        /// </summary>
        internal dynamic GetValue(string paramName, EnumMqttDefaultTopics obj = EnumMqttDefaultTopics.OBJ_RUN)
        {
            try
            {
                var _struct = GetStructure(obj);
                if (_struct != null)
                {
                    return _struct.GetValue(paramName);
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        #endregion Internal Methods

        #region RxProperties

        /// <summary>
        /// The four bar colors are set only through reflection in SetSignal, by the names Signal1
        /// to Signal4. Renaming these properties breaks that lookup.
        /// </summary>
        private Color signal1;
        public Color Signal1 { get => signal1; set => SetProperty(ref signal1, value); }
        private Color signal2;
        public Color Signal2 { get => signal2; set => SetProperty(ref signal2, value); }
        private Color signal3;
        public Color Signal3 { get => signal3; set => SetProperty(ref signal3, value); }
        private Color signal4;
        public Color Signal4 { get => signal4; set => SetProperty(ref signal4, value); }
        /// <summary>
        /// Cached on first use by SetSignal and kept across payloads. It is not cleared when the
        /// structures are replaced.
        /// </summary>
        public LibDataType SignalData { get; set; }
        public LibDataType NetworkField { get; set; }
        public bool ShowWarnings { get; set; }

        #endregion RxProperties

        #region ChildMethods

        /// <summary>
        /// In programming, ready and warming, warnings are shown only if WarningsCount is positive.
        /// Running keeps whatever ShowWarnings was before, and every other status hides it. Both
        /// change notifications are raised because ShowWarnings is an auto-property with no
        /// notification of its own.
        /// </summary>
        protected override void CheckInfo(EnumDeviceStatus status)
        {
            switch (status)
            {
                case EnumDeviceStatus.STATUS_PROGRAMMING:
                case EnumDeviceStatus.STATUS_READY:
                case EnumDeviceStatus.STATUS_WARMING:
                    ShowWarnings = (WarningsCount > 0);
                    break;
                case EnumDeviceStatus.STATUS_RUNNING:
                    break;
                default:
                    ShowWarnings = false;
                    break;
            }
            OnPropertyChanged(nameof(ShowWarnings));
            OnPropertyChanged(nameof(WarningsCount));
            // ShowWarningsInfo follows the Warnings flag only in the same three statuses. Running
            // and every other status clear it.
            if (status == EnumDeviceStatus.STATUS_READY
                || status == EnumDeviceStatus.STATUS_PROGRAMMING
                || status == EnumDeviceStatus.STATUS_WARMING)
            { ShowWarningsInfo = this._Warnings; }
            else { ShowWarningsInfo = false; }
        }

        /// <summary>
        /// Bar i is drawn in the main text color when i is at most the "gsmSignal" value, and in
        /// the secondary color otherwise. For example, a value of 2 lights Signal1 and Signal2 and
        /// dims Signal3 and Signal4. A value of 0, or no such field, dims all four bars.
        /// </summary>
        public void SetSignal()
        {
            if (SignalData == null)
            { SignalData = GetDataType("gsmSignal"); }
            if (SignalData != null)
            {
                var _s = SignalData.GetValue();
                for (int i = 1; i <= 4; i++)
                {
                    var _prop = GetType().GetProperty($"Signal{i}");
                    if (_prop != null)
                    {
                        if (i <= _s)
                        {
                            _prop.SetValue(this, Color.FromHex(AppViewModel.MainTextColorHex));
                        }
                        else
                        {
                            _prop.SetValue(this, Color.FromHex(AppViewModel.SecondaryColorHex));
                        }
                    }
                }
            }
            else
            {
                for (int i = 1; i <= 4; i++)
                {
                    GetType().GetProperty($"Signal{i}").SetValue(this, Color.FromHex(AppViewModel.SecondaryColorHex));
                }
            }

            // A positive "Networking" value n is shown as "nG", so 4 becomes "4G". Zero or below
            // gives "--". Without the field, Networking keeps its last value, but the change
            // notification below is still raised.
            if (NetworkField == null)
            { NetworkField = GetDataType("Networking"); }
            if (NetworkField != null)
            {
                var _n = NetworkField.GetValue();
                if (_n > 0)
                {
                    Networking = $"{_n}G";
                }
                else
                {
                    Networking = "--";
                }
            }
            OnPropertyChanged(nameof(Networking));
        }
        #endregion

        #region NoModelAttachedProperties
        /// <summary>
        /// The members written as IDevice.X are explicit interface implementations that give fixed
        /// values. They are visible only when the object is used through IDevice.
        /// </summary>
        EnumDefaultFirmwares IDevice.Model => EnumDefaultFirmwares.UNKNOWN;
        string IDevice.IccId => null;
        /// <summary>
        /// The getter hides the stored text behind "--" when the device is not paired, in stock or
        /// in an unknown status, and also when nothing has been stored yet. Status changes raise no
        /// notification here, so the shown text updates on the next SetSignal call.
        /// </summary>
        public string Networking
        {
            get
            {
                switch (Status)
                {
                    case EnumDeviceStatus.STATUS_NOT_PAIRED:
                    case EnumDeviceStatus.STATUS_STOCK:
                    case EnumDeviceStatus.STATUS_UNKNOWN:
                        return "--";
                    default:
                        if (string.IsNullOrEmpty(_Networking))
                        {
                            return "--";
                        }
                        return _Networking;
                }
            }
            set => SetProperty(ref _Networking, value);
        }
        string IDevice.Gps => null;
        /// <summary>
        /// Days left equals DayTotal minus the days elapsed since StartDate, clamped at 0. For
        /// example, a start 10 days ago and an expiry 20 days ahead give 30 - 10 = 20. With no
        /// StartDate the elapsed time counts as 0, so the result equals DayTotal.
        /// </summary>
        public int DaysRemain
        {
            get
            {
                var _start = DateTime.Today;
                if (this.StartDate > DateTime.MinValue) { _start = this.StartDate; }
                TimeSpan remaining = DateTime.Today - _start;
                int _days = DayTotal - remaining.Days;
                if (_days < 0) { _days = 0; }
                return _days;
            }
        }
        /// <summary>
        /// Days from StartDate, or a fixed default start, up to ExpiringDate. An unset ExpiringDate
        /// is MinValue, which is below any start, so the check on the third line moves the end to
        /// the start and the result is 0. Any expiry before the start gives 0 the same way.
        /// </summary>
        public int DayTotal
        {
            get
            {
                var _date = new DateTime(2021, 1, 1);
                if (this.StartDate > DateTime.MinValue) { _date = this.StartDate; }
                var _expire = DateTime.Today;
                if (this.ExpiringDate > DateTime.MinValue) { _expire = this.ExpiringDate; }
                if (this.ExpiringDate < _date) { _expire = _date; }
                TimeSpan total = _expire - _date;
                return total.Days;
            }
        }
        public DateTime StartDate { get => _StartDate; set => SetProperty(ref _StartDate, value); }
        public bool IsElectric { get => _IsElectric; set => SetProperty(ref _IsElectric, value); }
        public double EngineRpmGenerator { get => _EngineRpmGenerator; set => SetProperty(ref _EngineRpmGenerator, value); }
        public double EngineRpm { get => _EngineRpm; set => SetProperty(ref _EngineRpm, value); }
        /// <summary>
        /// Explicit IDevice view that turns the public property's null into an empty array.
        /// </summary>
        IDataType[] IDevice.RunDataRecords
        {
            get
            {
                if (RunDataRecords != null)
                {
                    return RunDataRecords;
                }
                return new IDataType[0];
            }
        }
        public byte[] RunTime { get => _RunTime; set => SetProperty(ref _RunTime, value); }
        public byte[] RunPayloadIdx { get; set; }
        public byte[] RunPayloadSize { get; set; }
        /// <summary>
        /// Null when no OBJ_RUN structure exists, as its callers expect.
        /// </summary>
        public IDataType[] RunDataRecords
        {
            get
            {
                return GetStructure(EnumMqttDefaultTopics.OBJ_RUN)?.DataTypes;
            }
        }
        /// <summary>
        /// Holds the value in the _UnlimintedSupscription field and raises change notification on
        /// set.
        /// </summary>
        public bool UnlimitedSubscription { get => _UnlimintedSupscription; set => SetProperty(ref _UnlimintedSupscription, value); }
        public bool ShowWarningsInfo { get => _ShowWarningsInfo; set => SetProperty(ref _ShowWarningsInfo, value); }
        /// <summary>
        /// Besides storing the flag, recounts WarningsCount through APIHelper, but only while
        /// DeviceDetailPage.CurrentDevice is non-null.
        /// </summary>
        public override bool Warnings
        {
            get => _Warnings;
            set
            {
                SetProperty(ref _Warnings, value);
                if (DeviceDetailPage.CurrentDevice != null)
                {
                    WarningsCount = APIHelper.GetWarningsCount(this);
                }
            }
        }
        public string TimeZone { get => _TimeZone; set => SetProperty(ref _TimeZone, value); }
        public byte? CategoryId { get => _CategoryId; set => SetProperty(ref _CategoryId, value); }
        public byte? ModelTypeId { get => _ModelTypeId; set => SetProperty(ref _ModelTypeId, value); }
        public string DeviceStatus { get => _DeviceStatus; set => SetProperty(ref _DeviceStatus, value); }
        public byte Build { get => _Build; set => SetProperty(ref _Build, value); }
        public byte Hardware { get => _Hardware; set => SetProperty(ref _Hardware, value); }
        /// <summary>
        /// Joined in the order hardware, firmware, build, so 2, 5 and 13 give "2.5.13".
        /// </summary>
        public string FirmwareDescription
        {
            get
            {
                return $"{Hardware}.{Firmware}.{Build}";
            }
        }
        public byte Platform { get => _Platform; set => SetProperty(ref _Platform, value); }
        public byte DeviceStatusId { get => _DeviceStatusId; set => SetProperty(ref _DeviceStatusId, value); }
        public string CurrentIP { get => _CurrentIP; set => SetProperty(ref _CurrentIP, value); }
        /// <summary>
        /// Linear search by exact, case-sensitive name over the current run structure's fields.
        /// Returns the first match, or null when there is no run structure or no match.
        /// </summary>
        public IDataType GetRunData(string name)
        {
            if (RunDataRecords != null)
            {
                foreach (var i in RunDataRecords)
                {
                    if (i.Name == name)
                    {
                        return i;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Compares by Serial, like the object override. A null argument counts as equal only when
        /// this device's Serial is also null.
        /// </summary>
        public bool Equals(IDevice other)
        {
            return other?.Serial == this.Serial;
        }
        public bool ManufacturerSettings { get; set; }
        public bool AdvancedSettings { get; set; }
        public bool UserSettings { get; set; }
        public bool PanelSettings { get; set; }
        public bool RunSettings { get; set; }
        public bool ProgramSettings { get; set; }
        public string OwnerFullName { get; set; }
        /// <summary>
        /// Alarm text is given only while the status is running and a run field named "alarm"
        /// exists. In every other case the method returns null.
        /// </summary>
        public string GetAlarm()
        {
            var _state = Status;
            if (_state == EnumDeviceStatus.STATUS_RUNNING)
            {
                var _alarm = GetRunData("alarm");
                if (_alarm != null)
                {
                    return APIHelper.ViewDataValue(_alarm, Firmware);
                }
            }
            return null;
        }
        /// <summary>
        /// Does nothing for a null run. The order matters: the warning list is rebuilt first, then
        /// Warnings is set from APIHelper's count, OnWarningsRaised fires only when warnings are
        /// present, the status is recomputed, and finally listeners hear that a run payload
        /// arrived.
        /// </summary>
        public async Task SetRunAsync(IMqttDataFromDevice run)
        {
            if (run != null)
            {
                var _warningsList = GetRunData("warningLight");
                WarningsList.Clear();
                if (_warningsList is LibDataType _dt)
                {
                    var _type = _dt.GetValue();
                    // The "warningLight" value is treated as a set of flags, and each allowed
                    // value picked out by GetByBooleans becomes one Warning entry with its
                    // firmware-specific title and tooltip.
                    var _list = _dt.AllowedValuesList.GetByBooleans(_type);
                    foreach (IDataValue _selected in _list)
                    {
                        var _bit = _selected.GetCurrentTranslation(Firmware);
                        WarningsList.Add(new Warning()
                        {
                            Title = _bit.TranslationText,
                            ToolTip = _bit.ToolTip
                        });
                    }
                }
                Warnings = (APIHelper.GetWarningsCount(this) > 0);
                if (Warnings) { OnWarningsRaised?.Invoke(this, new EventArgs()); }
                Status = APIHelper.GetStatus(this);
                OnPropertyChanged(nameof(Status));
                RunPayloadReceivedEvent?.Invoke(this, null);
                await Task.CompletedTask;
            }
        }

        /// <summary>
        /// Reads "mode" from the run structure. A missing structure or field gives 0, so the mode
        /// counts as not set.
        /// </summary>
        protected override bool ModeIsSet()
        {
            return GetValue<byte>("mode") != 0;
        }

        /// <summary>
        /// Starts with an empty handler, so it is never null even with no subscribers.
        /// </summary>
        public event EventHandler RunPayloadReceivedEvent = (s, e) => { };

         public event EventHandler SetupMachineChangedEventHandler;
        #endregion Child methods
        /// <summary>
        /// Creates the list on first use. ClearViewModels drops it to null, after which
        /// _UpdateSetupMachine skips rebinding until models are added again.
        /// </summary>
        public void AddImputViewModel(IBaseInputModel model)
        {
            if (_DynamicModels == null) { _DynamicModels = new System.Collections.Generic.List<IBaseInputModel>(); }
            _DynamicModels.Add(model);
        }
        public void ClearViewModels()
        {
            this._DynamicModels = null;
        }
        public event EventHandler OnWarningsRaised;

        private System.Collections.Generic.List<IBaseInputModel> _DynamicModels;
        private System.Collections.Generic.Dictionary<byte, LibMqttDataFromDevice> _Structures = new System.Collections.Generic.Dictionary<byte, LibMqttDataFromDevice>();

        /// <summary>
        /// Runs on the UI thread. It maps the run "mode" to a topic, writes values taken from the
        /// run structure into the setup-machine structure, and, when the topic changed, rebinds the
        /// registered input models to fields of the new topic.
        /// </summary>
        private void _UpdateSetupMachine()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var _struct = GetStructure(EnumMqttDefaultTopics.OBJ_SETUP_MACHINE);
                if (_struct != null)
                {
                    EnumMqttDefaultTopics _current = EnumMqttDefaultTopics.UNDEFINED;
                    var mode = GetValue<byte>("mode");
                    var idxProg = GetValue<byte?>("idxProgram");
                    // A missing or zero program index is treated as program 1, so _progIdx below
                    // always holds at least 1.
                    if (idxProg == null || idxProg == 0) { idxProg = 1; }
                    switch (mode)
                    {
                        //Diagnostic
                        case 85:
                            _current = EnumMqttDefaultTopics.OBJ_SIMPLE_DIAGNOSTICS;
                            break;
                        //Program
                        case 170:
                            if (idxProg != null && idxProg > 0)
                            {
                                Enum.TryParse($"OBJ_PROGRAM_{idxProg}", out _current);
                            }
                            break;
                        //Manual
                        case 0:
                        default:
                            break;
                    }
                    // Defaults are applied first, so any field not copied below keeps its default
                    // rather than a value from before.
                    _struct.SetDefaultdata();
                    var _progIdx = new byte[] { (byte)idxProg };
                    // These reads use the OBJ_RUN default, so the setup values are copied from the
                    // latest run data.
                    var _pressure = GetDataType("ctrlPressure")?.Value;
                    var _workingPressure = GetDataType("workingPressure")?.Value;
                    var _stopCycles = GetDataType("stopCycles")?.Value;
                    var _irrigationTime = GetDataType("irrigationTime")?.Value;
                    var _workingPressureData = _struct.GetDataType("autoPressure");
                    var _autoProgramData = _struct.GetDataType("autoProgram");
                    var _ctrlPressure = _struct.GetDataType("ctrlPressure");
                    _struct.SetDataValue("mode", mode, true);
                    _struct.GetDataType("stopCycles")?.SetValue(_stopCycles, true);
                    _struct.GetDataType("IrrigationTime")?.SetValue(_irrigationTime, true);
                    _autoProgramData.SetValue(_progIdx, true);
                    _ctrlPressure.SetValue(_pressure, true);
                    _workingPressureData.SetValue(_workingPressure, true);

                    // The sender passed is the resolved topic enum, not this device.
                    SetupMachineChangedEventHandler?.Invoke(_current, new EventArgs());

                    if (_DynamicModels != null && CurrentProgram != _current)
                    {
                        CurrentProgram = _current;
                        foreach (var item in _DynamicModels)
                        {
                            var _dataName = item.DataType.Name;
                            // Looks the field name up in the new topic's structure. It is null
                            // when that topic has no structure or no field with this name.
                            var _currentDataType = GetDataType(_dataName, _current);
                            if (item.HideDataType != null)
                            {
                                // The hide conditions are re-resolved against live structures by
                                // name and parent topic, so each condition refers to current data
                                // rather than an earlier instance.
                                LibDataType d1 = GetDataType(item.HideDataType.Name, item.HideDataType.ParentObjType);
                                item.SetHideDataType(d1, item.HideValues, item.InvertResults);
                            }
                            if (item.HideDataType2 != null)
                            {
                                LibDataType d2 = GetDataType(item.HideDataType2.Name, item.HideDataType2.ParentObjType);
                                item.SetHideDataType(d2, item.HideValues2, item.InvertResults2);
                            }
                            // _currentDataType's ParentObjType selects the structure handed to the
                            // model. A field the _current structure lacks, as in manual mode
                            // (UNDEFINED), leaves the model as it was.
                            if (_currentDataType != null)
                            {
                                item.SetCurrentDataType(_currentDataType, GetStructure(_currentDataType.ParentObjType));
                            }
                        }
                    }
                }
            });
        }
    }
}
